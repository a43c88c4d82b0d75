/*
 * Implements a destructible block that a player breaks by dashing into it while matching its
 * colour; a tagged player ship that touches it otherwise is killed. Awake caches the singleton
 * managers, records the two waypoint positions and tints the block and its particle effect from
 * the current colour parameters. OnEnable restores an active, visible block, and for a mobile
 * block places it on the path and starts an iTween move whose completion callback, GoBackward,
 * bounces it between the waypoints. CheckCollision applies the rules of the current game type, and
 * DisableDashingBlock plays the destruction feedback and clears _isActive so later hits are
 * ignored.
 */
using UnityEngine;
using ParticlePlayground;

[System.Serializable]
public class DashingBlockScript : EnvironnementOjectScript
{
	#region Variables
	enum Dashing_Block_State{ MOVING = 0, INACTIVE = 1 } 
	private Dashing_Block_State _currentStateBlock1;
	private Dashing_Block_State _currentStateBlock2;
	
	/// <summary>
	/// Only MOBILE blocks are moved in OnEnable; a STATIC block stays where the scene placed it.
	/// </summary>
	enum Dashing_Block_Type{ STATIC = 0, MOBILE = 1 }
	[SerializeField]
	private Dashing_Block_Type _blockType;
	[SerializeField]
	private PlayerShipControlScript.Player_Color _blockColour;
	
	[SerializeField]
	private PlaygroundParticlesC _particlePlaygroundScript;
	[SerializeField]
	private Animator _particleAnimator;
	
	enum Tile_Material{ TileSize1 = 0, TileSize2 = 1, TileSize3 = 2, TileSize4 = 3, TileSize5 = 4 }
	#pragma warning disable
	[SerializeField]
	private Material[] _tileMaterialList;
	[SerializeField]
	private Tile_Material _currentTileMaterial;
	[SerializeField]
	private Tile_Material _tempTileMaterial;
	#pragma warning restore
	
	[SerializeField]
	private Transform _positionA;
	[SerializeField]
	private Transform _positionB;
	#pragma warning disable
	[SerializeField]
	private float _tempSpeed;
	/// <summary>
	/// Fraction along MyPath passed to iTween.PutOnPath when the block is enabled, 0 at position A
	/// and 1 at position B.
	/// </summary>
	[SerializeField]
	private float _startProgression;
	#pragma warning restore
	/// <summary>
	/// Names the waypoint the block is currently heading for, 0 for A and 1 for B; OnEnable uses it
	/// to pick the first target and GoBackward flips it after each leg. Any other value starts no
	/// movement.
	/// </summary>
	[SerializeField]
	private int _nextPosition;
	[SerializeField]
	private GameObject _blockObject; 


	private GameManagerScript _gameManager;
	
	/// <summary>
	/// Gates both collision handling and destruction, so a block is broken at most once per enable.
	/// </summary>
	private bool _isActive;
	private Xbox360ControllerManagerScript _XCMScript;
	private Light _explosionLight;
	/// <summary>
	/// World positions of the two waypoints, captured once in Awake and used only for the initial
	/// placement on enable.
	/// </summary>
	private Vector3[] MyPath = new Vector3[2];
	#endregion
	
	#region Accessors
	public Transform PositionA{
		get{return _positionA;}
		set{_positionA = value;}
	}
		
	public Transform PositionB{
		get{return _positionB;}
		set{_positionB = value;}
	}
		
	public GameObject BlockObject{
		get{return _blockObject;}
		set{_blockObject = value;}
	}
		
	public int NextPosition{
		get{return _nextPosition;}
		set{_nextPosition = value;}
	}
		
	public float StartProgression{
		get{return _startProgression;}
		set{_startProgression = value;}
	}

	public PlayerShipControlScript.Player_Color BlockColour{
		get{return _blockColour;}
		set{_blockColour = value;}
	}
	
	public PlaygroundParticlesC ParticlePlaygroundScript{
		get{return _particlePlaygroundScript;}
		set{_particlePlaygroundScript = value;}
	}
	#endregion

	#region Initialisation
	void Awake(){
		_isActive = true;
		_gameManager = GameManagerScript.Instance;
		_XCMScript = Xbox360ControllerManagerScript.Instance;
		MyPath[0] = _positionA.position;
		MyPath[1] = _positionB.position;
		// COLOUR1 and COLOUR2 tint every glow channel and the particle light with that colour. Any
		// other value gives the J1 channel colour 1 and the J2 channel colour 2, makes the light
		// white, and leaves _GlowColor and the particle material untouched.
		if(_blockColour == PlayerShipControlScript.Player_Color.COLOUR1)
		{
			_blockObject.renderer.material.SetColor("_GlowColorJ1", _gameManager.ParametersManager.CurrentColour1);
			_blockObject.renderer.material.SetColor("_GlowColorJ2", _gameManager.ParametersManager.CurrentColour1);
			_blockObject.renderer.material.SetColor("_GlowColor", _gameManager.ParametersManager.CurrentColour1);
			_particlePlaygroundScript.light.color = _gameManager.ParametersManager.CurrentColour1;
			// sharedMaterial changes the material asset itself, so every renderer using it takes
			// this colour, whereas renderer.material above gives the block its own instance.
			_particlePlaygroundScript.particleSystemRenderer.sharedMaterial.SetColor("_GlowColor", _gameManager.ParametersManager.CurrentColour1);

		}   
		else if(_blockColour == PlayerShipControlScript.Player_Color.COLOUR2)
		{
			_blockObject.renderer.material.SetColor("_GlowColorJ1", _gameManager.ParametersManager.CurrentColour2);
			_blockObject.renderer.material.SetColor("_GlowColorJ2", _gameManager.ParametersManager.CurrentColour2);
			_blockObject.renderer.material.SetColor("_GlowColor", _gameManager.ParametersManager.CurrentColour2);
			_particlePlaygroundScript.light.color = _gameManager.ParametersManager.CurrentColour2;
			_particlePlaygroundScript.particleSystemRenderer.sharedMaterial.SetColor("_GlowColor", _gameManager.ParametersManager.CurrentColour2);

		}
		else
		{
			_blockObject.renderer.material.SetColor("_GlowColorJ1", _gameManager.ParametersManager.CurrentColour1);
			_blockObject.renderer.material.SetColor("_GlowColorJ2", _gameManager.ParametersManager.CurrentColour2);
			_particlePlaygroundScript.light.color = Color.white;
		}
	}

	/// <summary>
	/// Runs on every enable, not just the first, so a pooled or re-enabled block returns to the
	/// unbroken state that DisableDashingBlock left behind. It relies on Awake having already set
	/// _gameManager.
	/// </summary>
	void OnEnable(){
		_isActive = true;
		BlockObject.renderer.enabled = true;
		ParticlePlaygroundScript.gameObject.SetActive(false);
		if(_blockType == Dashing_Block_Type.MOBILE)
		{
			// Multiplication binds first: with move speed 2, scroll speed 3 and multiplier 0.5 the
			// block travels at 2 + 3 * 0.5 = 3.5.
			_tempSpeed = _gameManager.GameplayManager.DashingBlockMoveSpeed + _gameManager.GameplayManager.CameraScrollingMovementSpeed * _gameManager.GameplayManager.DashingBlockMoveSpeedMultiplyer;
			iTween.PutOnPath(BlockObject, MyPath, _startProgression);
			if(_nextPosition == 0)
			{
				iTween.MoveTo(BlockObject, iTween.Hash("position", _positionA.localPosition, "speed", _tempSpeed, "oncomplete", "GoBackward", "oncompletetarget", gameObject, "easetype", "linear", "islocal", true));
			}
			else if(_nextPosition == 1)
			{
				iTween.MoveTo(BlockObject, iTween.Hash("position", _positionB.localPosition, "speed", _tempSpeed, "oncomplete", "GoBackward", "oncompletetarget", gameObject, "easetype", "linear", "islocal", true));
			}
		}
		
	
	}
	#endregion
	
	#region Methods
	/// <summary>
	/// Called by iTween through the "oncomplete" callback on this gameObject at the end of each
	/// leg. It recomputes the speed so a change in scroll speed takes effect on the next leg, then
	/// heads for the other waypoint and records it.
	/// </summary>
	void GoBackward(){
		_tempSpeed = _gameManager.GameplayManager.DashingBlockMoveSpeed + _gameManager.GameplayManager.CameraScrollingMovementSpeed * _gameManager.GameplayManager.DashingBlockMoveSpeedMultiplyer;
		if(_nextPosition == 0)
		{
			iTween.MoveTo(BlockObject, iTween.Hash("position", _positionB.localPosition, "speed", _tempSpeed, "oncomplete", "GoBackward", "oncompletetarget", gameObject, "easetype", "linear", "islocal", true));
			_nextPosition = 1;
		}
		else if (_nextPosition == 1)
		{
			iTween.MoveTo(BlockObject, iTween.Hash("position", _positionA.localPosition, "speed", _tempSpeed, "oncomplete", "GoBackward", "oncompletetarget", gameObject, "easetype", "linear", "islocal", true));
			_nextPosition = 0;
		}
	}
	#endregion

	#region Collisions
	void OnTriggerEnter(Collider col){
		CheckCollision(col);
	}
	
	/// <summary>
	/// Public so other objects can forward a collider here as well as OnTriggerEnter. Colliders
	/// whose tag does not belong to the current game type are ignored.
	/// </summary>
	public void CheckCollision(Collider col){
		if(_isActive){
			if(_gameManager.GameplayManager.CurrentGameType == GameplayManagerScript.Current_Game_Type.SOLO)
			{
				if(col.tag == "Player_Solo")
				{
					// In solo the ship's current colour must equal the block colour and the ship
					// must be dashing; either test failing kills the ship.
					if(BlockColour == _gameManager.GameplayManager.PlayerSolo.CurrentPlayerColor && _gameManager.GameplayManager.PlayerSolo.IsDashing)
					{
						DisableDashingBlock(_gameManager.GameplayManager.PlayerSolo.ShipTransform.position);
							if(_XCMScript.GamePadOne != null)
							{
								_XCMScript.GamePadOne.Vibrate(0.1f, 0.6f, 0.6f);
							}
					}
					else
					{
						_gameManager.GameplayManager.PlayerSolo.KillPlayer();
					}
				}
			}
			else if(_gameManager.GameplayManager.CurrentGameType == GameplayManagerScript.Current_Game_Type.COOP)
			 {
				if(col.tag == "Player_Coop_One")
				{
					// In coop each ship has a fixed colour, so player one can only break COLOUR1
					// blocks, player two COLOUR2 and the fused ship COLOUR_FUSION.
					if(_gameManager.GameplayManager.PlayerCoopOne.IsDashing && BlockColour == PlayerShipControlScript.Player_Color.COLOUR1)
					{
						DisableDashingBlock(_gameManager.GameplayManager.PlayerCoopOne.ShipTransform.position);
							if(_XCMScript.GamePadOne != null)
							{
								_XCMScript.GamePadOne.Vibrate(0.1f, 0.6f, 0.6f);
							}
					}
					else
					{
						_gameManager.GameplayManager.PlayerCoopOne.KillPlayer();
					}
				}
				else if(col.tag == "Player_Coop_Two")
				{
					if(_gameManager.GameplayManager.PlayerCoopTwo.IsDashing && BlockColour == PlayerShipControlScript.Player_Color.COLOUR2)
					{
						DisableDashingBlock(_gameManager.GameplayManager.PlayerCoopTwo.ShipTransform.position);
							if(_XCMScript.GamePadTwo != null)
							{
								_XCMScript.GamePadTwo.Vibrate(0.1f, 0.6f, 0.6f);
							}
					}
					else
					{
						_gameManager.GameplayManager.PlayerCoopTwo.KillPlayer();
					}
				}
				else if(col.tag == "Player_Coop_Fusion")
				{
					if(_gameManager.GameplayManager.PlayerCoopFusion.IsDashing && BlockColour == PlayerShipControlScript.Player_Color.COLOUR_FUSION)
					{
						DisableDashingBlock(_gameManager.GameplayManager.PlayerCoopFusion.ShipTransform.position);
							// The fused ship vibrates pad one when it exists and falls back to pad
							// two otherwise, so only one pad vibrates.
							if(_XCMScript.GamePadOne != null)
							{
								_XCMScript.GamePadOne.Vibrate(0.1f, 0.6f, 0.6f);
							}
							else if(_XCMScript.GamePadTwo != null)
							{
								_XCMScript.GamePadTwo.Vibrate(0.1f, 0.6f, 0.6f);
							}
					}
					else
					{
						_gameManager.GameplayManager.PlayerCoopFusion.KillPlayer();
					}
				}
			}
		} 
	} 
	
	void DisableDashingBlock(Vector3 Position)
	{
		
		if(_isActive)
		{
			
			_gameManager.SoundManager.PlayDashingBlockDestruction();
			_gameManager.CameraManager.ShakeMedium();
		
			// Without a particle script the mesh stays visible, yet the block still becomes
			// inactive below.
			if(ParticlePlaygroundScript != null)
			{
				
				ParticlePlaygroundScript.gameObject.SetActive(true);
				BlockObject.renderer.enabled = false;
				_particleAnimator.SetTrigger("LaunchAnim");
			}
			_isActive = false;
		}
	}
	#endregion
}
