/*
 * Rotates the object around axis each frame by speed times smoothed frame time, in degrees.
 */
using UnityEngine;

public class PlanetSpin : MonoBehaviour 
{					   
	public float speed = 0.01f;
	public Vector3 axis = Vector3.up;					
	
	#region Private Members

	private Transform _planetTransform;

	#endregion

	#region Methodes
	void Awake()
	{
		_planetTransform = transform;
	}

	void Update () 
	{			
		transform.Rotate(axis, Time.smoothDeltaTime * speed);
	}
	#endregion
}
