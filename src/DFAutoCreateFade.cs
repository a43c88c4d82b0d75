using UnityEngine;

/// <summary>
/// Has no fields or behaviour; Start and Update are empty.
/// </summary>
public class DFAutoCreateFade : MonoBehaviour
{
	public DFAutoCreateFade(){}

	#region Methodes
	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
	}
	#endregion
}
