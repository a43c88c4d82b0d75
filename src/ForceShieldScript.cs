/*
 * Implements a coloured barrier that kills a player ship whose colour does not match it, and
 * retargets its particle effect at anything else that passes through. Awake caches the game
 * manager, finds the particle script under _FSParticle if none is assigned, and tints the particle
 * gradient and both emitter glows by the shield colour. CheckCollision, reached from
 * OnTriggerEnter or called directly, branches on game type. In solo it compares the ship's current
 * colour with the shield's, and in coop it uses the fixed colour implied by each ship tag.
 */
using UnityEngine;

[System.Serializable]
public class ForceShieldScript : EnvironnementOjectScript
{
	#region Variables
	[SerializeField]
	private PlayerShipControlScript.Player_Color _forceShieldColour;
	private bool _showType;
	[SerializeField]
	private float _forceShieldWidth;
	
	[SerializeField]
	private GameObject _emitterLeft;
	[SerializeField]
	private GameObject _emitterRight;
	[SerializeField]
	private GameObject _FSParticle;
	[SerializeField]
	private ParticlePlayground.PlaygroundParticlesC _PPScript;
	
	[SerializeField]
	private Transform _leftEmitterPosition;
	[SerializeField]
	private Transform _rightEmitterPosition;
	
	
	private Collider _col;
	private GameManagerScript _gameManager;
	#endregion
	
	#region Accessors
	public PlayerShipControlScript.Player_Color ForceShieldColour
	{
		get{return _forceShieldColour;}
		set{_forceShieldColour = value;}
	}
	public GameObject EmitterLeft
	{
		get{return _emitterLeft;}
		set{_emitterLeft = value;}
	}
	public GameObject EmitterRight
	{
		get{return _emitterRight;}
		set{_emitterRight = value;}
	}
	public GameObject FSParticle
	{
		get{return _FSParticle;}
		set{_FSParticle = value;}
	}
	public ParticlePlayground.PlaygroundParticlesC PPScript
	{
		get{return _PPScript;}
		set{_PPScript = value;}
	}
	
	
	
	
	public Transform LeftEmitterPosition
	{
		get{return _leftEmitterPosition;}
		set{_leftEmitterPosition = value;}
	}
	public Transform RightEmitterPosition
	{
		get{return _rightEmitterPosition;}
		set{_rightEmitterPosition = value;}
	}
	#endregion
	
	#region Initialisation
	void Awake(){
		_gameManager = GameManagerScript.Instance;
		// The fallback needs _FSParticle to be assigned whenever _PPScript is left empty in the
		// inspector.
		if(_PPScript == null)	
		{
			_PPScript = _FSParticle.GetComponentInChildren<ParticlePlayground.PlaygroundParticlesC>();
		}
		// A colour outside these three cases leaves the gradient and emitter materials as they
		// were.
		switch(_forceShieldColour)
		{
			case PlayerShipControlScript.Player_Color.COLOUR1:
			{
				_PPScript.lifetimeColor = _gameManager.ParametersManager.CurrentGradient1;
				_emitterLeft.GetComponent<Renderer>().material.SetColor("_GlowColor", _gameManager.ParametersManager.CurrentColour1);
				_emitterRight.GetComponent<Renderer>().material.SetColor("_GlowColor", _gameManager.ParametersManager.CurrentColour1);
			}break;
			case PlayerShipControlScript.Player_Color.COLOUR2:
			{
				_PPScript.lifetimeColor = _gameManager.ParametersManager.CurrentGradient2;
				_emitterLeft.GetComponent<Renderer>().material.SetColor("_GlowColor", _gameManager.ParametersManager.CurrentColour2);
				_emitterRight.GetComponent<Renderer>().material.SetColor("_GlowColor", _gameManager.ParametersManager.CurrentColour2);
			}break;
			case PlayerShipControlScript.Player_Color.COLOUR_FUSION:
			{
				_PPScript.lifetimeColor = _gameManager.ParametersManager.CurrentGradientFusion;
				// Fusion emitters glow white rather than taking a colour from the parameters.
				_emitterLeft.GetComponent<Renderer>().material.SetColor("_GlowColor", Color.white);
				_emitterRight.GetComponent<Renderer>().material.SetColor("_GlowColor", Color.white);
			}break;
		}
	}
	#endregion
	
	#region Methods
	#endregion

	#region Collisions
	void OnTriggerEnter(Collider col){
		CheckCollision(col);
	}
	
	public void CheckCollision(Collider col){
		if(_gameManager.GameplayManager.CurrentGameType == GameplayManagerScript.Current_Game_Type.SOLO)
		{
			// Together the three branches kill the solo ship whenever its current colour differs
			// from a COLOUR1, COLOUR2 or fusion shield.
			if(col.tag == "Player_Solo" && _forceShieldColour == PlayerShipControlScript.Player_Color.COLOUR1 && _gameManager.GameplayManager.PlayerSolo.CurrentPlayerColor != PlayerShipControlScript.Player_Color.COLOUR1) 
			{
				_gameManager.GameplayManager.PlayerSolo.KillPlayer();
			}
			else if(col.tag == "Player_Solo" && _forceShieldColour == PlayerShipControlScript.Player_Color.COLOUR2 && _gameManager.GameplayManager.PlayerSolo.CurrentPlayerColor != PlayerShipControlScript.Player_Color.COLOUR2) 
			{
				_gameManager.GameplayManager.PlayerSolo.KillPlayer();
			}
			else if(col.tag == "Player_Solo" && _forceShieldColour == PlayerShipControlScript.Player_Color.COLOUR_FUSION && _gameManager.GameplayManager.PlayerSolo.CurrentPlayerColor != PlayerShipControlScript.Player_Color.COLOUR_FUSION) 
			{
				_gameManager.GameplayManager.PlayerSolo.KillPlayer();
			}
			else if (_PPScript.manipulators  != null && _PPScript.manipulators.Count > 0)
			{
				// Only the first manipulator is retargeted, to the transform of whatever entered.
				_PPScript.manipulators[0].transform.transform = col.transform;
			}
		}
		else if(_gameManager.GameplayManager.CurrentGameType == GameplayManagerScript.Current_Game_Type.COOP)
		{
			// && binds tighter than ||, so each test reads as (tag and colour X) or (tag and
			// colour Y). Player one dies on COLOUR2 or fusion shields and passes COLOUR1, player
			// two passes only COLOUR2, and the fused ship passes only fusion shields.
			if(col.tag == "Player_Coop_One" && _forceShieldColour == PlayerShipControlScript.Player_Color.COLOUR2 ||col.tag == "Player_Coop_One" && _forceShieldColour == PlayerShipControlScript.Player_Color.COLOUR_FUSION) 
			{
				_gameManager.GameplayManager.PlayerCoopOne.KillPlayer();
			}
			else if(col.tag == "Player_Coop_Two" && _forceShieldColour == PlayerShipControlScript.Player_Color.COLOUR1 ||col.tag == "Player_Coop_Two" && _forceShieldColour == PlayerShipControlScript.Player_Color.COLOUR_FUSION) 
			{
				_gameManager.GameplayManager.PlayerCoopTwo.KillPlayer();
			}
			else if(col.tag == "Player_Coop_Fusion" && _forceShieldColour == PlayerShipControlScript.Player_Color.COLOUR2 ||col.tag == "Player_Coop_Fusion" && _forceShieldColour == PlayerShipControlScript.Player_Color.COLOUR1) 
			{
				_gameManager.GameplayManager.PlayerCoopFusion.KillPlayer();
			}
			else if (_PPScript.manipulators  != null && _PPScript.manipulators.Count > 0)
			{
				_PPScript.manipulators[0].transform.transform = col.transform;
			}
		}
	} 
	#endregion
}
