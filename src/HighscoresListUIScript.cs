/*
 * Drives a highscores screen that shows ten score rows for one game type, mode and difficulty,
 * read either from the local highscores manager or from the online leaderboard through
 * SteamworksManager. Mode and difficulty come from two groups of toggles whose state is read back
 * into _currentHSMode and _currentHSDifficulty each time the list is refreshed, while _currentType
 * is set separately by DefineCurrentType. _currentHSFilter decides the source: local refreshes
 * fill the rows at once, while online refreshes show a loading panel and ask SteamworksManager for
 * scores. Results come back through DownloadResultRecieved or DownloadResultReceptionFailed.
 * DisplayModsinfo and HideModsinfo must be called as a pair, since the second restores the row
 * index stored by the first.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Xml.Serialization;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using UnityEngine.EventSystems;

[System.Serializable]
public class HighscoresListUIScript : MonoBehaviour { // Script to manage list of highscore.

	#region Fields and Properties

	/// <summary>
	/// Three mode toggles and four difficulty toggles; refreshes read the isOn flag of each to
	/// choose which list to load.
	/// </summary>
	[SerializeField] private HighScoresUIToggleScript _survivalHSToggle;
	[SerializeField] private HighScoresUIToggleScript _collectHSToggle;
	[SerializeField] private HighScoresUIToggleScript _lifeCountHSToggle;
	[SerializeField] private HighScoresUIToggleScript _easyHSToggle;
	[SerializeField] private HighScoresUIToggleScript _normalHSToggle;
	[SerializeField] private HighScoresUIToggleScript _hardHSToggle;
	[SerializeField] private HighScoresUIToggleScript _nexusHSToggle;

	[SerializeField] private HighscoresModsInfoPanel _modsInfoPanel;

	/// <summary>
	/// Score rows in display order. DisplayAllHighscoreLocal and DownloadResultRecieved index it
	/// from 0 to 9, so it needs at least ten entries, and HideModsinfo uses a row's list index as
	/// its sibling index.
	/// </summary>
	[SerializeField] private List<HighscoresFieldUIScript> _HSFieldList;

	[SerializeField] private Text _headerText;
	[SerializeField] private Text _inputOption1Text;
	[SerializeField] private Text _scoreInfoText;
	[SerializeField] private Text _inputOption2Text;
	[SerializeField] private Text _loadingHSText;

	[SerializeField] private Animator _loadingHighscoresAnimator;
	[SerializeField] private GameObject _changePageButtons;
	[SerializeField] private GameObject _changeUpPage;
	[SerializeField] private GameObject _changeDownPage;

	/// <summary>
	/// Only set in Awake when SteamManager is initialized and the loading animator has a
	/// CanvasGroup; every later use checks it for null, so without it those visibility checks are
	/// skipped.
	/// </summary>
	private CanvasGroup _loadingHighscoresCanvasGroup;
	/// <summary>
	/// Chooses where refreshes read scores from. It starts as LOCAL and is changed only by
	/// SwitchFilter and ResetFilter.
	/// </summary>
	private HighScore_Filter _currentHSFilter;

	private GameplayManagerScript.Current_Game_Type _currentType;
	public GameplayManagerScript.Current_Game_Type CurrentType
	{
		get {return _currentType;}
		set {_currentType = value;}
	}
	
	private GameplayManagerScript.Current_Game_Mode _currentHSMode;
	public GameplayManagerScript.Current_Game_Mode CurrentHSMode
	{
		get {return _currentHSMode;}
		set {_currentHSMode = value;}
	}
	
	private GameplayManagerScript.Current_Game_Difficulty _currentHSDifficulty;
	public GameplayManagerScript.Current_Game_Difficulty CurrentHSDifficulty
	{
		get {return _currentHSDifficulty;}
		set {_currentHSDifficulty = value;}
	}

	public GameObject ChangeUpPage
	{
		get {return _changeUpPage;}
		set {_changeUpPage = value;}
	}

	public GameObject ChangeDownPage
	{
		get {return _changeDownPage;}
		set {_changeDownPage = value;}
	}

	private GameManagerScript _gameManager;
	private Xbox360ControllerManagerScript _XCMScript;

	private GridLayoutGroup _linkedGridLayout;
	/// <summary>
	/// Row whose mods info is open, kept from DisplayModsinfo so HideModsinfo can put that row
	/// back.
	/// </summary>
	private int _currentIndex;
	
	#endregion

	#region Methods

	/// <summary>
	/// Caches the singletons and layout, starts in SOLO with the local filter and hidden page
	/// buttons, then registers this list with SteamworksManager if one exists.
	/// </summary>
	void Awake ()
	{
		_gameManager = GameManagerScript.Instance;
		_XCMScript = Xbox360ControllerManagerScript.Instance;
		_linkedGridLayout = GetComponent<GridLayoutGroup>();
		_currentType = GameplayManagerScript.Current_Game_Type.SOLO;
		_currentHSFilter = HighscoresListUIScript.HighScore_Filter.LOCAL;
		_changePageButtons.SetActive(false);

		if (_gameManager.SteamworksManager != null)
		{
			_gameManager.SteamworksManager.LinkedHighscoreUIList = this;
			_gameManager.SteamworksManager.PageChangeBooleansToFalse();
			if (SteamManager.Initialized == true)
			{
				if (_loadingHighscoresAnimator.GetComponent<CanvasGroup>() != null)
				{
					_loadingHighscoresCanvasGroup = _loadingHighscoresAnimator.GetComponent<CanvasGroup>();
				}
			}
		}
	}

	void OnEnable ()
	{
		// Reloads the list whenever the highscores manager reports that its scores are
		// initialized. Added on each enable, as OnDisable removes it.
		_gameManager.HighScoresManager.OnHighscoreInitialized += GetCurrentSelectedHighscoreParamsAndUpdate;
		// Sets the toggles before the first refresh, so the refresh fired by
		// OnHighscoreInitialized reads a consistent selection.
		Initialize();
	}

	/// <summary>
	/// Outside the menu, the toggles mirror the mode and difficulty being played; from the menu,
	/// they default to SURVIVAL and EASY. Each branch sets both the toggle's isOn flag and its
	/// animator's IsSelected flag. A mode or difficulty that matches no branch leaves that group of
	/// toggles as it was.
	/// </summary>
	private void Initialize ()
	{
		if (_gameManager == null)
		{
			_gameManager = GameManagerScript.Instance;
		}

		if (_gameManager.GameplayManager.CurrentGameType != GameplayManagerScript.Current_Game_Type.MENU)
		{
			if (_gameManager.GameplayManager.CurrentGameMode == GameplayManagerScript.Current_Game_Mode.SURVIVAL)
			{
				_survivalHSToggle.LinkedToggle.isOn = true;
				_survivalHSToggle.ToggleAnimator.SetBool("IsSelected", true);
				_collectHSToggle.LinkedToggle.isOn = false;
				_collectHSToggle.ToggleAnimator.SetBool("IsSelected", false);
				_lifeCountHSToggle.LinkedToggle.isOn = false;
				_lifeCountHSToggle.ToggleAnimator.SetBool("IsSelected", false);
			}
			
			if (_gameManager.GameplayManager.CurrentGameMode == GameplayManagerScript.Current_Game_Mode.COLLECT)
			{
				_survivalHSToggle.LinkedToggle.isOn = false;
				_survivalHSToggle.ToggleAnimator.SetBool("IsSelected", false);
				_collectHSToggle.LinkedToggle.isOn = true;
				_collectHSToggle.ToggleAnimator.SetBool("IsSelected", true);
				_lifeCountHSToggle.LinkedToggle.isOn = false;
				_lifeCountHSToggle.ToggleAnimator.SetBool("IsSelected", false);
			}
			
			if (_gameManager.GameplayManager.CurrentGameMode == GameplayManagerScript.Current_Game_Mode.LIFE_COUNT)
			{
				_survivalHSToggle.LinkedToggle.isOn = false;
				_survivalHSToggle.ToggleAnimator.SetBool("IsSelected", false);
				_collectHSToggle.LinkedToggle.isOn = false;
				_collectHSToggle.ToggleAnimator.SetBool("IsSelected", false);
				_lifeCountHSToggle.LinkedToggle.isOn = true;
				_lifeCountHSToggle.ToggleAnimator.SetBool("IsSelected", true);
			}


			if (_gameManager.GameplayManager.CurrentGameDifficulty == GameplayManagerScript.Current_Game_Difficulty.EASY)
			{
				_easyHSToggle.LinkedToggle.isOn = true;
				_easyHSToggle.ToggleAnimator.SetBool("IsSelected", true);
				_normalHSToggle.LinkedToggle.isOn = false;
				_normalHSToggle.ToggleAnimator.SetBool("IsSelected", false);
				_hardHSToggle.LinkedToggle.isOn = false;
				_hardHSToggle.ToggleAnimator.SetBool("IsSelected", false);
				_nexusHSToggle.LinkedToggle.isOn = false;
				_nexusHSToggle.ToggleAnimator.SetBool("IsSelected", false);
			}

			if (_gameManager.GameplayManager.CurrentGameDifficulty == GameplayManagerScript.Current_Game_Difficulty.NORMAL)
			{
				_easyHSToggle.LinkedToggle.isOn = false;
				_easyHSToggle.ToggleAnimator.SetBool("IsSelected", false);
				_normalHSToggle.LinkedToggle.isOn = true;
				_normalHSToggle.ToggleAnimator.SetBool("IsSelected", true);
				_hardHSToggle.LinkedToggle.isOn = false;
				_hardHSToggle.ToggleAnimator.SetBool("IsSelected", false);
				_nexusHSToggle.LinkedToggle.isOn = false;
				_nexusHSToggle.ToggleAnimator.SetBool("IsSelected", false);
			}
			
			if (_gameManager.GameplayManager.CurrentGameDifficulty == GameplayManagerScript.Current_Game_Difficulty.HARD)
			{
				_easyHSToggle.LinkedToggle.isOn = false;
				_easyHSToggle.ToggleAnimator.SetBool("IsSelected", false);
				_normalHSToggle.LinkedToggle.isOn = false;
				_normalHSToggle.ToggleAnimator.SetBool("IsSelected", false);
				_hardHSToggle.LinkedToggle.isOn = true;
				_hardHSToggle.ToggleAnimator.SetBool("IsSelected", true);
				_nexusHSToggle.LinkedToggle.isOn = false;
				_nexusHSToggle.ToggleAnimator.SetBool("IsSelected", false);
			}

			if (_gameManager.GameplayManager.CurrentGameDifficulty == GameplayManagerScript.Current_Game_Difficulty.NEXUS)
			{
				_easyHSToggle.LinkedToggle.isOn = false;
				_easyHSToggle.ToggleAnimator.SetBool("IsSelected", false);
				_normalHSToggle.LinkedToggle.isOn = false;
				_normalHSToggle.ToggleAnimator.SetBool("IsSelected", false);
				_hardHSToggle.LinkedToggle.isOn = false;
				_hardHSToggle.ToggleAnimator.SetBool("IsSelected", false);
				_nexusHSToggle.LinkedToggle.isOn = true;
				_nexusHSToggle.ToggleAnimator.SetBool("IsSelected", true);
			}
		}
		else
		{
			_survivalHSToggle.LinkedToggle.isOn = true;
			_survivalHSToggle.ToggleAnimator.SetBool("IsSelected", true);
			_collectHSToggle.LinkedToggle.isOn = false;
			_collectHSToggle.ToggleAnimator.SetBool("IsSelected", false);
			_lifeCountHSToggle.LinkedToggle.isOn = false;
			_lifeCountHSToggle.ToggleAnimator.SetBool("IsSelected", false);

			_easyHSToggle.LinkedToggle.isOn = true;
			_easyHSToggle.ToggleAnimator.SetBool("IsSelected", true);
			_normalHSToggle.LinkedToggle.isOn = false;
			_normalHSToggle.ToggleAnimator.SetBool("IsSelected", false);
			_hardHSToggle.LinkedToggle.isOn = false;
			_hardHSToggle.ToggleAnimator.SetBool("IsSelected", false);
			_nexusHSToggle.LinkedToggle.isOn = false;
			_nexusHSToggle.ToggleAnimator.SetBool("IsSelected", false);
		}
	}
	
	/// <summary>
	/// Paging runs only while the online filter is active. LB or RB on either gamepad, or the B and
	/// N keys, move up or down in the leaderboard. Each source is checked on its own, so pressing
	/// LB on both pads in one frame pages up twice.
	/// </summary>
	void Update ()
	{
		if (_currentHSFilter == HighScore_Filter.ONLINE)
		{

			if (_XCMScript.GamePadOne != null)
			{
				if (_XCMScript.GamePadOne.ButtonLB.Pressed())
				{
					_gameManager.SteamworksManager.GoUpwardInHighScores();
				}
				if (_XCMScript.GamePadOne.ButtonRB.Pressed())
				{
					_gameManager.SteamworksManager.GoDownwardInHighScores();
				}
			}

			if (_XCMScript.GamePadTwo != null)
			{
				if (_XCMScript.GamePadTwo.ButtonLB.Pressed())
				{
					_gameManager.SteamworksManager.GoUpwardInHighScores();
				}
				if (_XCMScript.GamePadTwo.ButtonRB.Pressed())
				{
					_gameManager.SteamworksManager.GoDownwardInHighScores();
				}
			}

			if (Input.GetKeyDown(KeyCode.B))
			{
				_gameManager.SteamworksManager.GoUpwardInHighScores();
			}
			if (Input.GetKeyDown(KeyCode.N))
			{
				_gameManager.SteamworksManager.GoDownwardInHighScores();
			}
		}
	}

	/// <summary>
	/// Fills all ten rows from the given list, numbering them from 1. Rows past the end of the list
	/// get a null score and position 0, so a list of 3 scores fills rows 1 to 3 and clears rows 4
	/// to 10.
	/// </summary>
	public void DisplayAllHighscoreLocal (List<HighScore> CurrentHighscoresList)
	{
		for (int i = 0; i < 10; i++)
		{
			if (i < CurrentHighscoresList.Count)
			{
				_HSFieldList[i].DisplayHighscoreInField(CurrentHighscoresList[i], i+1);
			}
			else
			{
				_HSFieldList[i].DisplayHighscoreInField(null, 0);
			}
		}
	}

	/// <summary>
	/// Asks the highscores manager to load the matching list, then displays
	/// CurrentLoadedHighScoreList. The display relies on that property having been updated by the
	/// load call just before it.
	/// </summary>
	private void UpdateHighscoreLocal (GameplayManagerScript.Current_Game_Type Type, 
	                                   GameplayManagerScript.Current_Game_Mode Mode, 
	                                   GameplayManagerScript.Current_Game_Difficulty Difficulty)
	{
		if (_gameManager == null)
		{
			_gameManager = GameManagerScript.Instance;
		}

		_gameManager.HighScoresManager.LoadHighScoresList(Type, Mode, Difficulty);
		DisplayAllHighscoreLocal(_gameManager.HighScoresManager.CurrentLoadedHighScoreList);
	}

	/// <summary>
	/// Called with the name of the toggle that was clicked. That toggle's group takes its value
	/// from the name, and the other group is read from the isOn flags. For example, clicking
	/// COLLECT while HARD is on loads COLLECT/HARD. The animators of the other toggles in the
	/// clicked group are set to not selected. If several difficulty toggles are on, the last check
	/// wins in the order EASY, NORMAL, HARD, NEXUS.
	/// </summary>
	public void SetCurrentSelectedHighscoreParamsAndUpdate (HighScore_Toggles ToggleName)
	{
		if (ToggleName == HighScore_Toggles.SURVIVAL)
		{
			_collectHSToggle.ToggleAnimator.SetBool("IsSelected", false);
			_lifeCountHSToggle.ToggleAnimator.SetBool("IsSelected", false);
			_currentHSMode = GameplayManagerScript.Current_Game_Mode.SURVIVAL;

			if (_easyHSToggle.LinkedToggle.isOn)
			{
				_currentHSDifficulty = GameplayManagerScript.Current_Game_Difficulty.EASY;
			}
			if (_normalHSToggle.LinkedToggle.isOn)
			{
				_currentHSDifficulty = GameplayManagerScript.Current_Game_Difficulty.NORMAL;
			}
			if (_hardHSToggle.LinkedToggle.isOn)
			{
				_currentHSDifficulty = GameplayManagerScript.Current_Game_Difficulty.HARD;
			}
			if (_nexusHSToggle.LinkedToggle.isOn)
			{
				_currentHSDifficulty = GameplayManagerScript.Current_Game_Difficulty.NEXUS;
			}
		}

		if (ToggleName == HighScore_Toggles.COLLECT)
		{
			_survivalHSToggle.ToggleAnimator.SetBool("IsSelected", false);
			_lifeCountHSToggle.ToggleAnimator.SetBool("IsSelected", false);
			_currentHSMode = GameplayManagerScript.Current_Game_Mode.COLLECT;
			
			if (_easyHSToggle.LinkedToggle.isOn)
			{
				_currentHSDifficulty = GameplayManagerScript.Current_Game_Difficulty.EASY;
			}
			if (_normalHSToggle.LinkedToggle.isOn)
			{
				_currentHSDifficulty = GameplayManagerScript.Current_Game_Difficulty.NORMAL;
			}
			if (_hardHSToggle.LinkedToggle.isOn)
			{
				_currentHSDifficulty = GameplayManagerScript.Current_Game_Difficulty.HARD;
			}
			if (_nexusHSToggle.LinkedToggle.isOn)
			{
				_currentHSDifficulty = GameplayManagerScript.Current_Game_Difficulty.NEXUS;
			}
		}

		if (ToggleName == HighScore_Toggles.LIFE_COUNT)
		{
			_survivalHSToggle.ToggleAnimator.SetBool("IsSelected", false);
			_collectHSToggle.ToggleAnimator.SetBool("IsSelected", false);
			_currentHSMode = GameplayManagerScript.Current_Game_Mode.LIFE_COUNT;
			
			if (_easyHSToggle.LinkedToggle.isOn)
			{
				_currentHSDifficulty = GameplayManagerScript.Current_Game_Difficulty.EASY;
			}
			if (_normalHSToggle.LinkedToggle.isOn)
			{
				_currentHSDifficulty = GameplayManagerScript.Current_Game_Difficulty.NORMAL;
			}
			if (_hardHSToggle.LinkedToggle.isOn)
			{
				_currentHSDifficulty = GameplayManagerScript.Current_Game_Difficulty.HARD;
			}
			if (_nexusHSToggle.LinkedToggle.isOn)
			{
				_currentHSDifficulty = GameplayManagerScript.Current_Game_Difficulty.NEXUS;
			}
		}


		if (ToggleName == HighScore_Toggles.EASY)
		{
			_normalHSToggle.ToggleAnimator.SetBool("IsSelected", false);
			_hardHSToggle.ToggleAnimator.SetBool("IsSelected", false);
			_nexusHSToggle.ToggleAnimator.SetBool("IsSelected", false);
			_currentHSDifficulty = GameplayManagerScript.Current_Game_Difficulty.EASY;

			if (_survivalHSToggle.LinkedToggle.isOn)
			{
				_currentHSMode = GameplayManagerScript.Current_Game_Mode.SURVIVAL;
			}
			if (_collectHSToggle.LinkedToggle.isOn)
			{
				_currentHSMode = GameplayManagerScript.Current_Game_Mode.COLLECT;
			}	
			if (_lifeCountHSToggle.LinkedToggle.isOn)
			{
				_currentHSMode = GameplayManagerScript.Current_Game_Mode.LIFE_COUNT;
			}
		}
		
		if (ToggleName == HighScore_Toggles.NORMAL)
		{
			_easyHSToggle.ToggleAnimator.SetBool("IsSelected", false);
			_hardHSToggle.ToggleAnimator.SetBool("IsSelected", false);
			_nexusHSToggle.ToggleAnimator.SetBool("IsSelected", false);
			_currentHSDifficulty = GameplayManagerScript.Current_Game_Difficulty.NORMAL;

			if (_survivalHSToggle.LinkedToggle.isOn)
			{
				_currentHSMode = GameplayManagerScript.Current_Game_Mode.SURVIVAL;
			}
			if (_collectHSToggle.LinkedToggle.isOn)
			{
				_currentHSMode = GameplayManagerScript.Current_Game_Mode.COLLECT;
			}	
			if (_lifeCountHSToggle.LinkedToggle.isOn)
			{
				_currentHSMode = GameplayManagerScript.Current_Game_Mode.LIFE_COUNT;
			}
		}
		
		if (ToggleName == HighScore_Toggles.HARD)
		{
			_easyHSToggle.ToggleAnimator.SetBool("IsSelected", false);
			_normalHSToggle.ToggleAnimator.SetBool("IsSelected", false);
			_nexusHSToggle.ToggleAnimator.SetBool("IsSelected", false);
			_currentHSDifficulty = GameplayManagerScript.Current_Game_Difficulty.HARD;

			if (_survivalHSToggle.LinkedToggle.isOn)
			{
				_currentHSMode = GameplayManagerScript.Current_Game_Mode.SURVIVAL;
			}
			if (_collectHSToggle.LinkedToggle.isOn)
			{
				_currentHSMode = GameplayManagerScript.Current_Game_Mode.COLLECT;
			}	
			if (_lifeCountHSToggle.LinkedToggle.isOn)
			{
				_currentHSMode = GameplayManagerScript.Current_Game_Mode.LIFE_COUNT;
			}
		}

		if (ToggleName == HighScore_Toggles.NEXUS)
		{
			_easyHSToggle.ToggleAnimator.SetBool("IsSelected", false);
			_normalHSToggle.ToggleAnimator.SetBool("IsSelected", false);
			_hardHSToggle.ToggleAnimator.SetBool("IsSelected", false);
			_currentHSDifficulty = GameplayManagerScript.Current_Game_Difficulty.NEXUS;

			if (_survivalHSToggle.LinkedToggle.isOn)
			{
				_currentHSMode = GameplayManagerScript.Current_Game_Mode.SURVIVAL;
			}
			if (_collectHSToggle.LinkedToggle.isOn)
			{
				_currentHSMode = GameplayManagerScript.Current_Game_Mode.COLLECT;
			}	
			if (_lifeCountHSToggle.LinkedToggle.isOn)
			{
				_currentHSMode = GameplayManagerScript.Current_Game_Mode.LIFE_COUNT;
			}
		}



		// COLLECT lists are ranked by points and the other modes by time, so the column header
		// follows the mode.
		if (_currentHSMode == GameplayManagerScript.Current_Game_Mode.COLLECT)
		{
			_scoreInfoText.text = "POINTS";
		}
		else
		{
			_scoreInfoText.text = "TIME";
		}


		Debug.Log(_currentType + " " + _currentHSMode + " " + _currentHSDifficulty);

		// Local scores are shown at once. Online scores show the loading panel first and arrive
		// later through the result callbacks.
		if (_currentHSFilter == HighScore_Filter.LOCAL)
		{
			UpdateHighscoreLocal(_currentType, _currentHSMode, _currentHSDifficulty);
		}
		else
		{
			ShowLoadingHighscoreScreen();
			_gameManager.SteamworksManager.CheckIfPlayerOnlineScoreExist(_currentType, _currentHSMode, _currentHSDifficulty);
		}
	}

	/// <summary>
	/// Rebuilds both mode and difficulty from the toggles alone, with no clicked toggle to favour.
	/// This is the handler for OnHighscoreInitialized and the common refresh path. If no toggle in
	/// a group is on, that group keeps its previous value.
	/// </summary>
	public void GetCurrentSelectedHighscoreParamsAndUpdate ()
	{
		if (_survivalHSToggle.LinkedToggle.isOn)
		{
			_currentHSMode = GameplayManagerScript.Current_Game_Mode.SURVIVAL;
		}
		if (_collectHSToggle.LinkedToggle.isOn)
		{
			_currentHSMode = GameplayManagerScript.Current_Game_Mode.COLLECT;
		}
		if (_lifeCountHSToggle.LinkedToggle.isOn)
		{
			_currentHSMode = GameplayManagerScript.Current_Game_Mode.LIFE_COUNT;
		}
		
		if (_easyHSToggle.LinkedToggle.isOn)
		{
			_currentHSDifficulty = GameplayManagerScript.Current_Game_Difficulty.EASY;
		}
		if (_normalHSToggle.LinkedToggle.isOn)
		{
			_currentHSDifficulty = GameplayManagerScript.Current_Game_Difficulty.NORMAL;
		}
		if (_hardHSToggle.LinkedToggle.isOn)
		{
			_currentHSDifficulty = GameplayManagerScript.Current_Game_Difficulty.HARD;
		}
		if (_nexusHSToggle.LinkedToggle.isOn)
		{
			_currentHSDifficulty = GameplayManagerScript.Current_Game_Difficulty.NEXUS;
		}

		if (_currentHSMode == GameplayManagerScript.Current_Game_Mode.COLLECT)
		{
			_scoreInfoText.text = "POINTS";
		}
		else
		{
			_scoreInfoText.text = "TIME";
		}

		if (_currentHSFilter == HighScore_Filter.LOCAL)
		{
			UpdateHighscoreLocal(_currentType, _currentHSMode, _currentHSDifficulty);
		}
		else
		{
			ShowLoadingHighscoreScreen();
			_gameManager.SteamworksManager.CheckIfPlayerOnlineScoreExist(_currentType, _currentHSMode, _currentHSDifficulty);
		}
	}

	/// <summary>
	/// Opens the mods panel only when the row's mods button is active in the hierarchy. It dims
	/// every other row to 0.1 alpha and moves the row to the first sibling position so it sits at
	/// the top while the panel shows that score's SelectedMods.
	/// </summary>
	public void DisplayModsinfo (int Index)
	{
		_currentIndex = Index;
		if (_HSFieldList[_currentIndex].DisplayModsButtonImage.activeInHierarchy)
		{
			for (int i = 0; i < _HSFieldList.Count; i++)
			{
				if (i != _currentIndex)
				{
					_HSFieldList[i].LinkedCanvasGroup.alpha = 0.1f;
				}
			}
			_HSFieldList[_currentIndex].GetComponent<Transform>().SetAsFirstSibling();
			_modsInfoPanel.ShowModsInfo(_HSFieldList[_currentIndex].CurrentHighScore.SelectedMods);
			// Setting the spacing to a different value and then back makes the grid register a
			// changed property and rebuild its layout after the sibling move.
			_linkedGridLayout.spacing = new Vector2 (0f,0f);
			_linkedGridLayout.spacing = new Vector2 (0f,1.21f);
		}
	}

	/// <summary>
	/// Restores full alpha on every row, puts the stored row back at the sibling index equal to its
	/// list position, and selects it so controller navigation resumes there. The spacing change
	/// forces the grid to lay out again.
	/// </summary>
	public void HideModsinfo ()
	{
		for (int i = 0; i < _HSFieldList.Count; i++)
		{
			_HSFieldList[i].LinkedCanvasGroup.alpha = 1f;
		}
		_HSFieldList[_currentIndex].GetComponent<Transform>().SetSiblingIndex(_currentIndex);
		EventSystem.current.SetSelectedGameObject(_HSFieldList[_currentIndex].gameObject);
		_linkedGridLayout.spacing = new Vector2 (0f,0f);
		_linkedGridLayout.spacing = new Vector2 (0f,1.21f);
	}

	/// <summary>
	/// Type is compared with "COOP" and "SOLO", so other strings such as "MENU" leave the header
	/// and _currentType unchanged. When SteamManager is initialized, the current filter also
	/// appends its suffix, giving for example "HIGHSCORES - SOLO- LOCAL". In that case a LOCAL
	/// filter hides the loading panel if it is visible and refreshes, while an ONLINE filter
	/// requests online scores directly. In the other branches only the type is set before the
	/// refresh.
	/// </summary>
	public void DefineCurrentType (string Type)
	{	
		if (_gameManager.SteamworksManager != null)
		{
			if (SteamManager.Initialized == true)
			{
				if (Type == "COOP")
				{
					_headerText.text = "HIGHSCORES - COOP";
					_currentType = GameplayManagerScript.Current_Game_Type.COOP;
				}
				else if (Type == "SOLO")
				{
					_headerText.text = "HIGHSCORES - SOLO";
					_currentType = GameplayManagerScript.Current_Game_Type.SOLO;
				}

				switch (_currentHSFilter)
				{
				case HighScore_Filter.LOCAL:
					_inputOption2Text.text = "ONLINE";
					_headerText.text += "- LOCAL";
					if (_loadingHighscoresCanvasGroup != null)
					{
						if (_loadingHighscoresCanvasGroup.alpha > 0f
						    || _loadingHighscoresCanvasGroup.blocksRaycasts == true)
						{
							_loadingHighscoresAnimator.ResetTrigger("Show");
							_loadingHighscoresAnimator.SetTrigger("Hide");
						}
					}
					GetCurrentSelectedHighscoreParamsAndUpdate();
					break;
					
				case HighScore_Filter.ONLINE:
					_inputOption2Text.text = "LOCAL";
					_headerText.text += "- ONLINE";
					_gameManager.SteamworksManager.CheckIfPlayerOnlineScoreExist(_currentType, _currentHSMode, _currentHSDifficulty);
					break;
					
				}
			}
			else
			{
				if (Type == "COOP")
				{
					_headerText.text = "HIGHSCORES - COOP";
					_currentType = GameplayManagerScript.Current_Game_Type.COOP;
					GetCurrentSelectedHighscoreParamsAndUpdate();
				}
				else if (Type == "SOLO")
				{
					_headerText.text = "HIGHSCORES - SOLO";
					_currentType = GameplayManagerScript.Current_Game_Type.SOLO;
					GetCurrentSelectedHighscoreParamsAndUpdate();
				}
			}
		}
		else
		{
			if (Type == "COOP")
			{
				_headerText.text = "HIGHSCORES - COOP";
				_currentType = GameplayManagerScript.Current_Game_Type.COOP;
				GetCurrentSelectedHighscoreParamsAndUpdate();
			}
			else if (Type == "SOLO")
			{
				_headerText.text = "HIGHSCORES - SOLO";
				_currentType = GameplayManagerScript.Current_Game_Type.SOLO;
				GetCurrentSelectedHighscoreParamsAndUpdate();
			}
		}
	}

	/// <summary>
	/// The text is reset on each show because DownloadResultReceptionFailed replaces it with a
	/// not-found message.
	/// </summary>
	public void ShowLoadingHighscoreScreen ()
	{
		_loadingHSText.text = "Loading highscores ...";
		_loadingHighscoresAnimator.SetTrigger("Show");
	}

	/// <summary>
	/// Entry setup for the screen. It links the mods panel back to this list, tags each toggle with
	/// its HighScore_Toggles name so clicks report which toggle fired, sets the type from the game
	/// type's enum name, and turns on the toggles for the mode and difficulty being played. It only
	/// sets toggles to on, never to off.
	/// </summary>
	public void DefineCurrentModeAndDifficulty ()
	{
		_gameManager = GameManagerScript.Instance;
		_modsInfoPanel.LinkedHSList = this;
		
		_survivalHSToggle.LinkedHSToggleName = HighScore_Toggles.SURVIVAL;
		_collectHSToggle.LinkedHSToggleName = HighScore_Toggles.COLLECT;
		_lifeCountHSToggle.LinkedHSToggleName = HighScore_Toggles.LIFE_COUNT;
		_easyHSToggle.LinkedHSToggleName = HighScore_Toggles.EASY;
		_normalHSToggle.LinkedHSToggleName = HighScore_Toggles.NORMAL;
		_hardHSToggle.LinkedHSToggleName = HighScore_Toggles.HARD;
		_nexusHSToggle.LinkedHSToggleName = HighScore_Toggles.NEXUS;
		
		DefineCurrentType(_gameManager.GameplayManager.CurrentGameType.ToString());
		
		if (_gameManager.GameplayManager.CurrentGameMode == GameplayManagerScript.Current_Game_Mode.SURVIVAL)
		{
			_survivalHSToggle.LinkedToggle.isOn = true;
		}
		if (_gameManager.GameplayManager.CurrentGameMode == GameplayManagerScript.Current_Game_Mode.COLLECT)
		{
			_collectHSToggle.LinkedToggle.isOn = true;
		}
		if (_gameManager.GameplayManager.CurrentGameMode == GameplayManagerScript.Current_Game_Mode.LIFE_COUNT)
		{
			_lifeCountHSToggle.LinkedToggle.isOn = true;
		}
		
		if (_gameManager.GameplayManager.CurrentGameDifficulty == GameplayManagerScript.Current_Game_Difficulty.EASY)
		{
			_easyHSToggle.LinkedToggle.isOn = true;
		}
		else if (_gameManager.GameplayManager.CurrentGameDifficulty == GameplayManagerScript.Current_Game_Difficulty.NORMAL)
		{
			_normalHSToggle.LinkedToggle.isOn = true;
		}
		else if (_gameManager.GameplayManager.CurrentGameDifficulty == GameplayManagerScript.Current_Game_Difficulty.HARD)
		{
			_hardHSToggle.LinkedToggle.isOn = true;
		}
		else if (_gameManager.GameplayManager.CurrentGameDifficulty == GameplayManagerScript.Current_Game_Difficulty.NEXUS)
		{
			_nexusHSToggle.LinkedToggle.isOn = true;
		}
	}

	/// <summary>
	/// Hides the loading panel and fills the ten rows with downloaded scores, using each score's
	/// leaderboard position rather than its row number. DownloadedPosition needs at least as many
	/// entries as DownloadedHS. Rows past the download are cleared.
	/// </summary>
	public void DownloadResultRecieved (List<HighScore> DownloadedHS, List<int> DownloadedPosition)
	{
		Debug.Log("Download Result Recieved !");
		_loadingHighscoresAnimator.ResetTrigger("Show");
		_loadingHighscoresAnimator.SetTrigger("Hide");
		
		for (int i = 0; i < 10; i++)
		{
			if (i < DownloadedHS.Count)
			{
				_HSFieldList[i].DisplayHighscoreInField(DownloadedHS[i], DownloadedPosition[i]);
			}
			else
			{
				_HSFieldList[i].DisplayHighscoreInField(null, 0);
			}
		}
	}

	//If highscore for this gamemode/filter combo is not found on the Leaderboard
	public void DownloadResultReceptionFailed ()
	{
		// The loading panel is left showing, now with this message instead of the loading text.
		_loadingHSText.text = "No Highscore found.";
		// Assigning null removes every handler on OnLeaderboardNotFound, not only this list's.
		_gameManager.SteamworksManager.OnLeaderboardNotFound = null;
		Debug.Log("No Highscore found.");
	}

	/// <summary>
	/// Flips between LOCAL and ONLINE and rebuilds the header from the type plus the new suffix.
	/// Going online shows the page buttons and the loading panel, then requests scores. Going local
	/// resets the page flags in SteamworksManager, hides the page buttons and any visible loading
	/// panel, and refreshes from local data.
	/// </summary>
	public void SwitchFilter ()
	{
		//Change Displayed text
		if (_currentType == GameplayManagerScript.Current_Game_Type.COOP)
		{
			_headerText.text = "HIGHSCORES - COOP";
		}
		else if (_currentType == GameplayManagerScript.Current_Game_Type.SOLO)
		{
			_headerText.text = "HIGHSCORES - SOLO";
		}
		
		switch (_currentHSFilter)
		{
		case HighScore_Filter.LOCAL:
			_currentHSFilter = HighScore_Filter.ONLINE;
			_changePageButtons.SetActive(true);
			_inputOption2Text.text = "LOCAL";
			_headerText.text += "- ONLINE";
			ShowLoadingHighscoreScreen();
			_gameManager.SteamworksManager.CheckIfPlayerOnlineScoreExist(_currentType, _currentHSMode, _currentHSDifficulty);
			break;
			
		case HighScore_Filter.ONLINE:
			_gameManager.SteamworksManager.PageChangeBooleansToFalse();
			_changePageButtons.SetActive(false);
			_currentHSFilter = HighScore_Filter.LOCAL;
			_inputOption2Text.text = "ONLINE";
			_headerText.text += "- LOCAL";
			if (_loadingHighscoresCanvasGroup != null)
			{
				if (_loadingHighscoresCanvasGroup.alpha > 0f
				    || _loadingHighscoresCanvasGroup.blocksRaycasts == true)
				{
					_loadingHighscoresAnimator.ResetTrigger("Show");
					_loadingHighscoresAnimator.SetTrigger("Hide");
				}
			}
			GetCurrentSelectedHighscoreParamsAndUpdate();
			break;
		}
	}

	/// <summary>
	/// Besides firing the Hide trigger, it zeroes alpha and raycast blocking directly when the
	/// CanvasGroup is cached, so the panel vanishes and stops catching clicks without waiting for
	/// the animation.
	/// </summary>
	public void HideLoadingPanel ()
	{
		_loadingHighscoresAnimator.ResetTrigger("Show");
		_loadingHighscoresAnimator.SetTrigger("Hide");
		if (_loadingHighscoresCanvasGroup != null)
		{
			if (_loadingHighscoresCanvasGroup.alpha > 0f
			    || _loadingHighscoresCanvasGroup.blocksRaycasts == true)
			{
				_loadingHighscoresCanvasGroup.alpha = 0f;
				_loadingHighscoresCanvasGroup.blocksRaycasts = false;
			}
		}
	}

	/// <summary>
	/// Returns to the local filter without rebuilding the header or reloading rows. The suffix is
	/// appended to whatever header text is present, so the header should be set first, for example
	/// by DefineCurrentType.
	/// </summary>
	public void ResetFilter ()
	{
		_currentHSFilter = HighScore_Filter.LOCAL;
		_inputOption2Text.text = "ONLINE";
		_headerText.text += "- LOCAL";
		_gameManager.SteamworksManager.PageChangeBooleansToFalse();
		_changePageButtons.SetActive(false);
	}

	/// <summary>
	/// Pairs with the subscription in OnEnable, so a disabled list is not refreshed by the
	/// highscores manager.
	/// </summary>
	private void OnDisable ()
	{
		_gameManager.HighScoresManager.OnHighscoreInitialized -= GetCurrentSelectedHighscoreParamsAndUpdate;
	}

	#endregion

	/// <summary>
	/// Source of the displayed scores, switched by SwitchFilter and ResetFilter.
	/// </summary>
	public enum HighScore_Filter
	{
		LOCAL,
		ONLINE
	}
	
	/// <summary>
	/// Names given to the seven toggles in DefineCurrentModeAndDifficulty and passed back to
	/// SetCurrentSelectedHighscoreParamsAndUpdate. The first three are modes and the rest are
	/// difficulties.
	/// </summary>
	public enum HighScore_Toggles
	{
		SURVIVAL,
		COLLECT,
		LIFE_COUNT,
		EASY,
		NORMAL,
		HARD,
		NEXUS
	}
}
