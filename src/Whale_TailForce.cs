/*
 * Applies a delayed burst of force around the tail: DiveForce waits 4 seconds, plays an arm event
 * animation if the player is within 7 units, then pushes each collider with a rigidbody within 15
 * units using an explosion force of 150 and an upward modifier of 3.
 */
using UnityEngine;
using System.Collections;

public class Whale_TailForce : MonoBehaviour {
	public IEnumerator DiveForce() {
		yield return new WaitForSeconds(4);
		float explosionRadius = 15;
		float explosionPower = 150;
		Vector3 explosionPosition = transform.position;
		if((Singleton<PlayerMovement>.Instance.transform.position - transform.position).magnitude < 7) {
			StartCoroutine(Singleton<ArmsAnimation>.Instance.PlayEventAnimation("Shark_PreAttack", 0f, 0.5f));
		}
		Collider[] colliders = Physics.OverlapSphere (explosionPosition, explosionRadius);
		colliders = Physics.OverlapSphere (explosionPosition, explosionRadius);
		foreach (Collider hit in colliders) {
			if (hit.rigidbody) {
				hit.rigidbody.AddExplosionForce (explosionPower, explosionPosition, explosionRadius, 3.0f);
			}
		}
	}
}
