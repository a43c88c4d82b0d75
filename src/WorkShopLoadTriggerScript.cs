/*
 * Caches the game manager and its own transform in Awake, and exposes that transform and a parent
 * workshop reference that other code assigns through ParentWorkShop.
 */
using UnityEngine;

public class WorkShopLoadTriggerScript : MonoBehaviour {

	#region Private Members

	private GameManagerScript _gameManager;

	private WorkShopScript _parentWorkShop;

	private Transform _triggerTransform;

	#endregion

	#region Public Properties

	public WorkShopScript ParentWorkShop
	{
	    get { return _parentWorkShop; }
	    set { _parentWorkShop = value; }
	}

	public Transform TriggerTransform
	{
	    get { return _triggerTransform; }
	    set { _triggerTransform = value; }
	}
	#endregion
	#region Methodes

	void Awake ()
	{
		_gameManager = GameManagerScript.Instance;

		/** Cache Components **/
		_triggerTransform = this.GetComponent<Transform>();
	}

	#endregion
}
