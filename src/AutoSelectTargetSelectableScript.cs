/*
 * SelectTarget makes this GameObject the current EventSystem selection, passing no event data.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems; 


public class AutoSelectTargetSelectableScript : MonoBehaviour {

	// Use this for initialization
	void Awake () {
	}
	
	public void SelectTarget () {
		
		EventSystem.current.SetSelectedGameObject(this.gameObject, null);
	}
}
