/*
 * Runs one meteoroid strike. LaunchMeteoroid starts a coroutine that picks a random target point
 * in the play area, parents the meteoroid to the camera's scrolling handler and shows the target
 * marker. After one second it places the visual effect near the target and activates it, aimed at
 * the target. When the effect reports a collision, Explode detaches the meteoroid, hides the
 * marker, swaps the move sound for the impact sound and kills every ship of the current game type
 * that is within 3.5 units of the target. _tempAS carries the move sound from launch to impact.
 */
using UnityEngine;
using System.Collections;

public class MeteoroidScript : MonoBehaviour {

	//			=======================		INSPECTOR VARIABLES		===========================
	
	[SerializeField]
	private Transform _targetTransform;
	[SerializeField]
	private Animator _targetAnimator;
	[SerializeField]
	private EffectSettings _meteoroidVisualES;

	//			=======================		    CLASS VARIABLES		===========================
	
	private Transform _meteroidTransform;
	private Transform _meteoroidVisualTransform;

	private AudioSource _tempAS;
	
	//			=======================		PRIVATE/HIDDEN VARIABLES		===========================
	
	private bool _isLaunched;
	private bool _hasExploded;
	
//			=======================		ACCESSORS		===========================

	public bool IsLaunched
	{
		get { return _isLaunched; }
		set { _isLaunched = value; }
	}
	
	public bool HasExploded
	{
		get { return _hasExploded; }
		set { _hasExploded = value; }
	}
	
	//			=======================		OTHER VARIABLES		===========================

	private GameManagerScript _gameManager;

	
	//			=======================		TEMP VARIABLES		===========================
	
	private float _tempFloat1;
	
	
	//			=======================		MEHTODS		===========================

	void Awake ()
	{
		_meteroidTransform = GetComponent<Transform>();
		_meteoroidVisualTransform = _meteoroidVisualES.GetComponent<Transform>();
		
		// Explode runs when the visual's effect reports a collision, added once so a reused
		// meteoroid explodes once per impact. The target position is what Explode measures from.
		_meteoroidVisualES.CollisionEnter += Explode;
		
		_gameManager = GameManagerScript.Instance;
	}

	/// <summary>
	/// Callers use this instead of ExecuteFollow's coroutine directly, because the one-second wait
	/// needs StartCoroutine.
	/// </summary>
	public void LaunchMeteoroid()
	{
		StartCoroutine(ExecuteLaunchMeteoroid());
	}

	
	public IEnumerator ExecuteLaunchMeteoroid()
	{
		_hasExploded = false;

		// The target height lies 10% to 90% of the way up from LimitDown to LimitUp. For example,
		// with LimitDown at -5 and LimitUp at 5 the span is 10, and a roll of 0.5 gives y = 0.
		_tempFloat1 = _gameManager.GameplayManager.LimitUp.position.y - _gameManager.GameplayManager.LimitDown.position.y;
		_tempFloat1 = _gameManager.GameplayManager.LimitDown.position.y + _tempFloat1 * Random.Range(0.1f,0.9f);

		// X uses a fixed band instead of the limits: -9.4 + 18.8 × [0.1, 0.9] gives -7.52 to 7.52.
		_targetTransform.position = new Vector3(-9.4f + 18.8f *Random.Range (0.1f,0.9f), _tempFloat1, 0);
		
		// Parented so the meteoroid moves with the scrolling handler until Explode sets the parent
		// back to null.
		_meteroidTransform.SetParent(_gameManager.CameraManager.ScrollingHandlerTransform);

		_targetAnimator.SetTrigger("Show");

		yield return new WaitForSeconds(1f);

		// The int overload of Random.Range excludes its maximum, so each offset is a whole number
		// from -4 to 3. The visual starts at z = -18.
		_meteoroidVisualTransform.position = new Vector3(_targetTransform.position.x + Random.Range(-4,4), _targetTransform.position.y + Random.Range(-4,4), -18);

		// Speed grows 5 per SpeedUpAmount step. For example, SpeedUpAmount 2 gives 50.
		_meteoroidVisualES.MoveSpeed = 40 + _gameManager.GameplayManager.SpeedUpAmount * 5;

		_meteoroidVisualES.Target = _targetTransform.gameObject;
		_meteoroidVisualES.gameObject.SetActive(true);

		_tempAS = _gameManager.SoundManager.PlayMeteoroidMove();
	}

	public void Explode (object sender, CollisionInfo e )
	{
		_hasExploded = true;
		
		_meteroidTransform.SetParent(null);

		_targetAnimator.SetTrigger("Hide");

		// _tempAS is still null if no launch has reached the sound step.
		if(_tempAS != null)
		{
			_gameManager.SoundManager.StopMeteoroidMove(_tempAS);
		}

		_gameManager.SoundManager.PlayMeteoroidImpact();
		
		//			==================== PLAYER SOLO ====================
		
		if(_gameManager.GameplayManager.CurrentGameType == GameplayManagerScript.Current_Game_Type.SOLO)
		{
			// Distance is measured from the target marker, not from where the visual actually hit.
			if(Vector3.Distance(_gameManager.GameplayManager.PlayerSolo.GetPosition, _targetTransform.position)< 3.5f)
			{
				_gameManager.GameplayManager.PlayerSolo.KillPlayer();
			}
		}
		
		//			====================== COOP ======================
		
		if(_gameManager.GameplayManager.CurrentGameType == GameplayManagerScript.Current_Game_Type.COOP)
		{
			// The three coop ships are tested independently, so one impact can kill several of
			// them.
			if(Vector3.Distance(_gameManager.GameplayManager.PlayerCoopOne.GetPosition, _targetTransform.position)< 3.5f)
			{
				_gameManager.GameplayManager.PlayerCoopOne.KillPlayer();
			}
			if(Vector3.Distance(_gameManager.GameplayManager.PlayerCoopTwo.GetPosition, _targetTransform.position)< 3.5f)
			{
				_gameManager.GameplayManager.PlayerCoopTwo.KillPlayer();
			}
			if(Vector3.Distance(_gameManager.GameplayManager.PlayerCoopFusion.GetPosition, _targetTransform.position)< 3.5f)
			{
				_gameManager.GameplayManager.PlayerCoopFusion.KillPlayer();
			}
		}
	}
}
