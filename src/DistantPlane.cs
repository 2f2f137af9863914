using UnityEngine;
using System.Collections;

/**
 * Code for spawning planes
 * */
public class DistantPlane : MonoBehaviour
{
	//the plane to spawn
	[SerializeField]
	private GameObject planeToSpawn;
	//used to grab the player location
	private Transform _player;
	//flight speed of the plane
	[SerializeField]
	private float flightSpeed;
	//the current plane that has spawned
	private Transform currentPlane;
	//randomly spawn the plane at a certain rate, in these two values
	[SerializeField]
	private float minSpawnRate = 30f;
	[SerializeField]
	private float maxSpawnRate = 60f;
	void Start(){
		//grab the player
		_player = GameObject.FindGameObjectWithTag("Player").transform;
		//spawn a plane
		spawnPlane();
		//run the coroutine
		StartCoroutine(planeSpawner());
	}
	/// <summary>
	/// A new wait between minSpawnRate and maxSpawnRate is drawn each loop, and a plane spawns only
	/// when none exists, so at most one flies at a time.
	/// </summary>
	IEnumerator planeSpawner(){
		// Runs until this GameObject is deactivated or destroyed.
		while(true){
			//if no plane, keep going
			if(currentPlane == null)
				yield return null;
			//if a plane spawns, pause the spawning 
			yield return new WaitForSeconds(Random.Range(minSpawnRate, maxSpawnRate));
			//if there is no plane, spawn one
			if(currentPlane == null)
				spawnPlane();
		}	
	}
	
	/// <summary>
	/// Speed and scale both shrink linearly with distance from the player. At 400 units the plane
	/// moves at 60% of flightSpeed and has scale 0.6; at 800 units it is at 20%.
	/// </summary>
	void Update(){
		//if no active plane, don't execute the rest of the code
		if(currentPlane == null)
			return;
		//the distance from the player to the plane
		float dist = Vector3.Distance(_player.transform.position, currentPlane.transform.position);
		//move the plane in the forward direction
		float speed = flightSpeed * (1.0f - dist/1000);
	
		//move planes (move only in the z axis)
		currentPlane.transform.Translate(Vector3.forward * speed * Time.deltaTime);
		//set the scale of the plane based on its distance
		float scaleVal = 1.0f - dist/1000;
		currentPlane.transform.localScale = new Vector3(scaleVal,scaleVal,scaleVal);
		//if the plane has passed the distance limit, destroy it
		if(dist > 800f){
			// Clearing the reference stops Update from moving the plane and lets the spawner make
			// a new one after its wait.
			Destroy(currentPlane.gameObject);
			currentPlane = null;
		}
	}
	/**
	 * Spawn a plane. The random angle from the player is the x and z dimensions;
	 * */
	void spawnPlane(){
		//Spawn the plane
		GameObject plane = Instantiate(planeToSpawn, transform.position, Quaternion.identity) as GameObject;
		//parent the plane to this object
		plane.transform.parent = transform;
		//set the plane up
		setupPlane(plane);
		//set the current plane reference
		currentPlane = plane.transform;
	}
	/**
	 * Set up the plane to fly towards the player
	 * */
	void setupPlane(GameObject plane){
		//a random position
		Vector3 pos = new Vector3((float)Random.Range(-600,600), 0f, (float)Random.Range(-600,600));
		//set the position to be randomly off centered from the player
		pos += _player.transform.position;
	//a fixed height off the ground
		pos.y = 355f;
		//set the position of the plane
		plane.transform.position = pos;
		//always face the player
		plane.transform.rotation = Quaternion.LookRotation(_player.transform.position - plane.transform.position);
		//correct the orientation
		plane.transform.localRotation = Quaternion.Euler(new Vector3(0f, plane.transform.localEulerAngles.y, 0f));
	}
}
