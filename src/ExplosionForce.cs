using UnityEngine;

public class ExplosionForce : MonoBehaviour
{
	// Explosion Radius
	[SerializeField]
	private float explosionRadius = 5;
   	// Explosion Power
	[SerializeField]
	private float explosionPower = 10;
	//damage the explosion deals if in the player
	[SerializeField]
	private float explosionDamage =100f;
	//the amount of time between now and when the explosion is destroyed
	[SerializeField]
	private float explosionTimeout =2.0f;
	//duration of the camera shake
	[SerializeField]
	private float shakeDuration = 0.5f;
	//magnitude of the camera shake
	[SerializeField]
	private float shakeMagnitude = 0.05f;
	/// <summary>
	/// Needs an object tagged Player when this runs. The camera shakes whatever the player's
	/// distance.
	/// </summary>
	void Start(){
		//find the player 
		GameObject player = GameObject.FindWithTag("Player");
		//the position of the explosion
		Vector3 explosionPos = transform.position;
		//distance from the player to the explosion
		float playerDist = Vector3.Distance(player.transform.position, transform.position);
		//shake the camera
		Singleton<CameraMovement>.Instance.ShakeCamera(shakeDuration, shakeMagnitude);
		
		
		// An array within the specified radius around the explosion
		Collider[] cols = Physics.OverlapSphere(explosionPos, explosionRadius);
		// sets the array
		cols = Physics.OverlapSphere(explosionPos, explosionRadius);
		
		// Loops through any rigidbodies that are within the array
		foreach (Collider any in cols) {
			// Colliders without a rigidbody are skipped. The 3.0 upwards modifier lifts pushed
			// bodies as if the blast came from below.
			if (any.rigidbody) {
				//Actually apply the force
				any.rigidbody.AddExplosionForce(explosionPower, explosionPos, explosionRadius,3.0f);
			}
		}
	}
}
