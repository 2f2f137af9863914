/*
 * Keeps the list of creatures and sends every one whose species is listed, or all of them when ALL
 * is listed, to inspect a spot near a given position.
 */
using UnityEngine;
using System.Collections.Generic;

public class PiscusInspectionManager : Singleton<PiscusInspectionManager>
{
    public List<Piscus_Creature> piscuses = new List<Piscus_Creature>();
    public enum PiscusType
    {
        ALL,
        SHARK_TIGER,
        SHARK_WHITE,
        SHARK_REEF,
        MARLIN
    }

    public void TriggerPiscus(Vector3 _position, PiscusType[] pType)
    {
        // Integer Random.Range excludes the upper bound, so each horizontal offset is a whole
        // number from -5 to 4.
        int offset = 5;
        piscuses.RemoveAll(item => item == null);

        foreach (Piscus_Creature piscus in piscuses)
        {
            if (piscus != null)
            {
                // Each matching entry calls InspectArea with its own random point, so a creature
                // matched by two entries is sent twice.
                foreach(PiscusType pTypePiscus in pType)
                {
                    if (pTypePiscus == PiscusType.ALL || pTypePiscus == piscus.Species)
                    {
                        // The y offset is zero, so the target height matches the bait's height.
                        Vector3 newPosition = _position + new Vector3(Random.Range(-offset, offset), 0f, Random.Range(-offset, offset));
                        piscus.InspectArea(newPosition);
                    }
                }
                               
            }
        }
    }
}
