/*
 * Runs the basics tutorial as a chain of Unity coroutines: each stage fires triggers on a UI
 * animator, unlocks one set of player controls, and then polls player state every frame until the
 * player has done the shown action. Awake sets up key bindings for the solo or co-op game type and
 * records that that tutorial was launched. Solo runs move and dash, then the colour-change stage,
 * then hands over to survival mode. Co-op runs move and dash, then fusion, then the life stage,
 * which hands over to survival. All stages share the one _tempFloat progress counter, so two
 * stages running at the same time would add into the same count.
 */
using System.Collections;
using UnityEngine;
using XInputDotNetPure;

public class TutorialManagerScript : MonoBehaviour {

    /// <summary>
    /// Receives every tutorial trigger, from ShowMoveTutorial to HideEnd. The clips themselves live
    /// in its controller.
    /// </summary>
    public Animator _tutorialUIAnimator;
    /// <summary>
    /// Assigned to the main camera's animator only at the end of the solo colour stage. The co-op
    /// handover leaves the camera controller as it is.
    /// </summary>
    public RuntimeAnimatorController _mainCameraAnimationController;

    private bool _canSkipStep;
    /// <summary>
    /// Shared progress counter. It holds summed stick input, dash count, colour-change count or an
    /// end-prompt flag, depending on the running stage. Each stage resets it to 0 before use.
    /// </summary>
    private float _tempFloat;

    public Transform _centerPosition;
    /// <summary>
    /// World-space object that ShowForceShieldsWS moves and activates when a move-and-dash stage
    /// ends.
    /// </summary>
    public Transform _soloForceShieldsWS;

    private GameManagerScript _gameManager;

    public enum Current_Tuto_Step {
        MOVE,
        DASH
    }

    public Transform CenterPosition {
        get {
            return _centerPosition;
        }
        set {
            _centerPosition = value;
        }
    }

    public RuntimeAnimatorController MainCameraAnimationController {
        get {
            return _mainCameraAnimationController;
        }
        set {
            _mainCameraAnimationController = value;
        }
    }

    public GameManagerScript GameManager {
        get {
            return _gameManager;
        }
        set {
            _gameManager = value;
        }
    }

    /// <summary>
    /// Reads _gameManager, so GameManager must be assigned before Unity calls Awake, or the first
    /// line throws a NullReferenceException. If the game type is neither SOLO nor COOP, nothing is
    /// bound or recorded. The GameManager property and _gameManager are the same field.
    /// </summary>
    void Awake () {
        if(_gameManager.GameplayManager.CurrentGameType == GameplayManagerScript.Current_Game_Type.SOLO) {
            // The solo ship is kept from dying during the tutorial. Only the handover at the end
            // of ExecuteShowChangeColourWS sets CanDie back to true.
            _gameManager.GameplayManager.PlayerSolo.CanDie = false;
            GameManager.KeyBindingManager.InitializePSoloGamePadBinding();
            GameManager.KeyBindingManager.InitializePSoloKeyboardBinding();
            SecurePlayerPrefs.SetString("HaveLaunchedSoloBasicsTutorial", "Yes", "password");
        }
        else if(_gameManager.GameplayManager.CurrentGameType == GameplayManagerScript.Current_Game_Type.COOP) {
            GameManager.KeyBindingManager.InitializePOneGamePadBinding();
            GameManager.KeyBindingManager.InitializePOneKeyboardBinding();
            GameManager.KeyBindingManager.InitializePTwoGamePadBinding();
            GameManager.KeyBindingManager.InitializePTwoKeyboardBinding();
            SecurePlayerPrefs.SetString("HaveLaunchedCoopBasicsTutorial", "Yes", "password");
        }
    }

    public void ExecuteShowMoveAndDashTutorialSolo() {
        // Starting the coroutine by its string name lets it be stopped later with StopCoroutine
        // and the same name. In exchange, a misspelt name is not caught at compile time.
        StartCoroutine("ShowMoveAndDashTutorialSolo");
    }

    IEnumerator ShowMoveAndDashTutorialSolo() {
        _canSkipStep = false;
        _tempFloat = 0f;
        _tutorialUIAnimator.SetTrigger("ShowMoveTutorial");
        _gameManager.GameplayManager.PlayerSolo.InitializeControlsPlayerSoloForTutorialStep1(PlayerIndex.One);
        // Adds up absolute stick values once per frame, not per second, so progress depends on
        // frame rate. Holding the stick fully right adds 1 per frame and ends the loop after 4
        // frames. A full diagonal adds 2 per frame and ends it after 2.
        while(_tempFloat < 4f) {
            _tempFloat += Mathf.Abs(_gameManager.GameplayManager.PlayerSolo.LeftStickX) + Mathf.Abs(_gameManager.GameplayManager.PlayerSolo.LeftStickY);
            yield return null;
        }
        yield return new WaitForSeconds(2f);

        // Each OnPlayerDash event adds one to _tempFloat through CountDash. The wait loop below
        // therefore ends after three dashes.
        _gameManager.GameplayManager.PlayerSolo.OnPlayerDash += CountDash;
        _gameManager.GameplayManager.PlayerSolo.InitializeControlsPlayerSoloForTutorialStep2(PlayerIndex.One);
        _tempFloat = 0f;
        _tutorialUIAnimator.SetTrigger("ShowDashTutorial");
        // This loop only yields. All progress comes from CountDash, so if the event never fires,
        // the coroutine waits forever.
        while(_tempFloat < 3f) {
            yield return null;
        }
        // The counter is reused by later steps, so later dashes must no longer raise it.
        _gameManager.GameplayManager.PlayerSolo.OnPlayerDash -= CountDash;
        _tutorialUIAnimator.SetTrigger("HideDashTutorial");

        yield return new WaitForSeconds(2f);

        _gameManager.GameplayManager.PlayerSolo.DisableControlsPlayerForTutorial();
        // Clears the stick values that the movement loop read, so no leftover deflection stays
        // stored on the ship.
        _gameManager.GameplayManager.PlayerSolo.LeftStickX = 0f;
        _gameManager.GameplayManager.PlayerSolo.LeftStickY = 0f;
        // The centring coroutine is hosted on this MonoBehaviour, not on the player. Disabling or
        // destroying this object stops it.
        StartCoroutine(_gameManager.GameplayManager.PlayerSolo.ForceMovementToCenter());

        yield return new WaitForSeconds(1.2f);

        // The solo move-and-dash stage ends here. The colour stage does not start from this
        // coroutine; it waits for a separate call to ShowChangeColourWS.
        ShowForceShieldsWS();
    }

    public void ExecuteShowMoveAndDashTutorialCoop() {
        StartCoroutine("ShowMoveAndDashTutorialCoop");
    }

    IEnumerator ShowMoveAndDashTutorialCoop() {
        _canSkipStep = false;
        _tempFloat = 0f;
        _tutorialUIAnimator.SetTrigger("ShowMoveTutorial");
        _gameManager.GameplayManager.PlayerCoopOne.InitializeControlsPlayerOneForTutorialStep1(PlayerIndex.One);
        _gameManager.GameplayManager.PlayerCoopTwo.InitializeControlsPlayerTwoForTutorialStep1(PlayerIndex.Two);
        // The threshold is twice the solo one, but the input of both players goes into one sum.
        // One player can finish it alone: with player one at full (1, 0) and player two idle, the
        // sum grows by 1 per frame and ends after 8 frames.
        while(_tempFloat < 8f) {
            _tempFloat += Mathf.Abs(_gameManager.GameplayManager.PlayerCoopOne.LeftStickX) + Mathf.Abs(_gameManager.GameplayManager.PlayerCoopOne.LeftStickY);
            _tempFloat += Mathf.Abs(_gameManager.GameplayManager.PlayerCoopTwo.LeftStickX) + Mathf.Abs(_gameManager.GameplayManager.PlayerCoopTwo.LeftStickY);
            yield return null;
        }
        yield return new WaitForSeconds(2f);

        // Both ships raise the same counter through CountDash. Any split of six dashes finishes
        // the step, including six by a single player.
        _gameManager.GameplayManager.PlayerCoopOne.OnPlayerDash += CountDash;
        _gameManager.GameplayManager.PlayerCoopTwo.OnPlayerDash += CountDash;

        _gameManager.GameplayManager.PlayerCoopOne.InitializeControlsPlayerOneForTutorialStep2(PlayerIndex.One);
        _gameManager.GameplayManager.PlayerCoopTwo.InitializeControlsPlayerTwoForTutorialStep2(PlayerIndex.Two);
        _tempFloat = 0f;
        _tutorialUIAnimator.SetTrigger("ShowDashTutorial");
        while(_tempFloat < 6f) {
            yield return null;
        }
        // Both handlers are removed before the counter is reused. Otherwise later dashes would
        // keep changing _tempFloat during the fusion or life stages.
        _gameManager.GameplayManager.PlayerCoopOne.OnPlayerDash -= CountDash;
        _gameManager.GameplayManager.PlayerCoopTwo.OnPlayerDash -= CountDash;
        _tutorialUIAnimator.SetTrigger("HideDashTutorial");

        yield return new WaitForSeconds(2f);

        _gameManager.GameplayManager.PlayerCoopOne.DisableControlsPlayerForTutorial();
        _gameManager.GameplayManager.PlayerCoopTwo.DisableControlsPlayerForTutorial();
        _gameManager.GameplayManager.PlayerCoopOne.LeftStickX = 0f;
        _gameManager.GameplayManager.PlayerCoopOne.LeftStickY = 0f;
        _gameManager.GameplayManager.PlayerCoopTwo.LeftStickX = 0f;
        _gameManager.GameplayManager.PlayerCoopTwo.LeftStickY = 0f;
        StartCoroutine(_gameManager.GameplayManager.PlayerCoopOne.ForceMovementToCenter());
        StartCoroutine(_gameManager.GameplayManager.PlayerCoopTwo.ForceMovementToCenter());

        yield return new WaitForSeconds(1.2f);

        ShowForceShieldsWS();
    }

    /// <summary>
    /// Takes no arguments, so it fits OnPlayerDash as a plain handler. Every raised event adds
    /// exactly 1.
    /// </summary>
    void CountDash() {
        _tempFloat++;
    }

    public void ShowForceShieldsWS() {
        // Places the shields object at the GameplayManager's LimitUp transform before activating
        // it, so it appears at that position rather than where it was left.
        _soloForceShieldsWS.position = _gameManager.GameplayManager.LimitUp.position;
        _soloForceShieldsWS.gameObject.SetActive(true);
    }

    public void ShowChangeColourWS() {
        StartCoroutine(ExecuteShowChangeColourWS());
    }

    /// <summary>
    /// Works on PlayerSolo only. It is the solo counterpart of ExecuteShowFusionWS and
    /// ExecuteShowLifeWS.
    /// </summary>
    public IEnumerator ExecuteShowChangeColourWS() {
        _gameManager.GameplayManager.PlayerSolo.LeftStickX = 0f;
        _gameManager.GameplayManager.PlayerSolo.LeftStickY = 0f;
        // Scroll speed 0 keeps the camera from scrolling while the colour steps run. It is set to
        // 12 after the fusion colour is left, then to 8 at the handover.
        _gameManager.GameplayManager.CameraScrollingMovementSpeed = 0;
        yield return new WaitForSeconds(2f);
        _tempFloat = 0f;
        // Keeps the colour seen on the previous frame. Each frame where the colour differs from it
        // adds 1, so three changes end the loop. For example, A→B→A→B gives 3.
        PlayerShipControlScript.Player_Color CurrentColor = _gameManager.GameplayManager.PlayerSolo.CurrentPlayerColor;
        _gameManager.GameplayManager.PlayerSolo.InitializeControlsPlayerSoloForTutorialStep3(PlayerIndex.One);
        _tutorialUIAnimator.SetTrigger("ShowChangeColorTutorial1");
        while(_tempFloat < 3f) {
            if(CurrentColor != _gameManager.GameplayManager.PlayerSolo.CurrentPlayerColor) {
                _tempFloat += 1f;
            }
            CurrentColor = _gameManager.GameplayManager.PlayerSolo.CurrentPlayerColor;
            yield return null;
        }
        _gameManager.GameplayManager.PlayerSolo.InitializeControlsPlayerSoloForTutorialStep4(PlayerIndex.One);
        _tutorialUIAnimator.SetTrigger("ShowChangeColorTutorial2");
        // The first wait ends only once the colour equals COLOUR_FUSION. The second wait then ends
        // only once the ship leaves that colour. Both must happen, in that order, before scrolling
        // resumes.
        while(_gameManager.GameplayManager.PlayerSolo.CurrentPlayerColor != PlayerShipControlScript.Player_Color.COLOUR_FUSION) {
            yield return null;
        }
        _tutorialUIAnimator.SetTrigger("ShowChangeColorTutorial3");
        while(_gameManager.GameplayManager.PlayerSolo.CurrentPlayerColor == PlayerShipControlScript.Player_Color.COLOUR_FUSION) {
            yield return null;
        }

        _gameManager.GameplayManager.CameraScrollingMovementSpeed = 12;
        // The left HUD text is set from the speed value itself, so the two always match.
        _gameManager.InterfaceManager.CurrentLeftHUDDataText.text = _gameManager.GameplayManager.CameraScrollingMovementSpeed.ToString();

        yield return new WaitForSeconds(1f);

        _tutorialUIAnimator.SetTrigger("ShowEnd");

        _tempFloat = 0f;
        // Read once before the loop. GamePadOne and GamePadTwo are checked for null on every
        // frame, so a pad that is missing just skips its check.
        Xbox360ControllerManagerScript XCM = Xbox360ControllerManagerScript.Instance;
        // This loop waits until Return or the A button of either pad is pressed. Each branch breaks
        // out as soon as it sees the press.
        while(_tempFloat < 1f) {
            if(Input.GetKeyDown(KeyCode.Return)) {
                _tempFloat++;
                break;
            }
            else if(XCM.GamePadOne != null) {
                if(XCM.GamePadOne.ButtonA.Pressed()) {
                    _tempFloat++;
                    break;
                }
            }
            if(XCM.GamePadTwo != null) {
                if(XCM.GamePadTwo.ButtonA.Pressed()) {
                    _tempFloat++;
                    break;
                }
            }
            yield return null;
        }
        _tutorialUIAnimator.SetTrigger("HideEnd");

        // Five seconds pass after HideEnd before the survival handover below starts.
        yield return new WaitForSeconds(5f);

        _gameManager.CameraManager.MainCameraAnimator.runtimeAnimatorController = _mainCameraAnimationController;

        _gameManager.GameplayManager.PreventSpeedUp = false;
        _gameManager.GameplayManager.PlayerSolo.CanDie = true;
        _gameManager.WorkShopManager.gameObject.SetActive(true);
        // CurrentGameMode is assigned before LoadCurrentGameModeMods is called, so that call runs
        // with SURVIVAL as the current mode.
        _gameManager.GameplayManager.CurrentGameMode = GameplayManagerScript.Current_Game_Mode.SURVIVAL;
        _gameManager.GameplayManager.CanPerfectFusion = true;
        _gameManager.GameplayManager.LoadCurrentGameModeMods();
        _gameManager.InterfaceManager.HUDAnimator.SetTrigger("FadeIn");
        _gameManager.GameplayManager.CameraScrollingMovementSpeed = 8;
        _gameManager.InterfaceManager.CurrentLeftHUDDataText.text = _gameManager.GameplayManager.CameraScrollingMovementSpeed.ToString();
        // Resets CurrentTime to 0, so time spent in the tutorial is not carried into survival.
        _gameManager.GameplayManager.CurrentTime = 0f;
        _gameManager.GameplayManager.PlayerSolo.InitializeControlsPlayerSolo(PlayerIndex.One);
        // Stores 0 under this key with plain PlayerPrefs, unlike the SecurePlayerPrefs calls in
        // Awake.
        PlayerPrefs.SetInt("CanLaunchIntroInScenes", 0);
    }

    public void ShowFusionWS() {
        StartCoroutine(ExecuteShowFusionWS());
    }

    public IEnumerator ExecuteShowFusionWS() {
        _gameManager.GameplayManager.PlayerCoopOne.LeftStickX = 0f;
        _gameManager.GameplayManager.PlayerCoopOne.LeftStickY = 0f;
        _gameManager.GameplayManager.PlayerCoopTwo.LeftStickX = 0f;
        _gameManager.GameplayManager.PlayerCoopTwo.LeftStickY = 0f;
        _gameManager.GameplayManager.CameraScrollingMovementSpeed = 0;
        yield return new WaitForSeconds(2f);

        _tempFloat = 0f;
        _gameManager.GameplayManager.PlayerCoopOne.InitializeControlsPlayerOneForTutorialStep3(PlayerIndex.One);
        _gameManager.GameplayManager.PlayerCoopTwo.InitializeControlsPlayerTwoForTutorialStep3(PlayerIndex.Two);

        _tutorialUIAnimator.SetTrigger("ShowFusionTutorial1");
        // Polls IsFusionned every frame. The stage cannot go on until the two co-op ships have
        // fused.
        while(_gameManager.GameplayManager.IsFusionned == false) {
            yield return null;
        }
        _gameManager.GameplayManager.PlayerCoopFusion.DisableControlsPlayerForTutorial();

        _tutorialUIAnimator.SetTrigger("ShowFusionTutorial2");

        // The three six-second waits show tutorials 2 to 4 one after another, 18 seconds in all.
        // The fused ship's controls stay disabled during that time.
        yield return new WaitForSeconds(6f);

        _tutorialUIAnimator.SetTrigger("ShowFusionTutorial3");

        yield return new WaitForSeconds(6f);

        _tutorialUIAnimator.SetTrigger("ShowFusionTutorial4");

        yield return new WaitForSeconds(6f);

        _tutorialUIAnimator.SetTrigger("ShowFusionTutorial5");

        // The fused ship's step-4 controls are bound to PlayerIndex.Two. The full co-op handover
        // also binds it to that index.
        _gameManager.GameplayManager.PlayerCoopFusion.InitializeControlsPlayerFusionForTutorialStep4(PlayerIndex.Two);

        // Waits for the fusion to end before the fused ship's controls are disabled again.
        while(_gameManager.GameplayManager.IsFusionned == true) {
            yield return null;
        }
        _gameManager.GameplayManager.PlayerCoopFusion.DisableControlsPlayerForTutorial();

        _gameManager.GameplayManager.PlayerCoopFusion.LeftStickX = 0f;
        _gameManager.GameplayManager.PlayerCoopFusion.LeftStickY = 0f;

        yield return new WaitForSeconds(2f);

        _gameManager.GameplayManager.CameraScrollingMovementSpeed = 12;
        _gameManager.InterfaceManager.CurrentLeftHUDDataText.text = _gameManager.GameplayManager.CameraScrollingMovementSpeed.ToString();

        StartCoroutine(_gameManager.GameplayManager.PlayerCoopOne.ForceMovementToCenter());
        StartCoroutine(_gameManager.GameplayManager.PlayerCoopTwo.ForceMovementToCenter());

        _gameManager.GameplayManager.PlayerCoopOne.CanDie = false;
        // Player one is left protected while player two can die. ExecuteShowLifeWS waits while
        // PlayerCoopTwo.IsDead is true, so if player two is alive when that stage starts, the wait
        // ends at once.
        _gameManager.GameplayManager.PlayerCoopTwo.CanDie = true;

        _tutorialUIAnimator.SetTrigger("HideFusionTutorial5");
    }

    public void ShowLifeWS() {
        StartCoroutine(ExecuteShowLifeWS());
    }

    public IEnumerator ExecuteShowLifeWS() {
        _gameManager.GameplayManager.PlayerCoopOne.LeftStickX = 0f;
        _gameManager.GameplayManager.PlayerCoopOne.LeftStickY = 0f;
        _gameManager.GameplayManager.PlayerCoopTwo.LeftStickX = 0f;
        _gameManager.GameplayManager.PlayerCoopTwo.LeftStickY = 0f;
        _gameManager.GameplayManager.CameraScrollingMovementSpeed = 0;
        yield return new WaitForSeconds(2f);

        // Activates the linked life item for the life stage. Only player one then gets movement
        // controls, through the step-1 binding.
        _gameManager.GameplayManager.LinkedLifeItem.ActivateForTutorial();

        _tutorialUIAnimator.SetTrigger("ShowLifeTutorial");
        _gameManager.GameplayManager.PlayerCoopOne.InitializeControlsPlayerOneForTutorialStep1(PlayerIndex.One);

        // Ends once player two is no longer dead. The three-second wait after it runs before
        // controls are taken away.
        while(_gameManager.GameplayManager.PlayerCoopTwo.IsDead == true) {
            yield return null;
        }

        yield return new WaitForSeconds(3f);

        _gameManager.GameplayManager.PlayerCoopOne.DisableControlsPlayerForTutorial();
        _gameManager.GameplayManager.PlayerCoopOne.LeftStickX = 0f;
        _gameManager.GameplayManager.PlayerCoopOne.LeftStickY = 0f;
        _gameManager.GameplayManager.PlayerCoopTwo.LeftStickX = 0f;
        _gameManager.GameplayManager.PlayerCoopTwo.LeftStickY = 0f;

        StartCoroutine(_gameManager.GameplayManager.PlayerCoopOne.ForceMovementToCenter());
        StartCoroutine(_gameManager.GameplayManager.PlayerCoopTwo.ForceMovementToCenter());

        _tempFloat = 0f;
        _tutorialUIAnimator.SetTrigger("ShowEnd");

        Xbox360ControllerManagerScript XCM = Xbox360ControllerManagerScript.Instance;
        // Same end prompt as the solo colour stage: Return, or the A button of either pad, sets
        // the counter and leaves the loop at once.
        while(_tempFloat < 1f) {
            if(Input.GetKeyDown(KeyCode.Return)) {
                _tempFloat++;
                break;
            }
            else if(XCM.GamePadOne != null) {
                if(XCM.GamePadOne.ButtonA.Pressed()) {
                    _tempFloat++;
                    break;
                }
            }
            if(XCM.GamePadTwo != null) {
                if(XCM.GamePadTwo.ButtonA.Pressed()) {
                    _tempFloat++;
                    break;
                }
            }
            yield return null;
        }
        _tutorialUIAnimator.SetTrigger("HideEnd");

        yield return new WaitForSeconds(5f);

        // Both co-op ships can die again only after HideEnd and the five-second wait.
        _gameManager.GameplayManager.PlayerCoopOne.CanDie = true;
        _gameManager.GameplayManager.PlayerCoopTwo.CanDie = true;

        _gameManager.GameplayManager.PreventSpeedUp = false;
        _gameManager.WorkShopManager.gameObject.SetActive(true);
        _gameManager.GameplayManager.CurrentGameMode = GameplayManagerScript.Current_Game_Mode.SURVIVAL;
        _gameManager.GameplayManager.CanPerfectFusion = true;
        _gameManager.GameplayManager.LoadCurrentGameModeMods();
        _gameManager.InterfaceManager.HUDAnimator.SetTrigger("FadeIn");
        _gameManager.GameplayManager.CameraScrollingMovementSpeed = 8;
        _gameManager.InterfaceManager.CurrentLeftHUDDataText.text = _gameManager.GameplayManager.CameraScrollingMovementSpeed.ToString();
        _gameManager.GameplayManager.CurrentTime = 0f;
        _gameManager.GameplayManager.PlayerCoopOne.InitializeControlsPlayerOne(PlayerIndex.One);
        _gameManager.GameplayManager.PlayerCoopTwo.InitializeControlsPlayerTwo(PlayerIndex.Two);
        // Besides both ships, the fused ship gets full controls too, so the survival run can use
        // fusion. It stays bound to PlayerIndex.Two.
        _gameManager.GameplayManager.PlayerCoopFusion.InitializeControlsPlayerFusion(PlayerIndex.Two);
        PlayerPrefs.SetInt("CanLaunchIntroInScenes", 0);
    }
}
