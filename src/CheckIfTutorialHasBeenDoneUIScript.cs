/*
 * Chooses, for solo (_player 0) or coop (_player 1), whether to open the tutorial proposition
 * panel or the game mode selection panel, based on whether a SecurePlayerPrefs key for that mode
 * exists. Each panel is opened the same way: register its back button and Option1 button with the
 * InterfaceManager, select its first element, fire the animator's Show trigger, then wait for its
 * CanvasGroup to become interactable. AnswerCheck then acts on the player's reply, either
 * recording the key and moving on to mode selection or loading the tutorial level. ExecuteCheck or
 * DisplayPropositionMessage must run before AnswerCheck, since only they fetch _gameManager.
 */
using UnityEngine;
using UnityEngine.UI;

public class CheckIfTutorialHasBeenDoneUIScript : MonoBehaviour 
{
	//ATTRIBUTS

	[SerializeField]
	private Button _gameModeSelectionBackButton;
	[SerializeField]
	private Button _tutorialPropositionBackButton;
	[SerializeField]
	private Button _option1Button;
	[SerializeField]
	private GameObject _gameModeSelectionSelectedObject;
	[SerializeField]
	private GameObject _tutorialPropositionSelectedObject;
	[SerializeField]
	private CanvasGroup _gameModeSelectionCanvasGroup;
	[SerializeField]
	private CanvasGroup _tutorialPropositionCanvasGroup;
	[SerializeField]
	private Animator _gameModeSelectionAnimator;
	[SerializeField]
	private Animator _tutorialPropositionAnimator;
	/// <summary>
	/// Picks the key and tutorial level: 0 for solo, 1 for coop; any other value shows nothing in
	/// ExecuteCheck and DisplayPropositionMessage and writes no key and loads no level in
	/// AnswerCheck.
	/// </summary>
	[SerializeField]
	private int _player;

	private GameManagerScript _gameManager;


	public void ExecuteCheck () 
	{
		_gameManager = GameManagerScript.Instance;
		// Key absent: offer the tutorial; Option1 is cleared while the proposition panel is the
		// current one.
		if(!SecurePlayerPrefs.HasKey("HaveLaunchedSoloBasicsTutorial") && _player == 0)
		{
			_gameManager.InterfaceManager.CurrentBackButton = _tutorialPropositionBackButton;
			_gameManager.InterfaceManager.SelectUIElement (_tutorialPropositionSelectedObject);
			_gameManager.InterfaceManager.CurrentOption1Button = null;
			_tutorialPropositionAnimator.SetTrigger("Show");
			_gameManager.InterfaceManager.WaitForPanelToBeInteractable(_tutorialPropositionCanvasGroup);
		}
		else if(SecurePlayerPrefs.HasKey("HaveLaunchedSoloBasicsTutorial") && _player == 0)
		{	
			// Key present: skip the proposition and open game mode selection with its Option1
			// button registered.
			_gameManager.InterfaceManager.CurrentBackButton = _gameModeSelectionBackButton;
			_gameManager.InterfaceManager.SelectUIElement (_gameModeSelectionSelectedObject);
			_gameManager.InterfaceManager.CurrentOption1Button = _option1Button;
			_gameModeSelectionAnimator.SetTrigger("Show");
			_gameManager.InterfaceManager.WaitForPanelToBeInteractable(_gameModeSelectionCanvasGroup);
		}

		// Because _player cannot be both 0 and 1, at most one of the four blocks runs per call;
		// for example _player 1 without the coop key skips the solo pair and shows the
		// proposition.
		if(!SecurePlayerPrefs.HasKey("HaveLaunchedCoopBasicsTutorial") && _player == 1)
		{
			_gameManager.InterfaceManager.CurrentBackButton = _tutorialPropositionBackButton;
			_gameManager.InterfaceManager.SelectUIElement (_tutorialPropositionSelectedObject);
			_gameManager.InterfaceManager.CurrentOption1Button = null;
			_tutorialPropositionAnimator.SetTrigger("Show");
			_gameManager.InterfaceManager.WaitForPanelToBeInteractable(_tutorialPropositionCanvasGroup);
		}
		else if(SecurePlayerPrefs.HasKey("HaveLaunchedCoopBasicsTutorial") && _player == 1)
		{	
			_gameManager.InterfaceManager.CurrentBackButton = _gameModeSelectionBackButton;
			_gameManager.InterfaceManager.SelectUIElement (_gameModeSelectionSelectedObject);
			_gameManager.InterfaceManager.CurrentOption1Button = _option1Button;
			_gameModeSelectionAnimator.SetTrigger("Show");
			_gameManager.InterfaceManager.WaitForPanelToBeInteractable(_gameModeSelectionCanvasGroup);
		}
	}

	/// <summary>
	/// False declines the tutorial: mode selection opens and the mode's key is set to Yes, so a
	/// later ExecuteCheck goes straight to mode selection; true loads the tutorial level and writes
	/// no key here.
	/// </summary>
	public void AnswerCheck(bool AnswerBool)
	{
		if(AnswerBool == false)
		{
			_gameManager.InterfaceManager.CurrentBackButton = _gameModeSelectionBackButton;
			_gameManager.InterfaceManager.SelectUIElement (_gameModeSelectionSelectedObject);
			_gameManager.InterfaceManager.CurrentOption1Button = _option1Button;
			_gameModeSelectionAnimator.SetTrigger("Show");
			_gameManager.InterfaceManager.WaitForPanelToBeInteractable(_gameModeSelectionCanvasGroup);

			if(_player == 0) SecurePlayerPrefs.SetString("HaveLaunchedSoloBasicsTutorial", "Yes","password");
			else if(_player == 1) SecurePlayerPrefs.SetString("HaveLaunchedCoopBasicsTutorial", "Yes","password");
		}
		else
		{
			// Scene names are fixed per mode: Solo_Tuto for 0, Coop_Tuto for 1.
			if(_player == 0) _gameManager.DisplayLoadScreenAndLoadLevel("Solo_Tuto");
			else if(_player == 1) _gameManager.DisplayLoadScreenAndLoadLevel("Coop_Tuto");
		}
	}

	/// <summary>
	/// Shows the proposition panel without checking any stored key, so the tutorial can be offered
	/// again; both player branches run identical steps.
	/// </summary>
	public void DisplayPropositionMessage()
	{
		// Fetched here too, so AnswerCheck works after this method even if ExecuteCheck never ran.
		_gameManager = GameManagerScript.Instance;

		if(_player == 0) 
		{ 
			_gameManager.InterfaceManager.CurrentBackButton = _tutorialPropositionBackButton;
			_gameManager.InterfaceManager.SelectUIElement (_tutorialPropositionSelectedObject);
			_gameManager.InterfaceManager.CurrentOption1Button = null;
			_tutorialPropositionAnimator.SetTrigger("Show");
			_gameManager.InterfaceManager.WaitForPanelToBeInteractable(_tutorialPropositionCanvasGroup);
		}
		else if(_player == 1) 
		{ 
			_gameManager.InterfaceManager.CurrentBackButton = _tutorialPropositionBackButton;
			_gameManager.InterfaceManager.SelectUIElement (_tutorialPropositionSelectedObject);
			_gameManager.InterfaceManager.CurrentOption1Button = null;
			_tutorialPropositionAnimator.SetTrigger("Show");
			_gameManager.InterfaceManager.WaitForPanelToBeInteractable(_tutorialPropositionCanvasGroup);
		}
	}
}
