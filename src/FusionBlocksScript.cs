/*
 * Drives a pair of obstacle blocks that sit together on a fusion point while the players are fused
 * and move apart when fusion breaks. OnEnable snaps the blocks to a starting layout from the game
 * type and player state, then subscribes MoveToFusion and MoveToDivide to the gameplay manager's
 * fusion events; OnDisable stops the tweens and unsubscribes. In each positions array, slots 0 and
 * 1 are the two divide points and slot 2 is the fusion point. STATIC blocks slide to slot 0 when
 * divided, while MOBILE blocks bounce between slots 0 and 1 through an iTween oncomplete chain in
 * GoBackwardBlock1 and GoBackwardBlock2. The two state fields gate both event handlers, so a
 * repeated event does nothing.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class FusionBlocksScript: EnvironnementOjectScript
{
	#region Enumarations

	/// <summary>
	/// The handlers in this class only set and compare FUSION and DIVIDE.
	/// </summary>
	public enum Fusion_Block_State
	{
		FUSION,
		DIVIDE,
		MOVING,
		INACTIVE
	}

	/// <summary>
	/// STATIC blocks move to one fixed divide point, while MOBILE blocks keep moving between two
	/// divide points for as long as they are divided.
	/// </summary>
	public enum Fusion_Block_Type
	{
		STATIC,
		MOBILE
	}

	#endregion 

	# region Private Members
	
	/// <summary>
	/// Both fields are written together every time, so MoveToDivide and MoveToFusion can require
	/// both to match before acting.
	/// </summary>
	private Fusion_Block_State _currentStateBlock1;
	private Fusion_Block_State _currentStateBlock2;

	[SerializeField] private Fusion_Block_Type _blockType;

	/// <summary>
	/// Slots 0 and 1 are the ends of the divide path and slot 2 is the fusion point; slot 2 is
	/// indexed directly, so each array needs at least three entries.
	/// </summary>
	[SerializeField] private Transform[] _positionsBlock1 = new Transform[3];
	[SerializeField] private Transform[] _positionsBlock2 = new Transform[3];

	[SerializeField] private Transform _block1Transform;
	[SerializeField] private Transform _block2Transform;
	
	[SerializeField] private  GameObject _block1;
	[SerializeField] private  GameObject _block2;
	
	/// <summary>
	/// Recomputed before each tween as a base speed plus camera scroll speed times a multiplier, so
	/// blocks speed up with scrolling: base 2, scroll 3 and multiplier 0.5 give 3.5.
	/// </summary>
	[SerializeField] private float _tempSpeed;
	
	/// <summary>
	/// Fraction of the way from divide point 0 (at 0) to divide point 1 (at 1) where a MOBILE block
	/// is placed when it starts divided.
	/// </summary>
	[SerializeField] private float _startProgressionBlock1;
	[SerializeField] private float _startProgressionBlock2;
	
	/// <summary>
	/// Divide point (0 or 1) that a MOBILE block's current leg heads for; the bouncing branches
	/// only handle these two values.
	/// </summary>
	[SerializeField] private int _nextPositionBlock1;
	[SerializeField] private int _nextPositionBlock2;
	
	[SerializeField] private LineRenderer _block1LineRenderer;
	[SerializeField] private LineRenderer _block2LineRenderer;
	
	[SerializeField] private Animator _block1LRAnimator;
	[SerializeField] private Animator _block2LRAnimator;
	
	/// <summary>
	/// World-space end point of each block's path line, set just before DisplayBlockPath starts.
	/// </summary>
	private Vector3 _block1NextLRPosition;
	private Vector3 _block2NextLRPosition;
	
	private GameManagerScript _gameManager;
	
	#endregion

	#region Public Properties
	
	public Transform[] PositionsBlock1
	{
	    get { return _positionsBlock1; }
	    set { _positionsBlock1 = value; }
	}

	public Transform[] PositionsBlock2
	{
	    get { return _positionsBlock2; }
	    set { _positionsBlock2 = value; }
	}

	public GameObject Block1
	{
	    get { return _block1; }
	    set { _block1 = value; }
	}

	public GameObject Block2
	{
	    get { return _block2; }
	    set { _block2 = value; }
	}
	
	public Fusion_Block_Type BlockType
	{
	    get { return _blockType; }
	    set { _blockType = value; }
	}

	public int NextPositionBlock1
	{
	    get { return _nextPositionBlock1; }
	    set { _nextPositionBlock1 = value; }
	}

	public int NextPositionBlock2
	{
	    get { return _nextPositionBlock2; }
	    set { _nextPositionBlock2 = value; }
	}

	public float StartProgressionBlock1
	{
	    get { return _startProgressionBlock1; }
	    set { _startProgressionBlock1 = value; }
	}
	
	public float StartProgressionBlock2
	{
	    get { return _startProgressionBlock2; }
	    set { _startProgressionBlock2 = value; }
	}

	public LineRenderer Block1LineRenderer
	{
	    get { return _block1LineRenderer; }
	    set { _block1LineRenderer = value; }
	}
	
	public LineRenderer Block2LineRenderer
	{
	    get { return _block2LineRenderer; }
	    set { _block2LineRenderer = value; }
	}
	
	public Animator Block1LRAnimator
	{
	    get { return _block1LRAnimator; }
	    set { _block1LRAnimator = value; }
	}
	
	public Animator Block2LRAnimator
	{
	    get { return _block2LRAnimator; }
	    set { _block2LRAnimator = value; }
	}

	#endregion

	#region Methodes

	/// <summary>
	/// Caches the manager and transforms, tags both blocks as obstacles and tints each block's glow
	/// with its player's colour. Unity runs this before OnEnable on the same object, and OnEnable
	/// depends on _gameManager already being set.
	/// </summary>
	void Awake()
	{
		_gameManager = GameManagerScript.Instance;
		
		_block1Transform = Block1.transform;
		_block2Transform = Block2.transform;

		Block1.tag = "Obstacle";
		Block2.tag = "Obstacle";
		
		Block1.renderer.material.SetColor("_GlowColor", _gameManager.ParametersManager.CurrentColour1);
		Block2.renderer.material.SetColor("_GlowColor", _gameManager.ParametersManager.CurrentColour2);
	}

	/// <summary>
	/// Places the blocks without animation: in solo they start fused when the ship has the fusion
	/// colour, and in coop only when both players are fused; otherwise they start divided. For any
	/// other game type the state fields keep their previous values. Subscribing here and
	/// unsubscribing in OnDisable gives one registration per enable.
	/// </summary>
	void OnEnable()
	{
		if(_gameManager.GameplayManager.CurrentGameType == GameplayManagerScript.Current_Game_Type.SOLO)
		{	
			if (_gameManager.GameplayManager.PlayerSolo.CurrentPlayerColor == PlayerShipControlScript.Player_Color.COLOUR_FUSION)
				InitializeToFusion();
			else
				InitializeToDivide();
		}
		else if (_gameManager.GameplayManager.CurrentGameType == GameplayManagerScript.Current_Game_Type.COOP)
		{
			if(_gameManager.GameplayManager.PlayerCoopOne.IsFusionned && _gameManager.GameplayManager.PlayerCoopTwo.IsFusionned)
				InitializeToFusion();
			else
				InitializeToDivide();
		}
		
		_gameManager.GameplayManager.OnPlayerFusion += MoveToFusion;
		_gameManager.GameplayManager.OnPlayerBreakFusion += MoveToDivide;
	}

	void OnDisable()
	{
		// Ends the bounce chain and any running slide together with the object.
		iTween.Stop(Block1);
		iTween.Stop(Block2);
		
		_gameManager.GameplayManager.OnPlayerFusion -= MoveToFusion;
		_gameManager.GameplayManager.OnPlayerBreakFusion -= MoveToDivide;
	}

	/** Initialize positions per frame at start **/
	private void InitializeToDivide()
	{
		_currentStateBlock1 = Fusion_Block_State.DIVIDE;
		_currentStateBlock2 = Fusion_Block_State.DIVIDE;
		
		// STATIC blocks are set directly onto divide point 0 in world space.
		if(_blockType == Fusion_Block_Type.STATIC)
		{
			_block1Transform.position = _positionsBlock1[0].position;
			_block2Transform.position = _positionsBlock2[0].position;
		}
		else if (_blockType == Fusion_Block_Type.MOBILE)
		{
			/** Attach Block on path to have same frame as previous player **/

			_tempSpeed = _gameManager.GameplayManager.FusionBlockMoveSpeed + 
				(_gameManager.GameplayManager.CameraScrollingMovementSpeed *
			    _gameManager.GameplayManager.FusionBlocksMoveSpeedMultiplyer);
			
			// The same array is filled and used for block 1, then overwritten for block 2.
			Vector3[] path = new Vector3[2];
			
			// Path block 1
			path[0] = PositionsBlock1[0].position;
			path[1] = PositionsBlock1[1].position;
			
			// Puts the block at fraction StartProgressionBlock1 along the two-point path; for
			// example, 0.25 is a quarter of the way from point 0 toward point 1.
			iTween.PutOnPath(_block1, path, StartProgressionBlock1);
			
			// The first leg heads to NextPosition. After that, GoBackwardBlock1 reads the same
			// field and heads to the other point.
			if(NextPositionBlock1 == 0)
				iTween.MoveTo(_block1, 
				              iTween.Hash("position", PositionsBlock1[0].localPosition, 
				            		      "speed", _tempSpeed,
				            		      "oncomplete", "GoBackwardBlock1",
				            		      "oncompletetarget", this.gameObject,
				            		      "easetype", "linear",
				            		      "islocal",true));
			else if(NextPositionBlock1 == 1)
				iTween.MoveTo(_block1,
				              iTween.Hash("position", PositionsBlock1[1].localPosition, 
				            		      "speed", _tempSpeed,
				            		      "oncomplete", "GoBackwardBlock1",
				            		      "oncompletetarget", this.gameObject,
				            		      "easetype", "linear",
				            		      "islocal",true));
			
			// Path block 2
			path[0] = PositionsBlock2[0].position;
			path[1] = PositionsBlock2[1].position;
			
			iTween.PutOnPath(_block2, path, StartProgressionBlock2);
			
			// As with block 1, the first leg heads to NextPositionBlock2 and GoBackwardBlock2
			// takes over when it completes; other values start no tween.
			if(NextPositionBlock2 == 0)
				iTween.MoveTo(_block2, 
				              iTween.Hash("position", PositionsBlock2[0].localPosition,
				            		      "speed", _tempSpeed,
				            		      "oncomplete", "GoBackwardBlock2",
				            		      "oncompletetarget", this.gameObject,
				            		      "easetype", "linear",
				            		      "islocal",true));
			else if(NextPositionBlock2 == 1)
				iTween.MoveTo(_block2, 
				              iTween.Hash("position", PositionsBlock2[1].localPosition,
				            		      "speed", _tempSpeed,
				            		      "oncomplete", "GoBackwardBlock2",
				            		      "oncompletetarget", this.gameObject,
				            		      "easetype", "linear",
				            		      "islocal",true));
		}
	}
	
	/// <summary>
	/// Sets both blocks directly on the fusion point (slot 2) with no tween, for a start in which
	/// the players are already fused.
	/// </summary>
	private void InitializeToFusion()
	{
		_currentStateBlock1 = Fusion_Block_State.FUSION;
		_currentStateBlock2 = Fusion_Block_State.FUSION;
		
		_block1Transform.localPosition = PositionsBlock1[2].localPosition;
		_block2Transform.localPosition = PositionsBlock2[2].localPosition;
	}
	
	
	/** Move Meshes to Divide Positions **/
	private void MoveToDivide()
	{
		// Acts only when both blocks are fused, so a break-fusion event while already divided is
		// ignored.
		if(_currentStateBlock1 == Fusion_Block_State.FUSION && _currentStateBlock2 == Fusion_Block_State.FUSION)
		{
			// StopCoroutine by name only stops coroutines that were started by name, which is why
			// the StartCoroutine calls also use the string form.
			StopCoroutine("DisplayBlockPath");
			
			// Hides any line left over from an interrupted display, because stopping the coroutine
			// skips its own hide step.
			Block1LineRenderer.gameObject.SetActive(false);
			Block2LineRenderer.gameObject.SetActive(false);
			
			_currentStateBlock1 = Fusion_Block_State.DIVIDE;
			_currentStateBlock2 = Fusion_Block_State.DIVIDE;
			
			/** Static **/
			if(_blockType == Fusion_Block_Type.STATIC)
			{
				// The slide out to divide point 0 uses the fusion speed settings, not the move
				// speed ones.
				_tempSpeed = _gameManager.GameplayManager.FusionBlockFusionSpeed +
					(_gameManager.GameplayManager.CameraScrollingMovementSpeed *
					 _gameManager.GameplayManager.FusionBlocksFusionSpeedMultiplyer);
				
				// Cancels any tween still running on the block, such as an unfinished slide to the
				// fusion point, before the new slide starts.
				iTween.Stop(Block1);
				iTween.MoveTo(Block1, 
				              iTween.Hash("position",PositionsBlock1[0].localPosition, 
				            		      "speed",_tempSpeed,
				            		      "easetype", "linear",
				            		      "islocal",true));
				
				iTween.Stop(Block2);
				iTween.MoveTo(Block2,
				              iTween.Hash("position",PositionsBlock2[0].localPosition,
				            		      "speed",_tempSpeed, 
				            		      "easetype", "linear",
				            		      "islocal",true));
				
				
				_block1NextLRPosition = PositionsBlock1[0].position;
				_block2NextLRPosition = PositionsBlock2[0].position;
				
				// Shows, for one second, a line from each block's current position to its target.
				StartCoroutine("DisplayBlockPath");
			}
			/** Mobile **/
			if(_blockType == Fusion_Block_Type.MOBILE)
			{
				// MOBILE blocks resume bouncing: this leg heads to the stored next point, and
				// GoBackward continues the chain when the leg completes.
				_tempSpeed = _gameManager.GameplayManager.FusionBlockMoveSpeed +
					(_gameManager.GameplayManager.CameraScrollingMovementSpeed *
					 _gameManager.GameplayManager.FusionBlocksMoveSpeedMultiplyer);
				
				iTween.MoveTo(_block1, 
				              iTween.Hash("position", PositionsBlock1[NextPositionBlock1].localPosition,
				            		      "speed", _tempSpeed,
				            		      "oncomplete", "GoBackwardBlock1",
				            		      "oncompletetarget", this.gameObject,
				            		      "easetype", "linear",
				            		      "islocal",true));
				
				iTween.MoveTo(_block2,
				              iTween.Hash("position", PositionsBlock2[NextPositionBlock2].localPosition,
				            		      "speed", _tempSpeed,
				            		      "oncomplete", "GoBackwardBlock2",
				            		      "oncompletetarget", this.gameObject,
				            		      "easetype", "linear",
				            		      "islocal",true));
				
				
				// The line end points match the legs just started.
				_block1NextLRPosition = PositionsBlock1[NextPositionBlock1].position;
				_block2NextLRPosition = PositionsBlock2[NextPositionBlock2].position;
				
				StartCoroutine("DisplayBlockPath");
			}
		}	
	}
	
	/** Move Meshes to Fusion Positions **/
	private void MoveToFusion()
	{
		// Acts only when both blocks are divided, so repeated fusion events are ignored.
		if(_currentStateBlock1 == Fusion_Block_State.DIVIDE && _currentStateBlock2 == Fusion_Block_State.DIVIDE)
		{
			StopCoroutine("DisplayBlockPath");
			
			Block1LineRenderer.gameObject.SetActive(false);
			Block2LineRenderer.gameObject.SetActive(false);
			
			_tempSpeed = _gameManager.GameplayManager.FusionBlockFusionSpeed +
				(_gameManager.GameplayManager.CameraScrollingMovementSpeed *
				 _gameManager.GameplayManager.FusionBlocksFusionSpeedMultiplyer);
			
			// The state changes before the tweens start, so a break-fusion event that arrives
			// mid-slide is accepted and MoveToDivide redirects the blocks.
			_currentStateBlock1 = Fusion_Block_State.FUSION;
			_currentStateBlock2 = Fusion_Block_State.FUSION;
			
			// Stop removes the MOBILE bounce tween along with its pending oncomplete before the
			// slide to the fusion point.
			iTween.Stop(Block1);
			iTween.MoveTo(Block1,
			              iTween.Hash("position", PositionsBlock1[2].localPosition,
			            		      "speed", _tempSpeed,
			            		      "easetype", "linear",
			            		      "islocal",true));
			
			iTween.Stop(Block2);
			iTween.MoveTo(Block2, 
			              iTween.Hash("position", PositionsBlock2[2].localPosition,
			            		      "speed", _tempSpeed,
			            		      "easetype", "linear",
			            		      "islocal",true));
		}	
	}
	
	/** Move Mesh 1 from divide position **/
	private void GoBackwardBlock1()
	{
		// iTween calls this through SendMessage when a leg ends. It starts the leg to the opposite
		// point and records that point, so the block moves back and forth until stopped. Speed is
		// recomputed on each leg, so a change in scroll speed applies at the next turn. Example:
		// the field is 0 and the block has just reached point 0, so it heads to point 1 and the
		// field becomes 1.
		_tempSpeed = _gameManager.GameplayManager.FusionBlockMoveSpeed +
			(_gameManager.GameplayManager.CameraScrollingMovementSpeed *
			 _gameManager.GameplayManager.FusionBlocksMoveSpeedMultiplyer);
		
		if(_nextPositionBlock1 == 0)
		{
			iTween.MoveTo(_block1, 
			              iTween.Hash("position", PositionsBlock1[1].localPosition,
			            		      "speed", _tempSpeed,
			            		      "oncomplete", "GoBackwardBlock1",
			            		      "oncompletetarget", this.gameObject,
			            		      "easetype", "linear",
			            		      "islocal",true));
			_nextPositionBlock1 = 1;
		}
		else if(_nextPositionBlock1 == 1)
		{
			iTween.MoveTo(_block1, 
			              iTween.Hash("position", PositionsBlock1[0].localPosition,
			            		      "speed", _tempSpeed,
			            		      "oncomplete", "GoBackwardBlock1",
			            		      "oncompletetarget", this.gameObject,
			            		      "easetype", "linear",
			            		      "islocal",true));
			_nextPositionBlock1 = 0;
		}
	}
	
	/** Move Mesh 2 from divide position **/
	private void GoBackwardBlock2()
	{
		// Does the same back-and-forth as GoBackwardBlock1 for block 2, driven by
		// _nextPositionBlock2.
		_tempSpeed = _gameManager.GameplayManager.FusionBlockMoveSpeed +
			(_gameManager.GameplayManager.CameraScrollingMovementSpeed *
			 _gameManager.GameplayManager.FusionBlocksMoveSpeedMultiplyer);
		
		if(_nextPositionBlock2 == 0)
		{
			iTween.MoveTo(_block2,
			              iTween.Hash("position", PositionsBlock2[1].localPosition,
			            		      "speed",_tempSpeed,
			            		      "oncomplete", "GoBackwardBlock2",
			            		      "oncompletetarget", this.gameObject,
			            		      "easetype", "linear",
			            		      "islocal",true));
			_nextPositionBlock2 = 1;
		}
		else if(_nextPositionBlock2 == 1)
		{
			iTween.MoveTo(_block2,
			              iTween.Hash("position", PositionsBlock2[0].localPosition,
			            		      "speed",_tempSpeed,
			            		      "oncomplete", "GoBackwardBlock2",
			            		      "oncompletetarget", this.gameObject,
			            		      "easetype", "linear",
			            		      "islocal",true));
			_nextPositionBlock2 = 0;
		}
	}
	
	/// <summary>
	/// Draws each block's line in its player's colour, from its position at this moment to the
	/// stored target, fires the Show trigger, then hides both lines after one second. The start
	/// point is read once, so the line does not follow the block as it moves.
	/// </summary>
	private IEnumerator DisplayBlockPath()
	{
		Block1LineRenderer.gameObject.SetActive(true);
		Block2LineRenderer.gameObject.SetActive(true);
		
		Block1LineRenderer.SetColors(_gameManager.ParametersManager.CurrentColour1,_gameManager.ParametersManager.CurrentColour1);
		Block2LineRenderer.SetColors(_gameManager.ParametersManager.CurrentColour2,_gameManager.ParametersManager.CurrentColour2);
		
		Block1LineRenderer.SetPosition(0, _block1Transform.position);
		Block2LineRenderer.SetPosition(0, _block2Transform.position);
		
		Block1LineRenderer.SetPosition(1, _block1NextLRPosition);
		Block2LineRenderer.SetPosition(1, _block2NextLRPosition);
		
		Block1LRAnimator.SetTrigger("Show");
		Block2LRAnimator.SetTrigger("Show");
		
		yield return new WaitForSeconds(1f);
		
		Block1LineRenderer.gameObject.SetActive(false);
		Block2LineRenderer.gameObject.SetActive(false);
	}

	#endregion
}
