/*
 * Sits on a child trigger of a creature: a ready bait that lists the creature's species, or ALL,
 * becomes its target, and a creature whose species is in this one's Predators list makes it flee.
 * Leaving the trigger clears the target only when the leaving object is that target.
 */
using UnityEngine;

public class PiscusTrigger : MonoBehaviour
{

    private Piscus_Creature _piscus;

    void Awake()
    {
        // Requires a parent with a Piscus_Creature; every handler uses it.
        _piscus = transform.parent.GetComponent<Piscus_Creature>();
    }

    void OnTriggerEnter(Collider other)
    {
        PiscusBait newBait = other.gameObject.GetComponent<PiscusBait>();

        if (newBait && newBait.baitReady)
        {
            foreach (PiscusInspectionManager.PiscusType pType in newBait.Predetors)
            {
                if ((pType == _piscus.Species) || (pType == PiscusInspectionManager.PiscusType.ALL))
                {
                    _piscus.currentTarget = newBait;
                    break;
                }
            }

        }

        Piscus_Creature Predator = other.gameObject.GetComponent<Piscus_Creature>();
        if (Predator)
        {
            foreach (PiscusInspectionManager.PiscusType pType in _piscus.Predators)
            {
                if (pType == Predator.Species)
                {
                    _piscus.FleeFromPredator(Predator.GetComponent<Transform>());
                    break;
                }
            }

        }
    }

    void OnTriggerExit(Collider other)
    {
        if (_piscus.currentTarget == null)
        {
            return;
        }

        if (other.transform == _piscus.currentTarget.transform)
        {
            _piscus.currentTarget = null;
        }
    }
}
