/*
 * Lighter used in the private jet tutorial. Holding it sets the tutorial's drinkLit flag to the
 * held state; using it plays its sound and shows particles while UseItem is held, without calling
 * base.UseEvent, and using it on a cocktail calls that cocktail's Light.
 */
using UnityEngine;
using System.Collections;

public class InteractiveObject_TUTORIALLIGHTER : InteractiveObject
{
    public override void Hold(bool val)
    {
        base.Hold(val);

        Singleton<PrivateJetTutorial>.Instance.drinkLit = val;
    }

    protected override void UseEvent()
    {
        StartCoroutine(Light());
    }

    protected override void UseOnObjectEvent(InteractiveObject io)
    {
        InteractiveObject_COCKTAIL totalBasil = io.GetComponent<InteractiveObject_COCKTAIL>();
        if (totalBasil)
            totalBasil.Light();
    }

    private IEnumerator Light()
    {
        audioManager.PlayComboAudio(Type, !Unmuffled);
        _particles.SetActive(true);

        while (CInput.GetKey("UseItem"))
            yield return null;

        _particles.SetActive(false);
        audioManager.PlaySound(_closeSound, 1.0f);
    }

    [SerializeField] private GameObject _particles;
    [SerializeField] private AudioClip  _closeSound;
}
