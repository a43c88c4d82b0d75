/*
 * Whenever this object is disabled, it looks up its CanvasGroup and forces it fully transparent,
 * non-interactive and raycast-transparent, so the group is still in that hidden state when
 * re-enabled.
 */
using UnityEngine;

public class CanvasGroupSettingsFixScript : MonoBehaviour 
{
	//attributs
	private CanvasGroup canvasGroup;

	private bool interactable;

	private bool blocksRaycasts;

	private bool ignoreParentGroups;

	private float alpha;


	// Use this for initialization
	void Awake () 
	{

	}
	
	void OnDisable () 
	{
		canvasGroup = this.GetComponent<CanvasGroup>();
		// Without a CanvasGroup on this GameObject the reset is skipped.
		if(canvasGroup != null)
		{
			canvasGroup.interactable = false;
			canvasGroup.blocksRaycasts = false;
			canvasGroup.ignoreParentGroups = false;
			canvasGroup.alpha = 0;
		}
	}
}
