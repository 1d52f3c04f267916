/*
 * Picks which achievement mapping JSON asset to use for the running platform. A static helper
 * loads the settings asset from Resources, then the instance switch returns one of three
 * serialized text assets based on the current platform.
 */
using UnityEngine;
using System.Runtime.CompilerServices;

namespace PlatformAbstractionLayer
{
    public class PALAchievementSettings : ScriptableObject
    {
        [SerializeField]
        private TextAsset PS5MappingJsonAsset;
        [SerializeField]
        private TextAsset XboxMappingJsonAsset;
        [SerializeField]
        private TextAsset SteamMappingJsonAsset;
        
        private const string _resourcePath = "PAL/PALAchievementSettings";
        private const string _completePath = "Assets/Resources/PAL/PALAchievementSettings.asset";
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static TextAsset GetPlatformMappingJsonAssetHelper()
        {
            // The path is relative to a Resources folder and has no extension; if no asset is
            // found there, this returns null and the next call throws.
            var palAchievementSettings = Resources.Load<PALAchievementSettings>(_resourcePath);
            return palAchievementSettings.GetPlatformMappingJsonAsset();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public TextAsset GetPlatformMappingJsonAsset()
        {
            switch (PALSettings.GetCurrentPlatform())
            {
                case PALPlatform.PS5:
                    return PS5MappingJsonAsset;
                case PALPlatform.XB1:
                    return XboxMappingJsonAsset;
                // Every platform other than PS5 and XB1 falls back to the Steam asset.
                default:
                    return SteamMappingJsonAsset;
                    
            }
        }
    }
}
