/*
 * Keeps a highscore toggle's animator in step with its Toggle: the IsSelected animator bool
 * mirrors isOn in Awake and again in CheckState. Clicks play the validation sound, and CheckState
 * also tells the linked HighscoresListUIScript to update for this toggle's LinkedHSToggleName.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

[System.Serializable]
public class HighScoresUIToggleScript : MonoBehaviour, IPointerClickHandler 
{
	//ATTRIBUTS
	[SerializeField]
	private Animator _toggleAnimator;
	[SerializeField]
    private Toggle _linkedToggle;
    [SerializeField]
    private HighscoresListUIScript _linkedHSList;
    [SerializeField]
    private HighscoresListUIScript.HighScore_Toggles _linkedHSToggleName;

	private GameManagerScript _gameManager;


	//GETTERS SETTERS

	public Animator ToggleAnimator {

		get	{ return _toggleAnimator; }

		set { _toggleAnimator = value; }

	}

    public Toggle LinkedToggle
    {

        get { return _linkedToggle; }

        set { _linkedToggle = value; }

    }

	public HighscoresListUIScript LinkedHSList
    {

        get { return _linkedHSList; }

        set { _linkedHSList = value; }

    }

	public HighscoresListUIScript.HighScore_Toggles LinkedHSToggleName
    {

        get { return _linkedHSToggleName; }

        set { _linkedHSToggleName = value; }

    }


	/// <summary>
	/// Unlike CheckState, this needs _linkedToggle and _toggleAnimator assigned, since neither is
	/// checked for null here.
	/// </summary>
	void Awake()
	{
		_gameManager = GameManagerScript.Instance;


        if (_linkedToggle.isOn)
        {
            _toggleAnimator.SetBool("IsSelected", true);
        }
        else if (!_linkedToggle.isOn)
        {
            _toggleAnimator.SetBool("IsSelected", false);
        }
    }

	//METHODS
    public void OnPointerClick(PointerEventData eventData)
    {
        _gameManager.SoundManager.PlayValidation();
    }

	public void CheckState()
	{
        // A missing animator only skips the visual update; the list below is still updated.
        if (_toggleAnimator != null)
		{

			if (_linkedToggle.isOn)
			{
				_toggleAnimator.SetBool ("IsSelected", true);
			}

			else if(!_linkedToggle.isOn)
			{
				_toggleAnimator.SetBool ("IsSelected", false);
			}
		}

        // Passes this toggle's enum value so the list can set its current parameters and refresh.
        LinkedHSList.SetCurrentSelectedHighscoreParamsAndUpdate(LinkedHSToggleName);
	}





}
