/*
 * Caches the GameManagerScript singleton in Awake and receives pointer clicks on this object
 * through IPointerClickHandler, next to a public Toggle slot.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class AutoSaveToggleScript : MonoBehaviour, IPointerClickHandler 
{
	private GameManagerScript _gameManager;

    public Toggle _linkedToggle;

	// Use this for initialization
	void Awake () {
		_gameManager = GameManagerScript.Instance;
	}

	public void OnPointerClick (PointerEventData eventData) {
	}
}
