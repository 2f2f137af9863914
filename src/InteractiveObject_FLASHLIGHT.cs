/*
 * Keeps the flashlight lit only while the UseItem key is held after a use, draining one durability
 * point per second lit. Below 30% of the original durability it flickers, and at zero it turns off
 * and can no longer be used.
 */
using System;
using UnityEngine;
using System.Collections;

public class InteractiveObject_FLASHLIGHT : InteractiveObject
{
    private Light _light;
    private float _random;

    protected override void Start()
    {
        base.Start();
        _light = GetComponentInChildren<Light>();
        _light.enabled = false;
        // A random Perlin row, so each flashlight flickers differently.
        _random = UnityEngine.Random.Range(0f, int.MaxValue);
    }

    protected override void UseEvent()
    {
		base.UseEvent();
        StartCoroutine(Light());
    }

    private IEnumerator Light()
    {   
        _light.enabled = true;

        while (CInput.GetKey("UseItem"))
        {
            DurabilityPoints -= Time.deltaTime;
            if (DurabilityPoints < OriginalDurabilityPoints * 0.3f)
            {
                // Intensity ranges from 0.1 to 1; for example, with 100 original points the
                // flicker starts below 30.
                float noise = Mathf.PerlinNoise(_random, Time.time * 6f);
                _light.intensity = Mathf.Lerp(0.1f, 1f, noise);
                if (DurabilityPoints <= 0f)
                {
                    CanUse = false;
					CanUseOnObjects = false;
                    _light.enabled = false;
                    yield break;
                }
            }

            yield return null;
        }

        _light.enabled = false;

    }
}
