// Stand-in for third-party plug-in libraries used by the game (KinematicCharacterController, Rewired, Wwise's AkSoundEngine, ThreeEyedGames decals): plain behaviour so the plug-in's code runs. Not their code.
using System.Collections.Generic;
using UnityEngine;

namespace KinematicCharacterController
{
    public partial class KinematicCharacterMotor : MonoBehaviour
    {
        public float ungroundTimeLeft;

        // Keeps the motor off the ground for the given time.
        public void ForceUnground(float time = 0.1f)
        {
            ungroundTimeLeft = time;
        }
    }
}

namespace Rewired
{
    // Input values are set by the host (SetButton/SetAxis) and read by the game.
    public partial class Player
    {
        private readonly Dictionary<string, bool> buttons = new Dictionary<string, bool>();
        private readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        private readonly Dictionary<string, int> downFrame = new Dictionary<string, int>();

        // Host-side: hold or release a button. A press is reported by GetButtonDown during the
        // first frame (Time.frameCount) in which the game asks for it.
        public void SetButton(string actionName, bool held)
        {
            bool was;
            buttons.TryGetValue(actionName, out was);
            buttons[actionName] = held;
            if (held && !was)
            {
                downFrame[actionName] = -1;
            }
            else if (!held)
            {
                downFrame.Remove(actionName);
            }
        }

        // Host-side: set an axis value (-1..1).
        public void SetAxis(string actionName, float value)
        {
            axes[actionName] = value;
        }

        public bool GetButtonDown(string actionName)
        {
            int frame;
            if (!downFrame.TryGetValue(actionName, out frame))
            {
                return false;
            }
            if (frame == -1)
            {
                downFrame[actionName] = Time.frameCount;
                return true;
            }
            return frame == Time.frameCount;
        }

        public float GetAxisRaw(string actionName)
        {
            float value;
            return axes.TryGetValue(actionName, out value) ? value : 0f;
        }
    }
}

namespace ThreeEyedGames
{
    public partial class Decal : MonoBehaviour
    {
        public Material Material;
        public float Fade = 1f;
    }
}

// Wwise's component that registers a game object as a sound emitter.
public partial class AkGameObj : MonoBehaviour
{
}

// Wwise's listener component.
public partial class AkAudioListener : MonoBehaviour
{
}

// Wwise's result codes: only the two the stand-in gives.
public enum AKRESULT
{
    AK_Success = 1,
    AK_Fail = 2,
}

// Wwise: events are accepted and given plain increasing ids; nothing is played. What is posted
// and the RTPC values set are kept, so the host can read them.
public static partial class AkSoundEngine
{
    private static uint lastPlayingId;

    /// <summary>Every posted event, in order, with the object it was posted on.</summary>
    public static readonly System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<string, GameObject>> posted =
        new System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<string, GameObject>>();

    /// <summary>The last value of each RTPC set globally (no object).</summary>
    public static readonly System.Collections.Generic.Dictionary<string, float> rtpcValues = new System.Collections.Generic.Dictionary<string, float>();

    /// <summary>The switches and RTPCs last set on each object.</summary>
    public static readonly System.Runtime.CompilerServices.ConditionalWeakTable<GameObject, System.Collections.Generic.Dictionary<string, object>> objectValues =
        new System.Runtime.CompilerServices.ConditionalWeakTable<GameObject, System.Collections.Generic.Dictionary<string, object>>();
    private static readonly System.Collections.Generic.Dictionary<string, uint> loadedBanks = new System.Collections.Generic.Dictionary<string, uint>();

    // A sound bank is a file (here a blank placeholder of missing art): loading it gives it an id,
    // the same id again for the same file; a file that isn't there fails.
    public static AKRESULT LoadBank(string bankPath, out uint bankId)
    {
        bankId = 0;
        if (string.IsNullOrEmpty(bankPath) || !System.IO.File.Exists(bankPath))
        {
            return AKRESULT.AK_Fail;
        }
        string key = System.IO.Path.GetFullPath(bankPath);
        if (!loadedBanks.TryGetValue(key, out bankId))
        {
            bankId = (uint)loadedBanks.Count + 1;
            loadedBanks[key] = bankId;
        }
        return AKRESULT.AK_Success;
    }
    private static ulong lastObjectId;
    private static readonly System.Runtime.CompilerServices.ConditionalWeakTable<GameObject, object> objectIds =
        new System.Runtime.CompilerServices.ConditionalWeakTable<GameObject, object>();

    public static uint PostEvent(string eventName, GameObject gameObject)
    {
        posted.Add(new System.Collections.Generic.KeyValuePair<string, GameObject>(eventName, gameObject));
        return ++lastPlayingId;
    }

    // The same object always gets the same id.
    public static ulong GetAkGameObjectID(GameObject gameObject)
    {
        if (gameObject == null)
        {
            return ulong.MaxValue;
        }
        return (ulong)objectIds.GetValue(gameObject, _ => ++lastObjectId);
    }

    public static void SetGameObjectOutputBusVolume(ulong emitterId, ulong listenerId, float volume)
    {
    }

    public static void RegisterGameObj(GameObject gameObject)
    {
    }

    public static void SetSwitch(string switchGroup, string switchState, GameObject gameObject)
    {
        if (gameObject != null)
        {
            objectValues.GetOrCreateValue(gameObject)[switchGroup] = switchState;
        }
    }

    public static void SetRTPCValue(string rtpcName, float value)
    {
        rtpcValues[rtpcName] = value;
    }

    public static void SetRTPCValue(string rtpcName, float value, GameObject gameObject, int valueChangeDuration = 0)
    {
        if (gameObject != null)
        {
            objectValues.GetOrCreateValue(gameObject)[rtpcName] = value;
        }
    }
}
