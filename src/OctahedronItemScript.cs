/*
 * A collectible orb of a given size and colour. Awake gets the game and controller managers and
 * calls ChangeVisual, which sizes the orb by type and enables the one renderer matching its
 * colour, tinted from the parameter manager. While a ship's collider overlaps the trigger,
 * OnTriggerStay checks the ship's tag against the orb's colour. On a match it vibrates that
 * player's gamepad, launches the pickup particle and calls GainPoints. GainPoints plays the sound,
 * deactivates the orb and adds 1 or 5 points, or 3 or 8 for the fusion ship.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class OctahedronItemScript : MonoBehaviour {
	
	//			=======================		INSPECTOR VARIABLES		===========================
	
	[SerializeField]
	private int _type; //0 = small, 1 = big
	[SerializeField]
	private PlayerShipControlScript.Player_Color _colour;
	[SerializeField]
	private List<Renderer> _visualGOList;

	[SerializeField]
	private Transform _orbTransform;

	//			=======================		    CLASS VARIABLES		===========================


	private GameManagerScript _gameManager;
	/// <summary>
	/// Gamepads on this manager may be null when no controller is present, so every Vibrate call
	/// checks first.
	/// </summary>
	private Xbox360ControllerManagerScript _XCM;

	private WorkShopScript _currentWS;

	//			=======================		PRIVATE/HIDDEN VARIABLES		===========================

	//			=======================		ACCESSORS		===========================
	
	public int Type 
	{
		set 
		{
			_type = value;
		}
		get
		{
			return _type;
		}
	}

	public PlayerShipControlScript.Player_Color Colour
	{
		set 
		{
			_colour = value;
		}
		get
		{
			return _colour;
		}
	}

	public Transform OrbTransform
	{
		set 
		{
			_orbTransform = value;
		}
		get
		{
			return _orbTransform;
		}
	}

	public WorkShopScript CurrentWS
	{
		set 
		{
			_currentWS = value;
		}
		get
		{
			return _currentWS;
		}
	}

	public GameManagerScript GameManager
	{
		set 
		{
			_gameManager = value;
		}
		get
		{
			return _gameManager;
		}
	}

	public Xbox360ControllerManagerScript XCM
	{
		set 
		{
			_XCM = value;
		}
		get
		{
			return _XCM;
		}
	}

	//			=======================		OTHER VARIABLES		===========================



	//			=======================		TEMP VARIABLES		===========================

	//			=======================		MEHTODS		===========================
	
	void Awake()
	{
		_gameManager = GameManagerScript.Instance;
		_XCM = Xbox360ControllerManagerScript.Instance;


		// The inspector value is replaced by the orb's own transform. ChangeVisual scales it and
		// GainPoints reports its position.
		_orbTransform = transform;

		ChangeVisual ();
	}


	/// <summary>
	/// This runs on every physics step during overlap, so a ship that changes to the right colour
	/// while inside still collects. Deactivation in GainPoints ends the repeats. The solo ship is
	/// compared with its current colour, while each coop ship matches only one fixed colour.
	/// </summary>
	void OnTriggerStay(Collider col)
	{
		if(col.tag == "Player_Solo")
		{
			if(_colour == _gameManager.GameplayManager.PlayerSolo.CurrentPlayerColor)
			{
				if(_XCM.GamePadOne != null)
				{
					_XCM.GamePadOne.Vibrate(0.1f, 0.2f, 0.2f);
				}
				_gameManager.ParticleManager.LaunchOctahedronTakenParticle(OrbTransform, PlayerShipControlScript.Player_ID.PLAYER_SOLO);
				GainPoints(PlayerShipControlScript.Player_ID.PLAYER_SOLO);
			}
		}
		else if(col.tag == "Player_Coop_One")
		{
			if(_colour == PlayerShipControlScript.Player_Color.COLOUR1)
			{
				if(_XCM.GamePadOne != null)
				{
					_XCM.GamePadOne.Vibrate(0.1f, 0.2f, 0.2f);
				}
				_gameManager.ParticleManager.LaunchOctahedronTakenParticle(OrbTransform, PlayerShipControlScript.Player_ID.PLAYER_COOP_ONE);
				GainPoints(PlayerShipControlScript.Player_ID.PLAYER_COOP_ONE);
			}
		}
		
		else if(col.tag == "Player_Coop_Two")
		{
			if(_colour == PlayerShipControlScript.Player_Color.COLOUR2)
			{
				if(_XCM.GamePadTwo != null)
				{
					_XCM.GamePadTwo.Vibrate(0.1f, 0.2f, 0.2f);
				}
				_gameManager.ParticleManager.LaunchOctahedronTakenParticle(OrbTransform, PlayerShipControlScript.Player_ID.PLAYER_COOP_TWO);
				GainPoints(PlayerShipControlScript.Player_ID.PLAYER_COOP_TWO);

			}
		}
		else if(col.tag == "Player_Coop_Fusion")
		{
			// The fusion ship is shared by both players, so both pads vibrate.
			if(_colour == PlayerShipControlScript.Player_Color.COLOUR_FUSION)
			{
				if(_XCM.GamePadOne != null)
				{
					_XCM.GamePadOne.Vibrate(0.1f, 0.2f, 0.2f);
				}
				if(_XCM.GamePadTwo != null)
				{
					_XCM.GamePadTwo.Vibrate(0.1f, 0.2f, 0.2f);
				}
				_gameManager.ParticleManager.LaunchOctahedronTakenParticle(OrbTransform, PlayerShipControlScript.Player_ID.PLAYER_COOP_FUSION);
				GainPoints(PlayerShipControlScript.Player_ID.PLAYER_COOP_FUSION);
			}
		}
	}


	/// <summary>
	/// This is public so the look can be refreshed after Type or Colour are set. It gets
	/// _gameManager itself in case that has not been assigned yet.
	/// </summary>
	public void ChangeVisual()
	{
		if(_gameManager == null)
		{
			_gameManager = GameManagerScript.Instance;
		}

		// Any type other than 0 gets the big scale.
		if(Type == 0)
		{
			_orbTransform.localScale = new Vector3(1.3f,1.3f,1.3f);
		}
		else
		{
			_orbTransform.localScale = new Vector3(2f,2f,2f);
		}

		// _visualGOList needs at least three renderers: index 0 for COLOUR1, 1 for COLOUR2 and 2
		// for fusion. Each case enables exactly one of them. Renderer.material gives that renderer
		// its own material instance.
		switch(Colour)
		{
		case PlayerShipControlScript.Player_Color.COLOUR1:
			_visualGOList[0].gameObject.SetActive(true);

			// A colour index of 0 uses the fixed glow colour. Any other index uses the colour
			// chosen in the parameters.
			if(_gameManager.ParametersManager.CurrentColour1Int == 0)
			{
				_visualGOList[0].material.SetColor("_GlowColor", new Color(0.1f,0.2f,1,1));
			}
			else
			{
				_visualGOList[0].material.SetColor("_GlowColor", _gameManager.ParametersManager.CurrentColour1);
			}

			_visualGOList[1].gameObject.SetActive(false);
			_visualGOList[2].gameObject.SetActive(false);
			break;
		case PlayerShipControlScript.Player_Color.COLOUR2:
			_visualGOList[0].gameObject.SetActive(false);
			_visualGOList[1].gameObject.SetActive(true);

			if(_gameManager.ParametersManager.CurrentColour2Int == 0)
			{
				_visualGOList[1].material.SetColor("_GlowColor", new Color(0.1f,0.2f,1,1));
			}
			else
			{
				_visualGOList[1].material.SetColor("_GlowColor", _gameManager.ParametersManager.CurrentColour2);
			}

			_visualGOList[2].gameObject.SetActive(false);
			break;
		case PlayerShipControlScript.Player_Color.COLOUR_FUSION:
			_visualGOList[0].gameObject.SetActive(false);
			_visualGOList[1].gameObject.SetActive(false);
			_visualGOList[2].gameObject.SetActive(true);

			// The fusion shader takes one glow colour per player, and each is picked by the same
			// index-0 rule.
			if(_gameManager.ParametersManager.CurrentColour1Int == 0)
			{
				_visualGOList[2].material.SetColor("_GlowColorJ1", new Color(0.1f,0.2f,1,1));
			}
			else
			{
				_visualGOList[2].material.SetColor("_GlowColorJ1", _gameManager.ParametersManager.CurrentColour1);
			}

			if(_gameManager.ParametersManager.CurrentColour2Int == 0)
			{
				_visualGOList[2].material.SetColor("_GlowColorJ2", new Color(0.1f,0.2f,1,1));
			}
			else
			{
				_visualGOList[2].material.SetColor("_GlowColorJ2", _gameManager.ParametersManager.CurrentColour2);
			}

			break;
		}
	}

	/// <summary>
	/// Points depend on size and on who collects. Small gives 1 and big gives 5, or 3 and 8 for the
	/// fusion ship. With a type other than 0 or 1, only the sound plays: the orb stays active and
	/// no score is added.
	/// </summary>
	public void GainPoints(PlayerShipControlScript.Player_ID PlayerID)
	{
		_gameManager.SoundManager.PlayOctahedronTaken();
		
		if(PlayerID != PlayerShipControlScript.Player_ID.PLAYER_COOP_FUSION)
		{
			if(_type == 0)
			{
				gameObject.SetActive(false);
				// OrbTransform.position can still be read after SetActive(false), so the score
				// popup uses the orb's spot.
				_gameManager.GameplayManager.IncrementScore(1, OrbTransform.position, PlayerID);
			}
			else if(_type == 1)
			{
				gameObject.SetActive(false);
				_gameManager.GameplayManager.IncrementScore(5, OrbTransform.position, PlayerID);
			}
		}
		
		if(PlayerID == PlayerShipControlScript.Player_ID.PLAYER_COOP_FUSION)
		{
			if(_type == 0)
			{
				gameObject.SetActive(false);
				_gameManager.GameplayManager.IncrementScore(3, OrbTransform.position, PlayerID);
			}
			else if(_type == 1)
			{
				gameObject.SetActive(false);
				_gameManager.GameplayManager.IncrementScore(8, OrbTransform.position, PlayerID);
			}
		}
	}
}
