/*
 * Spins a helix obstacle without end while the players are divided and stops it when they fuse,
 * setting its glow strength to match. The spin direction is fixed by _spinClockWise, and each spin
 * call starts itself again through iTween's oncomplete until StopSpin or OnDisable stops it.
 */
using UnityEngine;

[System.Serializable]
public class HelixScript : EnvironnementOjectScript {

	# region Private Members
	
	[SerializeField] private float _spinningTime;
	[SerializeField] private float _tempSpinningTime;

	[SerializeField] private bool _spinClockWise;
	
	private GameManagerScript _gameManager;
	private Renderer _helixRenderer;
	
	#endregion

	#region Methodes

	void Awake()
	{
		_gameManager = GameManagerScript.Instance;

		_helixRenderer = renderer;
		
		_helixRenderer.material.SetColor("_GlowColorJ1", _gameManager.ParametersManager.CurrentColour1);
		_helixRenderer.material.SetColor("_GlowColorJ2", _gameManager.ParametersManager.CurrentColour2);
	}

	void OnEnable()
	{
		// While the workshop is initializing, no handlers are subscribed and no spin starts.
		// Otherwise a divided start spins right away at glow 20, and a fused start stays still at
		// glow 70.
		if(!_gameManager.WorkShopManager.IsInitializing)
		{
			_gameManager.GameplayManager.OnPlayerFusion += StopSpin;
			
			if(_spinClockWise)
				_gameManager.GameplayManager.OnPlayerBreakFusion += SpinClockWise;
			else
				_gameManager.GameplayManager.OnPlayerBreakFusion += SpinCounterClockWise;
			if(!_gameManager.GameplayManager.IsFusionned)
			{
				_helixRenderer.material.SetFloat("_GlowPower", 20);
				if(_spinClockWise)
					SpinClockWise();
				else
					SpinCounterClockWise();
			}
			else
				_helixRenderer.material.SetFloat("_GlowPower", 70);
		}
	}
	
	void OnDisable()
	{
		_gameManager.GameplayManager.OnPlayerFusion -= StopSpin;
		
		if(_spinClockWise)
			_gameManager.GameplayManager.OnPlayerBreakFusion -= SpinClockWise;
		else
			_gameManager.GameplayManager.OnPlayerBreakFusion -= SpinCounterClockWise;
		
		iTween.Stop(this.gameObject);
	}
	
	private void SpinClockWise()
	{
		// One full turn per tween, lasting the base time minus camera scroll speed times the
		// multiplier, so faster scrolling spins faster: 4 + 2 × -0.5 gives a 3 second turn. The
		// time is recomputed every turn.
		_tempSpinningTime = _gameManager.GameplayManager.HelixSpinTime + (_gameManager.GameplayManager.CameraScrollingMovementSpeed * -_gameManager.GameplayManager.HelixSpinTimeMultiplyer);
		iTween.RotateBy(this.gameObject,iTween.Hash("z",1f,"time", _tempSpinningTime, "oncomplete", "SpinClockWise", "oncompletetarget", this.gameObject, "easetype", "linear"));
		_helixRenderer.material.SetFloat("_GlowPower",20);
	}

	private void SpinCounterClockWise()
	{
		_tempSpinningTime = _gameManager.GameplayManager.HelixSpinTime + (_gameManager.GameplayManager.CameraScrollingMovementSpeed * -_gameManager.GameplayManager.HelixSpinTimeMultiplyer);
		iTween.RotateBy(this.gameObject,iTween.Hash("z",-1f,"time", _tempSpinningTime, "oncomplete", "SpinCounterClockWise", "oncompletetarget", this.gameObject, "easetype", "linear"));
		_helixRenderer.material.SetFloat("_GlowPower",20);
	}

	private void StopSpin()
	{
		iTween.Stop(this.gameObject);
		_helixRenderer.material.SetFloat("_GlowPower",70);
	}


	# endregion
}
