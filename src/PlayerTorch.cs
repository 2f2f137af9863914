using UnityEngine;
using Prinelix.Serialization.Json;

/// <summary>
/// Torch light that follows a target transform and can only be toggled once the player has acquired
/// it.
/// </summary>
public class PlayerTorch : Singleton<PlayerTorch>, ISaveable
{
	/// <summary>
	/// Larger values slow the rotation follow; at 1.25 the lerp factor is deltaTime * 8, about 0.13
	/// at 60 fps.
	/// </summary>
	const float SMOOTHING = 1.25f;
	
	[SerializeField]
	private Light _light; // The light that represents the torch.
	
	[SerializeField]
	private Transform _targetTransform; // The transform that the torch follows.
	
	[SerializeField]
	private AudioClip _torchOnAudioClip; // The torch on sound.
	
	[SerializeField]
	private AudioClip _torchOffAudioClip; // The torch off sound.
	
	private Transform _transform; // The cached transform component.
	
	private bool _hasTorch; // False if the player doesn't have the torch, true if they do. Only controlled by player progression.

	void Awake()
	{
		_transform = GetComponent<Transform>();
	}

	void Update()
	{
		if (!_hasTorch)
			return; // Don't allow toggling the torch if the player doesn't have it.
		
		// Toggle the torch on or off.
		if (CInput.GetKeyDown("Torch"))
		{
			// The sound is chosen from the state before the toggle, so turning it off plays the
			// off clip.
			Singleton<AudioManager>.Instance.PlaySound(_light.enabled ? _torchOffAudioClip : _torchOnAudioClip, 1, true);
			_light.enabled = !_light.enabled;
		}
		
		// The torch is held 0.2 units above the target; position snaps while rotation lags behind.
		_transform.position = _targetTransform.position + new Vector3(0, 0.2f, 0);
		_transform.rotation = Quaternion.Lerp(_transform.rotation, _targetTransform.rotation, Time.deltaTime * 10 / SMOOTHING);
	}
	
	public void SetTorch()
	{
		_hasTorch = true;
	}
	
	public JObject Save()
	{
		JObject data = new JObject();
		data.AddField("hasTorch", _hasTorch.Serialize());
		
		return data;
	}
	
	public void Load(JObject data)
	{
		// Unlike StatsManager.Load there is no null check here, so data must contain hasTorch.
		bool hasTorch = data.GetField("hasTorch").GetValue<bool>();
		_hasTorch = hasTorch;
	}
}
