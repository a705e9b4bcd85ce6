// Stand-in for the engine's small services (Debug, Random, AssetBundle, AnimationCurve, Keyframe, attributes): plain behaviour so the plug-in's code runs. Not the engine's code.
using System;
using System.IO;

namespace UnityEngine
{
    public static partial class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }

        public static void LogWarning(object message)
        {
            Console.WriteLine("Warning: " + message);
        }

        public static void LogError(object message)
        {
            Console.WriteLine("Error: " + message);
        }

        public static void LogException(Exception exception)
        {
            Console.WriteLine("Exception: " + exception);
        }
    }

    public static partial class Random
    {
        private static System.Random rng = new System.Random();

        /// <summary>Host side: reseeds the generator so runs repeat.</summary>
        public static void InitState(int seed)
        {
            rng = new System.Random(seed);
        }

        public static float value => (float)rng.NextDouble();

        public static float Range(float minInclusive, float maxInclusive)
        {
            return minInclusive + (float)rng.NextDouble() * (maxInclusive - minInclusive);
        }

        public static int Range(int minInclusive, int maxExclusive)
        {
            return maxExclusive <= minInclusive ? minInclusive : rng.Next(minInclusive, maxExclusive);
        }

        public static Vector2 insideUnitCircle
        {
            get
            {
                double angle = rng.NextDouble() * Math.PI * 2.0;
                double r = Math.Sqrt(rng.NextDouble());
                return new Vector2((float)(Math.Cos(angle) * r), (float)(Math.Sin(angle) * r));
            }
        }

        public static Vector3 insideUnitSphere
        {
            get
            {
                while (true)
                {
                    var v = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
                    if (v.sqrMagnitude <= 1f) return v;
                }
            }
        }
    }

    // An asset bundle file here is a plain text placeholder of missing art, in the format that
    // PlaceholderAssets reads (Placeholders.cs): the assets it lists, with the structure of the
    // prefabs the code looks into. Any other name gives a blank object of the asked type.
    public partial class AssetBundle : Object
    {
        private PlaceholderAssets assets;

        public static AssetBundle LoadFromFile(string path)
        {
            if (path == null || !File.Exists(path)) return null;
            var bundle = new AssetBundle { name = Path.GetFileName(path) };
            bundle.assets = PlaceholderAssets.Parse(File.ReadAllText(path), path);
            return bundle;
        }

        public T LoadAsset<T>(string name) where T : Object
        {
            return (T)LoadAsset(name, typeof(T));
        }

        // Blank objects of T for the sub-assets listed under the asset's path.
        public T[] LoadAssetWithSubAssets<T>(string name) where T : Object
        {
            Object[] found = assets.LoadSubAssets(name, typeof(T));
            var typed = new T[found.Length];
            for (int i = 0; i < found.Length; i++) typed[i] = (T)found[i];
            return typed;
        }

        public Object LoadAsset(string name, Type type)
        {
            return assets.Load(name, type);
        }
    }

    public partial struct Keyframe
    {
        public float time;
        public float value;

        public Keyframe(float time, float value)
        {
            this.time = time;
            this.value = value;
        }
    }

    public partial class AnimationCurve
    {
        public Keyframe[] keys;

        public AnimationCurve(params Keyframe[] keys)
        {
            this.keys = keys ?? new Keyframe[0];
        }

        // Keys have flat tangents, so each span eases between its two values.
        public float Evaluate(float time)
        {
            if (keys.Length == 0) return 0f;
            if (time <= keys[0].time) return keys[0].value;
            for (int i = 1; i < keys.Length; i++)
            {
                if (time > keys[i].time) continue;
                Keyframe a = keys[i - 1];
                Keyframe b = keys[i];
                float span = b.time - a.time;
                float u = span > 0f ? (time - a.time) / span : 1f;
                return Mathf.SmoothStep(a.value, b.value, u);
            }
            return keys[keys.Length - 1].value;
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public sealed partial class RequireComponent : Attribute
    {
        internal readonly Type[] types;

        public RequireComponent(Type requiredComponent)
        {
            types = new[] { requiredComponent };
        }
    }

    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public sealed partial class DefaultExecutionOrder : Attribute
    {
        public int order { get; }

        public DefaultExecutionOrder(int order)
        {
            this.order = order;
        }
    }
}
