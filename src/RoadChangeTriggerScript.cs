/*
 * Recycles three road segments. When the gameplay manager's upper limit reaches this trigger's
 * height, the next road is stacked on the current one, the road before it is disabled, and the
 * trigger moves up to the new road.
 */
using UnityEngine;
using System.Collections.Generic;

public class RoadChangeTriggerScript : MonoBehaviour
{
	#region Public Members

	public List<GameObject> _roadsGO;

	#endregion

	#region Private Members

	private List<Transform> _roadsTransform;

	private int _currentRoad;

	private Transform _roadChangeTriggerTransform;

	private GameManagerScript _gameManager;
	#endregion

	#region Methodes

	void Awake()
	{
		_gameManager = GameManagerScript.Instance;

		_roadsTransform = new List<Transform>();
		for(int i = 0; i < _roadsGO.Count; i++)
			_roadsTransform.Add(_roadsGO[i].transform);

		_roadChangeTriggerTransform = transform;
		_currentRoad = 0;
	}

	public void FixedUpdate ()
	{
		if(_gameManager.GameplayManager.LimitUp.position.y >= _roadChangeTriggerTransform.position.y){
			LoadNextRoad ();
		}
	}

	private void LoadNextRoad()
	{
		// Needs at least three roads. Each step stacks the next road on the current one, using the
		// current road's y scale as its height: road 0 at y 0 with scale 10 puts road 1 at y 10,
		// the trigger moves to 10, and the index wraps from 2 back to 0.
		if (_currentRoad == 0) {

			_roadsGO [1].SetActive (true);
			_roadsGO [2].SetActive (false);

			_roadsTransform [1].position = new Vector3 (_roadsTransform[0].position.x, _roadsTransform[0].position.y + _roadsTransform[0].localScale.y, _roadsTransform[0].position.z);
		} else if (_currentRoad == 1) {

			_roadsGO [2].SetActive (true);
			_roadsGO [0].SetActive (false);

			_roadsTransform [2].position = new Vector3 (_roadsTransform[1].position.x, _roadsTransform[1].position.y + _roadsTransform[1].localScale.y, _roadsTransform[1].position.z);
		} else if (_currentRoad == 2) {

			_roadsGO [0].SetActive (true);
			_roadsGO [1].SetActive (false);

			_roadsTransform [0].position = new Vector3 (_roadsTransform[2].position.x, _roadsTransform[2].position.y + _roadsTransform[2].localScale.y, _roadsTransform[2].position.z);
		}

		_currentRoad ++;
		if(_currentRoad > 2){
			_currentRoad = 0;
		}

		_roadChangeTriggerTransform.position = new Vector3 (_roadChangeTriggerTransform.position.x, _roadsTransform[_currentRoad].position.y, _roadChangeTriggerTransform.position.z);
	}

	#endregion
}
