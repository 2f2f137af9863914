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
        // Pooled effects go back to the pool and the others are destroyed once no particle is left.
        if (_ps != null)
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
