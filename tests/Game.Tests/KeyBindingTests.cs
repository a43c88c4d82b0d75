/*
 * Checks the key bindings as the options screen and a run use them, with the six binding arrays
 * stored through PlayerPrefsX. BuildOptions builds one menu scene containing the start-up data
 * script, the managers and a binding field per requested key, then steps a frame so each field
 * shows its stored key. The tests click fields, tap keys or press pad buttons, and compare what
 * the fields show against the saved arrays. The reset test takes its expected defaults from a
 * first build on an empty save. The last test rebinds a key and then checks that the rebound key
 * moves a solo ship.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using XInputDotNetPure;
using Xunit;
using Key = KeyBindingManagerScript.Input_Key;

// The key bindings: the options screen's fields, rebinding, the defaults, and the ship reading them.
public class KeyBindingTests : GameTest
{
    /// <summary>
    /// This order matches the resets list and the player-one indexes 1 and 4 used below, so the
    /// three must change together.
    /// </summary>
    private static readonly string[] Arrays = { "KeyBindingKeyboardPlayerSolo", "KeyBindingKeyboardPlayer1", "KeyBindingKeyboardPlayer2",
        "KeyBindingGamePadPlayerSolo", "KeyBindingGamePadPlayer1", "KeyBindingGamePadPlayer2" };

    private GameManagerScript _gm;
    private InterfaceManagerScript _ui;
    private Text _waitText, _padHintText;
    private Animator _waitAnimator, _padHint;
    private CanvasGroup _menuRoot;
    /// <summary>
    /// Filled by BuildOptions with one field per requested key and cleared at each build, so it
    /// holds only the current scene's fields.
    /// </summary>
    private readonly Dictionary<Key, InputBindFieldScript> _fields = new Dictionary<Key, InputBindFieldScript>();

    /// <summary>
    /// Like Make, but puts the new object under a parent, as the pad hint animator and each field's
    /// text need.
    /// </summary>
    private static T Make2<T>(string name, Transform parent) where T : Component
    {
        T c = Make<T>(name);
        c.transform.SetParent(parent);
        return c;
    }

    // The options screen of the menu with a binding field for each key given.
    private void BuildOptions(params Key[] keys)
    {
        Host.Build(() =>
        {
            Make<SavedDataLoadAndInitilizationScript>("SavedData");
            GameplayManagerScript gameplay = Make<GameplayManagerScript>("Gameplay", "_currentGameType", GameplayManagerScript.Current_Game_Type.MENU);
            SoundManagerScript sound = Make<SoundManagerScript>("SoundManager");
            KeyBindingManagerScript bindings = Make<KeyBindingManagerScript>("KeyBinding");
            _waitText = Make<Text>("WaitText");
            _waitAnimator = Make<Animator>("WaitForInput");
            // The wait-for-input animator starts inactive so the tests can see a click for a key
            // turn it on.
            _waitAnimator.gameObject.SetActive(false);
            GameObject hintHolder = new GameObject("PadHintHolder");
            _padHint = Make2<Animator>("PadHint", hintHolder.transform);
            _padHintText = Make<Text>("PadHintText");
            _menuRoot = Make<CanvasGroup>("MenuRoot");
            _ui = Make<InterfaceManagerScript>("Interface", "_waitForInputText", _waitText, "_waitForInputAnimator", _waitAnimator,
                "_MenuRootCanvas", _menuRoot, "_gamePadConnectionHintAnimator", _padHint, "_gamePadConnectionHintText", _padHintText,
                "_setToDefaultScreenText", Make<Text>("SetToDefault"));
            _fields.Clear();
            foreach (Key key in keys)
            {
                Button button = Make<Button>("Bind" + key);
                // Each field gets its key and a child Text, which Shown reads back.
                _fields[key] = Add<InputBindFieldScript>(button.gameObject, "_key", key, "_linkedText", Make2<Text>("Text", button.transform));
            }
            // The game manager is made last and linked to the sound, interface, gameplay and
            // binding managers already made above.
            _gm = Make<GameManagerScript>("GameManager", "_soundManager", sound, "_interfaceManager", _ui, "_gameplayManager", gameplay,
                "_keyBindingManager", bindings);
        });
        Host.Frame();
    }

    private string Shown(Key key)
    {
        return _fields[key]._linkedText.text;
    }

    private void Click(Key key)
    {
        // A click goes through the button's own pointer handler, using an event built on the
        // current EventSystem.
        _fields[key].GetComponent<Button>().OnPointerClick(new PointerEventData(EventSystem.current));
    }

    private static string[] Defaults(int array)
    {
        // Only index 1, player one's keyboard, uses arrow names; every other index returns the
        // same letters, so Defaults(0) and Defaults(3) are equal.
        return array == 1 ? new string[] { "Up", "Down", "Left", "Right", "G", "J", "K" } : new string[] { "Z", "S", "Q", "D", "G", "J", "K" };
    }

    [Fact]
    public void EachFieldShowsTheKeyOfItsSlot()
    {
        PlayerPrefsX.SetStringArray("KeyBindingKeyboardPlayerSolo", new string[] { "W", "S", "A", "D", "Space", "C", "V" });
        PlayerPrefsX.SetStringArray("KeyBindingGamePadPlayer2", new string[] { "DPAD_UP", "DPAD_DOWN", "DPAD_LEFT", "DPAD_RIGHT", "A", "X", "B" });
        // Each array holds the slots up, down, left, right and three actions, so PSOLO_UP reads
        // index 0 ("W"), ACTION_THREE reads index 6 ("V"), PTWO_LEFT reads index 2 and
        // PTWO_ACTION_ONE reads index 4.
        BuildOptions(Key.KEYBOARD_PSOLO_UP, Key.KEYBOARD_PSOLO_ACTION_THREE, Key.KEYBOARD_PONE_RIGHT, Key.GAMEPAD_PTWO_LEFT, Key.GAMEPAD_PTWO_ACTION_ONE);

        Assert.Equal("W", Shown(Key.KEYBOARD_PSOLO_UP));
        Assert.Equal("V", Shown(Key.KEYBOARD_PSOLO_ACTION_THREE));
        // Player one's keyboard array was never written here, so its right slot shows the default
        // "Right".
        Assert.Equal("Right", Shown(Key.KEYBOARD_PONE_RIGHT));
        Assert.Equal("DPAD_LEFT", Shown(Key.GAMEPAD_PTWO_LEFT));
        Assert.Equal("A", Shown(Key.GAMEPAD_PTWO_ACTION_ONE));
        // Five fields were built, and all five are registered with the interface.
        Assert.Equal(5, _ui.InputBindFields.Count);
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void AKeyboardKeyIsRebound()
    {
        BuildOptions(Key.KEYBOARD_PSOLO_UP, Key.KEYBOARD_PTWO_ACTION_TWO);
        // Clicking a keyboard field puts it in the waiting state: prompt text, "..." in the field,
        // the wait animator shown and the menu root made non-interactable.
        Click(Key.KEYBOARD_PTWO_ACTION_TWO);
        Assert.Equal("PRESS ANY KEY", _waitText.text);
        Assert.Equal("...", Shown(Key.KEYBOARD_PTWO_ACTION_TWO));
        Assert.True(_waitAnimator.gameObject.activeSelf);
        Assert.Equal("Show", _waitAnimator.LastTrigger);
        Assert.False(_menuRoot.interactable);

        // A mouse button is not a key; the next key is taken, an arrow saved as the defaults name it.
        Host.Tap(KeyCode.Mouse0);
        Assert.Equal("...", Shown(Key.KEYBOARD_PTWO_ACTION_TWO));
        Host.Tap(KeyCode.LeftArrow);
        Assert.Equal("Left", Shown(Key.KEYBOARD_PTWO_ACTION_TWO));
        // ACTION_TWO is slot 5 of player two's keyboard array, so "Left" replaces "J" there and
        // the other six slots keep their defaults.
        Assert.Equal(new string[] { "Z", "S", "Q", "D", "G", "Left", "K" }, PlayerPrefsX.GetStringArray("KeyBindingKeyboardPlayer2"));
        Assert.Equal("Hide", _waitAnimator.LastTrigger);
        Assert.True(_menuRoot.interactable);
        // After the rebind the interface is waiting for menu input again, so it has left the
        // key-capture state.
        Assert.True(_ui.IsWaitingForUIInput);

        // Only that slot changed, and the next key pressed binds nothing more.
        Host.Tap(KeyCode.W);
        Assert.Equal("Left", Shown(Key.KEYBOARD_PTWO_ACTION_TWO));
        Assert.Equal("Z", Shown(Key.KEYBOARD_PSOLO_UP));
        Assert.Equal(Defaults(0), PlayerPrefsX.GetStringArray("KeyBindingKeyboardPlayerSolo"));
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void APadButtonIsReboundOnlyWithAPad()
    {
        BuildOptions(Key.GAMEPAD_PSOLO_ACTION_ONE);
        string before = Shown(Key.GAMEPAD_PSOLO_ACTION_ONE);

        // No pad: only the hint.
        Click(Key.GAMEPAD_PSOLO_ACTION_ONE);
        // With no pad connected the click shows only the pad hint; the field never enters the
        // waiting state.
        Assert.Equal("NO GAMEPAD DECTED", _padHintText.text);
        Assert.Equal("Show", _padHint.LastTrigger);
        Assert.False(_waitAnimator.gameObject.activeSelf);
        Assert.True(_menuRoot.interactable);
        Host.Tap(KeyCode.W);
        Assert.Equal(before, Shown(Key.GAMEPAD_PSOLO_ACTION_ONE));
        // The solo pad array still holds its defaults, so the tapped W bound nothing.
        Assert.Equal(Defaults(3), PlayerPrefsX.GetStringArray("KeyBindingGamePadPlayerSolo"));

        // With a pad: keys are not buttons; the next button is stored.
        GamePad.Connect(PlayerIndex.One);
        // Pad one is connected and initialised before the click, so the field waits for a button
        // this time.
        Xbox360ControllerManagerScript.Instance.InitializeConnectionGamePadOne(false, false);
        Host.Frame();
        Click(Key.GAMEPAD_PSOLO_ACTION_ONE);
        Assert.Equal("PRESS ANY BUTTON", _waitText.text);
        Assert.Equal("...", Shown(Key.GAMEPAD_PSOLO_ACTION_ONE));
        Host.Tap(KeyCode.W);
        Assert.Equal("...", Shown(Key.GAMEPAD_PSOLO_ACTION_ONE));
        GamePad.Press(PlayerIndex.One, "Y");
        // Y is held for two frames and then released; ACTION_ONE is slot 4, so "Y" is stored at
        // index 4.
        Host.Frames(2);
        GamePad.Release(PlayerIndex.One, "Y");
        Assert.Equal("Y", Shown(Key.GAMEPAD_PSOLO_ACTION_ONE));
        Assert.Equal("Y", PlayerPrefsX.GetStringArray("KeyBindingGamePadPlayerSolo")[4]);
        Assert.Equal("Hide", _waitAnimator.LastTrigger);
        Assert.True(_menuRoot.interactable);
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void FirstLaunchWritesTheDefaultsAndEachPlayerResetsItsOwn()
    {
        // The defaults are those the start-up check writes on an empty save.
        Host.Build(() => Make<SavedDataLoadAndInitilizationScript>("Saved"));
        // These arrays, written by the start-up check on an empty save, serve as the expected
        // defaults for the rest of the test.
        List<string[]> expected = new List<string[]>();
        foreach (string array in Arrays) expected.Add(PlayerPrefsX.GetStringArray(array));
        Restart();
        string[] custom = { "W", "X", "A", "D", "B", "N", "M" };
        foreach (string array in Arrays) PlayerPrefsX.SetStringArray(array, custom);
        BuildOptions(Key.KEYBOARD_PONE_UP, Key.GAMEPAD_PONE_ACTION_THREE, Key.KEYBOARD_PSOLO_DOWN);
        // After every array has been overwritten with the custom set, InitializeKeyBinding
        // restores all six to the captured defaults.
        _gm.KeyBindingManager.InitializeKeyBinding();
        for (int i = 0; i < Arrays.Length; i++)
            Assert.Equal(expected[i], PlayerPrefsX.GetStringArray(Arrays[i]));

        // Player one's reset from the options screen: its two sets only, and the fields show them.
        foreach (string array in Arrays) PlayerPrefsX.SetStringArray(array, custom);
        Restart();
        BuildOptions(Key.KEYBOARD_PONE_UP, Key.GAMEPAD_PONE_ACTION_THREE, Key.KEYBOARD_PSOLO_DOWN);
        Assert.Equal("W", Shown(Key.KEYBOARD_PONE_UP));
        _ui.LaunchDefaultScreenPlayerOneBinding();
        // The player-one reset is opened and then executed; PSOLO_DOWN is not player one's, so it
        // keeps the custom "X" from slot 1.
        _ui.ExecuteSetToDefaultFunction();
        Assert.Equal("Up", Shown(Key.KEYBOARD_PONE_UP));
        Assert.Equal("K", Shown(Key.GAMEPAD_PONE_ACTION_THREE));
        Assert.Equal("X", Shown(Key.KEYBOARD_PSOLO_DOWN));
        for (int i = 0; i < Arrays.Length; i++)
            Assert.Equal(i == 1 || i == 4 ? expected[i] : custom, PlayerPrefsX.GetStringArray(Arrays[i]));

        // Each other reset touches its own set only.
        KeyBindingManagerScript bindings = _gm.KeyBindingManager;
        // Listed in the same order as Arrays, so resets[r] must restore Arrays[r] alone.
        System.Action[] resets = { bindings.InitializePSoloKeyboardBinding, bindings.InitializePOneKeyboardBinding, bindings.InitializePTwoKeyboardBinding,
            bindings.InitializePSoloGamePadBinding, bindings.InitializePOneGamePadBinding, bindings.InitializePTwoGamePadBinding };
        for (int r = 0; r < resets.Length; r++)
        {
            foreach (string array in Arrays) PlayerPrefsX.SetStringArray(array, custom);
            resets[r]();
            for (int i = 0; i < Arrays.Length; i++)
                Assert.Equal(i == r ? expected[i] : custom, PlayerPrefsX.GetStringArray(Arrays[i]));
        }
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void AReboundKeyMovesTheShip()
    {
        BuildOptions(Key.KEYBOARD_PSOLO_UP);
        Click(Key.KEYBOARD_PSOLO_UP);
        Host.Tap(KeyCode.UpArrow);
        // The up arrow is saved as "Up", the same name the defaults use for arrows.
        Assert.Equal("Up", PlayerPrefsX.GetStringArray("KeyBindingKeyboardPlayerSolo")[0]);

        // A solo run scene: the band from -5 to 5 and the ship at 0.
        Restart();
        PlayerShipControlScript ship = null;
        Host.Build(() =>
        {
            Transform up = new GameObject("LimitUp").transform;
            up.position = new Vector3(0f, 5f, 0f);
            Transform down = new GameObject("LimitDown").transform;
            down.position = new Vector3(0f, -5f, 0f);
            // The ship, the two limits and the solo survival mode are handed to the gameplay
            // manager as fields.
            ship = Make<PlayerShipControlScript>("Ship", "_playerID", PlayerShipControlScript.Player_ID.PLAYER_SOLO);
            GameplayManagerScript gameplay = Make<GameplayManagerScript>("Gameplay", "_currentGameType", GameplayManagerScript.Current_Game_Type.SOLO,
                "_currentGameMode", GameplayManagerScript.Current_Game_Mode.SURVIVAL, "_limitUp", up, "_limitDown", down, "_playerSolo", ship);
            Make<GameManagerScript>("GameManager", "_gameplayManager", gameplay);
        });
        Host.Frames(2);

        // The old key does nothing; the new one moves the ship up.
        Host.Press(KeyCode.Z);
        Host.Seconds(0.2f);
        Assert.Equal(0f, ship.GetPosition.y, 3);
        Host.Press(KeyCode.UpArrow);
        Host.Seconds(0.2f);
        Host.Release();
        // Holding the new key for 0.2 s moves the ship above y = 1, within the band from -5 to 5.
        Assert.True(ship.GetPosition.y > 1f);
        Assert.Empty(Host.Exceptions);
    }
}
