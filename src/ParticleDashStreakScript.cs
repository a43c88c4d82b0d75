/*
 * A dash streak effect built on ParticleScript. It drives a list of plain ParticleSystems and a
 * lifetime given by the caller. EmitParticle starts a timer coroutine that turns emission on and
 * then off. A frame later it gives the four systems propeller materials based on which player
 * dashed and moves the effect to the given transform, optionally keeping it there. It deactivates
 * the object once the lifetime has passed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
public class ParticleDashStreakScript : ParticleScript {
	
	//			=======================		INSPECTOR VARIABLES		===========================

	[SerializeField]
	private List<ParticleSystem> _particleSystemList;
	


	//			=======================		    CLASS VARIABLES		===========================



	//			=======================		PRIVATE/HIDDEN VARIABLES		===========================

	
	//			=======================		ACCESSORS		===========================
	
	public List<ParticleSystem> ParticleSystemList {
		get {
			return _particleSystemList;
		}
		set {
			_particleSystemList = value;
		}
	}


	//			=======================		OTHER VARIABLES		===========================


	//			=======================		TEMP VARIABLES		===========================

	//			=======================		MEHTODS		===========================
	
	public IEnumerator EmitParticle(Transform NewTransform, Vector3 Rotation, Gradient NewGradient, float MyLifeTime, PlayerShipControlScript.Player_ID ID,bool Follow = false, bool IsLocal = false)
	{
		// Runs alongside this coroutine: turns emission on, and off again after MyLifeTime. The
		// object itself is disabled one frame later, because of the frame wait below.
		StartCoroutine(InitializeParticleSystem(MyLifeTime));
		
		yield return 0;
		
		// This needs at least four systems. Solo and fusion mix both propeller materials: 0 and 3
		// get player one's, 1 and 2 get player two's. Any other ID keeps whatever materials were
		// set last.
		if ( ID == PlayerShipControlScript.Player_ID.PLAYER_SOLO || ID == PlayerShipControlScript.Player_ID.PLAYER_COOP_FUSION)
		{
			_particleSystemList[0].renderer.material = GameManager.GameplayManager.PropellerPlayerOneMaterial;
			_particleSystemList[1].renderer.material = GameManager.GameplayManager.PropellerPlayerTwoMaterial;
			_particleSystemList[2].renderer.material = GameManager.GameplayManager.PropellerPlayerTwoMaterial;
			_particleSystemList[3].renderer.material = GameManager.GameplayManager.PropellerPlayerOneMaterial;
		}
		
		if ( ID == PlayerShipControlScript.Player_ID.PLAYER_COOP_ONE)
		{
			_particleSystemList[0].renderer.material = GameManager.GameplayManager.PropellerPlayerOneMaterial;
			_particleSystemList[1].renderer.material = GameManager.GameplayManager.PropellerPlayerOneMaterial;
			_particleSystemList[2].renderer.material = GameManager.GameplayManager.PropellerPlayerOneMaterial;
			_particleSystemList[3].renderer.material = GameManager.GameplayManager.PropellerPlayerOneMaterial;
		}	
		
		if ( ID == PlayerShipControlScript.Player_ID.PLAYER_COOP_TWO)
		{
			_particleSystemList[0].renderer.material = GameManager.GameplayManager.PropellerPlayerTwoMaterial;
			_particleSystemList[1].renderer.material = GameManager.GameplayManager.PropellerPlayerTwoMaterial;
			_particleSystemList[2].renderer.material = GameManager.GameplayManager.PropellerPlayerTwoMaterial;
			_particleSystemList[3].renderer.material = GameManager.GameplayManager.PropellerPlayerTwoMaterial;
		}
		
		// The base Awake normally sets this already. The fallback covers a null value.
		if (ParticleTransform == null)
		{
			ParticleTransform = transform;
		}
		
		// With IsLocal, NewTransform's world position is used as a position relative to the
		// effect's parent.
		if (!IsLocal)
		{
			ParticleTransform.position = NewTransform.position;
		}
		else
		{
			ParticleTransform.localPosition = NewTransform.position;
		}
		
		ParticleTransform.eulerAngles = Rotation;
		
		if (Follow)
		{
			StartCoroutine(ExecuteFollow(NewTransform, MyLifeTime));
		}
		
		// WaitForSeconds runs on scaled time, but ExecuteFollow counts real time. With timeScale
		// below 1, following stops before the object is disabled.
		yield return new WaitForSeconds(MyLifeTime);
		
		gameObject.SetActive(false);
	}

	
	/// <summary>
	/// Emission goes on for every system in the list and goes off after InitTime scaled seconds.
	/// </summary>
	private IEnumerator InitializeParticleSystem( float InitTime)
	{
		for( int i = 0; i < ParticleSystemList.Count; ++ i)
		{
			ParticleSystemList[i].enableEmission = true;
		}

		yield return new WaitForSeconds(InitTime);
		
		for( int i = 0; i < ParticleSystemList.Count; ++ i)
		{
			ParticleSystemList[i].enableEmission = false;
		}
	}
}
