/*
 * Keeps a lantern's light, particles and emission in step with night and day. It is lit at night
 * from Start and at each SunsetEvent, and toggled by hand on interact or use.
 */
using UnityEngine;

public class InteractiveObject_LANTERN : InteractiveObject
{
	[SerializeField] private Light _light;
	[SerializeField] private GameObject _particles;

    protected override void Start()
    {
		base.Start();

		if (!_light)
            _light = GetComponentInChildren<Light>();

		if (Singleton<Atmosphere>.Instance)
		{
			_light.enabled = !Singleton<Atmosphere>.Instance.DayTime; 
			_particles.SetActive(!Singleton<Atmosphere>.Instance.DayTime);
			SetEmission();

			// Unsubscribed in Destroy, so the Atmosphere singleton does not keep calling a
			// destroyed lantern.
			Singleton<Atmosphere>.Instance.SunsetEvent += TriggerLight;
		}
    }

	public override void Destroy()
	{
		if (Singleton<Atmosphere>.Instance)
		{
			Singleton<Atmosphere>.Instance.SunsetEvent -= TriggerLight;
		}
		base.Destroy();
	}
	
    protected override void Interact()
	{
		base.Interact();
		TriggerLight(true);
	}

    protected override void UseEvent()
    {
		base.UseEvent();
		TriggerLight(true);   
    }

    private void TriggerLight()
	{
		TriggerLight(false);
	}

	private void TriggerLight(bool manual)
	{
		if (manual)
		{
			_light.enabled = !_light.enabled;
			// By hand the light flips, but the particles are forced off in daytime and flip only
			// at night.
			_particles.SetActive(Singleton<Atmosphere>.Instance != null && Singleton<Atmosphere>.Instance.DayTime ? false : !_particles.activeSelf);
		}
		else
		{
			// Only reached from SunsetEvent, which is subscribed only when Atmosphere exists.
			_light.enabled = !Singleton<Atmosphere>.Instance.DayTime;
			_particles.SetActive(!Singleton<Atmosphere>.Instance.DayTime);
		}
		SetEmission();
	}

	private void SetEmission()
	{
		for (int i = 0; i < renderers.Length; i++)
			renderers[i].sharedMaterial.SetFloat("_Multiplier", _light.enabled ? 10 : 0);
	}

	public override void HighlightMaterial(bool val)
	{
		base.HighlightMaterial(val);
		SetEmission();
	}
}
