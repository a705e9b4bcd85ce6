// Stand-in for Unity's animation types (Animator, AnimatorStateInfo, RuntimeAnimatorController, AnimationEvent): plain kept values so the plug-in's code runs. Not Unity's code.
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public enum AnimatorCullingMode
    {
        AlwaysAnimate,
        CullUpdateTransforms,
        CullCompletely
    }

    public partial class RuntimeAnimatorController : Object
    {
    }

    public partial class AnimationEvent
    {
        public Object objectReferenceParameter;
    }

    public partial struct AnimatorStateInfo
    {
        public AnimatorStateInfo(int nameHash, float normalizedTime)
        {
            fullPathHash = nameHash;
            shortNameHash = nameHash;
            this.normalizedTime = normalizedTime;
        }

        public int fullPathHash { get; }

        public int shortNameHash { get; }

        public float normalizedTime { get; }

        public bool IsName(string name)
        {
            int hash = Animator.StringToHash(name);
            return hash == fullPathHash || hash == shortNameHash;
        }
    }

    // Parameters and per-layer states are kept as set; there is no state machine, so a cross-fade lands at once.
    public partial class Animator : Behaviour
    {
        public RuntimeAnimatorController runtimeAnimatorController;
        public bool applyRootMotion;
        public float speed = 1f;
        public AnimatorCullingMode cullingMode;
        private readonly List<string> layerNames = new List<string> { "Base Layer" };
        private static readonly ConditionalWeakTable<Animator, Tables> tablesOf = new ConditionalWeakTable<Animator, Tables>();

        // Kept outside the component, so a copy made by Instantiate starts from fresh values as in Unity.
        private sealed class Tables
        {
            public readonly Dictionary<int, float> layerWeights = new Dictionary<int, float>();
            public readonly Dictionary<int, AnimatorStateInfo> layerStates = new Dictionary<int, AnimatorStateInfo>();
            public readonly Dictionary<int, float> floats = new Dictionary<int, float>();
            public readonly Dictionary<int, int> ints = new Dictionary<int, int>();
            public readonly Dictionary<int, bool> bools = new Dictionary<int, bool>();
        }

        private Dictionary<int, float> layerWeights => tablesOf.GetValue(this, _ => new Tables()).layerWeights;
        private Dictionary<int, AnimatorStateInfo> layerStates => tablesOf.GetValue(this, _ => new Tables()).layerStates;
        private Dictionary<int, float> floats => tablesOf.GetValue(this, _ => new Tables()).floats;
        private Dictionary<int, int> ints => tablesOf.GetValue(this, _ => new Tables()).ints;
        private Dictionary<int, bool> bools => tablesOf.GetValue(this, _ => new Tables()).bools;

        // FNV-1a over the name: the same name always gives the same id.
        public static int StringToHash(string name)
        {
            unchecked
            {
                uint hash = 2166136261;
                foreach (char c in name ?? "")
                {
                    hash = (hash ^ c) * 16777619;
                }
                return (int)hash;
            }
        }

        public int layerCount
        {
            get { return layerNames.Count; }
        }

        public int GetLayerIndex(string layerName)
        {
            return layerNames.IndexOf(layerName);
        }

        public string GetLayerName(int layerIndex)
        {
            return layerIndex >= 0 && layerIndex < layerNames.Count ? layerNames[layerIndex] : null;
        }

        public float GetLayerWeight(int layerIndex)
        {
            float weight;
            if (layerWeights.TryGetValue(layerIndex, out weight))
            {
                return weight;
            }
            return layerIndex == 0 ? 1f : 0f;
        }

        public void SetLayerWeight(int layerIndex, float weight)
        {
            layerWeights[layerIndex] = weight;
        }

        public void SetFloat(string name, float value)
        {
            floats[StringToHash(name)] = value;
        }

        public void SetFloat(int id, float value)
        {
            floats[id] = value;
        }

        public float GetFloat(string name)
        {
            return GetFloat(StringToHash(name));
        }

        public float GetFloat(int id)
        {
            float value;
            return floats.TryGetValue(id, out value) ? value : 0f;
        }

        public void SetInteger(string name, int value)
        {
            ints[StringToHash(name)] = value;
        }

        public void SetInteger(int id, int value)
        {
            ints[id] = value;
        }

        public int GetInteger(string name)
        {
            return GetInteger(StringToHash(name));
        }

        public int GetInteger(int id)
        {
            int value;
            return ints.TryGetValue(id, out value) ? value : 0;
        }

        public void SetBool(string name, bool value)
        {
            bools[StringToHash(name)] = value;
        }

        public void SetBool(int id, bool value)
        {
            bools[id] = value;
        }

        public bool GetBool(string name)
        {
            return GetBool(StringToHash(name));
        }

        public bool GetBool(int id)
        {
            bool value;
            return bools.TryGetValue(id, out value) && value;
        }

        // A trigger is a bool that stays set until it is reset.
        public void SetTrigger(string name)
        {
            bools[StringToHash(name)] = true;
        }

        public void ResetTrigger(string name)
        {
            bools[StringToHash(name)] = false;
        }

        public void Play(string stateName, int layer = -1, float normalizedTime = 0f)
        {
            layerStates[layer < 0 ? 0 : layer] = new AnimatorStateInfo(StringToHash(stateName), normalizedTime);
        }

        public void CrossFadeInFixedTime(string stateName, float fixedTransitionDuration, int layer = -1, float fixedTimeOffset = 0f)
        {
            CrossFadeInFixedTime(StringToHash(stateName), fixedTransitionDuration, layer, fixedTimeOffset);
        }

        public void CrossFadeInFixedTime(int stateHashName, float fixedTransitionDuration, int layer = -1, float fixedTimeOffset = 0f)
        {
            layerStates[layer < 0 ? 0 : layer] = new AnimatorStateInfo(stateHashName, 0f);
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            AnimatorStateInfo info;
            return layerStates.TryGetValue(layerIndex, out info) ? info : default(AnimatorStateInfo);
        }

        // No transitions are simulated, so there is never a next state.
        public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex)
        {
            return default(AnimatorStateInfo);
        }

        public bool IsInTransition(int layerIndex)
        {
            return false;
        }
    }
}
