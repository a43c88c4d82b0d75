/*
 * One entry in a colour choice list: Toggle(true) bolds its label and shows its colour image,
 * Toggle(false) restores normal text and hides the image, and ID and ColourButton expose the
 * inspector-set index and button.
 */
using UnityEngine;
using UnityEngine.UI;


[System.Serializable]
public class ColourSelectionFieldScript : MonoBehaviour 
{

	//ATTRIBUTS
	[SerializeField]
	private int _ID;
	[SerializeField]
	private Text _colourFieldText;
	[SerializeField]
	private GameObject _colourImage;
	[SerializeField]
	private Button _colourButton;


    private GameManagerScript _gameManager;





    //GETTER SETTERS

    public int ID
    {
        get { return _ID;  }
        set { _ID = value; }
    }

    public Button ColourButton
    {

        get { return _colourButton; }

        set { _colourButton = value; }

    }








    // Methodes

    // Use this for initialization
   void Awake () 
   {
	    _gameManager = GameManagerScript.Instance;
	}

	/// <summary>
	/// Each call sets the text style and the image together, so the label is bold exactly when the
	/// image is shown.
	/// </summary>
	public void Toggle (bool Active) 
	{
		if (Active) 
		{
                _colourFieldText.fontStyle = FontStyle.Bold;
                _colourImage.SetActive(true);
        }

		else if(!Active)
		{
                _colourFieldText.fontStyle = FontStyle.Normal;
                _colourImage.SetActive(false);

        }
	}
}
