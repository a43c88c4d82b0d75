/*
 * Marks an orb spawn point in the editor. It stores a type (0 small, 1 big) and a colour, both
 * serialized but hidden from the inspector, plus the transform to mark. OnDrawGizmos draws a wire
 * cube and a sphere there, sized by type and tinted yellow, blue or both by colour. The class does
 * nothing while the game runs.
 */
using UnityEngine;

public class OctahedronPositionScript : MonoBehaviour {

	//			=======================		INSPECTOR VARIABLES		===========================
	
	[HideInInspector]
	[SerializeField]
	private int _type; //0 = small, 1 = big
	/// <summary>
	/// HideInInspector with SerializeField keeps values set through the accessors saved with the
	/// scene, even though they are not shown.
	/// </summary>
	[HideInInspector]
	[SerializeField]
	private PlayerShipControlScript.Player_Color _colour;

	[SerializeField]
	private Transform _orbPositionTransform;


	//			=======================		    CLASS VARIABLES		===========================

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

	public Transform OrbPositionTransform
	{
		set 
		{
			_orbPositionTransform = value;
		}
		get
		{
			return _orbPositionTransform;
		}
	}

	//			=======================		OTHER VARIABLES		===========================



	//			=======================		TEMP VARIABLES		===========================

	//			=======================		MEHTODS		===========================

	void OnDrawGizmos()
	{
		// Without an assigned transform, the component's own transform is stored and used from
		// then on.
		if(_orbPositionTransform == null)
		{
			_orbPositionTransform = transform;
		}

		// Type 0 draws a 1-unit cube with a 0.4 sphere, and type 1 draws a 1.8 cube with a 0.8
		// sphere. Any other type draws nothing.
		if(Type == 0)
		{
			if(_colour == PlayerShipControlScript.Player_Color.COLOUR1)
			{
				Gizmos.color = Color.yellow;
				Gizmos.DrawWireCube(_orbPositionTransform.position, new Vector3(1,1,1));
				Gizmos.DrawSphere(_orbPositionTransform.position, 0.4f);
			}
			if(_colour == PlayerShipControlScript.Player_Color.COLOUR2)
			{
				Gizmos.color = Color.blue;
				Gizmos.DrawWireCube(_orbPositionTransform.position, new Vector3(1,1,1));
				Gizmos.DrawSphere(_orbPositionTransform.position, 0.4f);
			}
			if(_colour == PlayerShipControlScript.Player_Color.COLOUR_FUSION)
			{
				// Fusion shows both player colours as nested cubes, with yellow outside and blue
				// inside, and a white sphere.
				Gizmos.color = Color.yellow;
				Gizmos.DrawWireCube(_orbPositionTransform.position, new Vector3(1,1,1));
				Gizmos.color = Color.blue;
				Gizmos.DrawWireCube(_orbPositionTransform.position, new Vector3(0.9f,0.9f,0.9f));
				Gizmos.color = Color.white;
				Gizmos.DrawSphere(_orbPositionTransform.position, 0.4f);
			}
			
			// Gizmos.color is shared drawing state, so it is reset to white for anything drawn
			// after this.
			Gizmos.color = Color.white;
		}
		else if (Type == 1)
		{
			if(_colour == PlayerShipControlScript.Player_Color.COLOUR1)
			{
				Gizmos.color = Color.yellow;
				Gizmos.DrawWireCube(_orbPositionTransform.position, new Vector3(1.8f,1.8f,1.8f));
				Gizmos.DrawSphere(_orbPositionTransform.position, 0.8f);
			}
			if(_colour == PlayerShipControlScript.Player_Color.COLOUR2)
			{
				Gizmos.color = Color.blue;
				Gizmos.DrawWireCube(_orbPositionTransform.position, new Vector3(1.8f,1.8f,1.8f));
				Gizmos.DrawSphere(_orbPositionTransform.position, 0.8f);
			}
			if(_colour == PlayerShipControlScript.Player_Color.COLOUR_FUSION)
			{
				Gizmos.color = Color.yellow;
				Gizmos.DrawWireCube(_orbPositionTransform.position, new Vector3(1.8f,1.8f,1.8f));
				Gizmos.color = Color.blue;
				// The inner cube is 1.5 against the outer 1.8, so the two outlines stay apart at
				// the larger size.
				Gizmos.DrawWireCube(_orbPositionTransform.position, new Vector3(1.5f,1.5f,1.5f));

				Gizmos.color = Color.white;
				Gizmos.DrawSphere(_orbPositionTransform.position, 0.8f);
			}

			Gizmos.color = Color.white;
		}
	}
}
