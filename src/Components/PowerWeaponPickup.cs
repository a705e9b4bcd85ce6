/*
 * Runs a spinning, bobbing world pickup that, on the server, gives a power weapon to a Helldiver
 * player standing in its trigger, then plays an effect and sound and removes itself. SetUpTrigger
 * prepares the prefab once, Start caches the floating display child, and OnTriggerStay does the
 * hand-over.
 */
using RoR2;
using UnityEngine;
using UnityEngine.Networking;
using HelldiversMod.Modules;

namespace HelldiversMod.Survivors.Helldiver.Components
{
    public class PowerWeaponPickup : MonoBehaviour
    {
        private const float Reach = 4.5f;

        public PowerWeaponType weaponType;

        private bool hasBeenPickedUp;

        private Transform display;
        private Vector3 displayBasePos;

        public static void SetUpTrigger(GameObject prefab)
        {
            var collider = prefab.AddComponent<SphereCollider>();
            collider.isTrigger = true;
            // The radius is in local units, so dividing by the x scale keeps the world reach at
            // 4.5; a prefab scaled 1.5 gets radius 3. This assumes uniform scale.
            collider.radius = Reach / prefab.transform.localScale.x;
            prefab.layer = LayerIndex.pickups.intVal;
        }

        private void Start()
        {
            display = transform.Find("WeaponDisplay");
            displayBasePos = display.localPosition;
        }

        private void Update()
        {
            transform.Rotate(0f, 45f * Time.deltaTime, 0f);
            // The display floats 0.25 above its rest point, plus or minus 0.15, so it stays
            // between 0.1 and 0.4 above it.
            display.localPosition = displayBasePos + Vector3.up * (0.25f + Mathf.Sin(Time.time * 2f) * 0.15f);
        }

        private void OnTriggerStay(Collider other)
        {
            if (!NetworkServer.active || hasBeenPickedUp) return;
            if (weaponType == PowerWeaponType.None) return;

            var body = other.GetComponent<CharacterBody>();
            if (!body || !body.isPlayerControlled) return;
            if (!SkillGate.IsHelldiver(body)) return;

            var sync = body.GetComponent<HelldiversPowerWeaponSync>();
            if (sync.ActiveWeapon == weaponType && sync.HasFullAmmo) return; // already carrying this and it needs nothing

            // The flag is set before granting, so further trigger-stay calls before the object is
            // gone cannot grant the weapon twice.
            hasBeenPickedUp = true;
            sync.Activate(weaponType);

            EffectManager.SpawnEffect(LegacyResourcesAPI.Load<GameObject>("Prefabs/Effects/OmniEffect/OmniImpactVFX"), new EffectData
            {
                origin = transform.position,
                scale = 2f
            }, true);

            EffectManager.SimpleSoundEffect(HelldiversAssets.weaponPickupSound.index, transform.position, true);

            NetworkServer.Destroy(gameObject);
            Destroy(gameObject); // in case it was never spawned through the net at all
        }
    }
}
