/*
 * Holds effect prefabs for other scripts and offers static helpers that take an effect from the
 * object pool and restart it, or stop it, hide it and return it to the pool.
 */
using UnityEngine;

public class ParticleManager : Singleton<ParticleManager>
{

    //Instances of the particles we may need to trigger
    public GameObject waterSplash_Small;
    public GameObject waterSplash_Medium;
    public GameObject waterSplash_Large;
    public GameObject dustPoof;
    public GameObject bloodHit;
    public GameObject underwaterBloodHit;
    public GameObject waterBubbles;
    public GameObject woodChips;
    public GameObject bubbleBurst;
    public GameObject piscusAttackBlood;
    public GameObject playerBubbles;
    public GameObject PARTICLE_COOKING_SMOKE;


    public static GameObject CreateParticle(GameObject particle, Vector3 position, Vector3 rotation = default(Vector3))
    {
        if (particle == null)
        {
            return null;
        }

        // Euler angles in degrees; the default zero vector gives no rotation.
        GameObject newParticle = ObjectPoolManager.CreatePooled(particle, position, Quaternion.Euler(rotation));

        //start the BS particle
        ParticleSystem bsParticle = newParticle.GetComponent<ParticleSystem>();
        if (bsParticle)
        {
            bsParticle.renderer.enabled = true;
            // A pooled instance may still hold particles from its last use, so its time and
            // contents are reset before Play.
            bsParticle.time = 0;
            bsParticle.Clear();
            bsParticle.Play();
        }
        return newParticle;
    }

    public static void DestroyParticle(GameObject particle)
    {
        if (particle == null)
        {
            return;
        }

        //start the BS particle
        ParticleSystem bsParticle = particle.GetComponent<ParticleSystem>();
        if (bsParticle)
        {
            bsParticle.Stop();
            bsParticle.time = 0;
            bsParticle.Clear();
            // The renderer stays hidden while the object waits in the pool; CreateParticle turns
            // it back on.
            bsParticle.renderer.enabled = false;
        }

        ObjectPoolManager.DestroyPooled(particle);
    }
}
