/*
 * Plays player sound effects through the AudioSource on this GameObject, one clip at a time. Start
 * must run before any Play call, since it fetches that source.
 */
using UnityEngine;

public class PlayerAudioManager : Singleton<PlayerAudioManager>
{
	private PlayerStatistics 	_playerstats					= null;
	private PlayerMovement		_playermovement					= null;
	private AudioSource			_audioSrc						= null;
	public  AudioSource 		sourceDrowning					= null;
	public  AudioSource			sourceRunning					= null;
	public  AudioSource			sourceHeartBeat					= null;
	public  AudioClip[]			jump							= null;
	public  AudioClip[]			land							= null;
	public  AudioClip[]			coughingClip					= null;
	public  AudioClip 			brokenWrist						= null;
	public  AudioClip[] 		vomit							= null;
	public  AudioClip[]			AirGasp_Quick					= null;
	public  AudioClip[]			AirGasp_Light					= null;
	public  AudioClip[]			AirGasp_Med						= null;
	public  AudioClip[]			AirGasp_Heavy					= null;
	public  AudioClip[]			takeDamage						= null;
	public  AudioClip[]			takeDamageUnderwater			= null;
	public  AudioClip			sharkAttack						= null;
	public  AudioClip[]			Loot_Reward						= null;
	
	void Start()
	{
		_playerstats				= Singleton<PlayerStatistics>.Instance;
		_playermovement				= Singleton<PlayerMovement>.Instance;
		_audioSrc        			= this.GetComponent<AudioSource>();
	}
	
	public void PlaySound(AudioClip sound) {
		if(sound == null) {
			return;
		}
		// Stopping first cuts off whatever is playing, so the new one-shot replaces it instead of
		// overlapping it.
		StopAudio();
		_audioSrc.PlayOneShot(sound);
	}
	
	public void PlaySoundRange(AudioClip[] sounds) {
		if(sounds.Length == 0) {
			return;
		}
		StopAudio();
		// The int overload of Random.Range excludes its upper bound, so each clip from index 0 to
		// Length - 1 is equally likely.
		_audioSrc.PlayOneShot(sounds[Random.Range(0,sounds.Length)]);
	}
	
	public void StopAudio()
	{
		_audioSrc.Stop();
	}
}
