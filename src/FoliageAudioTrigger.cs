/*
 * Plays a looping rustle clip while a Player-tagged object is inside this trigger, and sets that
 * object's PlayerMovement.touchingBush for the same span. PlayAudio, started on entry, raises the
 * volume while the player's rigidbody moves at 0.2 or faster and lowers it when slower; after exit
 * it fades out, then stops the source.
 */
using UnityEngine;
using System.Collections;

public class FoliageAudioTrigger : MonoBehaviour {	

	[SerializeField]
	private AudioClip _bushRustle;
	private AudioSource _audioSource;
	
	private bool _collided =false;
	
	private GameObject _colldedObject;
	// Use this for initialization
	void Start () {
		
		_audioSource = this.gameObject.AddComponent<AudioSource>();
		_audioSource.clip = _bushRustle;
		_audioSource.loop = true;
		// Starting silent lets the coroutine fade the rustle in.
		_audioSource.volume = 0.0f;
		
	}
	
	public void OnTriggerEnter(Collider other){
		if(other.gameObject.tag == "Player"){
			
			_colldedObject = other.gameObject;		
			_collided =true;
			other.gameObject.GetComponent<PlayerMovement>().touchingBush = true;
			StartCoroutine("PlayAudio");
		}
	}
	
	public void OnTriggerExit(Collider other){
		if(other.gameObject.tag == "Player"){
			_collided = false;
			other.gameObject.GetComponent<PlayerMovement>().touchingBush = false;
		}
	}
	
	IEnumerator PlayAudio(){
		_audioSource.Play();
		while(true){
			if(_collided){
				// Play audio
				if(_colldedObject.GetComponent<Rigidbody>()){
					if(_colldedObject.GetComponent<Rigidbody>().velocity.magnitude <0.2f){
						if(_audioSource.volume >0){
							_audioSource.volume -=0.1f * Time.deltaTime;
						}
						yield return null;
						
					}
					else if(_audioSource.volume <1.0f){
						// At 0.25 per second, silence reaches full volume in about 4 seconds; the
						// 0.1 per second fades take about 10.
						_audioSource.volume +=0.25f*Time.deltaTime;
					}
					
					
				}
			}
			
			else{
				// Stop audio
				if(_audioSource.volume >0.01f){
					_audioSource.volume -=0.1f * Time.deltaTime;
				}
				else{
					_audioSource.Stop();
					StopCoroutine("PlayAudio");
				}
			}
			yield return null;
		}
	}
}
