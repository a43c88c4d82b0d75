using UnityEngine;
using System.Collections;
using XInputDotNetPure;
using System.Collections.Generic;
using System.Linq;
using System;

/// <summary>
/// One controller slot. Each frame, call CheckGamepadState first, then CheckButtons and the stick
/// methods, since they all read the snapshot it stores. Vibration coroutines run on XCM.
/// </summary>
public class X360GamePad
{
    /// <summary>
    /// NONE marks idle, SIMPLE a timed vibration, and CONTINUOUS one that lasts until
    /// StopContinousVibration.
    /// </summary>
    public enum Vibration_Mode
    {
        NONE, SIMPLE, CONTINUOUS
    }

    //Vibration Data
    public struct VibrationData
    {
        public float Duration;
        public float ForceLeftRotor;
        public float ForceRightRotor;
        public Vibration_Mode Mode;

        public VibrationData(float NewDuration, float NewForceLeftRotor, float NewForceRightRotor, Vibration_Mode NewMode)
        {
            Duration = NewDuration;
            ForceLeftRotor = NewForceLeftRotor;
            ForceRightRotor = NewForceRightRotor;
            Mode = NewMode;
        }
    }

    //Vibration Variables
    public bool EnableVibration;
    public bool IsInContinuousVibration;
    /// <summary>
    /// Connection flag from the previous CheckGamepadState, false at start.
    /// </summary>
    private bool _tempGamePadConnectionState;
    /// <summary>
    /// Number of timed vibrations, started outside continuous mode, whose wait has not ended. It
    /// decides whether to fall back to the forces of another one still running.
    /// </summary>
    private int _currentVibrationCallQueue;

    public VibrationData CurrentVData;
    /// <summary>
    /// Record to fall back to when the current vibration ends. It holds a continuous record while
    /// timed vibrations run over it.
    /// </summary>
    public VibrationData PreviousVData;

    //Define all buttons name
    public enum XC_Buttons_Name { A, B, X, Y, LB, RB, START, BACK, LSTICK, RSTICK, LT, RT, DPAD_UP, DPAD_DOWN, DPAD_RIGHT, DPAD_LEFT, NONE };

    //Define all buttons state
    public enum XC_Buttons_State { PRESSED, HELD, RELEASED, NOT_PRESSED };

    //Delegate for checking custom buttons
    public delegate void CheckButtonDelegate();
    public CheckButtonDelegate CheckEnabledButtons;

    //All buttons
    public X360ButtonA ButtonA;
    public X360ButtonB ButtonB;
    public X360ButtonX ButtonX;
    public X360ButtonY ButtonY;
    public X360ButtonLB ButtonLB;
    public X360ButtonLT ButtonLT;
    public X360ButtonRB ButtonRB;
    public X360ButtonRT ButtonRT;
    public X360ButtonStart ButtonStart;
    public X360ButtonBack ButtonBack;
    public X360ButtonLStick ButtonLStick;
    public X360ButtonRStick ButtonRStick;
    public X360ButtonDPadUp ButtonDPadUp;
    public X360ButtonDPadRight ButtonDPadRight;
    public X360ButtonDPadDown ButtonDPadDown;
    public X360ButtonDPadLeft ButtonDPadLeft;

    //Sticks variables
    public float LeftStickX;
    public float LeftStickY;
    public float RightStickX;
    public float RightStickY;
    public float LeftTrigger;
    public float RightTrigger;
    public float LeftStickAngle;
    public float RightStickAngle;
    public float LeftStickMagnitude;
    public float RightStickMagnitude;

    //Sticks deadzone thresholds
    public float LeftStickXThreshold;
    public float LeftStickYThreshold;
    public float RightStickXThreshold;
    public float RightStickYThreshold;
    /// <summary>
    /// Trigger values above this count as pressed for LT; the right one does the same for RT.
    /// </summary>
    public float LeftTriggerThreshold;
    public float RightTriggerThreshold;

    //XInput variables
    public GamePadState CurrentGamePadState;
    public PlayerIndex Index;

    //Owning controller manager
    public Xbox360ControllerManagerScript XCM;

    //Setting the values from constructor
    public X360GamePad(Xbox360ControllerManagerScript NewXCM, PlayerIndex NewIndex)
    {
        XCM = NewXCM;
        Index = NewIndex;

        InitializeButtons();

        // _tempGamePadConnectionState starts false, so a pad that is missing at construction does
        // not trigger the disconnection callback.
        CheckGamepadState();

        // Start idle with mode NONE. ResumeVibration and the end of a timed vibration test the
        // mode, not the duration.
        CurrentVData = new VibrationData(-2f, 0f, 0f, Vibration_Mode.NONE);
    }

    //Check custom buttons
    public void CheckButtons()
    {
        // Null until handlers are added, for example by InitializeCheckDelegateOnAllButtons. Until
        // then no button state changes.
        if(CheckEnabledButtons != null)
        {
            CheckEnabledButtons();
        }
    }

    //Connection state
    public bool IsConnected
    {
        get
        {
            // Reflects the last CheckGamepadState call, not the live device.
            return CurrentGamePadState.IsConnected;
        }
    }

    //Instantiate all buttons
    void InitializeButtons()
    {
        ButtonA = new X360ButtonA();
        ButtonB = new X360ButtonB();
        ButtonX = new X360ButtonX();
        ButtonY = new X360ButtonY();
        ButtonLB = new X360ButtonLB();
        ButtonLT = new X360ButtonLT(CurrentGamePadState);
        ButtonRB = new X360ButtonRB();
        ButtonRT = new X360ButtonRT(CurrentGamePadState);
        ButtonStart = new X360ButtonStart();
        ButtonBack = new X360ButtonBack();
        ButtonLStick = new X360ButtonLStick();
        ButtonRStick = new X360ButtonRStick();

        ButtonDPadUp = new X360ButtonDPadUp();
        ButtonDPadRight = new X360ButtonDPadRight();
        ButtonDPadDown = new X360ButtonDPadDown();
        ButtonDPadLeft = new X360ButtonDPadLeft();
    }

    //Assign the check of the state back for all buttons
    public void InitializeCheckDelegateOnAllButtons()
    {
        // Call once. Each call adds every handler again, and a second run in the same frame would
        // move PRESSED on to HELD before callers see it.
        CheckEnabledButtons += CheckAButtonState;
        CheckEnabledButtons += CheckBButtonState;
        CheckEnabledButtons += CheckXButtonState;
        CheckEnabledButtons += CheckYButtonState;
        CheckEnabledButtons += CheckLBButtonState;
        CheckEnabledButtons += CheckLTButtonState;
        CheckEnabledButtons += CheckRBButtonState;
        CheckEnabledButtons += CheckRTButtonState;
        CheckEnabledButtons += CheckStartButtonState;
        CheckEnabledButtons += CheckBackButtonState;
        CheckEnabledButtons += CheckLStickButtonState;
        CheckEnabledButtons += CheckRStickButtonState;
        CheckEnabledButtons += CheckDPadUpButtonState;
        CheckEnabledButtons += CheckDPadRightButtonState;
        CheckEnabledButtons += CheckDPadDownButtonState;
        CheckEnabledButtons += CheckDPadLeftButtonState;
    }

    //Find out if any buttons is pressed and return the correct name
    public XC_Buttons_Name GetAnyButtonPressed()
    {
        // Reports only the first check of a press; held buttons are ignored. When several go down
        // in the same frame, the first in this order wins, from A down to D-pad left.
        if(ButtonA.CurrentState == X360GamePad.XC_Buttons_State.PRESSED)
        {
            return XC_Buttons_Name.A;
        }
        else if(ButtonB.CurrentState == X360GamePad.XC_Buttons_State.PRESSED)
        {
            return XC_Buttons_Name.B;
        }
        else if (ButtonX.CurrentState == X360GamePad.XC_Buttons_State.PRESSED)
        {
            return XC_Buttons_Name.X;
        }
        else if (ButtonY.CurrentState == X360GamePad.XC_Buttons_State.PRESSED)
        {
            return XC_Buttons_Name.Y;
        }
        else if (ButtonLB.CurrentState == X360GamePad.XC_Buttons_State.PRESSED)
        {
            return XC_Buttons_Name.LB;
        }
        else if (ButtonLT.CurrentState == X360GamePad.XC_Buttons_State.PRESSED)
        {
            return XC_Buttons_Name.LT;
        }
        else if (ButtonRB.CurrentState == X360GamePad.XC_Buttons_State.PRESSED)
        {
            return XC_Buttons_Name.RB;
        }
        else if (ButtonRT.CurrentState == X360GamePad.XC_Buttons_State.PRESSED)
        {
            return XC_Buttons_Name.RT;
        }
        else if (ButtonStart.CurrentState == X360GamePad.XC_Buttons_State.PRESSED)
        {
            return XC_Buttons_Name.START;
        }
        else if (ButtonBack.CurrentState == X360GamePad.XC_Buttons_State.PRESSED)
        {
            return XC_Buttons_Name.BACK;
        }
        else if (ButtonLStick.CurrentState == X360GamePad.XC_Buttons_State.PRESSED)
        {
            return XC_Buttons_Name.LSTICK;
        }
        else if (ButtonRStick.CurrentState == X360GamePad.XC_Buttons_State.PRESSED)
        {
            return XC_Buttons_Name.RSTICK;
        }
        else if (ButtonDPadUp.CurrentState == X360GamePad.XC_Buttons_State.PRESSED)
        {
            return XC_Buttons_Name.DPAD_UP;
        }
        else if (ButtonDPadRight.CurrentState == X360GamePad.XC_Buttons_State.PRESSED)
        {
            return XC_Buttons_Name.DPAD_RIGHT;
        }
        else if (ButtonDPadDown.CurrentState == X360GamePad.XC_Buttons_State.PRESSED)
        {
            return XC_Buttons_Name.DPAD_DOWN;
        }
        else if (ButtonDPadLeft.CurrentState == X360GamePad.XC_Buttons_State.PRESSED)
        {
            return XC_Buttons_Name.DPAD_LEFT;
        }
        else
        {
            return XC_Buttons_Name.NONE;
        }
    }

    public X360Button GetButtonByName(XC_Buttons_Name ButtonName)
    {
        switch(ButtonName)
        {
            case XC_Buttons_Name.A:
                return ButtonA;
            case XC_Buttons_Name.B:
                return ButtonB;
            case XC_Buttons_Name.X:
                return ButtonX;
            case XC_Buttons_Name.Y:
                return ButtonY;
            case XC_Buttons_Name.LB:
                return ButtonLB;
            case XC_Buttons_Name.LT:
                return ButtonLT;
            case XC_Buttons_Name.RB:
                return ButtonRB;
            case XC_Buttons_Name.RT:
                return ButtonRT;
            case XC_Buttons_Name.START:
                return ButtonStart;
            case XC_Buttons_Name.BACK:
                return ButtonBack;
            case XC_Buttons_Name.LSTICK:
                return ButtonLStick;
            case XC_Buttons_Name.RSTICK:
                return ButtonRStick;
            case XC_Buttons_Name.DPAD_UP:
                return ButtonDPadUp;
            case XC_Buttons_Name.DPAD_RIGHT:
                return ButtonDPadRight;
            case XC_Buttons_Name.DPAD_DOWN:
                return ButtonDPadDown;
            case XC_Buttons_Name.DPAD_LEFT:
                return ButtonDPadLeft;
            default:
                // NONE, or any value without a case, yields null.
                return null;
        }
    }

    //Check button A state
    void CheckAButtonState()
    {
        // Four-state cycle per check. A press gives PRESSED for exactly one check, then HELD; a
        // release gives RELEASED for one check, then NOT_PRESSED. Pressed while HELD, or released
        // while NOT_PRESSED, matches no branch and leaves the state as is. A press straight after
        // RELEASED goes back to PRESSED.
        if (CurrentGamePadState.Buttons.A == ButtonState.Pressed && (ButtonA.CurrentState == XC_Buttons_State.NOT_PRESSED || ButtonA.CurrentState == XC_Buttons_State.RELEASED))
        {
            ButtonA.CurrentState = XC_Buttons_State.PRESSED;
        }
        else if (CurrentGamePadState.Buttons.A == ButtonState.Pressed && ButtonA.CurrentState == XC_Buttons_State.PRESSED)
        {
            ButtonA.CurrentState = XC_Buttons_State.HELD;
        }
        else if (CurrentGamePadState.Buttons.A == ButtonState.Released && (ButtonA.CurrentState == XC_Buttons_State.HELD || ButtonA.CurrentState == XC_Buttons_State.PRESSED))
        {
            ButtonA.CurrentState = XC_Buttons_State.RELEASED;
        }
        else if (CurrentGamePadState.Buttons.A == ButtonState.Released && ButtonA.CurrentState == XC_Buttons_State.RELEASED)
        {
            ButtonA.CurrentState = XC_Buttons_State.NOT_PRESSED;
        }
    }

    //Check B button state
    void CheckBButtonState()
    {
        if (CurrentGamePadState.Buttons.B == ButtonState.Pressed && (ButtonB.CurrentState == XC_Buttons_State.NOT_PRESSED || ButtonB.CurrentState == XC_Buttons_State.RELEASED))
        {
            ButtonB.CurrentState = XC_Buttons_State.PRESSED;
        }
        else if (CurrentGamePadState.Buttons.B == ButtonState.Pressed && ButtonB.CurrentState == XC_Buttons_State.PRESSED)
        {
            ButtonB.CurrentState = XC_Buttons_State.HELD;
        }
        else if (CurrentGamePadState.Buttons.B == ButtonState.Released && (ButtonB.CurrentState == XC_Buttons_State.HELD || ButtonB.CurrentState == XC_Buttons_State.PRESSED))
        {
            ButtonB.CurrentState = XC_Buttons_State.RELEASED;
        }
        else if (CurrentGamePadState.Buttons.B == ButtonState.Released && ButtonB.CurrentState == XC_Buttons_State.RELEASED)
        {
            ButtonB.CurrentState = XC_Buttons_State.NOT_PRESSED;
        }
    }

    //Check X button state
    void CheckXButtonState()
    {
        if (CurrentGamePadState.Buttons.X == ButtonState.Pressed && (ButtonX.CurrentState == XC_Buttons_State.NOT_PRESSED || ButtonX.CurrentState == XC_Buttons_State.RELEASED))
        {
            ButtonX.CurrentState = XC_Buttons_State.PRESSED;
        }
        else if (CurrentGamePadState.Buttons.X == ButtonState.Pressed && ButtonX.CurrentState == XC_Buttons_State.PRESSED)
        {
            ButtonX.CurrentState = XC_Buttons_State.HELD;
        }
        else if (CurrentGamePadState.Buttons.X == ButtonState.Released && (ButtonX.CurrentState == XC_Buttons_State.HELD || ButtonX.CurrentState == XC_Buttons_State.PRESSED))
        {
            ButtonX.CurrentState = XC_Buttons_State.RELEASED;
        }
        else if (CurrentGamePadState.Buttons.X == ButtonState.Released && ButtonX.CurrentState == XC_Buttons_State.RELEASED)
        {
            ButtonX.CurrentState = XC_Buttons_State.NOT_PRESSED;
        }
    }

    //Check Y button state
    void CheckYButtonState()
    {
        if (CurrentGamePadState.Buttons.Y == ButtonState.Pressed && (ButtonY.CurrentState == XC_Buttons_State.NOT_PRESSED || ButtonY.CurrentState == XC_Buttons_State.RELEASED))
        {
            ButtonY.CurrentState = XC_Buttons_State.PRESSED;
        }
        else if (CurrentGamePadState.Buttons.Y == ButtonState.Pressed && ButtonY.CurrentState == XC_Buttons_State.PRESSED)
        {
            ButtonY.CurrentState = XC_Buttons_State.HELD;
        }
        else if (CurrentGamePadState.Buttons.Y == ButtonState.Released && (ButtonY.CurrentState == XC_Buttons_State.HELD || ButtonY.CurrentState == XC_Buttons_State.PRESSED))
        {
            ButtonY.CurrentState = XC_Buttons_State.RELEASED;
        }
        else if (CurrentGamePadState.Buttons.Y == ButtonState.Released && ButtonY.CurrentState == XC_Buttons_State.RELEASED)
        {
            ButtonY.CurrentState = XC_Buttons_State.NOT_PRESSED;
        }
    }

    //Check LB button state
    void CheckLBButtonState()
    {
        if (CurrentGamePadState.Buttons.LeftShoulder == ButtonState.Pressed && (ButtonLB.CurrentState == XC_Buttons_State.NOT_PRESSED || ButtonLB.CurrentState == XC_Buttons_State.RELEASED))
        {
            ButtonLB.CurrentState = XC_Buttons_State.PRESSED;
        }
        else if (CurrentGamePadState.Buttons.LeftShoulder == ButtonState.Pressed && ButtonLB.CurrentState == XC_Buttons_State.PRESSED)
        {
            ButtonLB.CurrentState = XC_Buttons_State.HELD;
        }
        else if (CurrentGamePadState.Buttons.LeftShoulder == ButtonState.Released && (ButtonLB.CurrentState == XC_Buttons_State.HELD || ButtonLB.CurrentState == XC_Buttons_State.PRESSED))
        {
            ButtonLB.CurrentState = XC_Buttons_State.RELEASED;
        }
        else if (CurrentGamePadState.Buttons.LeftShoulder == ButtonState.Released && ButtonLB.CurrentState == XC_Buttons_State.RELEASED)
        {
            ButtonLB.CurrentState = XC_Buttons_State.NOT_PRESSED;
        }
    }

    //Check LT button state (Trigger)
    void CheckLTButtonState()
    {
        // The analog trigger is treated as a button. A value strictly above LeftTriggerThreshold
        // counts as pressed, and a value equal to it counts as released. With the threshold left
        // at 0, any pull above 0 presses.
        if (CurrentGamePadState.Triggers.Left > LeftTriggerThreshold && (ButtonLT.CurrentState == XC_Buttons_State.NOT_PRESSED || ButtonLT.CurrentState == XC_Buttons_State.RELEASED))
        {
            ButtonLT.CurrentState = XC_Buttons_State.PRESSED;
        }
        else if (CurrentGamePadState.Triggers.Left > LeftTriggerThreshold && ButtonLT.CurrentState == XC_Buttons_State.PRESSED)
        {
            ButtonLT.CurrentState = XC_Buttons_State.HELD;
        }
        else if (CurrentGamePadState.Triggers.Left <= LeftTriggerThreshold && (ButtonLT.CurrentState == XC_Buttons_State.HELD || ButtonLT.CurrentState == XC_Buttons_State.PRESSED))
        {
            ButtonLT.CurrentState = XC_Buttons_State.RELEASED;
        }
        else if (CurrentGamePadState.Triggers.Left <= LeftTriggerThreshold && ButtonLT.CurrentState == XC_Buttons_State.RELEASED)
        {
            ButtonLT.CurrentState = XC_Buttons_State.NOT_PRESSED;
        }
    }

    //Check RB button state
    void CheckRBButtonState()
    {
        if (CurrentGamePadState.Buttons.RightShoulder == ButtonState.Pressed && (ButtonRB.CurrentState == XC_Buttons_State.NOT_PRESSED || ButtonRB.CurrentState == XC_Buttons_State.RELEASED))
        {
            ButtonRB.CurrentState = XC_Buttons_State.PRESSED;
        }
        else if (CurrentGamePadState.Buttons.RightShoulder == ButtonState.Pressed && ButtonRB.CurrentState == XC_Buttons_State.PRESSED)
        {
            ButtonRB.CurrentState = XC_Buttons_State.HELD;
        }
        else if (CurrentGamePadState.Buttons.RightShoulder == ButtonState.Released && (ButtonRB.CurrentState == XC_Buttons_State.HELD || ButtonRB.CurrentState == XC_Buttons_State.PRESSED))
        {
            ButtonRB.CurrentState = XC_Buttons_State.RELEASED;
        }
        else if (CurrentGamePadState.Buttons.RightShoulder == ButtonState.Released && ButtonRB.CurrentState == XC_Buttons_State.RELEASED)
        {
            ButtonRB.CurrentState = XC_Buttons_State.NOT_PRESSED;
        }
    }

    //Check RT button state (Trigger)
    void CheckRTButtonState()
    {
        // Same rule for the right trigger against RightTriggerThreshold.
        if (CurrentGamePadState.Triggers.Right > RightTriggerThreshold && (ButtonRT.CurrentState == XC_Buttons_State.NOT_PRESSED || ButtonRT.CurrentState == XC_Buttons_State.RELEASED))
        {
            ButtonRT.CurrentState = XC_Buttons_State.PRESSED;
        }
        else if (CurrentGamePadState.Triggers.Right > RightTriggerThreshold && ButtonRT.CurrentState == XC_Buttons_State.PRESSED)
        {
            ButtonRT.CurrentState = XC_Buttons_State.HELD;
        }
        else if (CurrentGamePadState.Triggers.Right <= RightTriggerThreshold && (ButtonRT.CurrentState == XC_Buttons_State.HELD || ButtonRT.CurrentState == XC_Buttons_State.PRESSED))
        {
            ButtonRT.CurrentState = XC_Buttons_State.RELEASED;
        }
        else if (CurrentGamePadState.Triggers.Right <= RightTriggerThreshold && ButtonRT.CurrentState == XC_Buttons_State.RELEASED)
        {
            ButtonRT.CurrentState = XC_Buttons_State.NOT_PRESSED;
        }
    }

    //Check Start button state
    void CheckStartButtonState()
    {
        if (CurrentGamePadState.Buttons.Start == ButtonState.Pressed && (ButtonStart.CurrentState == XC_Buttons_State.NOT_PRESSED || ButtonStart.CurrentState == XC_Buttons_State.RELEASED))
        {
            ButtonStart.CurrentState = XC_Buttons_State.PRESSED;
        }
        else if (CurrentGamePadState.Buttons.Start == ButtonState.Pressed && ButtonStart.CurrentState == XC_Buttons_State.PRESSED)
        {
            ButtonStart.CurrentState = XC_Buttons_State.HELD;
        }
        else if (CurrentGamePadState.Buttons.Start == ButtonState.Released && (ButtonStart.CurrentState == XC_Buttons_State.HELD || ButtonStart.CurrentState == XC_Buttons_State.PRESSED))
        {
            ButtonStart.CurrentState = XC_Buttons_State.RELEASED;
        }
        else if (CurrentGamePadState.Buttons.Start == ButtonState.Released && ButtonStart.CurrentState == XC_Buttons_State.RELEASED)
        {
            ButtonStart.CurrentState = XC_Buttons_State.NOT_PRESSED;
        }
    }

    //Check Back button state
    void CheckBackButtonState()
    {
        if (CurrentGamePadState.Buttons.Back == ButtonState.Pressed && (ButtonBack.CurrentState == XC_Buttons_State.NOT_PRESSED || ButtonBack.CurrentState == XC_Buttons_State.RELEASED))
        {
            ButtonBack.CurrentState = XC_Buttons_State.PRESSED;
        }
        else if (CurrentGamePadState.Buttons.Back == ButtonState.Pressed && ButtonBack.CurrentState == XC_Buttons_State.PRESSED)
        {
            ButtonBack.CurrentState = XC_Buttons_State.HELD;
        }
        else if (CurrentGamePadState.Buttons.Back == ButtonState.Released && (ButtonBack.CurrentState == XC_Buttons_State.HELD || ButtonBack.CurrentState == XC_Buttons_State.PRESSED))
        {
            ButtonBack.CurrentState = XC_Buttons_State.RELEASED;
        }
        else if (CurrentGamePadState.Buttons.Back == ButtonState.Released && ButtonBack.CurrentState == XC_Buttons_State.RELEASED)
        {
            ButtonBack.CurrentState = XC_Buttons_State.NOT_PRESSED;
        }
    }

    //Check press in LeftStick state
    void CheckLStickButtonState()
    {
        if (CurrentGamePadState.Buttons.LeftStick == ButtonState.Pressed && (ButtonLStick.CurrentState == XC_Buttons_State.NOT_PRESSED || ButtonLStick.CurrentState == XC_Buttons_State.RELEASED))
        {
            ButtonLStick.CurrentState = XC_Buttons_State.PRESSED;
        }
        else if (CurrentGamePadState.Buttons.LeftStick == ButtonState.Pressed && ButtonLStick.CurrentState == XC_Buttons_State.PRESSED)
        {
            ButtonLStick.CurrentState = XC_Buttons_State.HELD;
        }
        else if (CurrentGamePadState.Buttons.LeftStick == ButtonState.Released && (ButtonLStick.CurrentState == XC_Buttons_State.HELD || ButtonLStick.CurrentState == XC_Buttons_State.PRESSED))
        {
            ButtonLStick.CurrentState = XC_Buttons_State.RELEASED;
        }
        else if (CurrentGamePadState.Buttons.LeftStick == ButtonState.Released && ButtonLStick.CurrentState == XC_Buttons_State.RELEASED)
        {
            ButtonLStick.CurrentState = XC_Buttons_State.NOT_PRESSED;
        }
    }

    //Check press in RightStick state
    void CheckRStickButtonState()
    {
        if (CurrentGamePadState.Buttons.RightStick == ButtonState.Pressed && (ButtonRStick.CurrentState == XC_Buttons_State.NOT_PRESSED || ButtonRStick.CurrentState == XC_Buttons_State.RELEASED))
        {
            ButtonRStick.CurrentState = XC_Buttons_State.PRESSED;
        }
        else if (CurrentGamePadState.Buttons.RightStick == ButtonState.Pressed && ButtonRStick.CurrentState == XC_Buttons_State.PRESSED)
        {
            ButtonRStick.CurrentState = XC_Buttons_State.HELD;
        }
        else if (CurrentGamePadState.Buttons.RightStick == ButtonState.Released && (ButtonRStick.CurrentState == XC_Buttons_State.HELD || ButtonRStick.CurrentState == XC_Buttons_State.PRESSED))
        {
            ButtonRStick.CurrentState = XC_Buttons_State.RELEASED;
        }
        else if (CurrentGamePadState.Buttons.RightStick == ButtonState.Released && ButtonRStick.CurrentState == XC_Buttons_State.RELEASED)
        {
            ButtonRStick.CurrentState = XC_Buttons_State.NOT_PRESSED;
        }
    }

    //Check DPAD up state
    void CheckDPadUpButtonState()
    {
        if (CurrentGamePadState.DPad.Up == ButtonState.Pressed && (ButtonDPadUp.CurrentState == XC_Buttons_State.NOT_PRESSED || ButtonDPadUp.CurrentState == XC_Buttons_State.RELEASED))
        {
            ButtonDPadUp.CurrentState = XC_Buttons_State.PRESSED;
        }
        else if (CurrentGamePadState.DPad.Up == ButtonState.Pressed && ButtonDPadUp.CurrentState == XC_Buttons_State.PRESSED)
        {
            ButtonDPadUp.CurrentState = XC_Buttons_State.HELD;
        }
        else if (CurrentGamePadState.DPad.Up == ButtonState.Released && (ButtonDPadUp.CurrentState == XC_Buttons_State.HELD || ButtonDPadUp.CurrentState == XC_Buttons_State.PRESSED))
        {
            ButtonDPadUp.CurrentState = XC_Buttons_State.RELEASED;
        }
        else if (CurrentGamePadState.DPad.Up == ButtonState.Released && ButtonDPadUp.CurrentState == XC_Buttons_State.RELEASED)
        {
            ButtonDPadUp.CurrentState = XC_Buttons_State.NOT_PRESSED;
        }
    }

    //Check DPAD right state
    void CheckDPadRightButtonState()
    {
        if (CurrentGamePadState.DPad.Right == ButtonState.Pressed && (ButtonDPadRight.CurrentState == XC_Buttons_State.NOT_PRESSED || ButtonDPadRight.CurrentState == XC_Buttons_State.RELEASED))
        {
            ButtonDPadRight.CurrentState = XC_Buttons_State.PRESSED;
        }
        else if (CurrentGamePadState.DPad.Right == ButtonState.Pressed && ButtonDPadRight.CurrentState == XC_Buttons_State.PRESSED)
        {
            ButtonDPadRight.CurrentState = XC_Buttons_State.HELD;
        }
        else if (CurrentGamePadState.DPad.Right == ButtonState.Released && (ButtonDPadRight.CurrentState == XC_Buttons_State.HELD || ButtonDPadRight.CurrentState == XC_Buttons_State.PRESSED))
        {
            ButtonDPadRight.CurrentState = XC_Buttons_State.RELEASED;
        }
        else if (CurrentGamePadState.DPad.Right == ButtonState.Released && ButtonDPadRight.CurrentState == XC_Buttons_State.RELEASED)
        {
            ButtonDPadRight.CurrentState = XC_Buttons_State.NOT_PRESSED;
        }
    }

    //Check DPAD down state
    void CheckDPadDownButtonState()
    {
        if (CurrentGamePadState.DPad.Down == ButtonState.Pressed && (ButtonDPadDown.CurrentState == XC_Buttons_State.NOT_PRESSED || ButtonDPadDown.CurrentState == XC_Buttons_State.RELEASED))
        {
            ButtonDPadDown.CurrentState = XC_Buttons_State.PRESSED;
        }
        else if (CurrentGamePadState.DPad.Down == ButtonState.Pressed && ButtonDPadDown.CurrentState == XC_Buttons_State.PRESSED)
        {
            ButtonDPadDown.CurrentState = XC_Buttons_State.HELD;
        }
        else if (CurrentGamePadState.DPad.Down == ButtonState.Released && (ButtonDPadDown.CurrentState == XC_Buttons_State.HELD || ButtonDPadDown.CurrentState == XC_Buttons_State.PRESSED))
        {
            ButtonDPadDown.CurrentState = XC_Buttons_State.RELEASED;
        }
        else if (CurrentGamePadState.DPad.Down == ButtonState.Released && ButtonDPadDown.CurrentState == XC_Buttons_State.RELEASED)
        {
            ButtonDPadDown.CurrentState = XC_Buttons_State.NOT_PRESSED;
        }
    }


    //Check DPAD left state
    void CheckDPadLeftButtonState()
    {
        if (CurrentGamePadState.DPad.Left == ButtonState.Pressed && (ButtonDPadLeft.CurrentState == XC_Buttons_State.NOT_PRESSED || ButtonDPadLeft.CurrentState == XC_Buttons_State.RELEASED))
        {
            ButtonDPadLeft.CurrentState = XC_Buttons_State.PRESSED;
        }
        else if (CurrentGamePadState.DPad.Left == ButtonState.Pressed && ButtonDPadLeft.CurrentState == XC_Buttons_State.PRESSED)
        {
            ButtonDPadLeft.CurrentState = XC_Buttons_State.HELD;
        }
        else if (CurrentGamePadState.DPad.Left == ButtonState.Released && (ButtonDPadLeft.CurrentState == XC_Buttons_State.HELD || ButtonDPadLeft.CurrentState == XC_Buttons_State.PRESSED))
        {
            ButtonDPadLeft.CurrentState = XC_Buttons_State.RELEASED;
        }
        else if (CurrentGamePadState.DPad.Left == ButtonState.Released && ButtonDPadLeft.CurrentState == XC_Buttons_State.RELEASED)
        {
            ButtonDPadLeft.CurrentState = XC_Buttons_State.NOT_PRESSED;
        }
    }


    //Left Stick

    //Check if left stick is used
    public void CheckLeftStick()
    {
        // Copies the last snapshot into fields, with the angle and magnitude. They go stale until
        // CheckGamepadState and this method run again.
        LeftStickX = GetLeftStickXValue();
        LeftStickY = GetLeftStickYValue();
        CheckLeftStickAngle();
        CheckLeftStickMagnitude();
    }

    //Get the value from the Left stick X axis
    public float GetLeftStickXValue()
    {
        return CurrentGamePadState.ThumbSticks.Left.X;
    }

    //Get the value from the Left stick X axis and support DPad Left and Right while pressed. Left = -1.0f, Right = 1.0f
    public float GetLeftStickXValuePlusDPad()
    {
        // The D-pad overrides the stick only once it is HELD, so on the first frame of a press the
        // raw stick value is returned. Left wins when both are held.
        if (ButtonDPadLeft.CurrentState == XC_Buttons_State.HELD)
            return -1.0f;
        else if (ButtonDPadRight.CurrentState == XC_Buttons_State.HELD)
            return 1.0f;
        else
            return CurrentGamePadState.ThumbSticks.Left.X;
    }

    //Function to check if the Left stick is x amout over horizontal deadzone
    //LEFT STICK			X                 Returned value
    //-1.0f<--  ------->1.0f                   On X = true
    //		    X
    public bool CheckIfLeftStickXIsOver(float Amount)
    {
        // Both ends are inclusive, and an Amount of 0 or below is always true. Example: with
        // Amount 0.5, X = -0.5 or 0.7 gives true and 0.3 gives false.
        if (CurrentGamePadState.ThumbSticks.Left.X >= Amount || CurrentGamePadState.ThumbSticks.Left.X <= -Amount)
            return true;
        return false;
    }

    //Get the value from the Left stick Y axis
    public float GetLeftStickYValue()
    {
        return CurrentGamePadState.ThumbSticks.Left.Y;
    }

    //Get the value from the Left stick Y axis and support DPad Down and Up while pressed. Down = -1.0f, Up = 1.0f
    public float GetLeftStickYValuePlusDPad()
    {
        if (ButtonDPadDown.CurrentState == XC_Buttons_State.HELD)
            return -1.0f;
        else if (ButtonDPadUp.CurrentState == XC_Buttons_State.HELD)
            return 1.0f;
        else
            return CurrentGamePadState.ThumbSticks.Left.Y;
    }

    //Function to check if the Left stick is x amout over vertical deadzone
    //       Y
    // LEFT STICK            Returned value
    // 1.0f^                     On Y = true 
    // 	    |  
    // -1.0f
    public bool CheckIfLeftStickYIsOver(float Amount)
    {
        if (CurrentGamePadState.ThumbSticks.Left.Y >= Amount || CurrentGamePadState.ThumbSticks.Left.Y <= -Amount)
            return true;
        return false;
    }

    /*
    LEFT STICK ANGLES   
        90
         |
     180-+-0
         |
        270 
    0 can be seen as 360
    */

    //Function to check if the current controller's Left stick angle is over a certain angle radius
    public bool CheckIfCurrentLeftAngleIsInAngleRange(float Min, float Max)
    {
        //Range wrapping around 0 when Min is greater than Max
        if (Min > Max)
        {
            // Wrapping range, both ends inclusive. Example: Min 315 and Max 45 match 350 and 10
            // but not 180. Reads LeftStickAngle, which changes only when CheckLeftStickAngle runs.
            if ((LeftStickAngle >= Min && LeftStickAngle <= 360.0f) || (LeftStickAngle <= Max && LeftStickAngle >= 0.0f))
                return true;
            return false;
        }
        else
        {
            // Plain inclusive range. Min equal to Max matches only that exact angle.
            if (LeftStickAngle >= Min && LeftStickAngle <= Max)
                return true;
            return false;
        }

    }

    //Compute the angle of inclination of the Left stick
    void CheckLeftStickAngle()
    {
        // Atan2 takes X first, so the angle is measured clockwise from stick-up. (0,1) gives 0,
        // (1,0) gives 90, (0,-1) gives 180, and (-1,0) gives -90, lifted to 270 below. A centred
        // stick, (0,0), also gives 0.
        float Angle = Mathf.Atan2(GetLeftStickXValue(), GetLeftStickYValue()) * 180.0f / Mathf.PI;

        // Maps (-180, 180] onto [0, 360), so range checks never see negatives.
        if (Angle < 0.0f)
            Angle = Angle + 360.0f;

        LeftStickAngle = Angle;
    }

    //Compute the magnitude of the Left stick movement
    void CheckLeftStickMagnitude()
    {
        // Length of the (X, Y) vector. Example: X 0.3 and Y 0.4 give 0.5.
        LeftStickMagnitude = Mathf.Abs(Mathf.Sqrt(GetLeftStickXValue() * GetLeftStickXValue() + GetLeftStickYValue() * GetLeftStickYValue()));
    }

    //Right Stick

    //Check if right stick is used
    public void CheckRightStick()
    {
        RightStickX = GetRightStickXValue();
        RightStickY = GetRightStickYValue();
        CheckRightStickAngle();
        CheckRightStickMagnitude();
    }

    //Get the value from the Right stick X axis
    public float GetRightStickXValue()
    {
        return CurrentGamePadState.ThumbSticks.Right.X;
    }

    //Get the value from the Right stick X axis and support DPad Left and Right while pressed. Left = -1.0f, Right = 1.0f
    public float GetRightStickXValuePlusDPad()
    {
        // As on the left stick, the D-pad overrides the stick once it is HELD, so on the first
        // frame of a press the raw stick value is returned. Left wins when both are held.
        if (ButtonDPadLeft.CurrentState == XC_Buttons_State.HELD)
            return -1.0f;
        else if (ButtonDPadRight.CurrentState == XC_Buttons_State.HELD)
            return 1.0f;
        else
            return CurrentGamePadState.ThumbSticks.Right.X;
    }

    //Function to check if the Right stick is x amout over horizontal deadzone    
    public bool CheckIfRightStickXIsOver(float Amount)
    {
        if (CurrentGamePadState.ThumbSticks.Right.X >= Amount || CurrentGamePadState.ThumbSticks.Right.X <= -Amount)
            return true;
        return false;
    }

    //Get the value from the Right stick Y axis
    public float GetRightStickYValue()
    {
        return CurrentGamePadState.ThumbSticks.Right.Y;
    }

    //Get the value from the Right stick Y axis and support DPad Down and Up while pressed. Down = -1.0f, Up = 1.0f
    public float GetRightStickYValuePlusDPad()
    {
        // Same override as the X axis. Down wins when both are held.
        if (ButtonDPadDown.CurrentState == XC_Buttons_State.HELD)
            return -1.0f;
        else if (ButtonDPadUp.CurrentState == XC_Buttons_State.HELD)
            return 1.0f;
        else
            return CurrentGamePadState.ThumbSticks.Right.Y;
    }

    //Function to check if the Right stick is x amout over vertical deadzone
    public bool CheckIfRightStickYIsOver(float Amount)
    {
        if (CurrentGamePadState.ThumbSticks.Right.Y >= Amount || CurrentGamePadState.ThumbSticks.Right.Y <= -Amount)
            return true;
        return false;
    }

    /*
    RIGHT STICK ANGLES   
        90
         |
     180-+-0
         |
        270 
    0 can be seen as 360
    */

    //Function to check if the current controller's Right stick angle is over a certain angle radius
    public bool CheckIfCurrentRightAngleIsInAngleRange(float Min, float Max)
    {
        //Range wrapping around 0 when Min is greater than Max
        if (Min > Max)
        {
            // Wrapping range for RightStickAngle, same rules and example as the left stick.
            if ((RightStickAngle >= Min && RightStickAngle <= 360.0f) || (RightStickAngle <= Max && RightStickAngle >= 0.0f))
                return true;
            return false;
        }
        else
        {
            if (RightStickAngle >= Min && RightStickAngle <= Max)
                return true;
            return false;
        }
    }

    //Compute the angle of inclination of the Right stick
    void CheckRightStickAngle()
    {
        // Same convention as the left stick: 0 is up, and the angle grows clockwise.
        float Angle = Mathf.Atan2(GetRightStickXValue(), GetRightStickYValue()) * 180.0f / Mathf.PI;

        if (Angle < 0.0f)
            Angle = Angle + 360.0f;

        RightStickAngle = Angle;
    }

    //Compute the magnitude of the Right stick movement
    void CheckRightStickMagnitude()
    {
        RightStickMagnitude = Mathf.Abs(Mathf.Sqrt(GetRightStickXValue() * GetRightStickXValue() + GetRightStickYValue() * GetRightStickYValue()));
    }

    //Vibration

    //Vibrate with Duration, ForceLeftRotor and ForceRightRotor
    public void Vibrate(float Duration, float ForceLeftRotor, float ForceRightRotor)
    {
        // With vibration disabled the request is dropped, not queued for later.
        if(EnableVibration)
        {
            VibrationData VData = new VibrationData(Duration, ForceLeftRotor, ForceRightRotor, Vibration_Mode.SIMPLE);

            // The coroutine runs on the manager's MonoBehaviour. If that GameObject is deactivated
            // or destroyed before Duration passes, the step that restores or stops the motors
            // never runs.
            XCM.StartCoroutine(ExecuteSimpleVibration(VData));
        }
    }

    //Execute the vibration
    IEnumerator ExecuteSimpleVibration(VibrationData VData)
    {
        // Started while a continuous vibration runs. The timed forces replace it for Duration
        // seconds, then the continuous forces come back if it is still on. The shared counter
        // below is not touched in this branch.
        if (IsInContinuousVibration)//Checking if there is a continuous vibration before starting the simple vibration
        {
            // Save only a continuous record, the one now current. When several timed vibrations
            // overlap a continuous one, a later call would otherwise save the earlier timed record
            // here, and the continuous forces could not be restored.
            if (CurrentVData.Mode == Vibration_Mode.CONTINUOUS)
                PreviousVData = CurrentVData;

            CurrentVData = VData;

            //Setting the vibration
            GamePad.SetVibration(Index, VData.ForceLeftRotor, VData.ForceRightRotor);

            // Scaled game time, as in the other branch. A paused timeScale holds these forces on.
            yield return new WaitForSeconds(VData.Duration);

            // The continuous vibration is still active, so its record becomes current again and
            // its forces are re-applied. If StopContinousVibration ran during the wait, the flag
            // is false and this is skipped.
            if (PreviousVData.Mode == Vibration_Mode.CONTINUOUS && IsInContinuousVibration)
            {
                CurrentVData = PreviousVData;
                GamePad.SetVibration(Index, PreviousVData.ForceLeftRotor, PreviousVData.ForceRightRotor);
            }
            else if (CurrentVData.Mode == Vibration_Mode.CONTINUOUS && IsInContinuousVibration)
            {
                GamePad.SetVibration(Index, CurrentVData.ForceLeftRotor, CurrentVData.ForceRightRotor);
            }
            else
            {
                // Nothing is left to resume: mark idle and set both motors to zero.
                CurrentVData = new VibrationData(-2f, 0f, 0f, Vibration_Mode.NONE);
                GamePad.SetVibration(Index, CurrentVData.ForceLeftRotor, CurrentVData.ForceRightRotor);
            }

        }
        else//Executing the vibration normally
        {
            // Counts timed vibrations started outside continuous mode that have not finished their
            // wait. Example: two calls 0.2 s apart raise it to 2, and the first one to finish sees
            // a value above 1.
            _currentVibrationCallQueue = _currentVibrationCallQueue + 1;
            PreviousVData = CurrentVData;
            CurrentVData = VData;
            //Setting the vibration
            GamePad.SetVibration(Index, VData.ForceLeftRotor, VData.ForceRightRotor);

            // WaitForSeconds runs on scaled game time. With Time.timeScale at 0 the timer does not
            // advance, and the motors keep the forces set above.
            yield return new WaitForSeconds(VData.Duration);

            // Whether this vibration is still the current record, or a later one has replaced it.
            bool isCurrent = CurrentVData.Equals(VData);

            // Another timed vibration is still in flight (counter above 1), so its forces are
            // re-applied instead of cutting the motors: the record saved before this call while
            // this one is current, else the later one now current. Example: a 1 s call at 0.3,
            // then a 0.2 s call at 0.8; when the 0.2 s ends the motors go back to 0.3.
            if (PreviousVData.Mode == Vibration_Mode.SIMPLE && _currentVibrationCallQueue > 1 && isCurrent)
            {
                GamePad.SetVibration(Index, PreviousVData.ForceLeftRotor, PreviousVData.ForceRightRotor);
            }
            else if ((CurrentVData.Mode == Vibration_Mode.CONTINUOUS && IsInContinuousVibration) || (CurrentVData.Mode == Vibration_Mode.SIMPLE && !isCurrent))
            {
                GamePad.SetVibration(Index, CurrentVData.ForceLeftRotor, CurrentVData.ForceRightRotor);
            }
            else
            {
                GamePad.SetVibration(Index, 0f, 0f);
            }
            
            // Paired with the increment above, and clamped so it never goes below zero.
            _currentVibrationCallQueue = _currentVibrationCallQueue - 1;

            if (_currentVibrationCallQueue < 0)
                _currentVibrationCallQueue = 0;
            
            // Reset only while this vibration is the current record, so a continuous or later
            // timed one started meanwhile stays current for ResumeVibration.
            if (isCurrent)
                CurrentVData = new VibrationData(-2f, 0f, 0f, Vibration_Mode.NONE);
        }
    }

    //While the variable is turned on. Vibrate and if the variable is turned off. Stop the vibration
    public void VibrateContinuous(float ForceLeftRotor, float ForceRightRotor)
    {
        if (EnableVibration)
        {
            // Sets only the flag and the current record; PreviousVData is left alone. The forces
            // apply at once, over any timed vibration in progress, and stay until
            // StopContinousVibration.
            IsInContinuousVibration = true;
            CurrentVData = new VibrationData(-1f, ForceLeftRotor, ForceRightRotor, Vibration_Mode.CONTINUOUS);
            GamePad.SetVibration(Index, ForceLeftRotor, ForceRightRotor);
        }
    }

    //Stop the continuous vibration and resume a normal simple vibration or stop the vibration
    public void StopContinousVibration()
    {
        // Only a continuous record is moved aside. If a timed vibration is current, it stays
        // current and its forces are re-applied below, so it keeps running to the end of its
        // duration.
        if(CurrentVData.Mode == Vibration_Mode.CONTINUOUS)
        {
            PreviousVData = CurrentVData;
            CurrentVData = new VibrationData(-2f, 0f, 0f, Vibration_Mode.NONE);
        }

        // Not gated on EnableVibration, so this still stops the motors after vibration has been
        // disabled.
        GamePad.SetVibration(Index, CurrentVData.ForceLeftRotor, CurrentVData.ForceRightRotor);
        // Cleared last. Any timed vibration started during the continuous one sees false when its
        // wait ends, and it stops the motors instead of restoring the continuous forces.
        IsInContinuousVibration = false;
    }

    //Pause the vibration
    public void PauseVibration()
    {
        // Leaves CurrentVData untouched so ResumeVibration can restore it. A timed vibration that
        // is still waiting will set the motors again when its wait ends.
        GamePad.SetVibration(Index, 0.0f, 0.0f);
    }

    //Resume the vibration previously paused
    public void ResumeVibration()
    {
        // Uses whatever record is current. After the current timed vibration finishes this is
        // NONE, and nothing is sent.
        if(EnableVibration && CurrentVData.Mode != Vibration_Mode.NONE)
            GamePad.SetVibration(Index, CurrentVData.ForceLeftRotor, CurrentVData.ForceRightRotor);
    }

    //Provide information to know if controller is properly connected
    public void CheckGamepadState()
    {
        // Every button and stick read uses this snapshot. Call this once per frame, before
        // CheckButtons and the stick methods.
        CurrentGamePadState = GamePad.GetState(Index);

        // Fires only on the connected-to-disconnected edge, once per loss. Reconnecting raises
        // nothing here.
        if (!CurrentGamePadState.IsConnected && _tempGamePadConnectionState)
        {
            XCM.StartCoroutine(XCM.CallOnDisconnection(Index));
        }

        // Remembered for the edge test on the next call.
        _tempGamePadConnectionState = CurrentGamePadState.IsConnected;
    }
}
