using UnityEngine;
using UnityEngine.UI;
using System;

//**********
//This scripts is used to describe the HighscoresField prefabs behaviors.
//It's to give to HighscoresField prefabs, and linking the good components.
//**********

[Serializable]
public class HighscoresFieldUIScript : MonoBehaviour
{
	#region Private_Members
	//Textfield in highscores fields
	[SerializeField]
	private	Text	_playerNameText;
	[SerializeField]
	private Text	_scoreText;
	[SerializeField]
	private	Text	bonusMalusText;
	[SerializeField]
	private Text	_dateText;
	[SerializeField]
	private Text	_positionText;
	[SerializeField]
	private GameObject _displayModsButtonImage;
	
	//Linked components
	private Button	_linkedButton;
	private CanvasGroup _linkedCanvasGroup;
	
	//Higscore handlers
	private	HighScore _currentHighScore;

	GameManagerScript _gameManager;
	#endregion

	#region Accessors
	//Canvas group accessors
	public CanvasGroup LinkedCanvasGroup { get { return _linkedCanvasGroup; } set { _linkedCanvasGroup = value; } }
	public HighScore CurrentHighScore { get { return _currentHighScore; } set { _currentHighScore = value; } }
	public GameObject DisplayModsButtonImage { get { return _displayModsButtonImage; } set { _displayModsButtonImage = value; } }
	#endregion
	#region Unity_Callbacks
	//MonoBehaviour Awake
	private void Awake()
	{
		LinkedCanvasGroup = gameObject.GetComponent<CanvasGroup>();
		_linkedButton = gameObject.GetComponent<Button>();
	}
	#endregion
	
	#region Public_Methods
	//This method consists on textfield settings and formatting
	public void DisplayHighscoreInField(HighScore NewHighScore, int Position)
	{
		// Awake does not run while the object is inactive, so the button can still be missing when
		// this is called.
		if (_linkedButton == null)
		{
			_linkedButton = gameObject.GetComponent<Button>();
		}

		if (_gameManager == null)
		{
			_gameManager = GameManagerScript.Instance;
		}

		//Tests position and set empty fields if score is 0
		if (Position == 0 || NewHighScore == null || NewHighScore.TotalScore == 0)
		{
			// An empty row keeps _currentHighScore from its previous display; only the texts and
			// the click state are cleared.
			_playerNameText.text = string.Empty;
			_positionText.text = string.Empty;
			_scoreText.text = string.Empty;
			bonusMalusText.text = string.Empty;
			_dateText.text = string.Empty;
			DisplayModsButtonImage.SetActive(false);

			//We need to disable the button, display an enabled button only if we got nice scores to show
			int i = 0;
			// Rows are reused, and a listener state stays as last set. Every branch therefore sets
			// it again, so an empty row never stays clickable from an earlier run.
			while (i < _linkedButton.onClick.GetPersistentEventCount())
			{
				// Only listeners assigned in the Inspector are switched here. Listeners added by
				// code with AddListener keep firing whatever this state is.
				_linkedButton.onClick.SetPersistentListenerState(i, UnityEngine.Events.UnityEventCallState.Off);
				++i;
			}
		}
		else
		{
			_currentHighScore = NewHighScore;

			//Caching some datas in highscores field
			_playerNameText.text = _currentHighScore.UserName;
			
			//Displaying name text in bold for player and single mode
			if (_gameManager.SteamworksManager != null && SteamManager.Initialized)
			{
				// The signed-in player's row is matched by name, so every run saved under that
				// name is highlighted.
				if (_currentHighScore.UserName == _gameManager.SteamworksManager.GetConnectedPlayerName())
				{
					_playerNameText.fontStyle = FontStyle.Bold;
					_playerNameText.color = Color.white;
				}
				else
				{
					_playerNameText.fontStyle = FontStyle.Normal;
					_playerNameText.color = new Color(0.98f, 0.98f, 0.98f);
				}
			}
			else
			{
				// Without Steam there is only one local player, so every row is bold.
				_playerNameText.fontStyle = FontStyle.Bold;
				_playerNameText.color = Color.white;
			}

			_positionText.text = Position.ToString();

			//Display score according to current mode
			if (NewHighScore.GameMode == GameplayManagerScript.Current_Game_Mode.COLLECT)
			{
				_scoreText.text = _currentHighScore.TotalScore.ToString();
				bonusMalusText.text = _currentHighScore.BonusMalusScore.ToString();
			}
			else
			{
				// Other modes show two decimals, so 12.5 is displayed as "12.50".
				_scoreText.text = _currentHighScore.TotalScore.ToString("F2");
				bonusMalusText.text = _currentHighScore.BonusMalusScore.ToString("F2");
			}

			//Display save date in field
			if (!_currentHighScore.SaveDate.Equals(DateTime.MinValue))
			{
				// In this format "/" is replaced by the current culture's date separator.
				_dateText.text = _currentHighScore.SaveDate.Date.ToString("dd/MM/yyyy"); //Used to display the Date
			}
			else
			{
				// DateTime.MinValue means no date was saved, so the date is left blank.
				_dateText.text = string.Empty;
			}

			//If we're using mods for this run, display the information
			if (NewHighScore.SelectedMods != null)
			{
				//Positive or negative mods, the highscore can be clicked on to display actual mods
				if (_currentHighScore.BonusMalusScore > 0)
				{
					bonusMalusText.color = Color.green;
					DisplayModsButtonImage.SetActive(true);

					//We need to enable the button, as it was disable when displaying nothing in the HighscoreField
					int i = 0;
					while (i < _linkedButton.onClick.GetPersistentEventCount())
					{
						_linkedButton.onClick.SetPersistentListenerState(i, UnityEngine.Events.UnityEventCallState.EditorAndRuntime);
						++i;
					}
				}
				else if (_currentHighScore.BonusMalusScore < 0)
				{
					bonusMalusText.color = Color.red;
					DisplayModsButtonImage.SetActive(true);

					//We need to enable the button, as it was disable when displaying nothing in the HighscoreField
					int i = 0;
					while (i < _linkedButton.onClick.GetPersistentEventCount())
					{
						_linkedButton.onClick.SetPersistentListenerState(i, UnityEngine.Events.UnityEventCallState.EditorAndRuntime);
						++i;
					}
				}
				else
				{
					// With mods but a zero bonus, nothing is shown to reveal, so the row stays
					// unclickable.
					bonusMalusText.color = Color.white;
					DisplayModsButtonImage.SetActive(false);

					//We need to disable the button as there's no mods to display
					int i = 0;
					while (i < _linkedButton.onClick.GetPersistentEventCount())
					{
						_linkedButton.onClick.SetPersistentListenerState(i, UnityEngine.Events.UnityEventCallState.Off);
						++i;
					}
				}
			}
			//If no mods for this run, turning off the indicator
			else
			{
				bonusMalusText.color = Color.white;
				DisplayModsButtonImage.SetActive(false);

				//We need to disable the button as there's no mods to display
				int i = 0;
				while (i < _linkedButton.onClick.GetPersistentEventCount())
				{
					_linkedButton.onClick.SetPersistentListenerState(i, UnityEngine.Events.UnityEventCallState.Off);
					++i;
				}
			}
		}
	}
	#endregion
}
