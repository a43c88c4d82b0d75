/*
 * Empty MonoBehaviour base that these obstacle scripts derive from.
 */
using UnityEngine;

[System.Serializable]
public class EnvironnementOjectScript : MonoBehaviour
{
	#region Variables
	#endregion

	#region Accessors
	#endregion
	
	#region Initialisation
	#endregion

	#region Methods
	#endregion
}
