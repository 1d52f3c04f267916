/*
 * Tests PAL's static entry points against NSubstitute fakes. Initialize must keep each service as
 * given, set up the manager and only then start sign-in; PAL.User must follow sign-in with a user
 * lookup and pass on its failures. OnGameDestroy must shut down save and matchmaking just once,
 * and user and lobby IDs must compare by exact text. The shared calls list records callback order,
 * so the test that checks it clears it first.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using NSubstitute;
using NSubstitute.ExceptionExtensions;
using PlatformAbstractionLayer;
using Xunit;

// PAL keeps its services in static state.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class PALTests
{
    /// <summary>
    /// Filled by TestManager.Initialize and the AuthenticateToPlatform fake, so the order of the
    /// two can be asserted.
    /// </summary>
    static readonly List<string> calls = new List<string>();

    class TestManager : PALManager
    {
        public override void Initialize() => calls.Add("Initialize");
    }

    /// <summary>
    /// Services a test doesn't need stay null.
    /// </summary>
    static void InitializeWith(IAuthenticationAPI authentication, IUserRelationsAPI userRelations = null,
        IGameSaveAPI gameSave = null, IMatchmakingHandler matchmaking = null) =>
        PAL.Initialize<TestManager>(null, authentication, null, gameSave, null, matchmaking, null, null, null, userRelations);

    static IAuthenticationAPI SignIn(Task<UserID> result)
    {
        var authentication = Substitute.For<IAuthenticationAPI>();
        // Records the call when it happens and hands back the given task, so each test chooses
        // whether sign-in succeeds, fails, is cancelled or never ends.
        authentication.AuthenticateToPlatform().Returns(_ => { calls.Add("AuthenticateToPlatform"); return result; });
        return authentication;
    }

    [Fact]
    public void InitializeKeepsEachServiceAndSetsUpTheManagerBeforeSignIn()
    {
        calls.Clear();
        var achievements = Substitute.For<IAchievementsAPI>();
        // A task that never completes keeps sign-in pending for the whole test.
        var authentication = SignIn(new TaskCompletionSource<UserID>().Task);
        var dlcs = Substitute.For<IDLCAPI>();
        var gameSave = Substitute.For<IGameSaveAPI>();
        var gameTransitions = Substitute.For<IGameTransitionHandler>();
        var matchmaking = Substitute.For<IMatchmakingHandler>();
        var platformAPI = Substitute.For<IPlatformAPI>();
        var platformUI = Substitute.For<IPlatformUIHandler>();
        var privileges = Substitute.For<IPrivilegeAPI>();
        var userRelations = Substitute.For<IUserRelationsAPI>();

        PAL.Initialize<TestManager>(achievements, authentication, dlcs, gameSave, gameTransitions, matchmaking,
            platformAPI, platformUI, privileges, userRelations);

        Assert.Same(achievements, PAL.Achievements);
        Assert.Same(authentication, PAL.Authentication);
        Assert.Same(dlcs, PAL.DLC);
        Assert.Same(gameSave, PAL.GameSave);
        Assert.Same(gameTransitions, PAL.GameTransitions);
        Assert.Same(matchmaking, PAL.Matchmaking);
        Assert.Same(platformAPI, PAL.Platform);
        Assert.Same(platformUI, PAL.PlatformUI);
        Assert.Same(privileges, PAL.Privileges);
        Assert.Same(userRelations, PAL.UserRelations);
        Assert.IsType<TestManager>(PAL.Manager);
        Assert.Equal(new[] { "Initialize", "AuthenticateToPlatform" }, calls);
    }

    [Fact]
    public async Task UserIsTheOneLookedUpForTheSignedInID()
    {
        var user = new User();
        var userRelations = Substitute.For<IUserRelationsAPI>();
        userRelations.GetUser(new UserID("player-1")).Returns(user);

        InitializeWith(SignIn(Task.FromResult(new UserID("player-1"))), userRelations);

        Assert.Same(user, await PAL.User);
    }

    [Fact]
    public async Task UserRethrowsAFailedOrCanceledSignInOrUserLookup()
    {
        var failure = new InvalidOperationException("sign-in failed");
        InitializeWith(SignIn(Task.FromException<UserID>(failure)));
        // A failed sign-in surfaces wrapped in an AggregateException whose inner exception is the
        // original one.
        var thrown = await Assert.ThrowsAsync<AggregateException>(() => PAL.User);
        Assert.Same(failure, thrown.InnerException);

        InitializeWith(SignIn(Task.FromCanceled<UserID>(new CancellationToken(true))));
        // A cancelled sign-in surfaces unwrapped, as TaskCanceledException.
        await Assert.ThrowsAsync<TaskCanceledException>(() => PAL.User);

        var userRelations = Substitute.For<IUserRelationsAPI>();
        userRelations.GetUser(Arg.Any<UserID>()).Throws(failure);
        InitializeWith(SignIn(Task.FromResult(new UserID("player-1"))), userRelations);
        // A failing lookup surfaces as the original exception; the five-second limit turns a
        // PAL.User that never completes into a TimeoutException instead of a hung test.
        Assert.Same(failure, await Assert.ThrowsAsync<InvalidOperationException>(() => PAL.User.WaitAsync(TimeSpan.FromSeconds(5))));
    }

    [Fact]
    public void OnGameDestroyShutsDownSaveAndMatchmakingOnce()
    {
        // Run before Initialize so that only the two calls after it count against these fakes.
        PAL.OnGameDestroy();
        var gameSave = Substitute.For<IGameSaveAPI>();
        var matchmaking = Substitute.For<IMatchmakingHandler>();
        InitializeWith(SignIn(new TaskCompletionSource<UserID>().Task), gameSave: gameSave, matchmaking: matchmaking);

        PAL.OnGameDestroy();
        PAL.OnGameDestroy();

        gameSave.Received(1).OnDestroy();
        matchmaking.Received(1).OnDestroy();
        // After shutdown the service is gone: reading GameSave throws NullReferenceException
        // instead of returning the old fake.
        Assert.Throws<NullReferenceException>(() => PAL.GameSave);
    }

    [Fact]
    public void PlatformIDsCompareByExactText()
    {
        // The default UserID equals UserID.Invalid but not an empty ID, so null and empty text
        // differ; letter case matters as well.
        AssertEquality(default, UserID.Invalid, true);
        AssertEquality(default, new UserID(""), false);
        AssertEquality(new UserID("abc"), new UserID("abc"), true);
        AssertEquality(new UserID("abc"), new UserID("ABC"), false);

        // LobbyID keeps the same rules, with a null value equal to the default.
        AssertEquality(default, new LobbyID(null), true);
        AssertEquality(default, new LobbyID(""), false);
        AssertEquality(new LobbyID("abc"), new LobbyID("abc"), true);
        AssertEquality(new LobbyID("abc"), new LobbyID("ABC"), false);
    }

    static void AssertEquality(UserID left, UserID right, bool equal) =>
        AssertAgree(left == right, left != right, left.Equals(right), left.GetHashCode() == right.GetHashCode(), equal);

    static void AssertEquality(LobbyID left, LobbyID right, bool equal) =>
        AssertAgree(left == right, left != right, left.Equals(right), left.GetHashCode() == right.GetHashCode(), equal);

    /// <summary>
    /// Every equality path must agree: ==, != and Equals match the expected result, and equal
    /// values must share a hash code; unequal ones may collide, so their hashes aren't checked.
    /// </summary>
    static void AssertAgree(bool equalOperator, bool notEqualOperator, bool equalsMethod, bool sameHash, bool equal)
    {
        Assert.Equal(equal, equalOperator);
        Assert.Equal(!equal, notEqualOperator);
        Assert.Equal(equal, equalsMethod);
        if (equal)
            Assert.True(sameHash);
    }
}
