/*
 * Destroys its game object _deathTime seconds after Awake, or immediately once the object is
 * disabled.
 */
using UnityEngine;

public class AutoDestroyParticle : MonoBehaviour
{
	#region Attributes
	public float _deathTime;

	#endregion

	#region Methodes

	private void Awake()
	{
		Destroy(this.gameObject, _deathTime);
	}

	private void OnDisable()
	{
		Destroy(this.gameObject);
	}

	#endregion
}
