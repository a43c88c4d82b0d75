/*
 * Runs the game scripts frame by frame on a test host and checks the nexus events (warning,
 * vortex, eclipse, laser, meteoroids), the camera's shake and pause layers, its radial blur and
 * video effects, and the background sky blend. BuildRun builds a nexus scene and stores handles to
 * its objects in the fields, and Watch turns the animators' trigger lists into a timeline of time
 * and "Name Trigger" entries. Tests that check a single event cancel the scheduled LaunchNextEvent
 * invoke and then start that event's coroutine by name. The game-over test builds a fresh scene
 * after each Restart, so BuildRun overwrites the fields every time.
 */
using System.Collections.Generic;
using UnityEngine;
using XInputDotNetPure;
using Xunit;

// Nexus events, meteoroids, the camera and the background.
public class NexusCameraTests : GameTest
{
    private GameplayManagerScript _run;
    private NexusEventsManagerScript _nexus;
    private CameraManagerScript _camera;
    private Animator _vortex, _warning, _laser, _eclipse;
    /// <summary>
    /// Both lists are filled in build order, so _targets[i] is the target animator of
    /// _meteoroids[i].
    /// </summary>
    private List<MeteoroidScript> _meteoroids = new List<MeteoroidScript>();
    private List<Animator> _targets = new List<Animator>();
    /// <summary>
    /// Only the ships for the chosen game type are assigned; the others keep their earlier value,
    /// which is null in a fresh test.
    /// </summary>
    private PlayerShipControlScript _solo, _one, _two, _fusion;

    // A nexus run scene with the objects the scripts look up: the band limits (-5 to 5), the ships,
    // the sound, the camera with its scroller and the nexus events with their animators.
    private void BuildRun(GameplayManagerScript.Current_Game_Type type, int meteoroidCount, bool withParameters = false)
    {
        // Clearing first stops a second BuildRun in the same test from passing the previous
        // scene's meteoroids to the nexus manager, or from watching their targets.
        _meteoroids.Clear();
        _targets.Clear();
        Host.Build(() =>
        {
            // The limits sit at y 5 and -5, so the middle of the band is y 0.
            Transform up = new GameObject("LimitUp").transform;
            up.position = new Vector3(0, 5, 0);
            Transform down = new GameObject("LimitDown").transform;
            down.position = new Vector3(0, -5, 0);
            // The clip is one second of mono sound, 44100 samples at 44100 Hz.
            SoundManagerScript sound = Make<SoundManagerScript>("Sound", "_vortexClip", AudioClip.Create("vortex", 44100, 1, 44100, false));
            GameObject main = new GameObject("MainCamera");
            CC_RadialBlur blur = main.AddComponent<CC_RadialBlur>();
            // The blur starts disabled, so the radial blur test can see DisplayRadialBlur enable
            // it.
            blur.enabled = false;
            // The three effect components are added so the video settings test can find them on
            // the main camera and check their enabled flags.
            main.AddComponent<SSAOPro>();
            main.AddComponent<AntialiasingAsPostEffect>();
            main.AddComponent<AmplifyMotionEffect>();
            _camera = Make<CameraManagerScript>("Camera", "_scrollingHandlerTransform", new GameObject("Scroller").transform,
                "_mainCameraTransform", main.transform, "_mainCameraAnimator", main.AddComponent<Animator>(), "_CCRadialBlurScript", blur);
            _vortex = new GameObject("Vortex").AddComponent<Animator>();
            // Vortex, warning and laser start inactive, so the tests can read activeSelf to see
            // them shown and hidden; the eclipse light stays active.
            _vortex.gameObject.SetActive(false);
            _warning = new GameObject("Warning").AddComponent<Animator>();
            _warning.gameObject.SetActive(false);
            _laser = new GameObject("Laser").AddComponent<Animator>();
            _laser.gameObject.SetActive(false);
            _eclipse = new GameObject("EclipseLight").AddComponent<Animator>();
            // Each meteoroid gets an inactive visual child carrying EffectSettings and a target
            // animator child, whose triggers Watch records as "Target0 Show" and so on.
            for (int i = 0; i < meteoroidCount; i++)
            {
                GameObject meteoroid = new GameObject("Meteoroid" + i);
                GameObject visual = new GameObject("Visual");
                visual.transform.SetParent(meteoroid.transform);
                EffectSettings es = visual.AddComponent<EffectSettings>();
                visual.SetActive(false);
                Animator target = new GameObject("Target" + i).AddComponent<Animator>();
                target.transform.SetParent(meteoroid.transform);
                _targets.Add(target);
                _meteoroids.Add(Add<MeteoroidScript>(meteoroid, "_targetTransform", target.transform, "_targetAnimator", target, "_meteoroidVisualES", es));
            }
            // SOLO builds one ship; any other type builds both coop ships and the fusion ship.
            if (type == GameplayManagerScript.Current_Game_Type.SOLO)
                _solo = Make<PlayerShipControlScript>("Solo", "_playerID", PlayerShipControlScript.Player_ID.PLAYER_SOLO);
            else
            {
                _one = Make<PlayerShipControlScript>("One", "_playerID", PlayerShipControlScript.Player_ID.PLAYER_COOP_ONE);
                _two = Make<PlayerShipControlScript>("Two", "_playerID", PlayerShipControlScript.Player_ID.PLAYER_COOP_TWO);
                _fusion = Make<PlayerShipControlScript>("Fusion", "_playerID", PlayerShipControlScript.Player_ID.PLAYER_COOP_FUSION);
            }
            _run = Make<GameplayManagerScript>("Gameplay", "_currentGameType", type,
                "_currentGameDifficulty", GameplayManagerScript.Current_Game_Difficulty.NEXUS, "_limitUp", up, "_limitDown", down,
                "_playerSolo", _solo, "_playerCoopOne", _one, "_playerCoopTwo", _two, "_playerCoopFusion", _fusion);
            _nexus = Make<NexusEventsManagerScript>("Nexus", "_vortexAnimator", _vortex, "_vortexAttractionStrength", 3f,
                "_nexusWarningAnimator", _warning, "_laserEventAnimator", _laser, "_eclipseLightAnimator", _eclipse, "_meteoroidsScripts", _meteoroids);
            // Parameters stay null unless withParameters is set, which only the video settings
            // test does.
            ParametersManagerScript parameters = null;
            if (withParameters)
            {
                List<Color> colours = new List<Color>();
                List<Gradient> gradients = new List<Gradient>();
                // There are 21 colours, with red rising by i/21 (i = 7 gives one third), and one
                // list of empty gradients is shared as both the base list and the fusion list.
                for (int i = 0; i < 21; i++) { colours.Add(new Color(i / 21f, 0, 0)); gradients.Add(new Gradient()); }
                parameters = Make<ParametersManagerScript>("Parameters", "_colourList", colours, "_baseGradientList", gradients, "_FusionGradientList", gradients);
            }
            Make<GameManagerScript>("GameManager", "_soundManager", sound, "_gameplayManager", _run, "_cameraManager", _camera,
                "_nexusEventManager", _nexus, "_parametersManager", parameters);
        });
    }

    // Runs frames for the given seconds, noting each animator trigger ("Vortex Show") and the
    // laser going off, with the time.
    private List<KeyValuePair<float, string>> Watch(float seconds)
    {
        // The target animators come after the fixed ones, so their entries carry names like
        // "Target1".
        List<Animator> watched = new List<Animator> { _warning, _vortex, _eclipse, _laser };
        watched.AddRange(_targets);
        List<KeyValuePair<float, string>> seen = new List<KeyValuePair<float, string>>();
        // The loop runs sixty frames per second asked for, so 240 s is 14400 frames; the tests'
        // timings, such as 126 frames being 2.1 s, assume this rate.
        for (int f = 0; f < seconds * 60f; f++)
        {
            // The trigger counts are noted before the frame, so only the triggers added during it
            // are recorded, each stamped with Time.time after the frame.
            int[] before = watched.ConvertAll(a => a.Triggers.Count).ToArray();
            // "Laser Off" is recorded only when the laser goes from active to inactive during a
            // frame, not for every frame it stays off.
            bool laserOn = _laser.gameObject.activeSelf;
            Host.Frame();
            for (int i = 0; i < watched.Count; i++)
                for (int t = before[i]; t < watched[i].Triggers.Count; t++) seen.Add(new KeyValuePair<float, string>(Time.time, watched[i].name + " " + watched[i].Triggers[t]));
            if (laserOn && !_laser.gameObject.activeSelf) seen.Add(new KeyValuePair<float, string>(Time.time, "Laser Off"));
        }
        return seen;
    }

    [Fact]
    public void NexusEventsComeInTurnAfterAWarning()
    {
        // The fixed seed makes the random choice of events and delays repeat on every run.
        Random.InitState(11);
        BuildRun(GameplayManagerScript.Current_Game_Type.SOLO, 2);
        // The solo ship must survive 240 s of events, because a death ends the run and stops every
        // event, as the game-over test shows.
        _solo.CanDie = false;
        List<KeyValuePair<float, string>> seen = Watch(240f);

        // Each warning is followed 126 frames later by an event other than the one before; each
        // event ends, then the next warning comes 7 to 15 s later (the first 7 to 12 s after start).
        List<string> kinds = new List<string>();
        // lastEnd starts at 0, so the first warning is measured from the start of the run.
        float lastEnd = 0f;
        for (int i = 0; i < seen.Count; i++)
        {
            if (seen[i].Value != "Warning Show") continue;
            // For example, the first warning must come 7 to 12.02 s after the start, and each
            // later one 7 to 15.05 s after the previous end; the small margins cover frame
            // rounding.
            Assert.InRange(seen[i].Key - lastEnd, 7f, kinds.Count == 0 ? 12.02f : 15.05f);
            // The entry right after a warning is taken as the start of its event, which must come
            // 2.1 s (126 frames) later.
            KeyValuePair<float, string> start = seen[i + 1];
            Assert.InRange(start.Key - seen[i].Key, 2.09f, 2.11f);
            // The kind is the animator name before the space: Vortex, EclipseLight, Laser, or
            // TargetN, which counts as Meteoroids.
            string kind = start.Value.Split(' ')[0];
            if (kind.StartsWith("Target")) kind = "Meteoroids";
            Assert.True(kinds.Count == 0 || kinds[kinds.Count - 1] != kind);
            kinds.Add(kind);
            // Where this event ends (the last one may still run when the watch stops).
            string end = kind == "Vortex" ? "Vortex Hide" : kind == "EclipseLight" ? "EclipseLight FadeIn" : kind == "Laser" ? "Laser Off" : "Target1 Hide";
            // The search starts after the warning, so the end of an earlier event of the same kind
            // is never matched.
            int j = seen.FindIndex(i + 1, e => e.Value == end);
            if (j < 0) break;
            if (kind == "Vortex" || kind == "EclipseLight") Assert.InRange(seen[j].Key - start.Key, 6.99f, 7.02f);
            if (kind == "Laser") Assert.Matches("^Laser ShowPattern[1-5]$", start.Value);
            // The end is shifted per kind: 2.5 s after the vortex hides, 1 s before the laser goes
            // off, 1.2 s after the last target hides, and exactly at the eclipse fade-in. For
            // example, a Vortex Hide at 30 s gives lastEnd 32.5, so the next warning must come
            // between 39.5 and 47.55 s.
            lastEnd = seen[j].Key + (kind == "Vortex" ? 2.5f : kind == "Laser" ? -1f : kind == "Meteoroids" ? 1.2f : 0f);
        }
        // In 240 s, all four kinds of event must occur at least once.
        Assert.Equal(4, new HashSet<string>(kinds).Count);
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void TheVortexPullsTheShipsWhileThePadsRumble()
    {
        GamePad.Connect(PlayerIndex.One);
        GamePad.Connect(PlayerIndex.Two);
        BuildRun(GameplayManagerScript.Current_Game_Type.COOP, 0);
        // Cancelling the scheduled launch means only the vortex started by hand runs, and the
        // single frame lets the scene start before the pads are set.
        _nexus.CancelInvoke("LaunchNextEvent");
        Host.Frame();
        Xbox360ControllerManagerScript xcm = Xbox360ControllerManagerScript.Instance;
        xcm.GamePadOne.EnableVibration = true;
        xcm.GamePadTwo.EnableVibration = true;
        // The ships start outside the band at -6 and 6 and are pulled toward x 0 from both sides.
        _one.ShipTransform.position = new Vector3(-6, 0, 0);
        _two.ShipTransform.position = new Vector3(6, 0, 0);

        _nexus.StartCoroutine("LaunchVortexEvent");
        Host.Seconds(0.5f);
        // The pull ramps up to its strength of 3 in one second.
        Assert.InRange(_nexus.VortexAttractionStrength, 1.3f, 1.7f);
        Assert.True(_vortex.gameObject.activeSelf);
        Assert.Equal("Show", _vortex.LastTrigger);
        // Both motors of each pad run at 0.2 while the vortex pulls.
        Assert.Equal(new float[] { 0.2f, 0.2f }, GamePad.GetVibration(PlayerIndex.One));
        Assert.Equal(new float[] { 0.2f, 0.2f }, GamePad.GetVibration(PlayerIndex.Two));
        Host.Seconds(1f);
        // 0.75 units in the ramp, then 3 units a second toward the middle of the band.
        Assert.Equal(3f, _nexus.VortexAttractionStrength);
        Assert.InRange(_one.GetPosition.x, -3.4f, -2.8f);
        Assert.InRange(_two.GetPosition.x, 2.8f, 3.4f);

        // After 7 s the pull stops, the pads rest, and the vortex goes 2.5 s later.
        Host.Seconds(5.6f);
        Assert.Equal("Hide", _vortex.LastTrigger);
        Assert.Equal(new float[] { 0f, 0f }, GamePad.GetVibration(PlayerIndex.One));
        Assert.Equal(new float[] { 0f, 0f }, GamePad.GetVibration(PlayerIndex.Two));
        // The ship is put back at -6 after the pull stops; it staying there shows that nothing
        // pulls it while the vortex hides.
        _one.ShipTransform.position = new Vector3(-6, 0, 0);
        Host.Seconds(2.5f);
        Assert.Equal(-6f, _one.GetPosition.x);
        Assert.False(_vortex.gameObject.activeSelf);
    }

    [Fact]
    public void MeteoroidsFallOneAtATimeAndKillTheShipsNearTheirImpact()
    {
        // The seed fixes where the meteoroids fall.
        Random.InitState(5);
        BuildRun(GameplayManagerScript.Current_Game_Type.COOP, 2);
        _nexus.CancelInvoke("LaunchNextEvent");
        Host.Frame();
        _nexus.StartCoroutine("LaunchMeteoroidEvent");
        Host.Frame();
        Assert.Equal("Show", _targets[0].LastTrigger);
        // Only the first meteoroid is shown at first; the second waits for the first impact.
        Assert.Empty(_targets[1].Triggers);

        // Ship one waits on the shown spot, ship two 4 units from it (toward the middle).
        Vector3 spot = _targets[0].transform.position;
        // The impact spot lies inside the band, between y -4 and 4.
        Assert.InRange(spot.y, -4f, 4f);
        _one.ShipTransform.position = spot;
        // Ship two is moved 4 units toward the middle, which is enough to survive the impact that
        // kills ship one.
        _two.ShipTransform.position = spot + new Vector3(spot.x > 0 ? -4f : 4f, 0, 0);
        // The loop waits up to 120 frames (2 s) for the first meteoroid to explode.
        for (int i = 0; i < 120 && !_meteoroids[0].HasExploded; i++) Host.Frame();
        Assert.True(_meteoroids[0].HasExploded);
        Assert.True(_one.IsDead);
        Assert.False(_two.IsDead);
        // Ship two must not die, so the run goes on after ship one's death and the second
        // meteoroid can fall.
        _two.CanDie = false;
        Assert.Equal("Show", _targets[1].LastTrigger);
        for (int i = 0; i < 240 && !_meteoroids[1].HasExploded; i++) Host.Frame();

        // Launched again, each meteoroid explodes once per impact.
        Host.Seconds(1.3f);
        _nexus.StartCoroutine("LaunchMeteoroidEvent");
        Host.Seconds(5f);
        // Exactly two Show and Hide pairs per target mean one explosion per launch, with nothing
        // left over from the first launch.
        Assert.Equal(new List<string> { "Show", "Hide", "Show", "Hide" }, _targets[0].Triggers);
        Assert.Equal(new List<string> { "Show", "Hide", "Show", "Hide" }, _targets[1].Triggers);
    }

    [Fact]
    public void AtGameOverEveryEventStopsAndNoneStartsAgain()
    {
        // A vortex under way stops with the run.
        BuildRun(GameplayManagerScript.Current_Game_Type.SOLO, 0);
        _nexus.CancelInvoke("LaunchNextEvent");
        _nexus.StartCoroutine("LaunchVortexEvent");
        Host.Seconds(1f);
        // Killing the only ship ends the run, and one frame later the vortex is hidden and the
        // ship's moves are cleared.
        _solo.KillPlayer();
        Host.Frame();
        Assert.True(_run.GameIsOver);
        Assert.Equal("Hide", _vortex.LastTrigger);
        Assert.Null(_solo.PlayerSpecificMoves);
        // 40 s is longer than the longest gap between warnings (15 s), so any warning still
        // scheduled would show up.
        Host.Seconds(40f);
        Assert.Empty(_warning.Triggers);

        // A vortex still hiding when the run ends starts nothing afterwards.
        Restart();
        BuildRun(GameplayManagerScript.Current_Game_Type.SOLO, 0);
        _nexus.CancelInvoke("LaunchNextEvent");
        _nexus.StartCoroutine("LaunchVortexEvent");
        // At 8 s the vortex has already hidden after 7 s but is still within its 2.5 s hide, so
        // the kill adds a second Hide and nothing more.
        Host.Seconds(8f);
        _solo.KillPlayer();
        Host.Seconds(40f);
        Assert.Empty(_warning.Triggers);
        Assert.Equal(new List<string> { "Show", "Hide", "Hide" }, _vortex.Triggers);

        // A run ending during the warning starts no event.
        Restart();
        BuildRun(GameplayManagerScript.Current_Game_Type.SOLO, 1);
        // The loop waits up to 800 frames (about 13.3 s) for the first warning, which comes 7 to
        // 12 s after the start; the extra frame then kills the ship during the 2.1 s warning.
        for (int i = 0; i < 800 && _warning.Triggers.Count == 0; i++) Host.Frame();
        Host.Frame();
        _solo.KillPlayer();
        Host.Seconds(40f);
        Assert.Single(_warning.Triggers);
        Assert.False(_warning.gameObject.activeSelf);
        Assert.Empty(_vortex.Triggers);
        Assert.Empty(_eclipse.Triggers);
        Assert.Empty(_laser.Triggers);
        Assert.Empty(_targets[0].Triggers);
    }

    [Fact]
    public void ShakesHoldTheShakeLayerForTwentyFourFrames()
    {
        BuildRun(GameplayManagerScript.Current_Game_Type.SOLO, 0);
        Animator cam = _camera.MainCameraAnimator;
        _solo.KillPlayer();
        Assert.Equal("ShakeHigh", cam.LastTrigger);
        // Layer 3 is the shake layer.
        Assert.Equal(1f, cam.GetLayerWeight(3));
        Host.Frames(10);
        // A new shake starts the count again.
        _camera.ShakeLow();
        Assert.Equal("ShakeLow", cam.LastTrigger);
        // Counting from ShakeLow, the layer still has weight 1 after 23 frames and 0 after 25,
        // which matches a hold of 24 frames started again by every shake.
        Host.Frames(23);
        Assert.Equal(1f, cam.GetLayerWeight(3));
        Host.Frames(2);
        Assert.Equal(0f, cam.GetLayerWeight(3));
        _camera.ShakeMedium();
        Assert.Equal("ShakeMedium", cam.LastTrigger);
        Assert.Equal(1f, cam.GetLayerWeight(3));
    }

    [Fact]
    public void TheCameraGoesToThePausePositionAndBack()
    {
        BuildRun(GameplayManagerScript.Current_Game_Type.SOLO, 0);
        Animator cam = _camera.MainCameraAnimator;
        _camera.CameraToPausePosition();
        Assert.Equal("ToPause", cam.LastTrigger);
        // Layer 2 is the pause layer.
        Assert.Equal(1f, cam.GetLayerWeight(2));
        _camera.CameraToNormalPosition();
        Assert.Equal("ToNormal", cam.LastTrigger);
        // Two frames after ToNormal, the pause layer has not been muted yet.
        Host.Frames(2);
        // Pausing again before the pause layer is muted keeps it.
        _camera.CameraToPausePosition();
        Host.Frames(10);
        Assert.Equal(1f, cam.GetLayerWeight(2));
        _camera.CameraToNormalPosition();
        // After the last ToNormal, the layer keeps weight 1 for 4 frames and reaches 0 by frame 6.
        Host.Frames(4);
        Assert.Equal(1f, cam.GetLayerWeight(2));
        Host.Frames(2);
        Assert.Equal(0f, cam.GetLayerWeight(2));
    }

    [Fact]
    public void TheRadialBlurRisesAndFallsAroundItsCentre()
    {
        BuildRun(GameplayManagerScript.Current_Game_Type.SOLO, 0);
        CC_RadialBlur blur = _camera.CCRadialBlurScript;
        blur.amount = 0f;
        // The x and y of the third argument become the blur centre; its z is not part of it.
        _camera.DisplayRadialBlur(1f, 0.8f, new Vector3(0.3f, 0.6f, 5f));
        Assert.True(blur.enabled);
        Assert.Equal(new Vector2(0.3f, 0.6f), blur.center);
        Host.Seconds(0.4f);
        // Partway through, the amount lies between 0.3 and the peak of 0.8.
        Assert.InRange(blur.amount, 0.3f, 0.8f);
        Host.Seconds(0.65f);
        // By 1.05 s the blur is disabled, and by 1.65 s its amount is back at 0.
        Assert.False(blur.enabled);
        Host.Seconds(0.6f);
        Assert.Equal(0f, blur.amount);
    }

    [Fact]
    public void TheVideoSettingsSwitchTheCameraEffects()
    {
        // The preferences are set before the build so the camera can read them when it starts: AA
        // on, SSAO off, and no preference set for Amplify Motion, which stays off.
        PlayerPrefs.SetInt("VideoSetting-AA", 1);
        PlayerPrefs.SetInt("VideoSetting-SSAO", 0);
        BuildRun(GameplayManagerScript.Current_Game_Type.SOLO, 0, true);
        GameObject main = _camera.MainCameraTransform.gameObject;
        Assert.True(main.GetComponent<AntialiasingAsPostEffect>().enabled);
        Assert.False(main.GetComponent<SSAOPro>().enabled);
        Assert.False(main.GetComponent<AmplifyMotionEffect>().enabled);
        _camera.EnableSSAO();
        _camera.EnableAmplifyMotion();
        _camera.DisableAA();
        Assert.True(main.GetComponent<SSAOPro>().enabled);
        Assert.True(main.GetComponent<AmplifyMotionEffect>().enabled);
        Assert.False(main.GetComponent<AntialiasingAsPostEffect>().enabled);
    }

    [Fact]
    public void TheBackgroundBlendsToTheNextSkyAndThePlanetTurns()
    {
        Material sky = new Material();
        Texture2D easy = new Texture2D(1, 1), normal = new Texture2D(1, 1), hard = new Texture2D(1, 1);
        PlanetSpin planet = null;
        Host.Build(() =>
        {
            BackgroundChangeScript background = Make<BackgroundChangeScript>("Background");
            background._mySkybox = sky;
            background._skyboxEasyFront = easy;
            background._skyboxNormalFront = normal;
            background._skyboxHardFront = hard;
            planet = Make<PlanetSpin>("Planet");
            planet.speed = 30f;
        });
        Host.Frame();
        // After the first frame the easy sky is in front, the normal sky is next, and the blend is
        // at 0.
        Assert.Same(easy, sky.GetTexture("_FrontTex"));
        Assert.Same(normal, sky.GetTexture("_FrontTex2"));
        Assert.Equal(0f, sky.GetFloat("_Blend"));

        // Tapping A starts the blend, which is about halfway after 1.5 s and finished with the
        // skies swapped by 3.5 s.
        Host.Tap(KeyCode.A);
        Host.Seconds(1.5f);
        Assert.InRange(sky.GetFloat("_Blend"), 0.3f, 0.7f);
        Host.Seconds(2f);
        // The normal sky reached is now the first, the hard one the next, and the blend starts again.
        Assert.Same(normal, sky.GetTexture("_FrontTex"));
        Assert.Same(hard, sky.GetTexture("_FrontTex2"));
        Assert.Equal(0f, sky.GetFloat("_Blend"));

        // 30 degrees a second around the vertical axis.
        Assert.InRange(planet.transform.eulerAngles.y, 30f * Time.time - 1f, 30f * Time.time + 1f);
    }
}
