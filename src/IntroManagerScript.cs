/*
 * Plays the intro animation and sound while the next scene loads in the background, then activates
 * it after 14 seconds once loading reaches 0.9.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class IntroManagerScript : MonoBehaviour {
	public Animator _introAnimator;
	private GameManagerScript _gameManager;
	private bool _canLoadMainMenu = false;
	private AudioSource _introAudioSource;
	// Use this for initialization
	IEnumerator Start () {
		_introAudioSource = GetComponent<AudioSource>();
		_introAnimator.SetTrigger("Start");
		_introAudioSource.Play();
		AsyncOperation async = null;
		// Only when neither tutorial key is stored does it load the tutorial selection scene;
		// otherwise it loads build index 1.
		if(SecurePlayerPrefs.HasKey("HaveLaunchedSoloBasicsTutorial") == false
		   && SecurePlayerPrefs.HasKey("HaveLaunchedCoopBasicsTutorial") == false)
		{
			async = Application.LoadLevelAsync ("Tutorial_Select_Scene");
			async.allowSceneActivation = false;
		}
		else
		{
			async = Application.LoadLevelAsync(1);
			async.allowSceneActivation = false;
		}
		
		yield return new WaitForSeconds (14f);
		// Wait until loading is done, then activate the scene
		while(async.progress < 0.9f) {
			yield return 0;
		}
		async.allowSceneActivation = true;
		Debug.Log ("Loading complete");
	}
}
