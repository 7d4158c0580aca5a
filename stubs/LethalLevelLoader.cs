// Stand-in for LethalLevelLoader, the content loader: the lists content mods register into and the
// pass that builds the loader's dictionaries, which plug-ins patch. Only the members they use.
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace LethalLevelLoader
{
    public static class PatchedContent
    {
        public static List<ExtendedLevel> ExtendedLevels = new List<ExtendedLevel>();
        public static List<ExtendedItem> ExtendedItems = new List<ExtendedItem>();

        /// <summary>
        /// Runs once content is registered. Kept out of its callers so a patch always runs.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void PopulateContentDictionaries()
        {
        }
    }

    public class ContentTag : ScriptableObject
    {
        public string contentTagName;
    }

    public class ExtendedMod : ScriptableObject
    {
    }

    public class ExtendedLevel : ScriptableObject
    {
        public SelectableLevel SelectableLevel;
        public List<ContentTag> ContentTags = new List<ContentTag>();
    }

    public class StringWithRarity
    {
        public string Name { get; set; }
    }

    public class LevelMatchingProperties : ScriptableObject
    {
        public List<StringWithRarity> planetNames = new List<StringWithRarity>();
    }

    public class ExtendedItem : ScriptableObject
    {
        public Item Item;
        public ExtendedMod ExtendedMod;
        public string AuthorName;
        public LevelMatchingProperties LevelMatchingProperties = new LevelMatchingProperties();
    }
}
