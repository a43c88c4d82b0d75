using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Hides the current panel with the "Hide" trigger, shows the next one with "Show", and hands
/// InterfaceManager the back buttons and selections of both panels.
/// </summary>
public class AutoLoadNextPanelScript : MonoBehaviour 
{
	//ATTRIBUTS

	[SerializeField]
	private Button _nextPanelBackButton;
	[SerializeField]
	private Button _currentPanelBackButton;
	[SerializeField]
	private GameObject _nextPanelSelectedObject;
	[SerializeField]
	private GameObject _currentPanelSelectedObject;
	[SerializeField]
	private CanvasGroup _nextPanelCanvasGroup;
	[SerializeField]
	private Animator _nextPanelAnimator;
	[SerializeField]
	private Animator _currentPanelAnimator;

	private GameManagerScript _gameManager;


	//GETTERS SETTERS

	public Button NextPanelBackButton {
		get {
			return _nextPanelBackButton;
		}
		set {
			_nextPanelBackButton = value;
		}
	}

	public Button CurrentPanelBackButton {
		get {
			return _currentPanelBackButton;
		}
		set {
			_currentPanelBackButton = value;
		}
	}

	public GameObject NextPanelSelectedObject {
		get {
			return _nextPanelSelectedObject;
		}
		set {
			_nextPanelSelectedObject = value;
		}
	}

	public GameObject CurrentPanelSelectedObject {
		get {
			return _currentPanelSelectedObject;
		}
		set {
			_currentPanelSelectedObject = value;
		}
	}

	public CanvasGroup NextPanelCanvasGroup {
		get {
			return _nextPanelCanvasGroup;
		}
		set {
			_nextPanelCanvasGroup = value;
		}
	}

	public Animator NextPanelAnimator {
		get {
			return _nextPanelAnimator;
		}
		set {
			_nextPanelAnimator = value;
		}
	}

	public Animator CurrentPanelAnimator {
		get {
			return _currentPanelAnimator;
		}
		set {
			_currentPanelAnimator = value;
		}
	}


	public void LoadNextPanel()
	{
		// Instance is read on each call, so it must exist when the button fires.
		_gameManager = GameManagerScript.Instance;

		//On joue le son de validation
		_gameManager.SoundManager.PlayValidation ();

		//On notifie le InterfaceManager que notre prochain panel va être affiché
		_gameManager.InterfaceManager.NextSelectedObject = _currentPanelSelectedObject;
		_gameManager.InterfaceManager.NextSelectedBackButton = _currentPanelBackButton;
		_gameManager.InterfaceManager.CurrentBackButton = _nextPanelBackButton;
		_gameManager.InterfaceManager.SelectUIElement (_nextPanelSelectedObject);

		//On définit le panel qui va se cacher
		_gameManager.InterfaceManager.TargetAnimator = _currentPanelAnimator;

		//On active le gameobject du panel selectionné
		_nextPanelAnimator.gameObject.SetActive (true);

        //On cache et affiche les panels
        _currentPanelAnimator.SetTrigger ("Hide");
		_nextPanelAnimator.SetTrigger ("Show");


		//On attend que le panel soit interactable
		_gameManager.InterfaceManager.WaitForPanelToBeInteractable(_nextPanelCanvasGroup);
	}
}
