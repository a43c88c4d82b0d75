/*
 * A trigger volume in a tutorial level: when a player ship's collider enters, the step chosen in
 * _currentStep decides what happens, such as forcing a colour on the solo ship, asking
 * TutorialManager to show a tutorial page, or running a short scripted opening move. Solo steps
 * respond only to the Player_Solo tag and coop steps only to Player_Coop_One or Player_Coop_Two; a
 * step that does not match the entering tag does nothing. Opening coroutines push the ship's stick
 * and an upward dash for 0.2 seconds, then reset them. Coop steps other than the opening
 * deactivate this GameObject after firing, while solo steps leave it active.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TutorialWorkShopScript : MonoBehaviour
{

    //enums
    public enum TutorialWSStep
    {
        /// <summary>
        /// Solo values come first, then coop values; since _currentStep is public, each trigger
        /// object carries its own step.
        /// </summary>
        Step0_Opening_Solo, Step1_Move_Dash_Solo, Step3_ForceShieldColour1, Step4_ForceShieldColour2, Step5_ForceShieldColourFusion,
        Step6_ChangeColour,
        Step0_Opening_Coop, Step1_Move_Dash_Coop, Step2_Fusion, Step3_Life
    }

    //attriuts
    public TutorialWSStep _currentStep;

    private GameManagerScript _gameManager;


    // Use this for initialization
    void Awake()
    {
        // Cached once in Awake; every step and coroutine goes through it to reach the tutorial,
        // gameplay and camera managers.
        _gameManager = GameManagerScript.Instance;
    }

    /// <summary>
    /// Unity calls this on each entry of a collider into this trigger; solo steps keep the object
    /// active, so every re-entry runs the step again.
    /// </summary>
    public void OnTriggerEnter(Collider col)
    {

        // Tags are compared exactly, and only the three player tags below are handled; any other
        // collider is ignored.
        if (col.tag == "Player_Solo")
        {

            switch (_currentStep)
            {

                case TutorialWSStep.Step0_Opening_Solo:
                    StartCoroutine("LaunchOpeningSolo");
                    break;

                case TutorialWSStep.Step1_Move_Dash_Solo:
                    _gameManager.TutorialManager.ExecuteShowMoveAndDashTutorialSolo();
                    break;

                case TutorialWSStep.Step3_ForceShieldColour1:
                    // The colour is written to the property and also passed to ApplyNewColour with
                    // the same value: COLOUR1 here, COLOUR2 and COLOUR_FUSION in the next two
                    // steps.
                    _gameManager.GameplayManager.PlayerSolo.CurrentPlayerColor = PlayerShipControlScript.Player_Color.COLOUR1;
                    _gameManager.GameplayManager.PlayerSolo.ApplyNewColour(PlayerShipControlScript.Player_Color.COLOUR1);
                    break;

                case TutorialWSStep.Step4_ForceShieldColour2:
                    _gameManager.GameplayManager.PlayerSolo.CurrentPlayerColor = PlayerShipControlScript.Player_Color.COLOUR2;
                    _gameManager.GameplayManager.PlayerSolo.ApplyNewColour(PlayerShipControlScript.Player_Color.COLOUR2);
                    break;

                case TutorialWSStep.Step5_ForceShieldColourFusion:
                    _gameManager.GameplayManager.PlayerSolo.CurrentPlayerColor = PlayerShipControlScript.Player_Color.COLOUR_FUSION;
                    _gameManager.GameplayManager.PlayerSolo.ApplyNewColour(PlayerShipControlScript.Player_Color.COLOUR_FUSION);
                    break;

                case TutorialWSStep.Step6_ChangeColour:
                    _gameManager.TutorialManager.ShowChangeColourWS();
                    break;
            }

        }
        else if (col.tag == "Player_Coop_One")
        {

            // Player one handles every coop step, including the move and dash tutorial.
            switch (_currentStep)
            {

                case TutorialWSStep.Step0_Opening_Coop:
                    StartCoroutine("LaunchOpeningCoopOne");
                    break;

                case TutorialWSStep.Step1_Move_Dash_Coop:
                    _gameManager.TutorialManager.ExecuteShowMoveAndDashTutorialCoop();
                    // A deactivated GameObject receives no further trigger events, so this step
                    // fires once for whichever coop ship arrives first.
                    this.gameObject.SetActive(false);
                    break;

                case TutorialWSStep.Step2_Fusion:
                    _gameManager.TutorialManager.ShowFusionWS();
                    this.gameObject.SetActive(false);
                    break;

                case TutorialWSStep.Step3_Life:
                    _gameManager.TutorialManager.ShowLifeWS();
                    this.gameObject.SetActive(false);
                    break;
            }

        }
        else if (col.tag == "Player_Coop_Two")
        {

            // Player two has no Step1_Move_Dash_Coop case, so that step only fires when player one
            // enters.
            switch (_currentStep)
            {

                // Each coop ship runs its own opening coroutine; only player one's also swaps the
                // camera's animator controller.
                case TutorialWSStep.Step0_Opening_Coop:
                    StartCoroutine("LaunchOpeningCoopTwo");
                    break;

                case TutorialWSStep.Step2_Fusion:
                    _gameManager.TutorialManager.ShowFusionWS();
                    this.gameObject.SetActive(false);
                    break;

                case TutorialWSStep.Step3_Life:
                    _gameManager.TutorialManager.ShowLifeWS();
                    this.gameObject.SetActive(false);
                    break;


            }

        }
    }

    // COROUTINES
    IEnumerator LaunchOpeningSolo()
    {
        //On définit la bonne animation
        _gameManager.CameraManager.MainCameraAnimator.runtimeAnimatorController = _gameManager.TutorialManager.MainCameraAnimationController;

        //On effectue notre mouvement
        _gameManager.GameplayManager.PlayerSolo.StartCoroutine("ForceStickValue", new float[2] { 0.0f, 1.0f });

        // The dash direction is set before ExecuteDashByTime starts; both it and ForceStickValue
        // are started by name on the ship, and StartCoroutine by name takes one argument, hence
        // the stick pair 0, 1 packed in a two-element array.
        _gameManager.GameplayManager.PlayerSolo.DashDirection = PlayerShipControlScript.Dash_Direction.UP;
        _gameManager.GameplayManager.PlayerSolo.StartCoroutine("ExecuteDashByTime");

        //APRES N SECONDES
        yield return new WaitForSeconds(0.2f);

        //On met des fausses valeurs de stick et autre pour arreter le mouvement
        _gameManager.GameplayManager.PlayerSolo.StopCoroutine("ForceStickValue");
        // ForceStickValue was started by name on this same ship, which is what lets StopCoroutine
        // with the string stop it; ResetStickValue then clears the forced input.
        _gameManager.GameplayManager.PlayerSolo.ResetStickValue();

        // Returning the dash direction to NONE after the 0.2 second wait ends the scripted upward
        // dash input.
        _gameManager.GameplayManager.PlayerSolo.DashDirection = PlayerShipControlScript.Dash_Direction.NONE;

    }

    /// <summary>
    /// Same scripted opening as the solo one, applied to the first coop ship, including the camera
    /// animator controller swap.
    /// </summary>
    IEnumerator LaunchOpeningCoopOne()
    {
        //On définit la bonne animation
        _gameManager.CameraManager.MainCameraAnimator.runtimeAnimatorController = _gameManager.TutorialManager.MainCameraAnimationController;

        //On effectue notre mouvement
        _gameManager.GameplayManager.PlayerCoopOne.StartCoroutine("ForceStickValue", new float[2] { 0.0f, 1.0f });

        _gameManager.GameplayManager.PlayerCoopOne.DashDirection = PlayerShipControlScript.Dash_Direction.UP;
        _gameManager.GameplayManager.PlayerCoopOne.StartCoroutine("ExecuteDashByTime");

        //APRES N SECONDES
        yield return new WaitForSeconds(0.2f);

        //On met des fausses valeurs de stick et autre pour arreter le mouvement
        _gameManager.GameplayManager.PlayerCoopOne.StopCoroutine("ForceStickValue");
        _gameManager.GameplayManager.PlayerCoopOne.ResetStickValue();

        _gameManager.GameplayManager.PlayerCoopOne.DashDirection = PlayerShipControlScript.Dash_Direction.NONE;

    }

    /// <summary>
    /// Second coop ship's opening: same 0.2 second stick and dash sequence, but it does not touch
    /// the camera animator controller.
    /// </summary>
    IEnumerator LaunchOpeningCoopTwo()
    {
        //On effectue notre mouvement
        _gameManager.GameplayManager.PlayerCoopTwo.StartCoroutine("ForceStickValue", new float[2] { 0.0f, 1.0f });

        _gameManager.GameplayManager.PlayerCoopTwo.DashDirection = PlayerShipControlScript.Dash_Direction.UP;
        _gameManager.GameplayManager.PlayerCoopTwo.StartCoroutine("ExecuteDashByTime");

        //APRES N SECONDES
        yield return new WaitForSeconds(0.2f);

        //On met des fausses valeurs de stick et autre pour arreter le mouvement
        _gameManager.GameplayManager.PlayerCoopTwo.StopCoroutine("ForceStickValue");
        _gameManager.GameplayManager.PlayerCoopTwo.ResetStickValue();

        // Ends with the dash direction back at NONE, matching the other two openings.
        _gameManager.GameplayManager.PlayerCoopTwo.DashDirection = PlayerShipControlScript.Dash_Direction.NONE;
    }
}
