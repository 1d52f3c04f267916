/*
 * Checks the mapping loaded by a build without Unity platform symbols: an achievement ID and a
 * stat ID each map to a platform ID, an unknown ID gives false with null, and a platform ID maps
 * back to its stat ID.
 */
using PlatformAbstractionLayer;
using Xunit;

public class AchievementMappingTests
{
    [Fact]
    public void DefaultBuildReadsTheSteamMapping()
    {
        var mapping = AchievementMappingUtils.GetPlatformMapping();

        Assert.True(mapping.TryGetAchievementMapping("FIRST_WIN", out var achievement));
        Assert.Equal("ACH_FIRST_WIN", achievement);
        Assert.False(mapping.TryGetAchievementMapping("NOPE", out var unknown));
        Assert.Null(unknown);
        Assert.True(mapping.TryGetMetricMapping("games_won", out var platformID));
        Assert.Equal("STAT_GAMES_WON", platformID);
        Assert.True(mapping.TryGetStatIDFromPlatformID(platformID, out var statID));
        Assert.Equal("games_won", statID);
    }
}
