using UnityEngine;

public class ParticlePoolDestroy : MonoBehaviour
{
    private ParticleSystem _ps;
    [SerializeField]
    private bool _pool = false;
    // Use this for initialization
    void Start()
    {
        _ps = GetComponent<ParticleSystem>();
    }

    // Update is called once per frame
    void Update()
    {
        // Only pooled effects are handled here, so the Destroy branch below is never reached while
        // this check stays.
        if (_ps != null && _pool == true)
        {
            if (_ps.IsAlive() == false)
            {
                if (_pool)
                {
                    // Once every particle has died the object goes back to the pool instead of
                    // being destroyed.
                    ParticleManager.DestroyParticle(gameObject);
                }
                else
                {
                    Destroy(gameObject);
                }
            }
        }
    }
}
