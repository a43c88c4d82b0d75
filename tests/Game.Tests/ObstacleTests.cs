/*
 * Drives solo and coop runs built by RunScene.Build through simulated frames, key taps, pad input
 * and trigger messages, then checks ship state, lives, scores, HUD texts and obstacle transforms.
 * Each test lets the new scene run fifteen frames, or goes through LifeRun which does so, before
 * acting. Shared helpers do the set-up the tests repeat: OrbsOf picks a workshop's orbs in play,
 * CoopPointsHints wires three hint texts into the interface manager, LifeRun gives a life-count
 * run ten lives, and AssertKilledAndBack checks a death and the respawn. Obstacles are assembled
 * by hand inside Host.Build, their private fields set by name through Add.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Inside a run: the ships' controls, deaths and lives, the orbs, the coop fusion, the obstacles
// and the road ring.
public class ObstacleTests : GameTest
{
    /// <summary>
    /// Short aliases for the enum values passed to RunScene.Build, so each scene set-up reads as
    /// type and mode.
    /// </summary>
    private static readonly GameplayManagerScript.Current_Game_Type SOLO = GameplayManagerScript.Current_Game_Type.SOLO;
    private static readonly GameplayManagerScript.Current_Game_Type COOP = GameplayManagerScript.Current_Game_Type.COOP;
    private static readonly GameplayManagerScript.Current_Game_Mode SURVIVAL = GameplayManagerScript.Current_Game_Mode.SURVIVAL;
    private static readonly GameplayManagerScript.Current_Game_Mode COLLECT = GameplayManagerScript.Current_Game_Mode.COLLECT;
    private static readonly GameplayManagerScript.Current_Game_Mode LIFE_COUNT = GameplayManagerScript.Current_Game_Mode.LIFE_COUNT;

    /// <summary>
    /// Only orbs still linked to the workshop and still active count, so orbs already taken or gone
    /// with their workshop drop out; the check at the end of the orb test relies on this to expect
    /// zero for inactive workshops.
    /// </summary>
    private static List<OctahedronItemScript> OrbsOf(RunScene s, WorkShopScript ws)
    {
        return s.Orbs.OrbItemList.FindAll(o => o.CurrentWS == ws && o.gameObject.activeSelf);
    }

    // The points hints of the three coop ships (one, two, fused).
    private static List<Text> CoopPointsHints(RunScene s)
    {
        // Index 0 is the scene's existing hint, used by ship one; indexes 1 and 2 are new texts
        // for ship two and the fused ship.
        List<Text> hints = new List<Text> { s.PointsHint, Make<Text>("Points1"), Make<Text>("Points2") };
        // Replaces the interface manager's private hint list, so it must run after the scene is
        // built and before any orb is taken.
        Host.SetField(s.GM.InterfaceManager, "_pointsIncrementText", hints);
        return hints;
    }

    [Fact]
    public void TheShipAnswersItsBoundKeysAndPad()
    {
        // The test relies on D moving right, A moving left, Space dashing and C switching colour
        // under this binding order.
        PlayerPrefsX.SetStringArray("KeyBindingKeyboardPlayerSolo", new string[] { "W", "S", "A", "D", "Space", "C", "V" });
        // The movement numbers below depend on this value: the test expects 20 units/s where the
        // base speed is 10.
        PlayerPrefs.SetInt("IPSoloSensitivity", 7);
        // Vibration is enabled and pad one connected before the scene is built, so the dash can be
        // checked to set the pad's motors.
        PlayerPrefs.SetInt("IPSoloEnableVibration", 1);
        XInputDotNetPure.GamePad.Connect(XInputDotNetPure.PlayerIndex.One);
        Xbox360ControllerManagerScript.Instance.InitializeConnectionGamePadOne(false, false);
        RunScene s = RunScene.Build(SOLO, SURVIVAL, 3);
        Host.Frames(15);
        PlayerShipControlScript ship = s.Solo;

        // Sensitivity 7 doubles the speed of 10: 0.25 s to the right is 5 units; the band stops it.
        Host.Press(KeyCode.D);
        Host.Seconds(0.25f);
        // Precision 0 compares after rounding to whole units, which absorbs frame-step drift: 20
        // units/s for 0.25 s gives 5.
        Assert.Equal(5f, ship.GetPosition.x, 0);
        Host.Seconds(1f);
        // Without the band, 1.25 s at 20 units/s would put the ship near x = 25; it stops at 9.4
        // instead.
        Assert.Equal(9.4f, ship.GetPosition.x, 3);

        // The dash goes the held way.
        int dashes = 0;
        ship.OnPlayerDash += delegate { dashes++; };
        // Both keys go down in the same frame, so the dash takes its direction from the held A.
        Host.Press(KeyCode.A, KeyCode.Space);
        Host.Frame();
        Assert.True(ship.IsDashing);
        Assert.Empty(Host.Exceptions);
        Assert.Equal(1, dashes);
        Assert.Equal(PlayerShipControlScript.Dash_Direction.LEFT, ship.DashDirection);
        Assert.Equal(1, Playing(s.DashParticles));
        Assert.True(XInputDotNetPure.GamePad.GetVibration(XInputDotNetPure.PlayerIndex.One)[0] > 0f);
        // Releasing before the wait keeps A from adding ordinary movement, so only the dash's
        // displacement is measured.
        Host.Release();
        Host.Seconds(0.3f);
        Assert.False(ship.IsDashing);
        // The expected 9.4 - 40 x 0.15 = 3.4 models a dash of 40 units/s lasting 0.15 s; the 0.3 s
        // wait outlasts it.
        Assert.Equal(9.4f - 40f * 0.15f, ship.GetPosition.x, 0);

        // The colour action switches colour 1 and colour 2.
        Host.Tap(KeyCode.C);
        Assert.Equal(PlayerShipControlScript.Player_Color.COLOUR2, ship.CurrentPlayerColor);
        Assert.Equal(s.GM.ParametersManager.CurrentColour2, ship.GetComponent<Renderer>().material.GetColor("_GlowColor"));
        Assert.Equal(1, Playing(s.ColourParticles));
        Host.Tap(KeyCode.C);
        Assert.Equal(PlayerShipControlScript.Player_Color.COLOUR1, ship.CurrentPlayerColor);

        // The pad's stick moves it too.
        float x = ship.GetPosition.x;
        // A full-left stick at the same speed moves 20 x 0.25 = 5 units, from about 3.4 to about
        // -1.6, well inside the band.
        XInputDotNetPure.GamePad.SetStick(XInputDotNetPure.PlayerIndex.One, "Left", -1f, 0f);
        Host.Seconds(0.25f);
        Assert.Equal(x - 5f, ship.GetPosition.x, 0);
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void LivesAndTheLifeItemBringShipsBack()
    {
        RunScene s = RunScene.Build(SOLO, LIFE_COUNT, 3);
        Host.Frames(15);
        // With CanDie off the hit is ignored; it is restored before the hits that should count.
        s.Solo.CanDie = false;
        Hit(s.Solo);
        Assert.False(s.Solo.IsDead);
        s.Solo.CanDie = true;

        // A life goes with its HUD mark; the ship comes back in the band while lives remain.
        Hit(s.Solo);
        // The run starts at 3 lives, so one death leaves 2; the HUD mark at index 2 goes off while
        // index 1 stays on.
        Assert.Equal(2, s.Gameplay.CurrentLifeCount);
        Assert.False(s.LifeMarks[2].IsActive);
        Assert.True(s.LifeMarks[1].IsActive);
        // 1.1 s covers the 1 s respawn delay with a frame or so to spare.
        Host.Seconds(1.1f);
        Assert.False(s.Solo.IsDead);
        Assert.True(s.Solo.gameObject.activeSelf);
        // The respawn must place the ship between the two limit transforms.
        Assert.InRange(s.Solo.GetPosition.y, s.LimitDown.position.y, s.LimitUp.position.y);
        // Two more deaths, 2 to 1 and then 1 to 0, end the run; the third hit needs no wait
        // because no respawn follows it.
        Hit(s.Solo);
        Host.Seconds(1.1f);
        Hit(s.Solo);
        Assert.True(s.Gameplay.GameIsOver);
        // The stored count includes every death of the run, here 3.
        Assert.Equal(3, PlayerPrefs.GetInt("PlayerSoloDeathCount"));

        // Coop: the life item is laid where the ship fell and the partner's touch revives it.
        Restart();
        RunScene c = RunScene.Build(COOP, SURVIVAL, 3);
        Host.Frames(15);
        // Read before the hit, since the life item is expected exactly where the ship was.
        Vector3 fell = c.One.GetPosition;
        Hit(c.One);
        Assert.True(c.LifeItem.IsActive);
        Assert.Equal(fell, c.LifeItem.transform.position);
        // Simulates ship two's collider entering the life item's trigger.
        c.LifeItem.SendMessage("OnTriggerEnter", c.Two.GetComponent<Collider>());
        Assert.False(c.One.IsDead);
        Assert.False(c.LifeItem.IsActive);
        Assert.False(c.Gameplay.GameIsOver);

        // With NoRespawn no item comes; the run goes on until the partner falls too.
        c.GM.ParametersManager.CurrentMods.NoRespawn = true;
        Hit(c.Two);
        Assert.False(c.LifeItem.IsActive);
        Assert.False(c.Gameplay.GameIsOver);
        Hit(c.One);
        Assert.True(c.Gameplay.GameIsOver);
        // Ship one died twice in this scene (revived once), ship two once.
        Assert.Equal(2, PlayerPrefs.GetInt("PlayerOneDeathCount"));
        Assert.Equal(1, PlayerPrefs.GetInt("PlayerTwoDeathCount"));
        Assert.Empty(Host.Exceptions);
    }
    [Fact]
    public void OrbsGivePointsToTheShipsOfTheirColour()
    {
        // A fixed seed makes the workshop and orb layout the same each run, so the orb indexes
        // below are stable.
        Random.InitState(1);
        RunScene s = RunScene.Build(SOLO, COLLECT, 5);
        Host.Frames(15);
        WorkShopScript first = s.Workshops.Find(w => w.gameObject.activeSelf);
        List<OctahedronItemScript> orbs = OrbsOf(s, first);
        // Each workshop holds three orbs; orbs[1] sits on the workshop's second orb position, and
        // it is the big orb taken later.
        Assert.Equal(3, orbs.Count);
        Assert.Equal(first.WSOrbPositions[1].transform.position, orbs[1].transform.position);
        List<float> reported = new List<float>();
        s.Gameplay.OnEnergyCollected += delegate (float score) { reported.Add(score); };
        Collider ship = s.Solo.GetComponent<Collider>();

        orbs[0].SendMessage("OnTriggerStay", ship);
        orbs[2].SendMessage("OnTriggerStay", ship);
        // Only orbs[0] counted: the score is 1 after both touches and orbs[2] is left in place.
        Assert.Equal(1, s.Gameplay.CurrentScore);
        Assert.Equal("1", s.Right.text);
        Assert.Equal("+1", s.PointsHint.text);
        Assert.False(orbs[0].gameObject.activeSelf);
        Assert.True(orbs[2].gameObject.activeSelf);
        // Waiting 2.1 s lets the 2 s combo chrono run out, so the big orb is counted without a
        // multiplier.
        Host.Seconds(2.1f);
        orbs[1].SendMessage("OnTriggerStay", ship);
        // The event reports the running score: 1 after the first orb, then 1 + 5 = 6 after the big
        // one.
        Assert.Equal(new List<float> { 1f, 6f }, reported);

        // The orbs leave with their workshop; those of the workshops in play stay.
        Vector3 at = first.transform.position;
        // Runs at most 60 x 20 = 1200 frames, stopping as soon as the first workshop moves or goes
        // inactive, so the test cannot hang.
        for (int f = 0; f < 60 * 20 && first.gameObject.activeSelf && first.transform.position == at; f++) Host.Frame();
        foreach (WorkShopScript ws in s.Workshops)
            Assert.Equal(ws.gameObject.activeSelf ? 3 : 0, OrbsOf(s, ws).Count);
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void EachCoopShipsHintShowsThePointsItTook()
    {
        RunScene s = RunScene.Build(COOP, COLLECT, 3);
        Host.Frames(15);
        List<Text> hints = CoopPointsHints(s);
        List<OctahedronItemScript> orbs = OrbsOf(s, s.Workshops.Find(w => w.gameObject.activeSelf));
        // Recoloured so that ship two, which plays colour 2, can take the big orb.
        orbs[1].Colour = PlayerShipControlScript.Player_Color.COLOUR2;

        orbs[0].SendMessage("OnTriggerStay", s.One.GetComponent<Collider>());
        Assert.Equal("+1", hints[0].text);
        // Out of the first orb's combo, the big orb of colour 2 gives player two 5 points.
        Host.Seconds(2.1f);
        orbs[1].SendMessage("OnTriggerStay", s.Two.GetComponent<Collider>());
        // The fused ship took nothing, so its hint stays empty.
        Assert.Equal(new string[] { "+1", "+5", "" }, new string[] { hints[0].text, hints[1].text, hints[2].text });
        // The right-hand text shows the shared score, 1 + 5 = 6.
        Assert.Equal("6", s.Right.text);
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void OrbsTakenInARowMultiplyTheirPointsUntilTheComboChronoRunsOut()
    {
        Random.InitState(1);
        RunScene s = RunScene.Build(SOLO, COLLECT, 5);
        // Caps the multiplier at 2, the level that the rest of the test reaches.
        Host.SetField(s.Gameplay, "_maxPointsMultiplyer", 2);
        // UI elements the interface manager needs for the combo display are created and wired in
        // by reflection before the warm-up frames.
        Text level = Make<Text>("Multiplyer");
        Animator levelHint = Make<Animator>("MultiplyerHint");
        Image chrono = Make<Image>("ComboChrono");
        Host.SetField(s.GM.InterfaceManager, "_pointsMultiplyerText", level);
        Host.SetField(s.GM.InterfaceManager, "_pointsMultiplyerAnimator", levelHint);
        Host.SetField(s.GM.InterfaceManager, "_comboChronoTimerCircleImage", chrono);
        Host.Frames(15);
        WorkShopScript first = s.Workshops.Find(w => w.gameObject.activeSelf);
        List<OctahedronItemScript> orbs = OrbsOf(s, first);
        Collider ship = s.Solo.GetComponent<Collider>();

        // The first orb starts the 2 s combo chrono; the big one taken while it runs counts twice.
        orbs[0].SendMessage("OnTriggerStay", ship);
        Host.Seconds(1.5f);
        // 1.5 s of the 2 s chrono has passed, so the circle shows the remaining 0.5 / 2 = 0.25.
        Assert.Equal(0.25f, chrono.fillAmount, 2);
        orbs[1].SendMessage("OnTriggerStay", ship);
        // The big orb's 5 points doubled give 10.
        Assert.Equal("+10", s.PointsHint.text);
        Assert.Equal(new string[] { "x2", "ShowLevel2" }, new string[] { level.text, levelHint.LastTrigger });
        // At the highest level (2 here) the next one counts twice too.
        Host.Tap(KeyCode.K);
        orbs[2].SendMessage("OnTriggerStay", ship);
        // orbs[2] is worth 1, doubled at the capped level to 2; the score is 1 + 10 + 2 = 13.
        Assert.Equal("+2", s.PointsHint.text);
        Assert.Equal(13, s.Gameplay.CurrentScore);

        // Run out, the hint is reset and the next orb counts once.
        Host.Seconds(2.1f);
        Assert.Equal("ResetLevel", levelHint.LastTrigger);
        Assert.Equal(0f, chrono.fillAmount);
        // The first workshop's orbs are all taken, so an orb of another active workshop is used.
        OrbsOf(s, s.Workshops.Find(w => w.gameObject.activeSelf && w != first))[2].SendMessage("OnTriggerStay", ship);
        Assert.Equal("+1", s.PointsHint.text);
        // Counted once at level 1: 13 + 1 = 14.
        Assert.Equal(14, s.Gameplay.CurrentScore);
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void CoopShipsFuseWhenCloseAndSplit()
    {
        RunScene s = RunScene.Build(COOP, COLLECT, 3);
        Host.Frames(15);
        List<Text> hints = CoopPointsHints(s);
        List<string> events = new List<string>();
        s.Gameplay.OnPlayerFusion += delegate { events.Add("fusion"); };
        s.Gameplay.OnPlayerBreakFusion += delegate { events.Add("break"); };

        // A fusion call does nothing while the ships are apart; brought close, they fuse.
        Host.Tap(KeyCode.J);
        Assert.False(s.Gameplay.IsFusionned);
        // Ship one is put 2 units left of ship two, so the fused ship is expected 1 unit left of
        // ship two, at the midpoint.
        s.One.ShipTransform.position = s.Two.GetPosition - new Vector3(2f, 0f, 0f);
        Vector3 middle = s.Two.GetPosition - new Vector3(1f, 0f, 0f);
        Host.Tap(KeyCode.J);
        Assert.True(s.Gameplay.IsFusionned);
        Assert.Equal(new List<string> { "fusion" }, events);
        Assert.True(s.Fusion.gameObject.activeSelf);
        Assert.False(s.One.gameObject.activeSelf);
        Assert.Equal(middle.x, s.Fusion.GetPosition.x, 3);
        Assert.Equal(1, Playing(s.FusionParticles));

        // The fused ship takes the fusion orbs, for 3 points.
        WorkShopScript ws = s.Workshops.Find(w => w.gameObject.activeSelf);
        // Relies on the active workshop holding an orb of the fusion colour; Find would return
        // null otherwise.
        OctahedronItemScript orb = OrbsOf(s, ws).Find(o => o.Colour == PlayerShipControlScript.Player_Color.COLOUR_FUSION);
        orb.SendMessage("OnTriggerStay", s.Fusion.GetComponent<Collider>());
        // The fusion orb is worth 3 and its hint is the third one, for the fused ship.
        Assert.Equal(3, s.Gameplay.CurrentScore);
        Assert.Equal("+3", hints[2].text);

        // Its action splits it into the two ships on each side.
        Host.Tap(KeyCode.J);
        Assert.False(s.Gameplay.IsFusionned);
        Assert.Equal(new List<string> { "fusion", "break" }, events);
        Assert.False(s.Fusion.gameObject.activeSelf);
        Assert.True(s.One.gameObject.activeSelf && s.Two.gameObject.activeSelf);
        // The split puts ship one on the left and ship two on the right.
        Assert.True(s.One.GetPosition.x < s.Two.GetPosition.x);
        Assert.Empty(Host.Exceptions);
    }

    /// <summary>
    /// Makes a named child at a local x offset; the obstacle rigs use it for their meshes,
    /// particles and path points.
    /// </summary>
    private static GameObject Child(string name, GameObject parent, float x = 0f)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent.transform);
        go.transform.localPosition = new Vector3(x, 0f, 0f);
        return go;
    }

    // A life-count run with lives to spare: a killed ship is back 1 s later.
    private static RunScene LifeRun()
    {
        RunScene s = RunScene.Build(SOLO, LIFE_COUNT, 3);
        Host.Frames(15);
        s.Gameplay.CurrentLifeCount = 10;
        return s;
    }

    /// <summary>
    /// Checks the death, then waits 1.1 s to cover the 1 s respawn before checking the ship is
    /// back.
    /// </summary>
    private static void AssertKilledAndBack(PlayerShipControlScript ship)
    {
        Assert.True(ship.IsDead);
        Host.Seconds(1.1f);
        Assert.False(ship.IsDead);
    }

    [Fact]
    public void BlocksAndShieldsLetOnlyTheirColourThrough()
    {
        RunScene s = LifeRun();
        DashingBlockScript[] blocks = new DashingBlockScript[3];
        ForceShieldScript shield = null;
        Host.Build(() =>
        {
            for (int i = 0; i < 3; i++)
            {
                GameObject block = new GameObject("Block" + i);
                GameObject particles = Child("Particles", block);
                particles.AddComponent<MeshRenderer>();
                particles.AddComponent<Light>();
                // Blocks 0 and 1 are colour 1, the ship's starting colour; block 2 is colour 2,
                // the other colour.
                blocks[i] = Add<DashingBlockScript>(block, "_blockColour", i == 2 ? PlayerShipControlScript.Player_Color.COLOUR2 : PlayerShipControlScript.Player_Color.COLOUR1,
                    "_particlePlaygroundScript", particles.AddComponent<ParticlePlayground.PlaygroundParticlesC>(), "_particleAnimator", particles.AddComponent<Animator>(),
                    "_positionA", Child("A", block).transform, "_positionB", Child("B", block).transform, "_blockObject", Child("Mesh", block));
                // A renderer on the mesh child lets the test see whether breaking the block hid
                // it.
                blocks[i].BlockObject.AddComponent<MeshRenderer>();
            }
            GameObject fs = new GameObject("Shield");
            Child("Left", fs).AddComponent<MeshRenderer>();
            Child("Right", fs).AddComponent<MeshRenderer>();
            shield = Add<ForceShieldScript>(fs, "_forceShieldColour", PlayerShipControlScript.Player_Color.COLOUR1, "_emitterLeft", fs.transform.GetChild(0).gameObject,
                "_emitterRight", fs.transform.GetChild(1).gameObject, "_FSParticle", Child("Particle", fs));
            shield.FSParticle.AddComponent<ParticlePlayground.PlaygroundParticlesC>();
        });
        Collider ship = s.Solo.GetComponent<Collider>();

        // Dashing into a block of its colour breaks it.
        Host.Press(KeyCode.G);
        Host.Frame();
        Host.Release();
        blocks[0].SendMessage("OnTriggerEnter", ship);
        Assert.False(s.Solo.IsDead);
        Assert.False(blocks[0].BlockObject.GetComponent<Renderer>().enabled);
        Assert.True(blocks[0].ParticlePlaygroundScript.gameObject.activeSelf);
        // Breaking a block also shakes the camera through the medium-shake trigger.
        Assert.Contains("ShakeMedium", s.CameraAnimator.Triggers);

        // Touching it without a dash, or dashing into another colour, kills.
        Host.Seconds(0.3f);
        blocks[1].SendMessage("OnTriggerEnter", ship);
        AssertKilledAndBack(s.Solo);
        Host.Seconds(0.5f);
        Host.Press(KeyCode.G);
        Host.Frame();
        Host.Release();
        Assert.True(s.Solo.IsDashing);
        blocks[2].SendMessage("OnTriggerEnter", ship);
        AssertKilledAndBack(s.Solo);
        // The ship died on block 2, so that block stays whole.
        Assert.True(blocks[2].BlockObject.GetComponent<Renderer>().enabled);

        // The shield of colour 1 lets colour 1 through and kills colour 2.
        shield.SendMessage("OnTriggerEnter", ship);
        Assert.False(s.Solo.IsDead);
        // After the J tap the ship is colour 2, which the colour-1 shield kills.
        Host.Tap(KeyCode.J);
        shield.SendMessage("OnTriggerEnter", ship);
        AssertKilledAndBack(s.Solo);
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void ObstaclesMoveSpinAndFollowTheFusion()
    {
        RunScene s = LifeRun();
        MobileWallScript wall = null;
        SpinningBlockScript spinner = null;
        HelixScript helix = null;
        FusionBlocksScript fusion = null;
        Host.Build(() =>
        {
            GameObject w = new GameObject("Wall");
            wall = Add<MobileWallScript>(w, "_positionA", Child("A", w, -5f).transform, "_positionB", Child("B", w, 5f).transform,
                "_wallObject", Child("Mesh", w), "_nextPosition", 1);
            spinner = new GameObject("Spinner").AddComponent<SpinningBlockScript>();
            GameObject h = new GameObject("Helix");
            h.AddComponent<MeshRenderer>();
            helix = Add<HelixScript>(h, "_spinClockWise", true);
            GameObject f = new GameObject("FusionBlocks");
            // Block 1 starts on its first point (x = -6) and ends on the third (x = -1) when
            // closing; block 2 mirrors it at 6 and 1.
            Transform[] p1 = { Child("P1a", f, -6f).transform, Child("P1b", f, -8f).transform, Child("P1c", f, -1f).transform };
            Transform[] p2 = { Child("P2a", f, 6f).transform, Child("P2b", f, 8f).transform, Child("P2c", f, 1f).transform };
            GameObject b1 = Child("Block1", f), b2 = Child("Block2", f);
            foreach (GameObject b in new[] { b1, b2 }) { b.AddComponent<MeshRenderer>(); b.AddComponent<BoxCollider>(); }
            fusion = Add<FusionBlocksScript>(f, "_positionsBlock1", p1, "_positionsBlock2", p2, "_block1", b1, "_block2", b2,
                "_block1LineRenderer", Child("Line1", f).AddComponent<LineRenderer>(), "_block2LineRenderer", Child("Line2", f).AddComponent<LineRenderer>(),
                "_block1LRAnimator", Child("LineAnim1", f).AddComponent<Animator>(), "_block2LRAnimator", Child("LineAnim2", f).AddComponent<Animator>());
        });
        Assert.Equal(-6f, fusion.Block1.transform.localPosition.x);

        // The wall goes A to B at 2 + 6 x 0.5 = 5 units/s and back; the spinner turns half a turn in
        // 2 - 6 x 0.1 = 1.4 s, the helix a turn in 4 - 6 x 0.2 = 2.8 s.
        Host.Seconds(0.7f);
        // In 0.7 s the spinner turns 180 x 0.7 / 1.4 = 90 degrees and the helix 360 x 0.7 / 2.8 =
        // 90 degrees.
        Assert.Equal(90f, spinner.transform.eulerAngles.z, 0);
        Assert.Equal(90f, helix.transform.eulerAngles.z, 0);
        Host.Seconds(1.8f);
        // After 2.5 s at 5 units/s the wall has covered 12.5 units: 10 from A (-5) to B (5), then
        // 2.5 back, so it sits near 2.5.
        Assert.InRange(wall.WallObject.transform.localPosition.x, 2.2f, 2.8f);

        // The fusion colour: the helix stops and glows, the fusion blocks close in at speed 10.
        Host.Tap(KeyCode.K);
        float angle = helix.transform.eulerAngles.z;
        Host.Seconds(1f);
        Assert.Equal(angle, helix.transform.eulerAngles.z, 3);
        Assert.Equal(70f, helix.renderer.material.GetFloat("_GlowPower"));
        Assert.Equal(-1f, fusion.Block1.transform.localPosition.x, 3);
        Assert.Equal(1f, fusion.Block2.transform.localPosition.x, 3);

        // Back to a base colour: they open again, showing their path, and the helix spins.
        Host.Tap(KeyCode.K);
        Assert.True(fusion.Block1LineRenderer.gameObject.activeSelf);
        Host.Seconds(1f);
        Assert.Equal(-6f, fusion.Block1.transform.localPosition.x, 3);
        Assert.NotEqual(angle, helix.transform.eulerAngles.z);

        // The blocks are obstacles.
        s.Solo.SendMessage("OnTriggerEnter", fusion.Block1.GetComponent<Collider>());
        Assert.True(s.Solo.IsDead);
        Assert.Empty(Host.Exceptions);
    }
    [Fact]
    public void TheRoadRingCyclesItsThreeRoads()
    {
        RunScene s = RunScene.Build(SOLO, SURVIVAL, 3);
        List<GameObject> roads = new List<GameObject>();
        RoadChangeTriggerScript ring = null;
        Host.Build(() =>
        {
            for (int i = 0; i < 3; i++)
            {
                // Three roads 20 units tall, only the first active, with the ring starting at y =
                // 15.
                GameObject road = new GameObject("Road" + i);
                road.transform.localScale = new Vector3(1f, 20f, 1f);
                road.SetActive(i == 0);
                roads.Add(road);
            }
            ring = new GameObject("RoadTrigger").AddComponent<RoadChangeTriggerScript>();
            ring._roadsGO = roads;
            ring.transform.position = new Vector3(0f, 15f, 0f);
        });
        List<string> states = new List<string>();
        // Ten seconds of frames; only changes of the combined state are recorded, so each entry is
        // one step of the cycle.
        for (int f = 0; f < 60 * 10; f++)
        {
            Host.Frame();
            // Encodes the active roads and the ring's height, e.g. "01@20" for roads 0 and 1
            // active with the ring at y = 20.
            string state = (roads[0].activeSelf ? "0" : "") + (roads[1].activeSelf ? "1" : "") + (roads[2].activeSelf ? "2" : "") + "@" + ring.transform.position.y;
            if (states.Count == 0 || states[states.Count - 1] != state) states.Add(state);
        }
        // The ring climbs 20 units per step, turning on the next road and off the one two behind:
        // 0, then 0 and 1, then 1 and 2, then 2 and road 0 again.
        Assert.Equal(new[] { "0@15", "01@20", "12@40", "02@60" }, states.GetRange(0, 4));
        // Road 0 is moved up to y = 60, ahead of road 2, when it comes back.
        Assert.Equal(60f, roads[0].transform.position.y);
    }
}
