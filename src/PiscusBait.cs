/*
 * Marks an object as bait for the listed creature types: AttractPiscusPing sends its position to
 * the inspection manager, and attack handling adds particles and may destroy the bait.
 */
using UnityEngine;

public class PiscusBait : MonoBehaviour
{
    public bool beingPursude;
    public PiscusInspectionManager.PiscusType[] Predetors;
    public bool baitReady;
    public bool destroyAfterAttack = true;
    public GameObject attackedParticles;
    private GameObject spawnedObject;

    public void Start()
    {
        // The player acts as bait that is always ready and is never destroyed by an attack.
        if (this.gameObject.tag == "Player")
        {
            destroyAfterAttack = false;
            baitReady = true;
        }
    }

    public void AttractPiscusPing()
    {
        Singleton<PiscusInspectionManager>.Instance.TriggerPiscus(transform.position, Predetors);
    }

    public void BaitAttacked()
    {
        if (attackedParticles)
        {
            spawnedObject = Instantiate(attackedParticles, transform.position, Quaternion.identity) as GameObject;
            // Parented so the effect follows the bait.
            spawnedObject.transform.parent = transform;
        }
    }

    public void BaitDestroy()
    {
        if (destroyAfterAttack)
        {
            Destroy(this.gameObject);
        }
    }
}
