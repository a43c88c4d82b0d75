/*
 * StartCheck polls once per frame until the public _canSkip flag becomes true, then simulates a
 * click on the skip button; StopCheck cancels the polling.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using UnityEngine.UI;
using UnityEngine.EventSystems;

public class CreditsButtonUIScript : MonoBehaviour 
{
	//ATTRIBUTS
	[SerializeField]
	private Button _skipButton;

	public bool _canSkip;

	//Methode
	public void StartCheck()
	{
		_canSkip = false;

		// Started by name so StopCheck can stop it with StopCoroutine using the same string.
		StartCoroutine("CheckIfCanSkip");
	}

	public void StopCheck()
	{
		StopCoroutine("CheckIfCanSkip");
	}

	IEnumerator CheckIfCanSkip()
	{
		while(!_canSkip)
		{
			yield return null;

		}

		//si j'arrive la, c'est que _canSkip == true
		_skipButton.OnPointerClick (new PointerEventData (EventSystem.current));
	}
}
