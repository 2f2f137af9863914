/*
 * Stops emission while the object is more than 0.2 units above the ocean's water height and
 * restores the rate read at Start once it is back down; only live systems are updated.
 */
using UnityEngine;

public class ParticleWaterEmitter : MonoBehaviour
{

    private ParticleSystem _ps;
    private float _originalEmiss;
    // Use this for initialization
    void Start()
    {
        _ps = GetComponent<ParticleSystem>();
        _originalEmiss = _ps.emissionRate;
    }

    // Update is called once per frame
    void Update()
    {
        if (_ps.IsAlive())
        {
            if (transform.position.y > Singleton<Ocean>.Instance.WaterHeight + .2f)
            {
                _ps.emissionRate = 0;
            }
            else
            {
                _ps.emissionRate = _originalEmiss;
            }           
        }
    }
}
