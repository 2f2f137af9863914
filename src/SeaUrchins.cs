/*
 * Poisons the player: when the Player-tagged object found at start enters this trigger, a POISON
 * status effect is applied through PlayerStatistics.
 */
using UnityEngine;

public class SeaUrchins : MonoBehaviour
{
	private Transform _player;
	// Use this for initialization
	void Start ()
	{
		_player = GameObject.FindGameObjectWithTag("Player").transform;
	}
	
	public void OnTriggerEnter(Collider other){
		if(other.collider.gameObject.transform == _player ){
			Singleton<PlayerStatistics>.Instance.ApplyStatusEffect(PlayerStatistics.StatusEffect.POISON);
		}
	}
}
