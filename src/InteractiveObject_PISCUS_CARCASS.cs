/*
 * Spawns a blood particle on every hit, and once health reaches zero spawns meat chunks and
 * destroys itself.
 */
using UnityEngine;

/// <summary>
/// A piscus carcass that is damagable
/// </summary>
public class InteractiveObject_PISCUS_CARCASS : InteractiveObject
{
	[SerializeField]
	private GameObject[] meatChunks;
	[SerializeField]
	private Transform[] _chunkPositions;

	public override void Damage(float damage)
	{
		HealthPoints -= damage;
		ParticleManager.CreateParticle(ParticleManager.Instance.bloodHit, transform.position, Vector3.zero);

		if (HealthPoints <= 0)
		{
			SpawnChunks();
		}
	}

	private void SpawnChunks()
	{
		if (meatChunks[0] != null)
		{
			// Pairs meatChunks[i] with _chunkPositions[i], so meatChunks needs at least as many
			// entries as there are positions. Only the first entry is checked for null.
			for (int i = 0; i < _chunkPositions.Length; i++)
			{
				Instantiate(meatChunks[i], _chunkPositions[i].position, Quaternion.identity);
			}
		}

		base.Destroy();
	}
}
