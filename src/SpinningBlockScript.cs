/*
 * Turns the object half a turn at a time without end, waiting the gameplay manager's spin delay
 * before each turn, and restarts from its Awake rotation each time it is enabled.
 */
using UnityEngine;

[System.Serializable]
public class SpinningBlockScript : EnvironnementOjectScript
{
	#region Private Members

	[SerializeField] private float _spinningTime;
	[SerializeField] private float _tempSpinningTime;

	[SerializeField] private float _spinningDelay;

	[SerializeField] private float _gapBetweenBlocks;

	[SerializeField] private GameObject _leftBlock;
	[SerializeField] private GameObject _rightBlock;
	
	private Material _leftBlockMaterial;
	private Material _rightBlockMaterial;

	private GameManagerScript _gameManager;

	private Vector3 _startRotation;

	private Transform _spinningBlockTransform;

	#endregion

	#region Methodes

	void Awake()
	{
		_gameManager = GameManagerScript.Instance;

		_spinningBlockTransform = transform;

		_startRotation = _spinningBlockTransform.eulerAngles;
	}

	void OnEnable()
	{
		// Resetting the angle makes each enable start from the same pose, even when OnDisable cut
		// a turn short.
		_spinningBlockTransform.eulerAngles = _startRotation;
		Spin();
	}


	void OnDisable()
	{
		iTween.Stop(this.gameObject);
	}  

	private void Spin()
	{
		// Turn time is the base time minus camera scroll speed times the multiplier, recomputed on
		// each half turn, so faster scrolling shortens it; the Stop in OnDisable ends the chain.
		_tempSpinningTime = _gameManager.GameplayManager.SpinningBlockSpinTime + (_gameManager.GameplayManager.CameraScrollingMovementSpeed * -_gameManager.GameplayManager.SpinningBlockSpinTimeMultiplyer);
		iTween.RotateBy(this.gameObject,iTween.Hash("z",.5f,"time", _tempSpinningTime, "delay", _gameManager.GameplayManager.SpinningBlockSpinDelay ,"oncomplete", "Spin", "oncompletetarget", this.gameObject, "easetype", "linear"));
	}
	#endregion
}
