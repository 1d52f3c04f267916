/*
 * Defines platform-neutral ID types, service interfaces and a static PAL facade through which the
 * game reaches them. Initialize<T> builds a new singleton holding the supplied services, spawns a
 * persistent GameObject carrying a T manager and initializes it, then starts platform
 * authentication, whose outcome completes the PAL.User task through userRelations.GetUser. Every
 * static accessor dereferences the current instance, so it throws NullReferenceException before
 * Initialize or after OnGameDestroy. OnGameDestroy lets game save and matchmaking clean up, then
 * drops the singleton.
 */
using System;
using System.Threading.Tasks;

namespace PlatformAbstractionLayer
{
    public delegate void LobbyInviteHandler(UserID userID, LobbyID lobbyID);
    public delegate void LobbyEnteredHandler(LobbyID lobbyID);
    public delegate void LobbyCreatedHandler(bool success, LobbyID lobbyID);
    public delegate void LobbyJoinRequestHandler(LobbyID lobbyID);

    /// <summary>
    /// UNKNOWN is listed first, so it is the enum's default (0) and what an unassigned Platform
    /// field holds.
    /// </summary>
    public enum Platform
    {
        UNKNOWN,
        STEAM,
        STEAM_DECK,
        XBOX,
        PLAYSTATION,
        DUMMY
    }

    /// <summary>
    /// Lobby identifier compared by its wrapped string with ordinal, case-sensitive equality;
    /// default(LobbyID) wraps null, hashes to 0 and its ToString returns null.
    /// </summary>
    public struct LobbyID
    {
        private readonly string value;

        public LobbyID(string value) => this.value = value;
        public readonly string Value => value;

        /// <summary>
        /// string.Equals is null-safe, so two default IDs compare equal, and a default ID against
        /// one wrapping "abc" gives false rather than throwing.
        /// </summary>
        public static bool operator ==(LobbyID left, LobbyID right) => string.Equals(left.value, right.value);
        public static bool operator !=(LobbyID left, LobbyID right) => !(left == right);
        /// <summary>
        /// Only boxed LobbyIDs can match, so new LobbyID("abc").Equals("abc") is false.
        /// </summary>
        public override bool Equals(object obj) => obj is LobbyID other && this == other;
        public override int GetHashCode() => value != null ? value.GetHashCode() : 0;
        public override string ToString() => value;
    }

    public class User
    {
        private readonly UserID userID;
        private readonly string displayName;
        private readonly string platform;

        public UserID UserID => userID;
        public string DisplayName => displayName;
        public string Platform => platform;
    }

    /// <summary>
    /// Uses the same string-wrapping equality as LobbyID.
    /// </summary>
    public struct UserID
    {
        private readonly string value;

        /// <summary>
        /// Invalid is default(UserID), whose value is null, so new UserID(null) == UserID.Invalid
        /// is true.
        /// </summary>
        public static UserID Invalid => default(UserID);

        public UserID(string value) => this.value = value;
        public readonly string Value => value;

        public static bool operator ==(UserID left, UserID right) => string.Equals(left.value, right.value);
        public static bool operator !=(UserID left, UserID right) => !(left == right);
        public override bool Equals(object obj) => obj is UserID other && this == other;
        public override int GetHashCode() => value != null ? value.GetHashCode() : 0;
        public override string ToString() => value;
    }

    public class PAL
    {
        /// <summary>
        /// Current singleton that every static accessor reads; replaced by Initialize and cleared
        /// by OnGameDestroy.
        /// </summary>
        private static PAL instance;

        private IAchievementsAPI achievements;
        private IAuthenticationAPI authentication;
        private IDLCAPI dlcs;
        private IGameSaveAPI gameSave;
        private IGameTransitionHandler gameTransitions;
        private IMatchmakingHandler matchmaking;
        private PALManager manager;
        private IPlatformAPI platformAPI;
        private IPlatformUIHandler platformUI;
        private IPrivilegeAPI privileges;
        private IUserRelationsAPI userRelations;

        /// <summary>
        /// Created fresh by each Initialize and completed by that call's authentication
        /// continuation.
        /// </summary>
        private TaskCompletionSource<User> authUserSource;

        public static IAchievementsAPI Achievements => instance.achievements;
        public static IAuthenticationAPI Authentication => instance.authentication;
        public static IDLCAPI DLC => instance.dlcs;
        public static IGameSaveAPI GameSave => instance.gameSave;
        public static IGameTransitionHandler GameTransitions => instance.gameTransitions;
        public static PALManager Manager => instance.manager;
        public static IMatchmakingHandler Matchmaking => instance.matchmaking;
        public static IPlatformAPI Platform => instance.platformAPI;
        public static IPlatformUIHandler PlatformUI => instance.platformUI;
        public static IPrivilegeAPI Privileges => instance.privileges;
        public static IUserRelationsAPI UserRelations => instance.userRelations;
        /// <summary>
        /// Reads the instance at access time, so a Task obtained before a later Initialize belongs
        /// to the earlier instance.
        /// </summary>
        public static Task<User> User => instance.authUserSource.Task;

        /// <summary>
        /// A previous instance is replaced without its services' OnDestroy being called.
        /// </summary>
        public static void Initialize<T>(
            IAchievementsAPI achievements, 
            IAuthenticationAPI authentication, 
            IDLCAPI dlcs, 
            IGameSaveAPI gameSave,
            IGameTransitionHandler gameTransitions, 
            IMatchmakingHandler matchmaking, 
            IPlatformAPI platformAPI,
            IPlatformUIHandler platformUI, 
            IPrivilegeAPI privileges, 
            IUserRelationsAPI userRelations) where T : PALManager
        {
            // The singleton is published before the manager exists, so the manager's Initialize
            // can already use the service accessors, while T's Awake still sees PAL.Manager as
            // null.
            instance = new PAL
            {
                achievements = achievements,
                authentication = authentication,
                dlcs = dlcs,
                gameSave = gameSave,
                gameTransitions = gameTransitions,
                matchmaking = matchmaking,
                platformAPI = platformAPI,
                platformUI = platformUI,
                privileges = privileges,
                userRelations = userRelations,
                authUserSource = new TaskCompletionSource<User>()
            };

            // The object takes T's name (a FooManager subclass gives a GameObject named
            // FooManager), and DontDestroyOnLoad keeps it and its Update running across scene
            // loads.
            var managerObject = new UnityEngine.GameObject(typeof(T).Name);
            UnityEngine.Object.DontDestroyOnLoad(managerObject);
            instance.manager = managerObject.AddComponent<T>();
            // Called after AddComponent, so it runs after T's Awake and OnEnable, which Unity
            // invokes during AddComponent on an active object.
            instance.manager.Initialize();

            // The continuation runs on a thread-pool thread rather than Unity's main thread, so
            // GetUser must not call Unity APIs that require the main thread. It completes the
            // instance it was started for, even after a later Initialize or OnGameDestroy.
            var pal = instance;
            // The task is not awaited, so Initialize returns while authentication is pending;
            // callers await PAL.User instead.
            authentication.AuthenticateToPlatform().ContinueWith(t =>
            {
                // Each outcome is forwarded with a TrySet call, so PAL.User always ends up
                // faulted, canceled or holding the looked-up user; a failed lookup faults it too.
                if (t.IsFaulted)
                    pal.authUserSource.TrySetException(t.Exception);
                else if (t.IsCanceled)
                    pal.authUserSource.TrySetCanceled();
                else
                {
                    try
                    {
                        // This branch runs only after the task ran to completion, so t.Result
                        // returns the UserID without blocking or throwing.
                        pal.authUserSource.TrySetResult(pal.userRelations.GetUser(t.Result));
                    }
                    catch (Exception e)
                    {
                        pal.authUserSource.TrySetException(e);
                    }
                }
            });
        }

        /// <summary>
        /// Repeat calls do nothing, because after the first one instance is null.
        /// </summary>
        public static void OnGameDestroy()
        {
            if (instance == null)
                return;

            // Null-conditional calls skip services passed as null; game save is torn down before
            // matchmaking, and the manager GameObject is left in place.
            instance.gameSave?.OnDestroy();
            instance.matchmaking?.OnDestroy();
            // From here every static accessor throws until Initialize runs again.
            instance = null;
        }
    }

    /// <summary>
    /// Carries an error flag plus byte and text payload fields; which payload is filled is up to
    /// the implementation.
    /// </summary>
    public struct GameSaveResult
    {
        public bool isError;
        public byte[] bytes;
        public string text;
    }

    public interface IAchievementsAPI
    {
        bool IsAchievementComplete(string id);
        void MarkAchievementComplete(string id);
        void ValidateIsComplete(string id);
        void ClearAchievement(string id);
        void ResetAchievements();
        int GetAchievementProgressLimits(string id);
        int GetAchievementProgress(string id);
        void SetAchievementProgress(string id, int progress);
        void ValidateAchievementProgress(UserID userID, int progress);
        void StoreStats();
        bool StatHasMismatch(string id);
        void RemoveMismatchStat(string id);
    }

    public interface IAuthenticationAPI
    {
        /// <summary>
        /// PAL.Initialize starts this, and the UserID it yields is passed to
        /// IUserRelationsAPI.GetUser to produce PAL.User.
        /// </summary>
        Task<UserID> AuthenticateToPlatform();
        Task<UserID> WaitForAuthenticateToPlatform();
        Task<string> GetAuthToken();
        string GetClientId();
        Task<int> GetEnvironment();
        Task<string> GetAuthTicket();
        Task<string> GetAuthTicket(string domain);
        bool IsAuthenticated();
        void Update();
        void CancelAuthentication();
    }

    public interface IDLCAPI
    {
        bool HasDLC(uint id);
    }

    /// <summary>
    /// Operations return IEnumerators that callers drive, for example with StartCoroutine, and
    /// results arrive through the callback; PAL.OnGameDestroy calls OnDestroy.
    /// </summary>
    public interface IGameSaveAPI
    {
        void OnDestroy();
        System.Collections.IEnumerator ReadBytes(string filename, Action<GameSaveResult> resultCallback);
        System.Collections.IEnumerator ReadText(string filename, Action<GameSaveResult> resultCallback);
        System.Collections.IEnumerator WriteBytes(string filename, byte[] bytes, Action<GameSaveResult> resultCallback);
        System.Collections.IEnumerator WriteText(string filename, string text, Action<GameSaveResult> resultCallback);
        System.Collections.IEnumerator Exists(string filename, Action<bool> resultCallback);
    }

    public interface IGameTransitionHandler
    {
        void AddOnSuspendListener();
        void RemoveOnSuspendListener();
    }

    public interface IMatchmakingHandler
    {
        event LobbyInviteHandler OnLobbyInvite;
        event LobbyEnteredHandler OnLobbyEntered;
        event LobbyCreatedHandler OnLobbyCreated;
        event LobbyJoinRequestHandler OnRequestJoinLobby;

        LobbyID CurrentLobbyID { get; }
        Task<bool> CreateLobby();
        void InviteUserToCurrentLobby(UserID userID);
        void LeaveCurrentLobby();
        UserID GetLobbyOwner(LobbyID lobbyID);
        string[] GetLobbyList();
        string GetLobbyData(LobbyID lobbyID, string key);
        void SetLobbyData(LobbyID lobbyID, string platformRegionCode, string photonRegionCode);
        string CreateJoinCode();
        void IsJoiningLobby();
        void CanJoinLobby();
        void OnLobbyUpdated(System.Collections.Generic.List<User> players, int maxPlayers, bool isHost);
        bool IsUserLobbyOwner(LobbyID lobbyID, UserID userID);
        System.Collections.Generic.List<UserID> GetCurrentLobbyMembers();
        /// <summary>
        /// PAL.OnGameDestroy calls this right after the game-save service's OnDestroy.
        /// </summary>
        void OnDestroy();
    }

    public interface IPlatformAPI
    {
        string PlatformName { get; }
        Platform GetPlatform();
        bool ShowCursor();
        bool IsPlatformInitialized();
        bool IsPlatformRunning();
        bool IsHandheldDevice();
        bool IsInAlternativeFullscreen();
    }

    public interface IPlatformUIHandler
    {
        void Open();
        void InviteFriend(LobbyID lobbyID);
        void OpenVirtualKeyboard(int inputMode, int lineMode, string description, uint unCharMax, string existingText);
        string GetInputText(uint textLength);
        uint GetInputTextLength();
    }

    public interface IPrivilegeAPI
    {
        void CheckPrivileges();
    }

    public interface IUserRelationsAPI
    {
        System.Collections.Generic.List<UserID> GetFriendsList();
        int GetFriendCount();
        UserID GetFriendByIndex(int i);
        string GetFriendPersonaName(UserID userID);
        int GetMediumFriendAvatar(UserID userID);
        bool GetImageSize(int friendAvatar, out uint imageWidth, out uint imageHeight);
        bool GetImageRGBA(int friendAvatar, byte[] data, int size);
        UnityEngine.Sprite GetUserAvatar(UserID userID);
        /// <summary>
        /// PAL.Initialize also calls this from its authentication continuation, where an exception
        /// faults PAL.User.
        /// </summary>
        User GetUser(UserID userID);
        void SetRichPresence(string key, string value);
        void ClearRichPresence();
        void UpdateRichGroupStatus(string groupName, int groupSize);
    }
}
