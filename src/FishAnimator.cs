/*
 * Keeps this object's Animator at a fixed Speed parameter of 1 every frame with root motion off,
 * and caches Fish and InteractiveObject_FISH components from its parent.
 */
using UnityEngine;



public class FishAnimator : MonoBehaviour {
	private Animator anim;
	private Fish _seaCreature;
	
	private InteractiveObject_FISH _fishObject;
	
	public float animSpeed = 1.0f;
	// Use this for initialization
	void Start () {
		
		anim = GetComponent<Animator>();
		anim.applyRootMotion = false;
		_seaCreature = transform.parent.GetComponent<Fish>();
		_fishObject = transform.parent.GetComponent<InteractiveObject_FISH>();
		
	}
	void Update(){
		// animation playing
		anim.SetFloat("Speed", 1.0f);
	}
}
