/*
 * A reusable particle effect around a Particle Playground component, with an optional
 * ParticleSystem, Light and Animator on the same object. Awake caches these and points a
 * Transform-sourced Playground at this object. OnEnable clears the linked system's old particles.
 * Each EmitParticle coroutine waits one frame and then positions and rotates the effect. It fires
 * "LaunchAnim", applies the gradient and emits, can follow a transform, and deactivates the object
 * after the lifetime. Callers must run them with StartCoroutine. The remaining methods retarget
 * the source or manipulators and recolour materials.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class ParticleScript : MonoBehaviour {

	//			=======================		INSPECTOR VARIABLES		===========================

	[SerializeField]
	private ParticlePlayground.PlaygroundParticlesC _PPScript;
	[SerializeField]
	private ParticleSystem _linkedParticleSystem;


	//			=======================		    CLASS VARIABLES		===========================

	private Transform _particleTransform;
	private Light	  _linkedLighted;
	private Animator  _particleAnimator;

	private GameManagerScript _gameManager;

	//			=======================		PRIVATE/HIDDEN VARIABLES		===========================

	
	private float TempFloat;
	/// <summary>
	/// ExecuteFollow stores its start time here. As one field, it is shared by every follow loop
	/// running on this object.
	/// </summary>
	private float SavedTime;

	//			=======================		ACCESSORS		===========================

	public ParticlePlayground.PlaygroundParticlesC PPScript {
		get {
			return _PPScript;
		}
		set {
			_PPScript = value;
		}
	}

	public Transform ParticleTransform {
		get {
			return _particleTransform;
		}
		set {
			_particleTransform = value;
		}
	}

	public ParticleSystem LinkedParticleSystem {
		get {
			return _linkedParticleSystem;
		}
		set {
			_linkedParticleSystem = value;
		}
	}

	public GameManagerScript GameManager {
		get {
			return _gameManager;
		}
		set {
			_gameManager = value;
		}
	}

	/// <summary>
	/// This reads the Playground lifetime, so PPScript must be set for every overload that uses it.
	/// </summary>
	public float LifeTime
	{
		get
		{
			return PPScript.lifetime;
		}
	}
	
	
	//			=======================		OTHER VARIABLES		===========================



	//			=======================		TEMP VARIABLES		===========================

	//			=======================		MEHTODS		===========================

	void Awake()
	{
		_gameManager = GameManagerScript.Instance;

		_particleTransform = transform;

		_particleAnimator = GetComponent<Animator>();
		_linkedLighted = GetComponent<Light>();

		// The inspector reference takes priority. Otherwise the Playground component on this
		// object is used.
		if(_PPScript == null)
		{
			_PPScript = GetComponent<ParticlePlayground.PlaygroundParticlesC>();
		}

		// A Transform-sourced Playground with no source would have nowhere to emit from, so it
		// uses this object.
		if(_PPScript != null && _PPScript.source == ParticlePlayground.SOURCEC.Transform && _PPScript.sourceTransform == null)
		{
			_PPScript.sourceTransform = transform;
		}
	}

	/// <summary>
	/// Clearing when the effect is enabled again stops particles from an earlier use reappearing.
	/// </summary>
	void OnEnable()
	{
		if(_linkedParticleSystem != null)
		{
			_linkedParticleSystem.Clear();
		}
	}


	public IEnumerator EmitParticle(Transform NewTransform, Vector3 Rotation, Gradient NewGradient, bool Follow = false, bool IsLocal = false)
	{
		// Placement and emission happen on the frame after the coroutine starts.
		yield return 0;

		if(_particleTransform == null)
		{
			_particleTransform = transform;
		}
		
		if(!IsLocal)
		{
			_particleTransform.position = NewTransform.position;
		}
		else
		{
			// With IsLocal, NewTransform's world position is treated as a position relative to
			// this object's parent.
			_particleTransform.localPosition = NewTransform.position;
		}
		
		_particleTransform.eulerAngles = Rotation;
		
		if(_particleAnimator != null)
		{
			_particleAnimator.SetTrigger("LaunchAnim");
		}

		PPScript.lifetimeColor = NewGradient;
		PPScript.Emit(true);

		if(Follow)
		{
			StartCoroutine(ExecuteFollow(NewTransform, LifeTime));
		}
		
		// Time is scaled here but real in ExecuteFollow. For example, at timeScale 0.5 with
		// LifeTime 2, following stops after 2 real seconds, but the object is disabled only after
		// 4.
		yield return new WaitForSeconds(LifeTime);
		
		gameObject.SetActive(false);
	}

	/// <summary>
	/// Same as the gradient-only overload, but it also tints the Light on this object when there is
	/// one.
	/// </summary>
	public IEnumerator EmitParticle(Transform NewTransform, Vector3 Rotation, Gradient NewGradient, Color NewLightColor, bool Follow = false, bool IsLocal = false)
	{
		yield return 0;
		
		if(_particleTransform == null)
		{
			_particleTransform = transform;
		}
		
		if(!IsLocal)
		{
			_particleTransform.position = NewTransform.position;
		}
		else
		{
			_particleTransform.localPosition = NewTransform.position;
		}
		
		_particleTransform.eulerAngles = Rotation;
		
		if(_particleAnimator != null)
		{
			_particleAnimator.SetTrigger("LaunchAnim");
		}
		
		PPScript.lifetimeColor = NewGradient;

		if(_linkedLighted != null)
		{
			_linkedLighted.color = NewLightColor;
		}

		PPScript.Emit(true);
		
		if(Follow)
		{
			StartCoroutine(ExecuteFollow(NewTransform, LifeTime));
		}
		
		yield return new WaitForSeconds(LifeTime);
		
		gameObject.SetActive(false);
	}

	/// <summary>
	/// Takes the duration from the caller instead of Playground. This is the only overload that
	/// skips the gradient and emission when PPScript is null.
	/// </summary>
	public IEnumerator EmitParticle(Transform NewTransform, Vector3 Rotation, Gradient NewGradient, float MyLifeTime,bool Follow = false, bool IsLocal = false)
	{
		yield return 0;
		
		if(_particleTransform == null)
		{
			_particleTransform = transform;
		}
		
		if(!IsLocal)
		{
			_particleTransform.position = NewTransform.position;
		}
		else
		{
			_particleTransform.localPosition = NewTransform.position;
		}
		
		_particleTransform.eulerAngles = Rotation;
		
		if(_particleAnimator != null)
		{
			_particleAnimator.SetTrigger("LaunchAnim");
		}

		if(PPScript != null)
		{
			PPScript.lifetimeColor = NewGradient;
			PPScript.Emit(true);
		}

		if(Follow)
		{
			StartCoroutine(ExecuteFollow(NewTransform, MyLifeTime));
		}
		
		yield return new WaitForSeconds(MyLifeTime);
		
		gameObject.SetActive(false);
	}

	/// <summary>
	/// This version uses a fixed position and never follows. It turns the Playground component on
	/// only for the lifetime and turns it off again before deactivating.
	/// </summary>
	public IEnumerator EmitParticle(Vector3 NewPosition, Vector3 Rotation, Gradient NewGradient, bool Follow = false, bool IsLocal = false)
	{
		yield return 0;

		if(_particleTransform == null)
		{
			_particleTransform = transform;
		}

		if(!IsLocal)
		{
			_particleTransform.position = NewPosition;
		}
		else
		{
			_particleTransform.localPosition = NewPosition;
		}

		_particleTransform.eulerAngles = Rotation;

		if(_particleAnimator != null)
		{
			_particleAnimator.SetTrigger("LaunchAnim");
		}

		PPScript.lifetimeColor = NewGradient;
		PPScript.enabled = true;
		PPScript.Emit(true);

		yield return new WaitForSeconds(LifeTime);

		PPScript.enabled = false;
		gameObject.SetActive(false);
	}

	/// <summary>
	/// Nothing here deactivates the object, so the caller must stop the effect. Following still
	/// ends after LifeTime.
	/// </summary>
	public IEnumerator EmitParticleInfinite(Transform NewTransform, Vector3 Rotation, Gradient NewGradient, bool Follow = false, bool IsLocal = false)
	{
		yield return 0;

		if(_particleTransform == null)
		{
			_particleTransform = transform;
		}
		
		if(!IsLocal)
		{
			_particleTransform.position = NewTransform.position;
		}
		else
		{
			_particleTransform.localPosition = NewTransform.position;
		}
		
		_particleTransform.eulerAngles = Rotation;
		
		if(_particleAnimator != null)
		{
			_particleAnimator.SetTrigger("LaunchAnim");
		}
		
		PPScript.lifetimeColor = NewGradient;
		PPScript.Emit(true);
		
		if(Follow)
		{
			StartCoroutine(ExecuteFollow(NewTransform, LifeTime));
		}
	}

	/// <summary>
	/// Copies NewManipulator onto the Playground manipulator at that index. An index equal to or
	/// beyond the count is ignored.
	/// </summary>
	public void SetManipulator (Transform NewManipulator, int IndexManipulator)
	{
		if(PPScript.manipulators.Count>IndexManipulator)
		{
			PPScript.manipulators[IndexManipulator].transform.SetFromTransform(NewManipulator);
		}
	}

	/// <summary>
	/// Only position is copied, once per frame. The effect keeps the rotation it was given.
	/// </summary>
	public IEnumerator ExecuteFollow(Transform PlayerTrasform, float FollowTime)
	{
		// Real time ignores Time.timeScale, so following lasts FollowTime real seconds even when
		// WaitForSeconds is slowed.
		SavedTime = Time.realtimeSinceStartup;

		while (Time.realtimeSinceStartup - SavedTime < FollowTime) 
		{
			_particleTransform.position = PlayerTrasform.position;
			yield return 0;
		}
	}
	

	/// <summary>
	/// Renderer.material gives this renderer its own material instance, so only this effect changes
	/// colour.
	/// </summary>
	public void ChangeParticleSystemMaterialColour(string ColorName, Color NewColor)
	{
		if(_linkedParticleSystem != null)
		{
			_linkedParticleSystem.renderer.material.SetColor(ColorName,NewColor);
		}
	}

	public void ChangeParticlePlaygroundMaterialColour(string ColorName, Color NewColor)
	{
		PPScript.particleSystemRenderer.material.SetColor(ColorName,NewColor);
	}

	/// <summary>
	/// This applies only when the Playground emits from a transform. For other source types it does
	/// nothing.
	/// </summary>
	public void AttributeSourceTransform(Transform NewTransform)
	{
		if(_PPScript.source == ParticlePlayground.SOURCEC.Transform)
		{
			_PPScript.sourceTransform = NewTransform;
		}
	}
}
