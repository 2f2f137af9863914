/*
 * Lights a lighter while the UseItem key is held, turning on its light and particles. When used on
 * an object with a Burning component, it passes heat to that object every frame of the hold.
 * Holding it swings the lid to -99 degrees about Z with a sound, while putting it away and ending
 * a burn play the close sound.
 */
using System;
using UnityEngine;
using System.Collections;

public class InteractiveObject_LIGHTER : InteractiveObject
{
    [SerializeField] private Transform _lid;
    [SerializeField] private ParticleSystem _particles;
    [SerializeField] private Light _light;
    [SerializeField] private AudioClip _openSound;
	[SerializeField] private AudioClip _closeSound;

	[SerializeField] private float _heatPerSecond = 1f;

    protected override void UseEvent()
	{
        StartCoroutine(Burn());
    }

    protected override void UseOnObjectEvent(InteractiveObject io)
    {
		Burning burn = io.GetComponent<Burning>();
		// Objects without Burning are ignored; the coroutine is started by name so the target can
		// be passed.
		if (burn)
			StartCoroutine("Burn", burn);
    }

	public override void Hold(bool holding)
	{
		base.Hold(holding);
		if (holding)
		{
			LeanTween.cancel(gameObject);
			_lid.localRotation = Quaternion.identity;
			LeanTween.value(gameObject, AnimateLid, 0, -99, 0.5f).setEase(LeanTweenType.easeInOutQuad);
			audioManager.PlaySound(_openSound, 1f, true);
		}
		else
		{
			audioManager.PlaySound(_closeSound, 1f, true);
		}
	}

    void AnimateLid(float rotation)
    {
        _lid.localRotation = Quaternion.Euler(rotation * new Vector3(0, 0, 1));
    }

    IEnumerator Burn(Burning burnable = null)
    {
        _light.enabled = true;
        _particles.gameObject.SetActive(true);
        audioManager.PlayComboAudio(Type, !Unmuffled);
        // The loop ends on the first frame the key is up.
        while (CInput.GetKey("UseItem"))
        {
            if (burnable)
                burnable.Burn(_heatPerSecond);
            
            yield return null;
        }
        _light.enabled = false;
        _particles.gameObject.SetActive(false);
		audioManager.PlaySound(_closeSound, 1f, true);
    }
}
