/*
 * Switches the attached Light on and off forever, two seconds lit and two seconds dark, through a
 * coroutine started in Start.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(Light))]
public class BlinkingLight : MonoBehaviour
{
    private Light _light;
    
	private void Start()
    {
        _light = GetComponent<Light>();
        StartCoroutine(BlinkLight());
    }

    private IEnumerator BlinkLight()
    {
        while(true)
        {
            _light.enabled = true;
            yield return new WaitForSeconds(2);
            _light.enabled = false;
            yield return new WaitForSeconds(2);
        }
    }
}
