/*
 * Lights a single-use flare. The first use hides the lid, shows the particles and runs a timer
 * that counts whole seconds to 60. It then stops emission and hides the particles 5 seconds later.
 * The elapsed count is saved and loaded.
 */
using System.Collections;
using Prinelix.Serialization.Json;
using UnityEngine;

public class InteractiveObject_FLARE : InteractiveObject
{
    [SerializeField] private GameObject _flareLid;
    [SerializeField] private GameObject _particles;

	private bool used = false;
	private float _flareTimer = 0f;

	protected override void UseEvent()
    {
        // The used flag blocks relighting, and base.UseEvent runs only on that first use.
        if (!used)
		{
			used = true;
			StartFlare();
			base.UseEvent();
		}
    }

    void StartFlare()
    {
        _flareLid.SetActive(false);
        _particles.SetActive(true);

        StartCoroutine("FlareTimer");
    }

    IEnumerator FlareTimer()
    {
        while (_flareTimer < 60f)
        {
            _flareTimer++;
            yield return new WaitForSeconds(1f);
        }

        if (_flareTimer >= 60f)
        {
            _particles.GetComponent<ParticleSystem>().Stop(true);
            // The wait lets emitted particles finish before the object is hidden.
            yield return new WaitForSeconds(5f);
            _particles.SetActive(false);
        }

        yield return null;
    }

	public override JObject Save()
	{
		var dataObj = base.Save();

		dataObj.AddField("flareTimer", JSerializer.Serialize(_flareTimer));

		return dataObj;
	}

	public override void Load(JObject data)
	{
		base.Load(data);

		float _loadFlareTimer = data.GetField("flareTimer").GetValue<float>();
		_flareTimer = _loadFlareTimer;
	}
}
