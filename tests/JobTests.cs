using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// One test a job of the plan, each driven through the player as a viewer would.
/// </summary>
public class JobTests
{
    /// <summary>
    /// Poster paths the video tests gaze at: the button of POSTER_360 is expected to put
    /// videos/ocean-dive-360.mp4 on the sphere, and the button of POSTER_FLAT to put
    /// videos/city-at-night.mp4 on the TV.
    /// </summary>
    private const string POSTER_360 = "HallScene/Hall/Posters/1";
    private const string POSTER_FLAT = "HallScene/Hall/Posters/5";

    [Fact]
    public void StartWithoutSessionShowsLogin()
    {
        // The run starts with a fresh preferences file and therefore no session, so the first show
        // must have the login canvas up and nothing from the hall.
        var show = Play.Run("wait 3\nshow\n");

        Assert.Contains("LoginScene/_login [Canvas, CanvasGroup, ControllerLogin] renderMode=ScreenSpaceOverlay alpha=1 interactable=True", show);
        Assert.DoesNotContain("HallScene", show);
    }

    [Fact]
    public void SignInShowsErrorsThenEntersHall()
    {
        var email = Play.NewAccount();
        // Four shows. The first clicks login with both fields empty, the second has the email but
        // no password, the third a wrong password, and the fourth the right password with
        // keep-logged toggled. The error text after each click tells which check stopped it.
        var shows = Play.Shows(Play.Run(
            "wait 3\nclick LoginScene/_login/_login\nshow\n" +
            "type LoginScene/_login/_user " + email + "\nclick LoginScene/_login/_login\nshow\n" +
            "type LoginScene/_login/_password wrong\nclick LoginScene/_login/_login\nshow\n" +
            "type LoginScene/_login/_password " + Play.PASSWORD + "\ntoggle LoginScene/_login/_keepLogged\nclick LoginScene/_login/_login\nwait 4\nshow\n"));

        Assert.Contains("LoginScene/_login/_error [Text] text=\"Invalid CEEKER ID or Email\"", shows[0]);
        Assert.Contains("LoginScene/_login/_error [Text] text=\"Invalid Password\"", shows[1]);
        Assert.Contains("LoginScene/_login/_error [Text] text=\"Wrong email or password\"", shows[2]);
        // After a rejected sign-in the login canvas must be back at alpha 1 and interactable, or
        // the viewer could not try again.
        Assert.Contains("LoginScene/_login [Canvas, CanvasGroup, ControllerLogin] renderMode=ScreenSpaceOverlay alpha=1 interactable=True", shows[2]);
        Assert.Contains("HallScene [ControllerHallScene]", shows[3]);
    }

    [Fact]
    public void SignUpChecksEachFieldThenMakesTheAccount()
    {
        var email = Play.NewEmail();
        const string FORM = "LoginScene/_newUser/";
        // Five shows. The first has a bad email, the second a good email with the ID still empty,
        // and the third mismatched passwords with the female button clicked. The fourth is the
        // correct form, which returns to login. The fifth is a second sign-up with the same email,
        // which the server must refuse.
        var script = "wait 3\nclick LoginScene/_login/_signUp\nwait 1.2\n" +
            "type " + FORM + "_email not-an-email\nclick " + FORM + "_signUp\nshow\n" +
            "type " + FORM + "_email " + email + "\nclick " + FORM + "_signUp\nshow\n" +
            "type " + FORM + "_userID ann\ntype " + FORM + "_password " + Play.PASSWORD + "\ntype " + FORM + "_confirmPassword other\n" +
            "click " + FORM + "_selectFemaleButton\nclick " + FORM + "_signUp\nshow\n" +
            "type " + FORM + "_confirmPassword " + Play.PASSWORD + "\nclick " + FORM + "_signUp\nwait 1.2\nshow\n" +
            "click LoginScene/_login/_signUp\nwait 1.2\n" +
            "type " + FORM + "_email " + email + "\ntype " + FORM + "_userID ann\ntype " + FORM + "_password x\ntype " + FORM + "_confirmPassword x\n" +
            "click " + FORM + "_signUp\nwait 0.1\nshow\n";
        var shows = Play.Shows(Play.Run(script));

        Assert.Contains(FORM + "_error [Text] text=\"Invalid email\"", shows[0]);
        Assert.Contains(FORM + "_error [Text] text=\"Invalid CEEKER ID\"", shows[1]);
        Assert.Contains(FORM + "_error [Text] text=\"Please confirm password\"", shows[2]);
        // The gender choice is checked in the same show as the password error: the female model is
        // present and the male one absent.
        Assert.Contains(FORM + "_femaleGameObject", shows[2]);
        Assert.DoesNotContain(FORM + "_maleGameObject", shows[2]);
        Assert.Contains("LoginScene/_login [", shows[3]);
        Assert.DoesNotContain(FORM, shows[3]);
        Assert.Contains(FORM + "_error [Text] text=\"This email is already registered\"", shows[4]);
        // A separate run signs in with the email made above, which proves the fourth sign-up
        // really created the account on the server.
        Assert.Contains("HallScene [", Play.Run(Play.SignIn(email) + "show\n"));
    }

    [Fact]
    public void ForgotPasswordChecksTheEmailThenReturnsToLogin()
    {
        var email = Play.NewAccount();
        const string FORM = "LoginScene/_resetPassword/";
        // Four shows: an empty email, then an unknown one, then the email of a real account, and
        // last the _ok button of the done panel, which must lead back to the login form.
        var shows = Play.Shows(Play.Run(
            "wait 3\nclick LoginScene/_login/_forgotPassword\nwait 1.2\nclick " + FORM + "_reset\nshow\n" +
            "type " + FORM + "_email nobody@example.com\nclick " + FORM + "_reset\nwait 0.1\nshow\n" +
            "type " + FORM + "_email " + email + "\nclick " + FORM + "_reset\nwait 1.2\nshow\n" +
            "click LoginScene/_resetDone/_ok\nwait 1.2\nshow\n"));

        Assert.Contains(FORM + "_error [Text] text=\"Invalid email\"", shows[0]);
        Assert.Contains(FORM + "_error [Text] text=\"No account with this email\"", shows[1]);
        Assert.Contains("LoginScene/_resetDone/_ok [Button]", shows[2]);
        Assert.DoesNotContain(FORM, shows[2]);
        Assert.Contains("LoginScene/_login/_login [Button]", shows[3]);
    }

    [Fact]
    public void SocialLoginEntersHallOrLeavesTheCanvasUsable()
    {
        // Run sets FB_USER_ID to the given id or removes it when none is given. With "1001" the
        // run must reach the hall. Without it, the login canvas must stay visible and
        // interactable.
        const string SCRIPT = "wait 3\nclick LoginScene/_login/_faceboook\nwait 4\nshow\n";

        Assert.Contains("HallScene [ControllerHallScene]", Play.Run(SCRIPT, fbUserId: "1001"));
        var cancelled = Play.Run(SCRIPT);
        Assert.DoesNotContain("HallScene", cancelled);
        Assert.Contains("LoginScene/_login [Canvas, CanvasGroup, ControllerLogin] renderMode=ScreenSpaceOverlay alpha=1 interactable=True", cancelled);
    }

    [Fact]
    public void TermsOpenThePage()
    {
        var output = Play.Run("wait 3\nclick LoginScene/_login/_signUp\nwait 1.2\nclick LoginScene/_newUser/_showTerms\n");

        // The stub OpenURL only prints "Opening" and the URL, so matching that line is how the
        // test sees the terms page being opened.
        Assert.Matches("Opening https://\\S+/terms", output);
    }

    [Fact]
    public void KeptSessionDecidesWhereTheNextStartGoes()
    {
        // Three preferences files. The first is left by a sign-in that keeps the session, the
        // second by one that does not, and the third is written by hand with a Cookie no sign-in
        // produced.
        var email = Play.NewAccount();
        var kept = Play.NewPrefsFile();
        var notKept = Play.NewPrefsFile();
        var unknown = Play.NewPrefsFile();
        File.WriteAllText(unknown, "{\"Cookie\":\"session=ended\"}");
        Play.Run(Play.SignIn(email), kept);
        Play.Run(Play.SignIn(email, keepLogged: false), notKept);

        Assert.Contains("HallScene [ControllerHallScene]", Play.Run("wait 4\nshow\n", kept));
        Assert.Contains("LoginScene [ControllerLoginScene]", Play.Run("wait 4\nshow\n", notKept));
        // With the hand-written cookie the app must be in the hall by 2.5 seconds and back at the
        // login scene 3 seconds later.
        var restarted = Play.Shows(Play.Run("wait 2.5\nshow\nwait 3\nshow\n", unknown));
        Assert.Contains("HallScene [ControllerHallScene]", restarted[0]);
        Assert.Contains("LoginScene [ControllerLoginScene]", restarted[1]);
    }

    [Fact]
    public void HallFillsThePostersAndStartsTheRoom()
    {
        // Poster 9 is expected to show gallery.png and, after 1.2 seconds of gaze, to have no
        // _button child, unlike the video posters whose buttons other tests gaze at.
        var output = Play.Run(Play.SignIn(Play.NewAccount()) + "gaze HallScene/Hall/Posters/9\nwait 1.2\nshow\n");
        var show = Play.Shows(output).Last();

        // Shows strips the "VR mode " prefix, so a dump starting with "on" means VR mode was on.
        Assert.StartsWith("on", show);
        Assert.Contains(POSTER_360 + " [MeshRenderer, ViewPoster] texture=ocean.png", show);
        Assert.Contains("HallScene/Hall/Posters/9 [MeshRenderer, ViewPoster] texture=gallery.png", show);
        Assert.DoesNotContain("HallScene/Hall/Posters/9/_button", show);
        Assert.Contains("HallScene/Hall/Posters/14 [MeshRenderer, ViewPoster] texture=_defaultPoster", show);
        // Split gives one more piece than there are matches, so this asserts exactly 8 animators
        // with Play=True.
        Assert.Equal(8, show.Split("[Animator] Play=True").Length - 1);
        Assert.Contains("Reflection probe rendered: ReflectionProbe", output);
        Assert.Contains("HallScene/Hall/Screen1 [MeshRenderer] texture=" + Play.AD, show);
        Assert.Contains("Gaze/_gazeInputModule [GazeInputModule]\n", show);
        Assert.Contains("Menu [ControllerMenu]", show);
    }

    [Fact]
    public void SphericalVideoHidesTheHallUntilItEnds()
    {
        // The script gazes at the poster and, after 1.1 seconds, at its button, then waits 3.5
        // seconds and holds the trigger for 0.5 seconds during the video before the first show.
        // Then it waits 10 more seconds, the stub's clip length, and shows again.
        var shows = Play.Shows(Play.Run(Play.SignIn(Play.NewAccount()) +
            "gaze " + POSTER_360 + "\nwait 1.1\ngaze " + POSTER_360 + "/_button\nwait 3.5\npress\nwait 0.5\nrelease\nshow\nwait 10\nshow\n"));

        Assert.DoesNotContain("HallScene/Hall [", shows[0]);
        Assert.Contains("HallScene/Sphere [MeshRenderer, ControllerSphericalVideo] texture=videos/ocean-dive-360.mp4", shows[0]);
        Assert.Contains("Menu/_stop [ViewTrigerButton]", shows[0]);
        // The camera line ends right after its components, with no position. The walk test expects
        // position=(0, 0, 2.04), so holding the trigger during the video must not move the camera.
        Assert.Contains("Camera [Camera, ControllerCamera]\n", shows[0]);
        Assert.Contains("HallScene/Hall [", shows[1]);
        Assert.Contains("HallScene/Sphere [MeshRenderer, ControllerSphericalVideo] position=(0, -100, 0)", shows[1]);
        Assert.Contains("HallScene/Hall/Screen1 [MeshRenderer] texture=" + Play.AD, shows[1]);
        Assert.DoesNotContain("Menu/_stop", shows[1]);

        // Poster 14 has no content and keeps _defaultPoster, so its video is expected to fail to
        // open.
        var broken = Play.Run(Play.SignIn(Play.NewAccount()) +
            "gaze HallScene/Hall/Posters/14\nwait 1.1\ngaze HallScene/Hall/Posters/14/_button\nwait 3.5\nshow\n");
        // "(off)" marks a disabled component, as GazeFuse(off) does in the VR test. So the fade
        // renderer must be off again, and the gaze module enabled.
        Assert.Contains("FadeEffect [MeshRenderer(off), ControllerFadeEffect]", broken);
        Assert.Contains("Gaze/_gazeInputModule [GazeInputModule]\n", broken);
    }

    [Fact]
    public void FlatVideoPlaysOnTheTvUntilItEnds()
    {
        // The first show comes 2.5 seconds after the button, while the clip plays. The second
        // comes 10 seconds later, past the stub's 10-second clip, when the TV must be back to its
        // own texture with _Transparent=0.
        var shows = Play.Shows(Play.Run(Play.SignIn(Play.NewAccount()) +
            "gaze " + POSTER_FLAT + "\nwait 1.1\ngaze " + POSTER_FLAT + "/_button\nwait 2.5\nshow\nwait 10\nshow\n"));

        Assert.Contains("HallScene/Hall/Tv [MeshRenderer, ControllerTv] texture=videos/city-at-night.mp4 _Transparent=1", shows[0]);
        Assert.Contains("HallScene/Hall/Tv [MeshRenderer, ControllerTv] texture=tv _Transparent=0", shows[1]);
        Assert.Contains("HallScene/Hall/Screen1 [MeshRenderer] texture=" + Play.AD, shows[1]);
    }

    [Fact]
    public void MenuStopEndsTheVideoButNotTheAd()
    {
        // The first gaze at Menu/_stop comes before any video. The second comes during the 360
        // video, 3.5 seconds after its button, and the show 4.5 seconds after that, about 8
        // seconds into the video. That is before the 10-second clip could end on its own, so only
        // the stop can have brought the hall back.
        var output = Play.Run(Play.SignIn(Play.NewAccount()) +
            "gaze Menu/_stop\ngaze " + POSTER_360 + "\nwait 1.1\ngaze " + POSTER_360 + "/_button\nwait 3.5\n" +
            "gaze Menu/_stop\nwait 4.5\nshow\n");
        var show = Play.Shows(output).Last();

        // Before any video the stop button is not active, so the first gaze must be refused.
        Assert.Contains("Can't: no active Transform at Menu/_stop", output);
        Assert.Contains("HallScene/Hall [", show);
        Assert.Contains("HallScene/Hall/Screen1 [MeshRenderer] texture=" + Play.AD, show);
    }

    [Fact]
    public void SignOutEndsTheSession()
    {
        var prefs = Play.NewPrefsFile();
        var show = Play.Run(Play.SignIn(Play.NewAccount()) + "gaze Menu/_signOut\nwait 4.5\nshow\n", prefs);

        Assert.Contains("LoginScene [ControllerLoginScene]", show);
        // The raw preferences file is read, so the Cookie key itself must be gone, not just its
        // value emptied.
        Assert.DoesNotContain("Cookie", File.ReadAllText(prefs));
    }

    [Fact]
    public void VrSwitchTurnsVrModeOffAndOn()
    {
        // Each click on the switch flips VR mode: the first show must read off, the second on
        // again.
        var shows = Play.Shows(Play.Run(Play.SignIn(Play.NewAccount()) + "click VRSwitch/_switch\nshow\nclick VRSwitch/_switch\nshow\n"));

        Assert.StartsWith("off", shows[0]);
        Assert.StartsWith("on", shows[1]);
    }

    [Fact]
    public void LightSwitchesDimAndRestoreTheHall()
    {
        var shows = Play.Shows(Play.Run(Play.SignIn(Play.NewAccount()) +
            "gaze HallScene/Hall/LightsDown\nwait 2\nshow\ngaze HallScene/Hall/LightsUp\nwait 2\nshow\n"));

        // Exactly three lines with _Brightness=0.3 after LightsDown, and three with _Brightness=1
        // after LightsUp; Split again counts matches plus one.
        Assert.Equal(3, shows[0].Split("_Brightness=0.3\n").Length - 1);
        Assert.Equal(3, shows[1].Split("_Brightness=1\n").Length - 1);
    }

    [Fact]
    public void HoldingTheTriggerWalksOnlyInTheHall()
    {
        // The trigger is held for 1 second on the login scene and again for 1 second in the hall.
        // The camera must end at z 2.04, the move expected from the hall hold alone.
        var show = Play.Run("wait 3\npress\nwait 1\nrelease\n" + Play.SignIn(Play.NewAccount()) + "press\nwait 1\nrelease\nshow\n");

        Assert.Contains("Camera [Camera, ControllerCamera] position=(0, 0, 2.04)", show);
    }

    [Fact]
    public void VrLoginUsesItsOwnGazeUntilTheSceneChanges()
    {
        // "--vr" goes to Player.Main as its argument.
        var shows = Play.Shows(Play.Run("wait 3\nshow\n" + Play.SignIn(Play.NewAccount()) + "show\n", null, null, "--vr"));

        // In VR the login canvas is a world-space one placed at (0, 14, 1100). The login scene
        // uses its own gaze event system, without the shared gaze module or the menu.
        Assert.Contains("LoginScene/_login [Canvas, CanvasGroup, ControllerLogin] position=(0, 14, 1100) renderMode=WorldSpace", shows[0]);
        Assert.DoesNotContain("Gaze/_gazeInputModule", shows[0]);
        Assert.DoesNotContain("Menu [", shows[0]);
        Assert.Contains("LoginScene/vrLoginSceneEventSystem [GazeInputModule]", shows[0]);
        Assert.Contains("Gaze/_reticle/_loadingImage [Image, GazeFuse]", shows[0]);
        Assert.Contains("HallScene [", shows[1]);
        Assert.Contains("Gaze/_gazeInputModule [GazeInputModule]\n", shows[1]);
        Assert.Contains("Menu [ControllerMenu]", shows[1]);
        // Once in the hall the shared gaze module and the menu appear, and the fuse image's
        // GazeFuse is disabled.
        Assert.Contains("Gaze/_reticle/_loadingImage [Image, GazeFuse(off)]", shows[1]);
    }

    [Fact]
    public void ClosingReleasesThePlayerAndResetsTheBrightness()
    {
        // The script ends with the lights down and nothing after it.
        var output = Play.Run(Play.SignIn(Play.NewAccount()) + "gaze HallScene/Hall/LightsDown\nwait 2\n");

        // When Player.Main returns, the media player release must be the last thing printed.
        Assert.EndsWith("Media player released\n", output);
        // All brightness materials must be back at 1, though the script left them dimmed.
        Assert.All(Resources.LoadAll<Material>("BirghtnessMaterials"), m => Assert.Equal(1f, m.GetFloat("_Brightness")));
    }
}
