// Stand-in for the game's RoR2 API (RoR2.ContentManagement: ContentPack, IContentPackProvider, ContentManager): plain data and behaviour so the plug-in's code runs. Not the game's code.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace RoR2.ContentManagement
{
    /// <summary>An ordered collection of one kind of content; Add appends.</summary>
    public partial class NamedAssetCollection<T> : IEnumerable<T>
    {
        private readonly List<T> items = new List<T>();

        public int Count => items.Count;

        public T this[int index] => items[index];

        public void Add(T[] newItems)
        {
            items.AddRange(newItems);
        }

        public void Clear()
        {
            items.Clear();
        }

        public IEnumerator<T> GetEnumerator()
        {
            return items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return items.GetEnumerator();
        }
    }

    /// <summary>All the content one provider gives the game.</summary>
    public partial class ContentPack
    {
        public string identifier;

        public NamedAssetCollection<GameObject> bodyPrefabs = new NamedAssetCollection<GameObject>();
        public NamedAssetCollection<GameObject> masterPrefabs = new NamedAssetCollection<GameObject>();
        public NamedAssetCollection<GameObject> projectilePrefabs = new NamedAssetCollection<GameObject>();
        public NamedAssetCollection<GameObject> networkedObjectPrefabs = new NamedAssetCollection<GameObject>();
        public NamedAssetCollection<EffectDef> effectDefs = new NamedAssetCollection<EffectDef>();
        public NamedAssetCollection<BuffDef> buffDefs = new NamedAssetCollection<BuffDef>();
        public NamedAssetCollection<Type> entityStateTypes = new NamedAssetCollection<Type>();
        public NamedAssetCollection<Skills.SkillDef> skillDefs = new NamedAssetCollection<Skills.SkillDef>();
        public NamedAssetCollection<Skills.SkillFamily> skillFamilies = new NamedAssetCollection<Skills.SkillFamily>();
        public NamedAssetCollection<SurvivorDef> survivorDefs = new NamedAssetCollection<SurvivorDef>();
        public NamedAssetCollection<UnlockableDef> unlockableDefs = new NamedAssetCollection<UnlockableDef>();
        public NamedAssetCollection<ArtifactDef> artifactDefs = new NamedAssetCollection<ArtifactDef>();
        public NamedAssetCollection<NetworkSoundEventDef> networkSoundEventDefs = new NamedAssetCollection<NetworkSoundEventDef>();

        /// <summary>Replaces the destination's content with the source's.</summary>
        public static void Copy(ContentPack src, ContentPack dest)
        {
            dest.identifier = src.identifier;
            CopyInto(src.bodyPrefabs, dest.bodyPrefabs);
            CopyInto(src.masterPrefabs, dest.masterPrefabs);
            CopyInto(src.projectilePrefabs, dest.projectilePrefabs);
            CopyInto(src.networkedObjectPrefabs, dest.networkedObjectPrefabs);
            CopyInto(src.effectDefs, dest.effectDefs);
            CopyInto(src.buffDefs, dest.buffDefs);
            CopyInto(src.entityStateTypes, dest.entityStateTypes);
            CopyInto(src.skillDefs, dest.skillDefs);
            CopyInto(src.skillFamilies, dest.skillFamilies);
            CopyInto(src.survivorDefs, dest.survivorDefs);
            CopyInto(src.unlockableDefs, dest.unlockableDefs);
            CopyInto(src.artifactDefs, dest.artifactDefs);
            CopyInto(src.networkSoundEventDefs, dest.networkSoundEventDefs);
        }

        private static void CopyInto<T>(NamedAssetCollection<T> src, NamedAssetCollection<T> dest)
        {
            dest.Clear();
            dest.Add(new List<T>(src).ToArray());
        }
    }

    public partial class LoadStaticContentAsyncArgs
    {
        public float progress;

        public void ReportProgress(float value)
        {
            progress = value;
        }
    }

    public partial class GetContentPackAsyncArgs
    {
        public ContentPack output = new ContentPack();
        public float progress;

        public void ReportProgress(float value)
        {
            progress = value;
        }
    }

    public partial class FinalizeAsyncArgs
    {
        public float progress;

        public void ReportProgress(float value)
        {
            progress = value;
        }
    }

    /// <summary>A source of one content pack, asked for it in three steps.</summary>
    public partial interface IContentPackProvider
    {
        string identifier { get; }
        IEnumerator LoadStaticContentAsync(LoadStaticContentAsyncArgs args);
        IEnumerator GenerateContentPackAsync(GetContentPackAsyncArgs args);
        IEnumerator FinalizeAsync(FinalizeAsyncArgs args);
    }

    /// <summary>
    /// Collects the providers and their packs. The host calls LoadContentPacks once, after the
    /// plug-ins have started, and the catalogs read allLoadedContentPacks.
    /// </summary>
    public static partial class ContentManager
    {
        public delegate void AddContentPackProviderDelegate(IContentPackProvider contentPackProvider);

        public static event Action<AddContentPackProviderDelegate> collectContentPackProviders;

        private static readonly List<ContentPack> loadedContentPacks = new List<ContentPack>();

        public static IReadOnlyList<ContentPack> allLoadedContentPacks => loadedContentPacks;

        /// <summary>
        /// Runs each provider's load, generate and finalize steps to completion inside this one
        /// call, so every pack is ready when it returns; in the game, content packs load as a
        /// coroutine spread over frames.
        /// </summary>
        public static void LoadContentPacks()
        {
            var providers = new List<IContentPackProvider>();
            collectContentPackProviders?.Invoke(provider => providers.Add(provider));

            loadedContentPacks.Clear();
            foreach (IContentPackProvider provider in providers)
            {
                RunToEnd(provider.LoadStaticContentAsync(new LoadStaticContentAsyncArgs()));
                var generateArgs = new GetContentPackAsyncArgs();
                RunToEnd(provider.GenerateContentPackAsync(generateArgs));
                RunToEnd(provider.FinalizeAsync(new FinalizeAsyncArgs()));
                loadedContentPacks.Add(generateArgs.output);
            }
        }

        // Runs a coroutine and the ones it yields to completion, on this thread.
        private static void RunToEnd(IEnumerator routine)
        {
            // A nested IEnumerator is driven to its end before its parent resumes; any other
            // yielded value, such as null or a Unity wait instruction, is ignored and the next
            // step runs at once, where Unity would wait.
            var stack = new Stack<IEnumerator>();
            stack.Push(routine);
            while (stack.Count > 0)
            {
                IEnumerator top = stack.Peek();
                if (!top.MoveNext())
                {
                    stack.Pop();
                    continue;
                }
                if (top.Current is IEnumerator nested)
                {
                    stack.Push(nested);
                }
            }
        }
    }
}
