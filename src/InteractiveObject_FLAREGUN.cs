/*
 * Fires flare projectiles from the camera while durability remains, spending one point per shot.
 * It swings the barrel about its local X axis between 40 and -30 degrees with LeanTween, both on
 * hold and after each shot.
 */
using UnityEngine;
using System.Collections;

public class InteractiveObject_FLAREGUN : InteractiveObject
{
    [SerializeField] private Transform _barrel;
    [SerializeField] private GameObject _flareProjectile;
    [SerializeField] private AudioClip _emptyClip;

    protected override void UseEvent()
    {
        // With no durability left, a use does nothing, not even base.UseEvent.
        if (DurabilityPoints > 0)
        {
            StartCoroutine(ShootProjectile());
            base.UseEvent();
        }
    }

    public override void Hold(bool holding)
    {
        base.Hold(holding);
        if (holding && _barrel)
        {
            // Cancels any running barrel tween before snapping to 40 degrees; the swing to -30
            // runs only if a shot remains.
            LeanTween.cancel(gameObject);
            _barrel.localRotation = Quaternion.Euler(new Vector3(40f, 0f, 0f));
            if (DurabilityPoints > 0)
            {
                LeanTween.value(gameObject, AnimateBarrel, 40f, -30f, 1f).setEase(LeanTweenType.easeInOutQuad);
            }
        }
    }

    IEnumerator ShootProjectile()
    {
        DurabilityPoints--;
        GameObject projectile = (GameObject)Instantiate(_flareProjectile, Cameras.MainTransform.position, Quaternion.identity);
        projectile.transform.position = Cameras.MainTransform.position;
        projectile.transform.rotation = Quaternion.LookRotation(Cameras.MainTransform.forward);

        // The projectile moves at 50 units per second along the camera's view.
        projectile.rigidbody.velocity = projectile.transform.forward * 50;
      
        LeanTween.value(gameObject, AnimateBarrel, -30f, 40f, 0.5f).setEase(LeanTweenType.easeInOutQuad);

		yield return new WaitForSeconds(1f);

        // After an empty last shot, the barrel stays at 40 degrees.
        if (DurabilityPoints > 0)
            LeanTween.value(gameObject, AnimateBarrel, 40f, -30f, 0.5f).setEase(LeanTweenType.easeInOutQuad);
        
    }

    void AnimateBarrel(float rotation)
    {
        _barrel.localRotation = Quaternion.Euler((rotation) * new Vector3(1f, 0f, 0f));
    }

}
