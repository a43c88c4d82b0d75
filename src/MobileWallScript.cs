/*
 * Moves a wall back and forth between two marker points. Awake puts the wall at a fraction of the
 * way along the line from A to B and starts a first leg toward the point chosen by _nextPosition.
 * Each completed leg calls GoBackward, which starts the opposite leg. Speed is a base speed plus
 * camera scroll speed times a multiplier.
 */
using UnityEngine;

[System.Serializable]
public class MobileWallScript : EnvironnementOjectScript
{
	#region Enumerations

	private enum Tile_Material
	{
		TileSize1,
		TileSize2,
		TileSize3,
		TileSize4,
		TileSize5
	}

	#endregion
	#region Private Members

	[SerializeField] private Transform _positionA;
	[SerializeField] private Transform _positionB;

	[SerializeField] private GameObject _wallObject;

	/// <summary>
	/// Fraction of the way from A (0) to B (1) where the wall starts.
	/// </summary>
	[SerializeField] private float _startProgression;

	[SerializeField] private float _tempSpeed;
	
	/// <summary>
	/// 0 means the current leg heads to A and 1 means it heads to B; other values start no
	/// movement.
	/// </summary>
	[SerializeField] private int _nextPosition;

	[SerializeField] private Material[] _tileMaterialList;
	[SerializeField] private Tile_Material _currentTileMaterial;
	[SerializeField] private Tile_Material _tempTileMaterial;
	
	private GameManagerScript _gameManager;

	#endregion

	#region Public Properties

	public Transform PositionA
	{
	    get { return _positionA; }
	    set { _positionA = value; }
	}

	public Transform PositionB
	{
	    get { return _positionB; }
	    set { _positionB = value; }
	}

	public GameObject WallObject
	{
	    get { return _wallObject; }
	    set { _wallObject = value; }
	}

	public int NextPosition
	{
	    get { return _nextPosition; }
	    set { _nextPosition = value; }
	}

	public float StartProgression
	{
	    get { return _startProgression; }
	    set { _startProgression = value; }
	}


	#endregion
	
	#region Methodes

	void Awake()
	{
		_gameManager = GameManagerScript.Instance;
		
		Vector3[] path = new Vector3[2];
		path[0] = _positionA.position;
		path[1] = _positionB.position;

		_tempSpeed = _gameManager.GameplayManager.MobileWallMoveSpeed +
			(_gameManager.GameplayManager.CameraScrollingMovementSpeed *
			 _gameManager.GameplayManager.MobileWallMoveSpeedMultiplyer);
		
		// Movement is set up in Awake, not OnEnable. For example, _startProgression 0.5 with
		// _nextPosition 1 starts the wall midway, heading to B.
		iTween.PutOnPath(WallObject, path, _startProgression);
		
		if(_nextPosition == 0)
			iTween.MoveTo(WallObject, 
			              iTween.Hash("position", _positionA.localPosition,
			            		      "speed", _tempSpeed,
			            		      "oncomplete", "GoBackward",
			            		      "oncompletetarget", this.gameObject,
			            		      "easetype", "linear",
			            		      "islocal",true));
		else if(_nextPosition == 1)
			iTween.MoveTo(WallObject, 
			              iTween.Hash("position", _positionB.localPosition,
			            		      "speed", _tempSpeed,
			            		      "oncomplete", "GoBackward",
			            		      "oncompletetarget", this.gameObject,
			            		      "easetype", "linear",
			            		      "islocal",true));
	}
	
	private void GoBackward()
	{	
		// Reached through SendMessage when a leg ends. The field still names the point just
		// reached, so the wall heads to the other point and the field is flipped: reaching A (0)
		// sends it to B and stores 1. Speed is recomputed on each leg.
		_tempSpeed = _gameManager.GameplayManager.MobileWallMoveSpeed +
			(_gameManager.GameplayManager.CameraScrollingMovementSpeed *
			 _gameManager.GameplayManager.MobileWallMoveSpeedMultiplyer);
		
		if(_nextPosition == 0)
		{
			iTween.MoveTo(_wallObject, 
			              iTween.Hash("position", _positionB.localPosition,
			            		      "speed", _tempSpeed,
			            		      "oncomplete", "GoBackward",
			            		      "oncompletetarget", this.gameObject,
			            		      "easetype", "linear",
			            		      "islocal",true));
			_nextPosition = 1;
		}	
		else if(_nextPosition == 1)
		{
			iTween.MoveTo(WallObject, 
			              iTween.Hash("position", _positionA.localPosition,
			            		      "speed", _tempSpeed,
			            		      "oncomplete", "GoBackward",
			            		      "oncompletetarget", this.gameObject,
			            		      "easetype", "linear",
			            		      "islocal",true));
			_nextPosition = 0;
		}
	}
	#endregion
}
