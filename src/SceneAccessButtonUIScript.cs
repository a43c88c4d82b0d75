/*
 * Shows whether one scene is locked and lets the player start it when it is not. On enable, and on
 * every lock save the progression manager reports while enabled, CheckIfLocked asks that manager
 * for the lock state. It then sets the lock image, the animator controller, the button's
 * persistent click listeners and the caption, which shows either the unlock requirement or the
 * stored best result. Awake must run first, since it caches the game manager and the Animator and
 * Button that the checks use. LoadSceneIfPossible reads the cached lock flag to choose between a
 * cancel sound and loading the scene.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Hayate;

[System.Serializable]
public class SceneAccessButtonUIScript : MonoBehaviour
{
	/// <summary>
	/// Shown only while the scene is locked; CheckIfLocked toggles the Image's enabled flag rather
	/// than its GameObject.
	/// </summary>
	[SerializeField]
	private Image _lockImage;
	/// <summary>
	/// Chooses both the caption case and the build index that LoadSceneIfPossible loads.
	/// </summary>
	[SerializeField]
	private GameplayManagerScript.Scene_Name _sceneName;

	/// <summary>
	/// One caption serves both states: it holds the unlock requirement while locked and the best
	/// time or score once unlocked.
	/// </summary>
	[SerializeField]
	private Text _lockImageText;


	/// <summary>
	/// This and the Button are taken from this same GameObject in Awake, so the script must sit
	/// beside an Animator and a Button.
	/// </summary>
	private Animator _lockImageAnimator;
	private Button _lockImageButton;

	private GameManagerScript _gameManager;


	/// <summary>
	/// Set only by CheckIfLocked; LoadSceneIfPossible relies on it whether the click listeners are
	/// on or off.
	/// </summary>
	private bool _isLocked;

	/*
	 * Propertie(s)
	 */

	public GameplayManagerScript.Scene_Name SceneName {
		get { return _sceneName; }
		// Changing the scene here does not refresh the lock state or caption; that waits for the
		// next enable or lock save.
		set { _sceneName = value; }
	}




	// Use this for initialization
	void Awake ()
	{
		// Runs before OnEnable, which reaches the progression manager through this reference.
		_gameManager = GameManagerScript.Instance;

		_lockImageAnimator = GetComponent<Animator> ();
		_lockImageButton = GetComponent<Button> ();
	}

	void OnEnable ()
	{
		// Set the state on every enable, since lock saves made while disabled are not received,
		// then again on every lock save.
		CheckIfLocked ();

		// Paired with the removal in OnDisable, so a disabled button is not subscribed and a
		// re-enabled one is not subscribed twice.
		_gameManager.ProgressionManager.OnSceneLocksSaved += CheckIfLocked;
	}

	/// <summary>
	/// Applies one of two complete states, so each call overwrites whatever the previous call set;
	/// nothing depends on the earlier state.
	/// </summary>
	void CheckIfLocked ()
	{
		if (!_gameManager.ProgressionManager.CheckIfSceneIsLocked (_sceneName)) {
			// Unlocked branch: the caption shows the stored best, the lock image hides, and every
			// persistent click listener set in the Inspector runs again in editor and at runtime.
			SetBestTimeText ();

			_isLocked = false;

			_lockImage.enabled = false;
			// The controllers come from the interface manager, so the look of each state is
			// defined there rather than on this button.
			_lockImageAnimator.runtimeAnimatorController = GameManagerScript.Instance.InterfaceManager.UnlockedButtonController;

			// Only persistent listeners are switched; a listener added from code through
			// AddListener keeps firing whatever the lock state.
			for (int i = 0; i < _lockImageButton.onClick.GetPersistentEventCount (); i++) {
				_lockImageButton.onClick.SetPersistentListenerState (i, UnityEventCallState.EditorAndRuntime);
			}
		} else {
			// Locked branch mirrors the unlocked one: requirement caption, visible lock image,
			// locked controller, and every persistent listener turned off so clicks do nothing
			// through them.
			SetLockInfoText ();
			_isLocked = true;

			_lockImage.enabled = true;
			_lockImageAnimator.runtimeAnimatorController = GameManagerScript.Instance.InterfaceManager.LockedButtonController;

			for (int i = 0; i < _lockImageButton.onClick.GetPersistentEventCount (); i++) {
				_lockImageButton.onClick.SetPersistentListenerState (i, UnityEventCallState.Off);
			}
		}
	}

	/// <summary>
	/// Each locked difficulty names a target in the difficulty below it: NORMAL needs EASY, HARD
	/// needs NORMAL and NEXUS needs HARD. There is one threshold per type and mode, for example 400
	/// points for solo collect and 200 for coop collect. EASY scenes have no case, so if one were
	/// reported as locked its caption would keep its earlier text.
	/// </summary>
	void SetLockInfoText ()
	{
		switch (_sceneName) {
		case GameplayManagerScript.Scene_Name.SOLO_SURVIVAL_NORMAL:
			_lockImageText.text = "100 SEC IN EASY TO UNLOCK";
			break;
		case GameplayManagerScript.Scene_Name.SOLO_SURVIVAL_HARD:
			_lockImageText.text = "100 SEC IN NORMAL TO UNLOCK";
			break;
		case GameplayManagerScript.Scene_Name.SOLO_SURVIVAL_NEXUS:
			_lockImageText.text = "100 SEC IN HARD TO UNLOCK";
			break;


		case GameplayManagerScript.Scene_Name.SOLO_COLLECT_NORMAL:
			_lockImageText.text = "400 PTS IN EASY TO UNLOCK";
			break;
		case GameplayManagerScript.Scene_Name.SOLO_COLLECT_HARD:
			_lockImageText.text = "400 PTS IN NORMAL TO UNLOCK";
			break;
		case GameplayManagerScript.Scene_Name.SOLO_COLLECT_NEXUS:
			_lockImageText.text = "400 PTS IN HARD TO UNLOCK";
			break;


		case GameplayManagerScript.Scene_Name.SOLO_LIFE_COUNT_NORMAL:
			_lockImageText.text = "150 SEC IN EASY TO UNLOCK";
			break;
		case GameplayManagerScript.Scene_Name.SOLO_LIFE_COUNT_HARD:
			_lockImageText.text = "150 SEC IN NORMAL TO UNLOCK";
			break;
		case GameplayManagerScript.Scene_Name.SOLO_LIFE_COUNT_NEXUS:
			_lockImageText.text = "150 SEC IN HARD TO UNLOCK";
			break;

		case GameplayManagerScript.Scene_Name.COOP_SURVIVAL_NORMAL:
			_lockImageText.text = "90 SEC IN EASY TO UNLOCK";
			break;
		case GameplayManagerScript.Scene_Name.COOP_SURVIVAL_HARD:
			_lockImageText.text = "90 SEC IN NORMAL TO UNLOCK";
			break;
		case GameplayManagerScript.Scene_Name.COOP_SURVIVAL_NEXUS:
			_lockImageText.text = "90 SEC IN HARD TO UNLOCK";
			break;


		case GameplayManagerScript.Scene_Name.COOP_COLLECT_NORMAL:
			_lockImageText.text = "200 PTS IN EASY TO UNLOCK";
			break;
		case GameplayManagerScript.Scene_Name.COOP_COLLECT_HARD:
			_lockImageText.text = "200 PTS IN NORMAL TO UNLOCK";
			break;
		case GameplayManagerScript.Scene_Name.COOP_COLLECT_NEXUS:
			_lockImageText.text = "200 PTS IN HARD TO UNLOCK";
			break;


		case GameplayManagerScript.Scene_Name.COOP_LIFE_COUNT_NORMAL:
			_lockImageText.text = "60 SEC IN EASY TO UNLOCK";
			break;
		case GameplayManagerScript.Scene_Name.COOP_LIFE_COUNT_HARD:
			_lockImageText.text = "60 SEC IN NORMAL TO UNLOCK";
			break;
		case GameplayManagerScript.Scene_Name.COOP_LIFE_COUNT_NEXUS:
			_lockImageText.text = "60 SEC IN HARD TO UNLOCK";
			break;
		}
	}

	/// <summary>
	/// Time-based modes (survival and life count) are printed with "F2", so 12.5 becomes "12.50
	/// SEC". Collect modes use "0.####", so 400 becomes "400 PTS" and 12.34567 becomes "12.3457
	/// PTS". Both formats use the current culture's decimal separator. Scene names without a case
	/// leave the caption unchanged.
	/// </summary>
	void SetBestTimeText ()
	{
		switch (_sceneName) {
		// Each case maps the scene name to its type, mode and difficulty for the high score
		// lookup. The mapping is written out by hand, so a new scene needs its own case here and
		// in SetLockInfoText.
		case GameplayManagerScript.Scene_Name.SOLO_SURVIVAL_EASY:
			_lockImageText.text = "BEST TIME : " + _gameManager.HighScoresManager.GetHighestScore (GameplayManagerScript.Current_Game_Type.SOLO, GameplayManagerScript.Current_Game_Mode.SURVIVAL, GameplayManagerScript.Current_Game_Difficulty.EASY).ToString ("F2") + " SEC";
			break;
		case GameplayManagerScript.Scene_Name.SOLO_SURVIVAL_NORMAL:
			_lockImageText.text = "BEST TIME : " + _gameManager.HighScoresManager.GetHighestScore (GameplayManagerScript.Current_Game_Type.SOLO, GameplayManagerScript.Current_Game_Mode.SURVIVAL, GameplayManagerScript.Current_Game_Difficulty.NORMAL).ToString ("F2") + " SEC";
			break;
		case GameplayManagerScript.Scene_Name.SOLO_SURVIVAL_HARD:
			_lockImageText.text = "BEST TIME : " + _gameManager.HighScoresManager.GetHighestScore (GameplayManagerScript.Current_Game_Type.SOLO, GameplayManagerScript.Current_Game_Mode.SURVIVAL, GameplayManagerScript.Current_Game_Difficulty.HARD).ToString ("F2") + " SEC";
			break;
		case GameplayManagerScript.Scene_Name.SOLO_SURVIVAL_NEXUS:
			_lockImageText.text = "BEST TIME : " + _gameManager.HighScoresManager.GetHighestScore (GameplayManagerScript.Current_Game_Type.SOLO, GameplayManagerScript.Current_Game_Mode.SURVIVAL, GameplayManagerScript.Current_Game_Difficulty.NEXUS).ToString ("F2") + " SEC";
			break;

		case GameplayManagerScript.Scene_Name.SOLO_COLLECT_EASY:
			_lockImageText.text = "BEST SCORE : " + _gameManager.HighScoresManager.GetHighestScore (GameplayManagerScript.Current_Game_Type.SOLO, GameplayManagerScript.Current_Game_Mode.COLLECT, GameplayManagerScript.Current_Game_Difficulty.EASY).ToString ("0.####") + " PTS";
			break;
		case GameplayManagerScript.Scene_Name.SOLO_COLLECT_NORMAL:
			_lockImageText.text = "BEST SCORE : " + _gameManager.HighScoresManager.GetHighestScore (GameplayManagerScript.Current_Game_Type.SOLO, GameplayManagerScript.Current_Game_Mode.COLLECT, GameplayManagerScript.Current_Game_Difficulty.NORMAL).ToString ("0.####") + " PTS";
			break;
		case GameplayManagerScript.Scene_Name.SOLO_COLLECT_HARD:
			_lockImageText.text = "BEST SCORE : " + _gameManager.HighScoresManager.GetHighestScore (GameplayManagerScript.Current_Game_Type.SOLO, GameplayManagerScript.Current_Game_Mode.COLLECT, GameplayManagerScript.Current_Game_Difficulty.HARD).ToString ("0.####") + " PTS";
			break;
		case GameplayManagerScript.Scene_Name.SOLO_COLLECT_NEXUS:
			_lockImageText.text = "BEST SCORE : " + _gameManager.HighScoresManager.GetHighestScore (GameplayManagerScript.Current_Game_Type.SOLO, GameplayManagerScript.Current_Game_Mode.COLLECT, GameplayManagerScript.Current_Game_Difficulty.NEXUS).ToString ("0.####") + " PTS";
			break;

		case GameplayManagerScript.Scene_Name.SOLO_LIFE_COUNT_EASY:
			_lockImageText.text = "BEST TIME : " + _gameManager.HighScoresManager.GetHighestScore (GameplayManagerScript.Current_Game_Type.SOLO, GameplayManagerScript.Current_Game_Mode.LIFE_COUNT, GameplayManagerScript.Current_Game_Difficulty.EASY).ToString ("F2") + " SEC";
			break;
		case GameplayManagerScript.Scene_Name.SOLO_LIFE_COUNT_NORMAL:
			_lockImageText.text = "BEST TIME : " + _gameManager.HighScoresManager.GetHighestScore (GameplayManagerScript.Current_Game_Type.SOLO, GameplayManagerScript.Current_Game_Mode.LIFE_COUNT, GameplayManagerScript.Current_Game_Difficulty.NORMAL).ToString ("F2") + " SEC";
			break;
		case GameplayManagerScript.Scene_Name.SOLO_LIFE_COUNT_HARD:
			_lockImageText.text = "BEST TIME : " + _gameManager.HighScoresManager.GetHighestScore (GameplayManagerScript.Current_Game_Type.SOLO, GameplayManagerScript.Current_Game_Mode.LIFE_COUNT, GameplayManagerScript.Current_Game_Difficulty.HARD).ToString ("F2") + " SEC";
			break;
		case GameplayManagerScript.Scene_Name.SOLO_LIFE_COUNT_NEXUS:
			_lockImageText.text = "BEST TIME : " + _gameManager.HighScoresManager.GetHighestScore (GameplayManagerScript.Current_Game_Type.SOLO, GameplayManagerScript.Current_Game_Mode.LIFE_COUNT, GameplayManagerScript.Current_Game_Difficulty.NEXUS).ToString ("F2") + " SEC";
			break;

		case GameplayManagerScript.Scene_Name.COOP_SURVIVAL_EASY:
			_lockImageText.text = "BEST TIME : " + _gameManager.HighScoresManager.GetHighestScore (GameplayManagerScript.Current_Game_Type.COOP, GameplayManagerScript.Current_Game_Mode.SURVIVAL, GameplayManagerScript.Current_Game_Difficulty.EASY).ToString ("F2") + " SEC";
			break;
		case GameplayManagerScript.Scene_Name.COOP_SURVIVAL_NORMAL:
			_lockImageText.text = "BEST TIME : " + _gameManager.HighScoresManager.GetHighestScore (GameplayManagerScript.Current_Game_Type.COOP, GameplayManagerScript.Current_Game_Mode.SURVIVAL, GameplayManagerScript.Current_Game_Difficulty.NORMAL).ToString ("F2") + " SEC";
			break;
		case GameplayManagerScript.Scene_Name.COOP_SURVIVAL_HARD:
			_lockImageText.text = "BEST TIME : " + _gameManager.HighScoresManager.GetHighestScore (GameplayManagerScript.Current_Game_Type.COOP, GameplayManagerScript.Current_Game_Mode.SURVIVAL, GameplayManagerScript.Current_Game_Difficulty.HARD).ToString ("F2") + " SEC";
			break;
		case GameplayManagerScript.Scene_Name.COOP_SURVIVAL_NEXUS:
			_lockImageText.text = "BEST TIME : " + _gameManager.HighScoresManager.GetHighestScore (GameplayManagerScript.Current_Game_Type.COOP, GameplayManagerScript.Current_Game_Mode.SURVIVAL, GameplayManagerScript.Current_Game_Difficulty.NEXUS).ToString ("F2") + " SEC";
			break;

		case GameplayManagerScript.Scene_Name.COOP_COLLECT_EASY:
			_lockImageText.text = "BEST SCORE : " + _gameManager.HighScoresManager.GetHighestScore (GameplayManagerScript.Current_Game_Type.COOP, GameplayManagerScript.Current_Game_Mode.COLLECT, GameplayManagerScript.Current_Game_Difficulty.EASY).ToString ("0.####") + " PTS";
			break;
		case GameplayManagerScript.Scene_Name.COOP_COLLECT_NORMAL:
			_lockImageText.text = "BEST SCORE : " + _gameManager.HighScoresManager.GetHighestScore (GameplayManagerScript.Current_Game_Type.COOP, GameplayManagerScript.Current_Game_Mode.COLLECT, GameplayManagerScript.Current_Game_Difficulty.NORMAL).ToString ("0.####") + " PTS";
			break;
		case GameplayManagerScript.Scene_Name.COOP_COLLECT_HARD:
			_lockImageText.text = "BEST SCORE : " + _gameManager.HighScoresManager.GetHighestScore (GameplayManagerScript.Current_Game_Type.COOP, GameplayManagerScript.Current_Game_Mode.COLLECT, GameplayManagerScript.Current_Game_Difficulty.HARD).ToString ("0.####") + " PTS";
			break;
		case GameplayManagerScript.Scene_Name.COOP_COLLECT_NEXUS:
			_lockImageText.text = "BEST SCORE : " + _gameManager.HighScoresManager.GetHighestScore (GameplayManagerScript.Current_Game_Type.COOP, GameplayManagerScript.Current_Game_Mode.COLLECT, GameplayManagerScript.Current_Game_Difficulty.NEXUS).ToString ("0.####") + " PTS";
			break;

		case GameplayManagerScript.Scene_Name.COOP_LIFE_COUNT_EASY:
			_lockImageText.text = "BEST TIME : " + _gameManager.HighScoresManager.GetHighestScore (GameplayManagerScript.Current_Game_Type.COOP, GameplayManagerScript.Current_Game_Mode.LIFE_COUNT, GameplayManagerScript.Current_Game_Difficulty.EASY).ToString ("F2") + " SEC";
			break;
		case GameplayManagerScript.Scene_Name.COOP_LIFE_COUNT_NORMAL:
			_lockImageText.text = "BEST TIME : " + _gameManager.HighScoresManager.GetHighestScore (GameplayManagerScript.Current_Game_Type.COOP, GameplayManagerScript.Current_Game_Mode.LIFE_COUNT, GameplayManagerScript.Current_Game_Difficulty.NORMAL).ToString ("F2") + " SEC";
			break;
		case GameplayManagerScript.Scene_Name.COOP_LIFE_COUNT_HARD:
			_lockImageText.text = "BEST TIME : " + _gameManager.HighScoresManager.GetHighestScore (GameplayManagerScript.Current_Game_Type.COOP, GameplayManagerScript.Current_Game_Mode.LIFE_COUNT, GameplayManagerScript.Current_Game_Difficulty.HARD).ToString ("F2") + " SEC";
			break;
		case GameplayManagerScript.Scene_Name.COOP_LIFE_COUNT_NEXUS:
			_lockImageText.text = "BEST TIME : " + _gameManager.HighScoresManager.GetHighestScore (GameplayManagerScript.Current_Game_Type.COOP, GameplayManagerScript.Current_Game_Mode.LIFE_COUNT, GameplayManagerScript.Current_Game_Difficulty.NEXUS).ToString ("F2") + " SEC";
			break;
		}
	}


	/// <summary>
	/// Meant for the button's click; the cancel sound on the locked path gives feedback without
	/// loading anything.
	/// </summary>
	public void LoadSceneIfPossible ()
	{
		if (_isLocked) {
			_gameManager.SoundManager.PlayCancel ();
		} else {
			_gameManager.SoundManager.PlayValidation ();
			// The index passed is the enum value plus 2, so a scene whose enum value is 0 loads
			// index 2, and each scene's build index must stay two above its enum value.
			_gameManager.DisplayLoadScreenAndLoadLevel ((int)_sceneName + 2);
		}
	}
	
	void OnDisable()
	{
		// Must remove the same method added in OnEnable so the handler is detached.
		_gameManager.ProgressionManager.OnSceneLocksSaved -= CheckIfLocked;
	}
}
