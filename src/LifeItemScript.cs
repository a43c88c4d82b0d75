/*
 * A collectible extra life for two co-op players: when one player touches it, the other player
 * respawns at its position. Awake hides it and disables its particle script, and it stays inert
 * until Activate or ActivateForTutorial places it, tints it and shows it. A pickup hides it again.
 * CheckYPosition moves an active item to a random position from the workshop manager once it has
 * fallen below the gameplay lower limit.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
public class LifeItemScript : MonoBehaviour {
	[SerializeField]
	private List<Material> _lifeMaterials;
	private bool _isActive;
	private Transform _lifeTransform;
	private Renderer _lifeRenderer;
	private GameManagerScript _gameManager;
	[SerializeField]
	private ParticlePlayground.PlaygroundParticlesC _PPScript;


	public List<Material> LifeMaterials {
		get { return _lifeMaterials; }
		set { _lifeMaterials = value; }
	}

	public ParticlePlayground.PlaygroundParticlesC PPScript {
		get { return _PPScript; }
		set { _PPScript = value; }
	}

	public bool IsActive {
		get { return _isActive; }
		set { _isActive = value; }
	}

	public Transform LifeTransform {
		get { return _lifeTransform; }
		set { _lifeTransform = value; }
	}

	/// <summary>
	/// Caches the renderer and transform and starts fully hidden, so the item can't be seen or
	/// collected before an activate call.
	/// </summary>
	private void Awake() {
		_lifeRenderer = renderer;
		_lifeRenderer.enabled = false;
		_isActive = false;
		PPScript.enabled = false;
		_gameManager = GameManagerScript.Instance;
		_lifeTransform = transform;
	}

	private void OnTriggerEnter(Collider col) {
		// Touches while inactive are ignored, and a pickup clears the flag, so each activation
		// respawns at most one player.
		if( _isActive ) {
			// Player one's touch revives player two, and the reverse; any other tag leaves the
			// item active.
			if( col.tag == "Player_Coop_One" ) {
				_gameManager.GameplayManager.PlayerCoopTwo.RespawnPlayer(_lifeTransform.position);
				_isActive = false;
				_lifeRenderer.enabled = false;
				_PPScript.enabled = false;
				_PPScript.gameObject.SetActive(false);
			} else if( col.tag == "Player_Coop_Two" ) {
				_gameManager.GameplayManager.PlayerCoopOne.RespawnPlayer(_lifeTransform.position);
				_isActive = false;
				_lifeRenderer.enabled = false;
				_PPScript.enabled = false;
				_PPScript.gameObject.SetActive(false);
			}

		}
	}

	/// <summary>
	/// Runs forever, stepping the range by 0.1 every 0.01 s: a range of 3 falls until it is no
	/// longer above 2. Ranges between 1 and 2 are left unchanged.
	/// </summary>
	private IEnumerator BlinkLight( Light TargetLight ) {
		while(true) {
			if( TargetLight.range > 2f ) {
				TargetLight.range -= 0.1f;
			} else if( TargetLight.range < 1f ) {
				TargetLight.range += 0.1f;
			}
			yield return new WaitForSeconds(0.01f);
		}
	}

	public void Activate( Vector3 Position, PlayerShipControlScript.Player_ID PlayerID ) {
		// Any other PlayerID keeps the previous glow colour and gradient but still activates the
		// item.
		if( PlayerID == PlayerShipControlScript.Player_ID.PLAYER_COOP_ONE ) {
			_lifeRenderer.material.SetColor("_GlowColor", _gameManager.ParametersManager.CurrentColour1 );
			PPScript.lifetimeColor = _gameManager.ParametersManager.CurrentGradient1;
		} else if( PlayerID == PlayerShipControlScript.Player_ID.PLAYER_COOP_TWO ) {
			_lifeRenderer.material.SetColor("_GlowColor", _gameManager.ParametersManager.CurrentColour2 );
			PPScript.lifetimeColor = _gameManager.ParametersManager.CurrentGradient2;
		}

		_lifeTransform.position = Position;
		_isActive = true;
		_lifeRenderer.enabled = true;
		_PPScript.gameObject.SetActive(true);
		PPScript.enabled = true;
	}

	public void ActivateForTutorial() {
		// Keeps x and z, sets y 5 units above player one, and always uses the second player's
		// colours.
		_lifeTransform.position = new Vector3 (_lifeTransform.position.x, _gameManager.GameplayManager.PlayerCoopOne.GetPosition.y + 5f, _lifeTransform.position.z);
		_lifeRenderer.material.SetColor("_GlowColor", _gameManager.ParametersManager.CurrentColour2 );
		PPScript.lifetimeColor = _gameManager.ParametersManager.CurrentGradient2;
		_isActive = true;
		_lifeRenderer.enabled = true;
		_PPScript.gameObject.SetActive(true);
		PPScript.enabled = true;
	}

	public void CheckYPosition() {
		if( _isActive ) {
			if( _lifeTransform.position.y < _gameManager.GameplayManager.LimitDown.position.y) {
				//Reposition Item
				_lifeTransform.position = _gameManager.WorkShopManager.GetRandomLifePosition();
			}
		}
	}
}
