// Plays the game's and the engine's part at start and quit: run it from this folder, so that the
// Unity stand-in's Resources finds Assets/Resources here.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using PlatformAbstractionLayer;

// Only sign-in and user lookup are supplied; every other service is passed as null. Per the tests,
// Initialize sets up the ExampleManager first and then starts sign-in through
// AuthenticateToPlatform.
PAL.Initialize<ExampleManager>(null, new ExampleAuthentication(), null, null, null, null, null, null, null, new ExampleUserRelations());
// PAL.User waits for sign-in and then looks the ID up through the user-relations service, so here
// the OS account name comes back as both ID and display name.
var user = await PAL.User;
Console.WriteLine($"Signed in: {user.UserID} ({user.DisplayName}) on {user.Platform}");

var mapping = AchievementMappingUtils.GetPlatformMapping();
// Each argument is tried as an achievement ID first and as a stat ID only if that fails; with a
// mapping like the tests', FIRST_WIN prints ACH_FIRST_WIN and games_won prints STAT_GAMES_WON.
foreach (var id in args)
{
    if (mapping.TryGetAchievementMapping(id, out var achievement))
        Console.WriteLine($"{id}: achievement {achievement}");
    else if (mapping.TryGetMetricMapping(id, out var stat))
        Console.WriteLine($"{id}: stat {stat}");
    else
        Console.WriteLine($"{id}: no mapping");
}

// Ends the session as the engine would on quit.
PAL.OnGameDestroy();

class ExampleManager : PALManager { }

class ExampleAuthentication : IAuthenticationAPI
{
    /// <summary>
    /// Sign-in completes at once with the OS user name as the ID; the remaining members throw if
    /// called.
    /// </summary>
    public Task<UserID> AuthenticateToPlatform() => Task.FromResult(new UserID(Environment.UserName));
    public Task<UserID> WaitForAuthenticateToPlatform() => throw new NotSupportedException();
    public Task<string> GetAuthToken() => throw new NotSupportedException();
    public string GetClientId() => throw new NotSupportedException();
    public Task<int> GetEnvironment() => throw new NotSupportedException();
    public Task<string> GetAuthTicket() => throw new NotSupportedException();
    public Task<string> GetAuthTicket(string domain) => throw new NotSupportedException();
    public bool IsAuthenticated() => throw new NotSupportedException();
    public void Update() => throw new NotSupportedException();
    public void CancelAuthentication() => throw new NotSupportedException();
}

class ExampleUserRelations : IUserRelationsAPI
{
    /// <summary>
    /// The JSON uses User's own field names and ReadBareJSON writes them directly, so private or
    /// readonly fields need no setters; the platform goes in as the enum's name, e.g. Steam when no
    /// Unity build symbol is defined.
    /// </summary>
    public User GetUser(UserID userID) => new JObject
    {
        ["userID"] = new JObject { ["value"] = userID.Value },
        ["displayName"] = Environment.UserName,
        ["platform"] = PALSettings.GetCurrentPlatform().ToString()
    }.ToString().ReadBareJSON<User>();

    public List<UserID> GetFriendsList() => throw new NotSupportedException();
    public int GetFriendCount() => throw new NotSupportedException();
    public UserID GetFriendByIndex(int i) => throw new NotSupportedException();
    public string GetFriendPersonaName(UserID userID) => throw new NotSupportedException();
    public int GetMediumFriendAvatar(UserID userID) => throw new NotSupportedException();
    public bool GetImageSize(int friendAvatar, out uint imageWidth, out uint imageHeight) => throw new NotSupportedException();
    public bool GetImageRGBA(int friendAvatar, byte[] data, int size) => throw new NotSupportedException();
    public UnityEngine.Sprite GetUserAvatar(UserID userID) => throw new NotSupportedException();
    public void SetRichPresence(string key, string value) => throw new NotSupportedException();
    public void ClearRichPresence() => throw new NotSupportedException();
    public void UpdateRichGroupStatus(string groupName, int groupSize) => throw new NotSupportedException();
}
