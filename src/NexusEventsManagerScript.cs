using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Class file of an object responsible of managing Nexus Events.
/// </summary>
[System.Serializable]
public class NexusEventsManagerScript : MonoBehaviour
{
	/// <summary>
	/// Enum that contain all possible names of a per-wave Nexus Events.
	/// </summary>
	public enum Nexus_Events
	{
		NONE = 0,		//No Nexus Events is currently active.
		VORTEX = 1,  	//The time-circle is slowly sucking the players ship towards its center.
		METEOROIDS = 2, //Many Meteoroids will fall from the skys.
		ECLIPSE = 3,  	//Darkness will cover the entire arena.
		LASER = 4,		//Deadly lasers are launched.
	}
	
	//INSPECTOR SERIALIZED VARIABLES.
	
	[SerializeField] Animator _vortexAnimator;
	/// <summary>
	/// LaunchVortexEvent tweens this by the name string "VortexAttractionStrength", so renaming
	/// that property breaks the ramp.
	/// </summary>
	[SerializeField] float _vortexAttractionStrength;
	[SerializeField] Animator _nexusWarningAnimator;
	[SerializeField] Animator _laserEventAnimator;
	[SerializeField] Animator _eclipseLightAnimator;
	[SerializeField] List<MeteoroidScript> _meteoroidsScripts;
	
	
	//INTERNAL VARIABLES.
	
	GameManagerScript _gameManager;
	AudioSource _vortexAudioSource;
	Nexus_Events _currentEvent;
	/// <summary>
	/// Holds a Nexus_Events value cast to int once an event ends, or -1 before any event has ended.
	/// -1 lies outside the enum, so PrepareNextEvent can tell "no event yet" apart from NONE.
	/// </summary>
	int _previousEvent;
	int _tempInt;
	
	//Reference to the Xbox 360 Controller Manager script.
	Xbox360ControllerManagerScript _XCM;


	//GETTERS AND SETTERS.
	
	public float VortexAttractionStrength { get { return _vortexAttractionStrength; } set { _vortexAttractionStrength = value; } }
	public GameManagerScript GameManager { get { return _gameManager; } set { _gameManager = value; } }

	public Animator NexusWarningAnimator { get { return _nexusWarningAnimator; } set { _nexusWarningAnimator = value; } }
	public Animator EclipseLightAnimator { get { return _eclipseLightAnimator; } set { _eclipseLightAnimator = value; } }
	
	
	
	void Awake()
	{
		_XCM = Xbox360ControllerManagerScript.Instance;
	
		_currentEvent = Nexus_Events.NONE;
		
		// The first warning comes 7 to 12 s after Awake. Each event that ends schedules the next
		// warning 7 to 15 s later.
		Invoke("LaunchNextEvent", UnityEngine.Random.Range(7f, 12f));
		_previousEvent = -1;
		
		// _gameManager must already be set when Awake runs, since it is dereferenced here.
		_gameManager.GameplayManager.OnGameOver += StopAllEvent;
	}

	//Called from InvokeMethod. Starts the coroutine to launch the next Nexus Event.
	public void LaunchNextEvent()
	{
		// Started by name so that StopAllEvent can stop it during the warning.
		StartCoroutine("PrepareNextEvent");
	}
	
	//Manage the Nexus Warning and launch of a random Nexus Event.
	public IEnumerator PrepareNextEvent()
	{	
		_nexusWarningAnimator.gameObject.SetActive(true);
		_nexusWarningAnimator.SetTrigger("Show");
		
		_gameManager.SoundManager.PlayNexusWarning();
		
		yield return StartCoroutine(SpecialFunctionsScript.WaitForFrameCoroutine(126));
		_nexusWarningAnimator.gameObject.SetActive(false);

		// Random.Range with ints excludes the upper bound, so this gives 0 to 2. Each branch below
		// maps those three values to the three events other than the previous one.
		_tempInt = UnityEngine.Random.Range(0, 3);
		
		//Choose a random Nexus Event (not to be the same as the previous one).
		
		//Cannot be the same as the previous Nexus event.
		if (_previousEvent == (int)Nexus_Events.VORTEX)
		{
			// Events are started by name, not by IEnumerator, because StopCoroutine(string) in
			// StopAllEvent and StopEclipseEvent only stops coroutines started with that same name.
			if (_tempInt == 0)
				StartCoroutine("LaunchEclipseEvent");
			else if (_tempInt == 1)
				StartCoroutine("LaunchMeteoroidEvent");
			else if (_tempInt == 2)
				StartCoroutine("LaunchLaserEvent");
		}
		//Cannot be the same as the previous Nexus event.
		else if (_previousEvent == (int)Nexus_Events.METEOROIDS)
		{
			if (_tempInt == 0)
				StartCoroutine("LaunchVortexEvent");
			else if (_tempInt == 1)
				StartCoroutine("LaunchEclipseEvent");
			else if (_tempInt == 2)
				StartCoroutine("LaunchLaserEvent");
		}
		//Cannot be the same as the previous Nexus event.
		else if (_previousEvent == (int)Nexus_Events.ECLIPSE)
		{
			if (_tempInt == 0)
				StartCoroutine("LaunchVortexEvent");
			else if (_tempInt == 1)
				StartCoroutine("LaunchMeteoroidEvent");
			else if (_tempInt == 2)
				StartCoroutine("LaunchLaserEvent");
		}
		//Cannot be the same as the previous Nexus event.
		else if (_previousEvent == (int)Nexus_Events.LASER)
		{
			if (_tempInt == 0)
				StartCoroutine("LaunchVortexEvent");
			else if (_tempInt == 1)
				StartCoroutine("LaunchMeteoroidEvent");
			else if (_tempInt == 2)
				StartCoroutine("LaunchEclipseEvent");
		}
		else if (_previousEvent == -1)
		{
			// Gives 0 to 3, so any of the four events can come first. The default case is never
			// reached.
			_tempInt = UnityEngine.Random.Range(0, 4);
			
			switch (_tempInt)
			{
				//Can be anything here since this is the first event launched.
				case 0: StartCoroutine("LaunchVortexEvent"); break;
				case 1: StartCoroutine("LaunchMeteoroidEvent"); break;
				case 2: StartCoroutine("LaunchEclipseEvent"); break;
				case 3: StartCoroutine("LaunchLaserEvent"); break;
				
				default: break;
			}
		}
	}

	//Vortex event, the time-circle launches a huge gravitationnal attraction pulling the players toward its center.
	public IEnumerator LaunchVortexEvent()
	{
		_currentEvent = Nexus_Events.VORTEX;
		
		_vortexAnimator.gameObject.SetActive(true);
		_vortexAnimator.SetTrigger("Show");
		
		_vortexAudioSource = _gameManager.SoundManager.PlayVortex();
		
		// The serialized value is the target strength. It drops to 0 and GoKit tweens it back over
		// one second, so a stored 5 is reached after 1 s.
		float TempFloat = _vortexAttractionStrength;
		_vortexAttractionStrength = 0;		
		Go.to(this, 1f, new GoTweenConfig().floatProp("VortexAttractionStrength", TempFloat));
		
		if (_gameManager.GameplayManager.CurrentGameType == GameplayManagerScript.Current_Game_Type.SOLO)
		{
			// Every += here needs a matching -= in StopVortexEvent and StopAllEvent for the same
			// game type, or the pull keeps acting after the event.
			_gameManager.GameplayManager.PlayerSolo.PlayerSpecificMoves += _gameManager.GameplayManager.PlayerSolo.ApplyVortexAttraction;
			
			if (_XCM.GamePadOne != null)
				_XCM.GamePadOne.VibrateContinuous(0.2f, 0.2f);
		}
		
		if (_gameManager.GameplayManager.CurrentGameType == GameplayManagerScript.Current_Game_Type.COOP)
		{
			// In coop, the fusion ship is hooked as well as both separate ships.
			_gameManager.GameplayManager.PlayerCoopOne.PlayerSpecificMoves += _gameManager.GameplayManager.PlayerCoopOne.ApplyVortexAttraction;
			_gameManager.GameplayManager.PlayerCoopTwo.PlayerSpecificMoves += _gameManager.GameplayManager.PlayerCoopTwo.ApplyVortexAttraction;
			_gameManager.GameplayManager.PlayerCoopFusion.PlayerSpecificMoves += _gameManager.GameplayManager.PlayerCoopFusion.ApplyVortexAttraction;
				
			if (_XCM.GamePadOne != null)
				_XCM.GamePadOne.VibrateContinuous(0.2f, 0.2f);
				
			if (_XCM.GamePadTwo != null)
				_XCM.GamePadTwo.VibrateContinuous(0.2f, 0.2f);
		}
		
		yield return new WaitForSeconds(7);
		
		// Started by name so that StopAllEvent can stop it during its hide delay.
		StartCoroutine("StopVortexEvent");
	}
	
	//Stops the vortex event.
	public IEnumerator StopVortexEvent()
	{
		if (_gameManager.GameplayManager.CurrentGameType == GameplayManagerScript.Current_Game_Type.SOLO)
		{
			_gameManager.GameplayManager.PlayerSolo.PlayerSpecificMoves -= _gameManager.GameplayManager.PlayerSolo.ApplyVortexAttraction;
			
			if (_XCM.GamePadOne != null)
				_XCM.GamePadOne.StopContinousVibration();
		}
		
		if (_gameManager.GameplayManager.CurrentGameType == GameplayManagerScript.Current_Game_Type.COOP)
		{
			_gameManager.GameplayManager.PlayerCoopOne.PlayerSpecificMoves -= _gameManager.GameplayManager.PlayerCoopOne.ApplyVortexAttraction;
			_gameManager.GameplayManager.PlayerCoopTwo.PlayerSpecificMoves -= _gameManager.GameplayManager.PlayerCoopTwo.ApplyVortexAttraction;
			_gameManager.GameplayManager.PlayerCoopFusion.PlayerSpecificMoves -= _gameManager.GameplayManager.PlayerCoopFusion.ApplyVortexAttraction;
				
			if (_XCM.GamePadOne != null)
				_XCM.GamePadOne.StopContinousVibration();
				
			if (_XCM.GamePadTwo != null)
				_XCM.GamePadTwo.StopContinousVibration();
		}
		
		_vortexAnimator.SetTrigger("Hide");
		
		_gameManager.SoundManager.StopVortex(_vortexAudioSource);
		
		yield return new WaitForSeconds(2.5f);
		
		_vortexAnimator.gameObject.SetActive(false);
		
		// Recorded only after the 2.5 s hide delay, and the next launch is scheduled only after
		// that.
		_previousEvent = (int)_currentEvent;
		_currentEvent = Nexus_Events.NONE;
		
		Invoke("LaunchNextEvent", UnityEngine.Random.Range(7f, 15f));
	}
	
	//Eclipse event. All lights goes off. Only what comes close to the ship is illuminated.
	public IEnumerator LaunchEclipseEvent()
	{
		_currentEvent = Nexus_Events.ECLIPSE;
		
		_eclipseLightAnimator.SetTrigger("FadeOut");
		
		yield return new WaitForSeconds(7);
		
		StopEclipseEvent();
	}
	
	//Stops the eclipse event.
	public void StopEclipseEvent()
	{
		// When reached from LaunchEclipseEvent, this stops the caller, which has nothing left to
		// run. The rest of this method still runs.
		StopCoroutine("LaunchEclipseEvent");
		
		_eclipseLightAnimator.SetTrigger("FadeIn");
		
		_previousEvent = (int)_currentEvent;
		_currentEvent = Nexus_Events.NONE;
		
		Invoke("LaunchNextEvent", UnityEngine.Random.Range(7f, 15f));
	}
	
	//Meteoroid Event. A number of Meteoroids falls, exploding on the ground.
	public IEnumerator LaunchMeteoroidEvent()
	{
		_currentEvent = Nexus_Events.METEOROIDS;
		
		for (int i = 0; i < _meteoroidsScripts.Count; i++)
		{
			_meteoroidsScripts[i].LaunchMeteoroid();
			
			// Meteoroids fall one at a time: the next one launches only after the current one has
			// exploded.
			while (_meteoroidsScripts[i].HasExploded == false)
				yield return null;
			
			if (_gameManager.GameplayManager.GameIsOver)
				break;
			else
			{
				// The 1.2 s pause follows only the last meteoroid. With an empty list, the event
				// ends and schedules the next one in the same frame.
				if (i == _meteoroidsScripts.Count - 1)
					yield return new WaitForSeconds(1.2f);
			}
		}
		
		_previousEvent = (int)_currentEvent;
		_currentEvent = Nexus_Events.NONE;
		
		Invoke("LaunchNextEvent", UnityEngine.Random.Range(7f, 15f));
	}
	
	//Laser Event. Movement patterns of laser beams are shown on the arena.
	public IEnumerator LaunchLaserEvent()
	{
		// Cancels a StopLaserEvent still in its one-second wait, so its SetActive(false) cannot
		// hide the pattern started here.
		StopCoroutine("StopLaserEvent");
		
		_currentEvent = Nexus_Events.LASER;
		
		_laserEventAnimator.gameObject.SetActive(true);
		
		// Gives 1 to 5, matching triggers ShowPattern1 to ShowPattern5. A new pattern needs a
		// higher bound here, its trigger and its own wait below. Without a wait, the event stops
		// in the same frame.
		_tempInt = UnityEngine.Random.Range(1, 6);
		_laserEventAnimator.SetTrigger("ShowPattern" + _tempInt);
		
		if (_tempInt == 1)
			yield return new WaitForSeconds(6);
		else if (_tempInt == 2)
			yield return new WaitForSeconds(2.1f);
		else if (_tempInt == 3)
			yield return new WaitForSeconds(4.1f);
		else if (_tempInt == 4)
			yield return new WaitForSeconds(4.6f);
		else if (_tempInt == 5)
			yield return new WaitForSeconds(3.1f);
		
		StartCoroutine("StopLaserEvent");
	}
	
	public IEnumerator StopLaserEvent()
	{
		StopCoroutine("LaunchLaserEvent");
		
		_previousEvent = (int)_currentEvent;
		_currentEvent = Nexus_Events.NONE;
		
		// Scheduled before the one-second wait. The next launch is at least 7 s away, so the
		// animator is off well before it.
		Invoke("LaunchNextEvent", UnityEngine.Random.Range(7f, 15f));
		
		yield return new WaitForSeconds(1);
		
		_laserEventAnimator.gameObject.SetActive(false);
	}
	
	//Stop all possible Nexus Events that could still be active and set the current event to none.
	public void StopAllEvent()
	{
		_nexusWarningAnimator.gameObject.SetActive(false);
	
		CancelInvoke("LaunchNextEvent");
		StopCoroutine("PrepareNextEvent");
		
		if (_currentEvent == Nexus_Events.VORTEX)
		{
			StopCoroutine("LaunchVortexEvent");
			StopCoroutine("StopVortexEvent");
			
			if (_gameManager.GameplayManager.CurrentGameType == GameplayManagerScript.Current_Game_Type.SOLO)
			{
				_gameManager.GameplayManager.PlayerSolo.PlayerSpecificMoves -= _gameManager.GameplayManager.PlayerSolo.ApplyVortexAttraction;
				
				if (_XCM.GamePadOne != null)
					_XCM.GamePadOne.StopContinousVibration();
			}
			
			if (_gameManager.GameplayManager.CurrentGameType == GameplayManagerScript.Current_Game_Type.COOP)
			{
				_gameManager.GameplayManager.PlayerCoopOne.PlayerSpecificMoves -= _gameManager.GameplayManager.PlayerCoopOne.ApplyVortexAttraction;
				_gameManager.GameplayManager.PlayerCoopTwo.PlayerSpecificMoves -= _gameManager.GameplayManager.PlayerCoopTwo.ApplyVortexAttraction;
				_gameManager.GameplayManager.PlayerCoopFusion.PlayerSpecificMoves -= _gameManager.GameplayManager.PlayerCoopFusion.ApplyVortexAttraction;
				
				if (_XCM.GamePadOne != null)
					_XCM.GamePadOne.StopContinousVibration();
				
				if (_XCM.GamePadTwo != null)
					_XCM.GamePadTwo.StopContinousVibration();
			}
			
			_vortexAnimator.SetTrigger("Hide");
		
			_gameManager.SoundManager.StopVortex(_vortexAudioSource);
			
			// Each branch resets to NONE, so at most one cleanup branch runs per call.
			// _previousEvent is left unchanged.
			_currentEvent = Nexus_Events.NONE;
		}

		if (_currentEvent == Nexus_Events.ECLIPSE)
		{
			StopCoroutine("LaunchEclipseEvent");
			
			_eclipseLightAnimator.SetTrigger("FadeIn");	
			
			_currentEvent = Nexus_Events.NONE;
		}
		
		if (_currentEvent == Nexus_Events.METEOROIDS)
		{
			StopCoroutine("LaunchMeteoroidEvent");
			
			_currentEvent = Nexus_Events.NONE;
		}
		
		if (_currentEvent == Nexus_Events.LASER)
		{
			StopCoroutine("LaunchLaserEvent");
			
			_currentEvent = Nexus_Events.NONE;
		}
	}
	
	//Wait the number of frame given as paremeter.
	public IEnumerator WaitForFrameCoroutine(int TargetFrame)
	{
		int currentFrame = 0;
		
		// Counts only unpaused frames, so a target of 10 with 3 paused frames in between takes 13
		// frames. A TargetFrame of 0 or less finishes at once.
		while (currentFrame < TargetFrame)
		{
			Debug.Log(currentFrame);
			
			if (_gameManager.GameplayManager.IsPaused == false)
				currentFrame ++;
				
			yield return null;
		}
	}
	
	//When this object is disabled.
	void OnDisable()
	{
		if (_gameManager != null)
			_gameManager.GameplayManager.OnGameOver -= StopAllEvent;
	
		if (_XCM.GamePadOne != null)
			_XCM.GamePadOne.StopContinousVibration();
		
		if (_XCM.GamePadTwo != null)
			_XCM.GamePadTwo.StopContinousVibration();
	
		// The vortex source is stopped only while the sound manager's object is still active in
		// the hierarchy.
		if (_vortexAudioSource != null && _gameManager.SoundManager.gameObject.activeInHierarchy)
			_gameManager.SoundManager.StopVortex(_vortexAudioSource);
	}
}
