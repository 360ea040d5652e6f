/*
 * Checks, outside the job scripts, the rules those scripts rest on: the event hub, the loading
 * animation, poster content types, a server answer that is not JSON, and the two scene guards.
 * Tests that build engine objects start with EngineHost.Reset. Coroutines are stepped
 * synchronously by RunToEnd instead of by frames.
 */
using System;
using System.Collections;
using System.Linq;
using Core;
using Managers;
using ServerCommunicationModels;
using SystemEnum;
using UnityEngine;
using Xunit;
using static GameControllers.HallScene.Posters.ViewPoster;

/// <summary>
/// The rules and error paths that the jobs rest on.
/// </summary>
public class RuleTests
{
    [Fact]
    public void EventListenersAreAddedRemovedAndCleared()
    {
        var events = new ManagerEvents();
        events.Init();
        int calls = 0;
        Action listener = () => calls++;

        events.AddListener<OnUpdate>(listener);
        events.Invoke<OnUpdate>();
        events.RemoveListener<OnUpdate>(listener);
        events.Invoke<OnUpdate>();
        events.AddListener<OnUpdate>(listener);
        events.ClearAllListeners<OnUpdate>();
        events.Invoke<OnUpdate>();

        // Only the first Invoke reaches the listener: the later Invokes follow its removal and the
        // clearing of all listeners, so the count stays at 1.
        Assert.Equal(1, calls);
    }

    [Fact]
    public void LoadingProcessRaisesTheRunningTotalUpToItsChildren()
    {
        EngineHost.Reset();
        var root = new GameObject("LoadingProcess");
        var animators = Enumerable.Range(0, 8).Select(i => new GameObject(i.ToString(), typeof(Animator))).ToList();
        animators.ForEach(a => a.transform.parent = root.transform);
        var loading = root.AddComponent<ControllerLoadingProcess>();
        loading.Init();
        Func<int> playing = () => animators.Count(a => a.GetComponent<Animator>().GetBool("Play"));

        // RiseRandom raises the number of playing children to the given total, never lowers it,
        // and stops at the 8 children: 3 gives 3, 2 keeps 3, 7 gives 7, 20 gives 8.
        loading.RiseRandom(3);
        Assert.Equal(3, playing());
        loading.RiseRandom(2);
        Assert.Equal(3, playing());
        loading.RiseRandom(7);
        Assert.Equal(7, playing());
        loading.RiseRandom(20);
        Assert.Equal(8, playing());
    }

    [Theory]
    [InlineData("2D", ContentType.VIDEO_2D)]
    [InlineData("360", ContentType.VIDEO_360)]
    [InlineData("image", ContentType.IMAGE)]
    public void PosterContentTypeFollowsTheVideoType(string videoType, ContentType expected)
    {
        Assert.Equal(expected, new PosterContent { videoType = videoType }.ContentType);
    }

    [Fact]
    public void AnswerThatIsNotJsonIsAnErrorAndClearsTheSession()
    {
        // Every request then fetches a thumbnail: PNG bytes, not JSON.
        Environment.SetEnvironmentVariable("SERVER_URL", Play.ServerUrl.Replace("mobile/", "thumbnails/ocean.png?"));
        Environment.SetEnvironmentVariable("PLAYER_PREFS", Play.NewPrefsFile());
        // The fresh preferences file starts with a kept cookie, so the test can see the failed
        // sign-in drop it.
        PlayerPrefs.SetString("Cookie", "session=kept");
        var server = new ManagerServerCommunication();
        server.Init();

        RunToEnd(server.SignIn("a@example.com", Play.PASSWORD, true));

        // The parse failure must both be reported as an error starting "Exception! " and leave no
        // session saved.
        Assert.StartsWith("Exception! ", server.Error);
        Assert.False(server.SessionSaved);
    }

    [Fact]
    public void SecondSceneLoadIsRefusedWhileOneRuns()
    {
        EngineHost.Reset();
        new GameObject("MainSystem").AddComponent<MainSystemBase>();
        // No frame runs between the two calls, so the first load is still in progress when the
        // second is asked for.
        GameSystem.Scenes.LoadScene(Scenes.LoginScene);

        Assert.Throws<FieldAccessException>(() => GameSystem.Scenes.LoadScene(Scenes.HallScene));
    }

    [Fact]
    public void SceneWithoutSceneControllerIsRefused()
    {
        EngineHost.Reset();
        var viewControllers = new ManagerViewControllers();
        viewControllers.Init();

        // The engine is empty after Reset, so no scene controller exists, and the refresh must
        // throw once its coroutine is driven.
        Assert.Throws<MissingComponentException>(() => RunToEnd(viewControllers.RefreshManager()));
    }

    /// <summary>
    /// Runs a coroutine to its end, depth first: a yielded IEnumerator is run fully before the
    /// outer one moves on. Any other yielded value, such as a wait, is skipped, so no game time
    /// passes.
    /// </summary>
    private static void RunToEnd(IEnumerator routine)
    {
        while (routine.MoveNext())
        {
            if (routine.Current is IEnumerator nested)
            {
                RunToEnd(nested);
            }
        }
    }
}
