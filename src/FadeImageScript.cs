using UnityEngine;
using UnityEngine.UI;

public class FadeImageScript : MonoBehaviour 
{
	//Attributs
	private Graphic _linkedGraphic;

	public float _time;


	//Methodes
	//La méthode Awake est appelée avant les méthodes Start
	void Awake () 
	{
		_linkedGraphic = this.GetComponent<Graphic> ();
	}
	
	public void LaunchFadeOut()
	{
		// _time is in seconds; true makes the fade ignore Time.timeScale, so it still runs while
		// the game is paused.
		_linkedGraphic.CrossFadeAlpha (0.0f, _time, true);
	}

	public void LaunchFadeIn()
	{
		_linkedGraphic.CrossFadeAlpha (1.0f, _time, true);
	}
}
