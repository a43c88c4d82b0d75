/*
 * Checks the pad input layer and the data checked or saved at start-up, each test driving a fake
 * pad through GamePad and stepping frames or seconds through Host. The first test seeds the saved
 * key-binding arrays, builds the start-up script and reads back what it kept or rewrote. The pad
 * tests connect pad one, let Xbox360ControllerManagerScript initialise it, then read its button
 * states, stick values and vibration forces frame by frame. The connection test listens to the
 * manager's events and the scene objects they drive. The last test checks the order in which Mods
 * writes and reads its ten flags.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using XInputDotNetPure;
using Xunit;

// The pads, the controller manager and the saved data checked at start.
public class InputAndSavedDataTests : GameTest
{
    [Fact]
    public void SavedBindingsAreCheckedAtStart()
    {
        // The solo array holds two entries rather than seven, so the start-up check has to replace
        // it with the defaults read back below.
        PlayerPrefsX.SetStringArray("KeyBindingKeyboardPlayerSolo", new string[] { "A", "B" });
        string[] full = { "W", "S", "A", "D", "H", "J", "L" };
        // Player one's array has all seven slots, and the test expects it back unchanged.
        PlayerPrefsX.SetStringArray("KeyBindingKeyboardPlayer1", full);

        Host.Build(() => Make<SavedDataLoadAndInitilizationScript>("Saved"));

        Assert.Equal(new string[] { "Z", "S", "Q", "D", "G", "J", "K" }, PlayerPrefsX.GetStringArray("KeyBindingKeyboardPlayerSolo"));
        Assert.Equal(full, PlayerPrefsX.GetStringArray("KeyBindingKeyboardPlayer1"));
        // These four arrays were never written before the build, yet each comes back with seven
        // entries, so missing arrays are filled in too.
        foreach (string key in new string[] { "KeyBindingKeyboardPlayer2", "KeyBindingGamePadPlayerSolo", "KeyBindingGamePadPlayer1", "KeyBindingGamePadPlayer2" })
            Assert.Equal(7, PlayerPrefsX.GetStringArray(key).Length);
    }

    [Fact]
    public void APadIsFoundAndRead()
    {
        GamePad.Connect(PlayerIndex.One);
        Xbox360ControllerManagerScript xcm = Xbox360ControllerManagerScript.Instance;
        xcm.InitializeConnectionGamePadOne(false, false);
        // One frame after InitializeConnectionGamePadOne is enough for GamePadOne to be set.
        Host.Frame();
        X360GamePad pad = xcm.GamePadOne;
        Assert.NotNull(pad);

        List<X360GamePad.XC_Buttons_State> seen = new List<X360GamePad.XC_Buttons_State>();
        GamePad.Press(PlayerIndex.One, "A");
        GamePad.SetStick(PlayerIndex.One, "Left", 0.5f, -0.75f);
        // With A held, the first frame reads PRESSED and the next two read HELD; the release frame
        // reads RELEASED and the frame after that NOT_PRESSED.
        for (int i = 0; i < 3; i++)
        {
            Host.Frame();
            seen.Add(pad.ButtonA.CurrentState);
        }
        GamePad.Release(PlayerIndex.One, "A");
        Host.Frame();
        seen.Add(pad.ButtonA.CurrentState);
        Host.Frame();
        seen.Add(pad.ButtonA.CurrentState);

        Assert.Equal(new[] { X360GamePad.XC_Buttons_State.PRESSED, X360GamePad.XC_Buttons_State.HELD, X360GamePad.XC_Buttons_State.HELD,
            X360GamePad.XC_Buttons_State.RELEASED, X360GamePad.XC_Buttons_State.NOT_PRESSED }, seen);
        Assert.Equal(0.5f, pad.LeftStickX, 3);
        Assert.Equal(-0.75f, pad.LeftStickY, 3);
        // The magnitude is sqrt(0.5² + 0.75²) = sqrt(0.8125) ≈ 0.901.
        Assert.Equal(0.901f, pad.LeftStickMagnitude, 3);

        // The right stick's angle follows the stick; the D-pad stands for it while held.
        GamePad.SetStick(PlayerIndex.One, "Right", -0.6f, -0.6f);
        GamePad.Press(PlayerIndex.One, "DPad_Left");
        GamePad.Press(PlayerIndex.One, "DPad_Up");
        Host.Frames(3);
        // The stick at (-0.6, -0.6) lies at -135°, which is 225° on a 0–360 scale, inside the
        // range 220–230.
        Assert.True(pad.CheckIfCurrentRightAngleIsInAngleRange(220f, 230f));
        // With left and up held, the D-pad gives x = -1 and y = 1 in place of the stick's -0.6 and
        // -0.6.
        Assert.Equal(new float[] { -1f, 1f }, new float[] { pad.GetRightStickXValuePlusDPad(), pad.GetRightStickYValuePlusDPad() });
    }

    [Fact]
    public void APadConnectingAndDisconnectingIsAnnounced()
    {
        Animator hints = null;
        GamePadDetectionScript detection = null;
        GameObject notice = null;
        Host.Build(() =>
        {
            hints = new GameObject("Hints").AddComponent<Animator>();
            hints.gameObject.AddComponent<UIInputSpriteSwitchScript>();
            notice = new GameObject("GP01Connected");
            notice.AddComponent<MeshRenderer>().material.color = new Color(1, 1, 1, 0);
            detection = Make<GamePadDetectionScript>("Detection");
            detection._ScreenGP01Connected = notice;
        });
        Xbox360ControllerManagerScript xcm = Xbox360ControllerManagerScript.Instance;
        List<string> events = new List<string>();
        // Each handler records whether GamePadOne is set when its event fires: the test expects
        // the pad to be assigned before the connection is announced and cleared before the loss
        // is.
        xcm.OnConnection += delegate (PlayerIndex i) { events.Add("on " + i + " " + (xcm.GamePadOne != null)); };
        xcm.OnDisconnection += delegate (PlayerIndex i) { events.Add("off " + i + " " + (xcm.GamePadOne != null)); };
        Host.Frame();
        Assert.False(hints.GetBool("GamePadIsConnected"));

        GamePad.Connect(PlayerIndex.One);
        Host.Seconds(0.75f);
        Assert.True(hints.GetBool("GamePadIsConnected"));
        // At 0.75 s the connection notice is fully shown (alpha 1); one second later it has faded
        // back to 0.
        Assert.Equal(1f, notice.GetComponent<MeshRenderer>().material.color.a, 2);
        Host.Seconds(1f);
        Assert.Equal(0f, notice.GetComponent<MeshRenderer>().material.color.a, 2);

        GamePad.Disconnect(PlayerIndex.One);
        Host.Frames(3);
        Assert.False(hints.GetBool("GamePadIsConnected"));
        Assert.Equal(new List<string> { "on One True", "off One False" }, events);

        // With two pads, losing one keeps the pad hints.
        GamePad.Connect(PlayerIndex.One);
        GamePad.Connect(PlayerIndex.Two);
        Host.Frames(2);
        GamePad.Disconnect(PlayerIndex.Two);
        Host.Frames(3);
        Assert.True(hints.GetBool("GamePadIsConnected"));
    }

    [Fact]
    public void PadHintsShowAfterSceneLoads()
    {
        Scenes.RegisterAll();
        // The menu scene is loaded three times, two frames apart, before any pad is plugged, so
        // the hint must still update after reloads without raising an exception.
        for (int i = 0; i < 3; i++)
        {
            Application.LoadLevel(1);
            Host.Frames(2);
        }
        // The hint text is a private field of the interface manager, read through Host.GetField.
        Text hint = (Text)Host.GetField(GameObject.Find("InterfaceManager").GetComponent<InterfaceManagerScript>(), "_gamePadConnectionHintText");
        GamePad.Connect(PlayerIndex.One);
        Host.Frame();
        string connected = hint.text;
        GamePad.Disconnect(PlayerIndex.One);
        Host.Frames(3);
        Assert.Equal(new[] { "GAMEPAD ONE CONNECTED", "GAMEPAD ONE DISCONNECTED" }, new[] { connected, hint.text });
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void VibrationRunsForItsDurationOnlyWhenEnabled()
    {
        GamePad.Connect(PlayerIndex.One);
        Xbox360ControllerManagerScript xcm = Xbox360ControllerManagerScript.Instance;
        xcm.InitializeConnectionGamePadOne(false, false);
        Host.Frame();
        X360GamePad pad = xcm.GamePadOne;

        // While EnableVibration is still off, the call leaves both motors at zero.
        pad.Vibrate(0.5f, 0.4f, 0.6f);
        Assert.Equal(new float[] { 0f, 0f }, GamePad.GetVibration(PlayerIndex.One));

        pad.EnableVibration = true;
        pad.Vibrate(0.5f, 0.4f, 0.6f);
        // One frame after the call the pad reports both forces; after 0.6 s, longer than the 0.5 s
        // duration, both are back to zero.
        Host.Frame();
        Assert.Equal(new float[] { 0.4f, 0.6f }, GamePad.GetVibration(PlayerIndex.One));
        Host.Seconds(0.6f);
        Assert.Equal(new float[] { 0f, 0f }, GamePad.GetVibration(PlayerIndex.One));

        // A short strong vibration ending under a longer weak one leaves the weak one's forces.
        pad.Vibrate(0.2f, 0.9f, 0.9f);
        Host.Frame();
        pad.Vibrate(1f, 0.1f, 0.1f);
        // At 0.3 s the 0.2 s strong vibration has ended, but the 1 s weak one is still running.
        Host.Seconds(0.3f);
        Assert.Equal(new float[] { 0.1f, 0.1f }, GamePad.GetVibration(PlayerIndex.One));
        // The extra second lets the weak vibration run out before the next case begins.
        Host.Seconds(1f);

        // A continuous vibration begun during a timed one is what a pause resumes after it.
        pad.Vibrate(0.2f, 0.9f, 0.9f);
        pad.VibrateContinuous(0.2f, 0.2f);
        Host.Seconds(0.3f);
        // Pausing and resuming straight away, with the 0.2 s timed vibration over, should bring
        // back the continuous forces.
        pad.PauseVibration();
        pad.ResumeVibration();
        Assert.Equal(new float[] { 0.2f, 0.2f }, GamePad.GetVibration(PlayerIndex.One));

        // Restarted with new forces, it gets them back after a timed vibration over it.
        pad.StopContinousVibration();
        pad.VibrateContinuous(0.5f, 0.5f);
        pad.Vibrate(0.2f, 0.9f, 0.9f);
        Host.Seconds(0.3f);
        Assert.Equal(new float[] { 0.5f, 0.5f }, GamePad.GetVibration(PlayerIndex.One));
    }

    [Fact]
    public void ModsKeepTheirFlagsInTheSavedOrder()
    {
        Mods mods = new Mods();
        mods.BigHitBox = true;
        mods.TimeBomb = true;
        int[] ints = mods.ToInts();
        // BigHitBox is written at index 1 and TimeBomb at index 9 of the ten ints; every unset
        // flag writes 0.
        Assert.Equal(new int[] { 0, 1, 0, 0, 0, 0, 0, 0, 0, 1 }, ints);

        Mods loaded = new Mods();
        // Index 0 sets SmallHitBox, and the 2 at index 7 is expected to read as NoRespawn set.
        loaded.ToBooleans(new int[] { 1, 0, 0, 0, 0, 0, 0, 2, 0, 0 });
        Assert.True(loaded.SmallHitBox && loaded.NoRespawn);
        Assert.False(loaded.BigHitBox || loaded.TimeBomb);
        // A two-entry array leaves SmallHitBox set even though its first entry is 0, so an array
        // shorter than ten changes no flag.
        loaded.ToBooleans(new int[] { 0, 0 });
        Assert.True(loaded.SmallHitBox);
    }
}
