/*
 * Caches the GameManagerScript singleton and the Button on the same GameObject once, in Awake.
 */
using UnityEngine;

using UnityEngine.UI;


public class ButtonUIScript : MonoBehaviour {


	//Attributs
	private GameManagerScript _gameManager;

	private Button _linkedButton;

	// Use this for initialization
	void Awake () {
		_gameManager = GameManagerScript.Instance;

		_linkedButton = this.GetComponent<Button>();
	}
}
