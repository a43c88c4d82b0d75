using UnityEngine;
using System;
using System.Collections;

/// <summary>
/// Keeps the key bindings: six arrays of seven names (up, down, left, right and three actions) in
/// PlayerPrefsX, one per player (solo, one, two) and device (keyboard, gamepad). A keyboard key is
/// saved as its KeyCode name, the arrows without "Arrow" ("Up"), a gamepad button as its
/// X360GamePad.XC_Buttons_Name.
/// </summary>
public class KeyBindingManagerScript : MonoBehaviour
{
    /// <summary>
    /// A binding slot: device, player and slot. The value is array * 7 + slot, the arrays in the
    /// order of _bindingPrefsKeys.
    /// </summary>
    public enum Input_Key
    {
        KEYBOARD_PSOLO_UP, KEYBOARD_PSOLO_DOWN, KEYBOARD_PSOLO_LEFT, KEYBOARD_PSOLO_RIGHT,
        KEYBOARD_PSOLO_ACTION_ONE, KEYBOARD_PSOLO_ACTION_TWO, KEYBOARD_PSOLO_ACTION_THREE,

        KEYBOARD_PONE_UP, KEYBOARD_PONE_DOWN, KEYBOARD_PONE_LEFT, KEYBOARD_PONE_RIGHT,
        KEYBOARD_PONE_ACTION_ONE, KEYBOARD_PONE_ACTION_TWO, KEYBOARD_PONE_ACTION_THREE,

        KEYBOARD_PTWO_UP, KEYBOARD_PTWO_DOWN, KEYBOARD_PTWO_LEFT, KEYBOARD_PTWO_RIGHT,
        KEYBOARD_PTWO_ACTION_ONE, KEYBOARD_PTWO_ACTION_TWO, KEYBOARD_PTWO_ACTION_THREE,

        GAMEPAD_PSOLO_UP, GAMEPAD_PSOLO_DOWN, GAMEPAD_PSOLO_LEFT, GAMEPAD_PSOLO_RIGHT,
        GAMEPAD_PSOLO_ACTION_ONE, GAMEPAD_PSOLO_ACTION_TWO, GAMEPAD_PSOLO_ACTION_THREE,

        GAMEPAD_PONE_UP, GAMEPAD_PONE_DOWN, GAMEPAD_PONE_LEFT, GAMEPAD_PONE_RIGHT,
        GAMEPAD_PONE_ACTION_ONE, GAMEPAD_PONE_ACTION_TWO, GAMEPAD_PONE_ACTION_THREE,

        GAMEPAD_PTWO_UP, GAMEPAD_PTWO_DOWN, GAMEPAD_PTWO_LEFT, GAMEPAD_PTWO_RIGHT,
        GAMEPAD_PTWO_ACTION_ONE, GAMEPAD_PTWO_ACTION_TWO, GAMEPAD_PTWO_ACTION_THREE
    }

    #region Attributes
    private const int SLOTS_PER_BINDING = 7;

    // The saved arrays, in the order of Input_Key.
    private static readonly string[] _bindingPrefsKeys = new string[6]
    {
        "KeyBindingKeyboardPlayerSolo", "KeyBindingKeyboardPlayer1", "KeyBindingKeyboardPlayer2",
        "KeyBindingGamePadPlayerSolo", "KeyBindingGamePadPlayer1", "KeyBindingGamePadPlayer2"
    };

    private GameManagerScript _gameManager;
    #endregion

    #region Properties
    public GameManagerScript GameManager
    {
        get { return _gameManager; }
        set { _gameManager = value; }
    }
    #endregion

    #region Initialization
    /// <summary>
    /// First launch: every binding array to its defaults.
    /// </summary>
    public void InitializeKeyBinding()
    {
        for (int i = 0; i < _bindingPrefsKeys.Length; i++)
        {
            PlayerPrefsX.SetStringArray(_bindingPrefsKeys[i], GetDefaultBinding(i));
        }
        PlayerPrefs.Save();
    }

    public void InitializePSoloKeyboardBinding()
    {
        InitializeBinding(0);
    }
    public void InitializePOneKeyboardBinding()
    {
        InitializeBinding(1);
    }
    public void InitializePTwoKeyboardBinding()
    {
        InitializeBinding(2);
    }
    public void InitializePSoloGamePadBinding()
    {
        InitializeBinding(3);
    }
    public void InitializePOneGamePadBinding()
    {
        InitializeBinding(4);
    }
    public void InitializePTwoGamePadBinding()
    {
        InitializeBinding(5);
    }

    void InitializeBinding(int BindingIndex)
    {
        PlayerPrefsX.SetStringArray(_bindingPrefsKeys[BindingIndex], GetDefaultBinding(BindingIndex));
        PlayerPrefs.Save();
    }

    /// <summary>
    /// The defaults SavedDataLoadAndInitilizationScript writes: player one's keyboard uses the
    /// arrows, every other array Z S Q D.
    /// </summary>
    string[] GetDefaultBinding(int BindingIndex)
    {
        if (BindingIndex == 1)
            return new string[SLOTS_PER_BINDING] { "Up", "Down", "Left", "Right", "G", "J", "K" };
        else
            return new string[SLOTS_PER_BINDING] { "Z", "S", "Q", "D", "G", "J", "K" };
    }
    #endregion

    #region Binding
    public bool CheckIfIsGamePad(Input_Key Key)
    {
        return (int)Key / SLOTS_PER_BINDING >= 3;
    }

    /// <summary>
    /// The saved name of a slot.
    /// </summary>
    public string GetBindKey(Input_Key Key)
    {
        return LoadBinding((int)Key / SLOTS_PER_BINDING)[(int)Key % SLOTS_PER_BINDING];
    }

    void SetBindKey(Input_Key Key, string KeyName)
    {
        int bindingIndex = (int)Key / SLOTS_PER_BINDING;
        string[] binding = LoadBinding(bindingIndex);

        binding[(int)Key % SLOTS_PER_BINDING] = KeyName;

        PlayerPrefsX.SetStringArray(_bindingPrefsKeys[bindingIndex], binding);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// A missing or short array reads as the defaults, as SavedDataLoadAndInitilizationScript does.
    /// </summary>
    string[] LoadBinding(int BindingIndex)
    {
        string[] binding = PlayerPrefsX.GetStringArray(_bindingPrefsKeys[BindingIndex]);

        if (binding == null || binding.Length < SLOTS_PER_BINDING)
            binding = GetDefaultBinding(BindingIndex);

        return binding;
    }
    #endregion

    #region WaitForKey
    /// <summary>
    /// Waits for the next key pressed on the keyboard (mouse and joystick buttons are not keys
    /// here), saves it in the field's slot, then hides the waiting screen.
    /// </summary>
    public IEnumerator WaitForKeyOnKeyboard(InputBindFieldScript IPFScript)
    {
        // The frame of the click that opened the waiting screen is skipped, so its key is not taken.
        yield return null;

        Array keyCodes = Enum.GetValues(typeof(KeyCode));
        bool keyFound = false;

        while (!keyFound)
        {
            foreach (KeyCode keyCode in keyCodes)
            {
                if (IsKeyboardKey(keyCode) && Input.GetKeyDown(keyCode))
                {
                    SetBindKey(IPFScript.Key, KeyCodeToBindName(keyCode));
                    keyFound = true;
                    break;
                }
            }

            if (!keyFound)
                yield return null;
        }

        GetGameManager().InterfaceManager.HideWaitForInput(IPFScript);
    }

    /// <summary>
    /// Waits for the next button pressed on a connected pad (pad one first), saves its name in the
    /// field's slot, then hides the waiting screen. With no pad left, it stops waiting unchanged.
    /// </summary>
    public IEnumerator WaitForKeyOnGamePad(InputBindFieldScript IPFScript)
    {
        // The button that opened the waiting screen is still PRESSED this frame; it is skipped.
        yield return null;

        Xbox360ControllerManagerScript XCM = Xbox360ControllerManagerScript.Instance;
        X360GamePad.XC_Buttons_Name pressedButton = X360GamePad.XC_Buttons_Name.NONE;

        while (pressedButton == X360GamePad.XC_Buttons_Name.NONE)
        {
            if (XCM == null || (XCM.GamePadOne == null && XCM.GamePadTwo == null))
                break;

            if (XCM.GamePadOne != null)
                pressedButton = XCM.GamePadOne.GetAnyButtonPressed();
            if (pressedButton == X360GamePad.XC_Buttons_Name.NONE && XCM.GamePadTwo != null)
                pressedButton = XCM.GamePadTwo.GetAnyButtonPressed();

            if (pressedButton == X360GamePad.XC_Buttons_Name.NONE)
                yield return null;
        }

        if (pressedButton != X360GamePad.XC_Buttons_Name.NONE)
            SetBindKey(IPFScript.Key, pressedButton.ToString());

        GetGameManager().InterfaceManager.HideWaitForInput(IPFScript);
    }

    bool IsKeyboardKey(KeyCode Code)
    {
        if (Code == KeyCode.None)
            return false;

        string codeName = Code.ToString();

        return !codeName.StartsWith("Mouse") && !codeName.StartsWith("Joystick");
    }

    /// <summary>
    /// The saved name of a key: its KeyCode name, the arrows as "Up", "Down", "Left", "Right" like
    /// the defaults.
    /// </summary>
    string KeyCodeToBindName(KeyCode Code)
    {
        string codeName = Code.ToString();

        if (codeName.EndsWith("Arrow"))
            codeName = codeName.Substring(0, codeName.Length - "Arrow".Length);

        return codeName;
    }

    GameManagerScript GetGameManager()
    {
        if (_gameManager == null)
            _gameManager = GameManagerScript.Instance;

        return _gameManager;
    }
    #endregion
}
