// Stand-in for the game's RoR2 API (small helper components: timers, torque, blinkers, line followers, shader fades, catalogs of projectiles/equipment): plain data and behaviour so the plug-in's code runs. Not the game's code.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;

namespace RoR2
{
    public partial class LineBetweenTransforms : MonoBehaviour
    {
        public Transform[] transformNodes = new Transform[0];
    }

    public partial class AnimateShaderAlpha : MonoBehaviour
    {
        public AnimationCurve alphaCurve;
        public ThreeEyedGames.Decal decal;
        public float timeMax = 5f;
        public bool resetOnEnable;
        public UnityEvent OnFinished;
        private float time;

        protected virtual void OnEnable()
        {
            if (resetOnEnable)
            {
                time = 0f;
            }
        }

        protected virtual void Update()
        {
            time = Mathf.Min(timeMax, time + Time.deltaTime);
            if (decal && alphaCurve != null && timeMax > 0f)
            {
                decal.Fade = alphaCurve.Evaluate(time / timeMax);
            }
            if (time >= timeMax)
            {
                OnFinished?.Invoke();
                enabled = false;
            }
        }
    }

    public partial class BeginRapidlyActivatingAndDeactivating : MonoBehaviour
    {
        public float delayBeforeBeginningBlinking = 30f;
    }

    public partial class MasterSuicideOnTimer : MonoBehaviour
    {
        public float lifeTimer;
        private float timer;

        protected virtual void FixedUpdate()
        {
            if (!NetworkServer.active)
            {
                return;
            }
            timer += Time.fixedDeltaTime;
            if (timer >= lifeTimer)
            {
                CharacterMaster master = GetComponent<CharacterMaster>();
                CharacterBody body = master ? master.GetBody() : null;
                if (body && body.healthComponent)
                {
                    // This stub only zeroes the body's health, where the game's component kills
                    // the master itself.
                    body.healthComponent.health = 0f;
                }
                enabled = false;
            }
        }
    }

    public partial class SetDontDestroyOnLoad : MonoBehaviour
    {
        protected virtual void Start()
        {
            Object.DontDestroyOnLoad(gameObject);
        }
    }

    public partial class ApplyTorqueOnStart : MonoBehaviour
    {
        public Vector3 localTorque;
        public bool randomize;
    }

    public static partial class ProjectileCatalog
    {
        public static GameObject[] projectilePrefabs = new GameObject[0];

        public static int GetProjectileIndex(GameObject projectileObject)
        {
            for (int i = 0; i < projectilePrefabs.Length; i++)
            {
                if (projectilePrefabs[i] == projectileObject)
                {
                    return i;
                }
            }
            return -1;
        }
    }

    public partial class EquipmentDef : ScriptableObject
    {
        public EquipmentIndex equipmentIndex = EquipmentIndex.None;
    }
}
