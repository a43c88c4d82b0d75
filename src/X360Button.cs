/*
 * Models one Xbox 360 controller button on top of XInputDotNetPure: X360Button holds the button's
 * name and current state, and its four queries each compare that state with one
 * X360GamePad.XC_Buttons_State value. Each subclass only fixes ButtonName for one control and
 * starts CurrentState at NOT_PRESSED. The LT and RT subclasses also keep a GamePadState given to
 * their constructor and read the analog trigger value from it. Nothing here advances CurrentState
 * after construction, so it changes only when other code writes the public field.
 */
using XInputDotNetPure;
using UnityEngine;

/// <summary>
/// Serializable so instances held in Unity serialized fields show their ButtonName and CurrentState
/// in the inspector.
/// </summary>
[System.Serializable]
public class X360Button
{
    //Attributs
    [SerializeField]
    public X360GamePad.XC_Buttons_Name ButtonName;
    /// <summary>
    /// Public and written by no method here; the query methods only read it.
    /// </summary>
    [SerializeField]
    public X360GamePad.XC_Buttons_State CurrentState;


    //Methodes
    public bool Pressed()
    {
        // Exact match on one state: PRESSED and HELD are separate values, so a button whose state
        // is HELD returns false here.
        if(CurrentState == X360GamePad.XC_Buttons_State.PRESSED)
            return true;
        else
            return false;
    }

    /// <summary>
    /// At most one of the four queries returns true for a given state, since each tests equality
    /// with a different value.
    /// </summary>
    public bool Held()
    {
        if (CurrentState == X360GamePad.XC_Buttons_State.HELD)
            return true;
        else
            return false;
    }

    public bool Released()
    {
        if (CurrentState == X360GamePad.XC_Buttons_State.RELEASED)
            return true;
        else
            return false;
    }

    /// <summary>
    /// NOT_PRESSED is the starting state set by every subclass constructor, so a fresh button
    /// reports true here until its state is changed.
    /// </summary>
    public bool NotPressed()
    {
        if (CurrentState == X360GamePad.XC_Buttons_State.NOT_PRESSED)
            return true;
        else
            return false;
    }

}

/// <summary>
/// The A, B, X, Y, LB, RB, Start, Back, both stick and four d-pad subclasses differ only in the
/// ButtonName they assign.
/// </summary>
public class X360ButtonA : X360Button
{
    //Constructeur et Methodes
    public X360ButtonA()
    {
        //Assignation de valeur
        ButtonName = X360GamePad.XC_Buttons_Name.A;
        CurrentState = X360GamePad.XC_Buttons_State.NOT_PRESSED;
    }
}

public class X360ButtonB : X360Button
{
    //Constructeur et Methodes
    public X360ButtonB()
    {
        //Assignation de valeur
        ButtonName = X360GamePad.XC_Buttons_Name.B;
        CurrentState = X360GamePad.XC_Buttons_State.NOT_PRESSED;
    }

}

public class X360ButtonX : X360Button
{
    //Constructeur et Methodes
    public X360ButtonX()
    {
        //Assignation de valeur
        ButtonName = X360GamePad.XC_Buttons_Name.X;
        CurrentState = X360GamePad.XC_Buttons_State.NOT_PRESSED;
    }
}

public class X360ButtonY : X360Button
{
    //Constructeur et Methodes
    public X360ButtonY()
    {
        //Assignation de valeur
        ButtonName = X360GamePad.XC_Buttons_Name.Y;
        CurrentState = X360GamePad.XC_Buttons_State.NOT_PRESSED;
    }
}

public class X360ButtonLB : X360Button
{
    //Constructeur et Methodes
    public X360ButtonLB()
    {
        //Assignation de valeur
        ButtonName = X360GamePad.XC_Buttons_Name.LB;
        CurrentState = X360GamePad.XC_Buttons_State.NOT_PRESSED;
    }
}

/// <summary>
/// Left trigger: besides the digital state it keeps the GamePadState passed in, so the analog value
/// can be read.
/// </summary>
public class X360ButtonLT : X360Button
{
    //Attributs
    GamePadState MyGamePad;

    //Constructeur et Methodes
    public X360ButtonLT(GamePadState NewGamePad)
    {
        //Assignation de valeur
        ButtonName = X360GamePad.XC_Buttons_Name.LT;
        CurrentState = X360GamePad.XC_Buttons_State.NOT_PRESSED;
        // Stored once in the constructor and not replaced anywhere in this class, so GetValue and
        // CheckIfOver read from this stored state.
        MyGamePad = NewGamePad;
    }

    public float GetValue()
    {
        return MyGamePad.Triggers.Left;
    }

    /// <summary>
    /// Inclusive threshold: with Amount 0.5, a left trigger value of exactly 0.5 returns true and
    /// 0.49 returns false.
    /// </summary>
    public bool CheckIfOver(float Amount)
    {
        if(MyGamePad.Triggers.Left >= Amount)
            return true;
        else
            return false;
    }
}

public class X360ButtonRB : X360Button
{
    //Constructeur et Methodes
    public X360ButtonRB()
    {
        //Assignation de valeur
        ButtonName = X360GamePad.XC_Buttons_Name.RB;
        CurrentState = X360GamePad.XC_Buttons_State.NOT_PRESSED;
    }

}

/// <summary>
/// Right trigger counterpart of X360ButtonLT, reading Triggers.Right instead of Triggers.Left.
/// </summary>
public class X360ButtonRT : X360Button
{
    //Attributs
    GamePadState MyGamePad;

    //Constructeur et Methodes
    public X360ButtonRT(GamePadState NewGamePad)
    {
        //Assignation de valeur
        ButtonName = X360GamePad.XC_Buttons_Name.RT;
        CurrentState = X360GamePad.XC_Buttons_State.NOT_PRESSED;
        MyGamePad = NewGamePad;
    }

    public float GetValue()
    {
        return MyGamePad.Triggers.Right;
    }

    public bool CheckIfOver(float Amount)
    {
        // Same inclusive test as the left trigger: a value of 0.8 against Amount 0.8 returns true.
        if (MyGamePad.Triggers.Right >= Amount)
            return true;
        else
            return false;
    }
}

public class X360ButtonStart : X360Button
{
    //Constructeur et Methodes
    public X360ButtonStart()
    {
        //Assignation de valeur
        ButtonName = X360GamePad.XC_Buttons_Name.START;
        CurrentState = X360GamePad.XC_Buttons_State.NOT_PRESSED;
    }
}

public class X360ButtonBack : X360Button
{
    //Constructeur et Methodes
    public X360ButtonBack()
    {
        //Assignation de valeur
        ButtonName = X360GamePad.XC_Buttons_Name.BACK;
        CurrentState = X360GamePad.XC_Buttons_State.NOT_PRESSED;
    }
}


/// <summary>
/// Tracks LSTICK as a digital state only; no axis value is read from the stick in this class.
/// </summary>
public class X360ButtonLStick : X360Button
{
    //Constructeur et Methodes
    public X360ButtonLStick()
    {
        //Assignation de valeur
        ButtonName = X360GamePad.XC_Buttons_Name.LSTICK;
        CurrentState = X360GamePad.XC_Buttons_State.NOT_PRESSED;
    }
}

public class X360ButtonRStick : X360Button
{
    //Constructeur et Methodes
    public X360ButtonRStick()
    {
        //Assignation de valeur
        ButtonName = X360GamePad.XC_Buttons_Name.RSTICK;
        CurrentState = X360GamePad.XC_Buttons_State.NOT_PRESSED;
    }
}

public class X360ButtonDPadUp : X360Button
{
    //Constructeur et Methodes
    public X360ButtonDPadUp()
    {
        //Assignation de valeur
        ButtonName = X360GamePad.XC_Buttons_Name.DPAD_UP;
        CurrentState = X360GamePad.XC_Buttons_State.NOT_PRESSED;
    }
}

public class X360ButtonDPadRight : X360Button
{
    //Constructeur et Methodes
    public X360ButtonDPadRight()
    {
        //Assignation de valeur
        ButtonName = X360GamePad.XC_Buttons_Name.DPAD_RIGHT;
        CurrentState = X360GamePad.XC_Buttons_State.NOT_PRESSED;
    }
}

public class X360ButtonDPadDown : X360Button
{
    //Constructeur et Methodes
    public X360ButtonDPadDown()
    {
        //Assignation de valeur
        ButtonName = X360GamePad.XC_Buttons_Name.DPAD_DOWN;
        CurrentState = X360GamePad.XC_Buttons_State.NOT_PRESSED;
    }
}

public class X360ButtonDPadLeft : X360Button
{
    //Constructeur et Methodes
    public X360ButtonDPadLeft()
    {
        //Assignation de valeur
        ButtonName = X360GamePad.XC_Buttons_Name.DPAD_LEFT;
        CurrentState = X360GamePad.XC_Buttons_State.NOT_PRESSED;
    }
}
