using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;
using System.Runtime.CompilerServices;

namespace PlatformAbstractionLayer
{
    /// <remarks>In order for ExtractObjectHierarchy to work, the serialized fields in PALAchievementSettings must have the SerializeField attribute and be private</remarks>
    
    public static class AchievementMappingUtils
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static AchievementMapping GetPlatformMapping()
        {
            // Reads the JSON of the asset chosen for the current platform, so the mapping differs
            // per build target and a null asset fails here.
            return PALAchievementSettings.GetPlatformMappingJsonAssetHelper().text.ReadBareJSON<AchievementMapping>();
        }

        public class AchievementMapping
        {
            /// <summary>
            /// Forward and reverse stat tables are separate dictionaries; nothing keeps them
            /// consistent, so the JSON must supply both.
            /// </summary>
            readonly Dictionary<string, string> _statIDToPlatformID;
            readonly Dictionary<string, string> _platformIDtoStatID;
            readonly Dictionary<string, string> _achievements;

            [MethodImpl(MethodImplOptions.NoInlining)]
            public bool TryGetAchievementMapping(string achievementId, out string mapping)
            {
                // Lookups are exact and case-sensitive; an unknown id returns false with a null
                // mapping, and a null id throws.
                return _achievements.TryGetValue(achievementId, out mapping);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            public bool TryGetMetricMapping(string statID, out string platformID)
            {
                return _statIDToPlatformID.TryGetValue(statID, out platformID);
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public bool TryGetStatIDFromPlatformID(string platformID, out string statID)
            {
                return _platformIDtoStatID.TryGetValue(platformID, out statID);
            }
        }
    }
}
