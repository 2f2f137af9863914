/*
 * Passes damage to the attached Piscus_Creature. Once HealthPoints reach zero or below, it removes
 * the creature from the inspection manager's list, spawns an optional carcass posed like its body,
 * and destroys this object.
 */
using UnityEngine;

/// <summary>
/// Subclass of InteractiveObject that handles the Piscus
/// </summary>
public class InteractiveObject_PISCUS : InteractiveObject
{
	private Piscus_Creature _piscusCreature;
	[SerializeField]
	private GameObject _piscusCarcass;	// The dead piscus carcass

	protected override void Start()
	{
		base.Start();

		// A reference assigned earlier is kept; otherwise it is looked up on the same object.
		if (!_piscusCreature)
		{
			_piscusCreature = GetComponent<Piscus_Creature>();
		}
	}

	public override void Damage(float damage)
	{
		// HealthPoints is not lowered in this method, so the kill check sees only changes made
		// outside it.
		_piscusCreature.ApplyDamage(false, damage);

		if (HealthPoints <= 0)
		{
			KillPiscus();
		}
	}

	public void KillPiscus()
	{
		Singleton<PiscusInspectionManager>.Instance.piscuses.Remove(_piscusCreature);

		if (_piscusCarcass != null)
		{
			GameObject go = (GameObject)Instantiate(_piscusCarcass, transform.position, Quaternion.identity);
			CopyTransformsRecurse(transform, go.transform);
		}

		BravaNia.Destroy(this.gameObject);
	}

	private void CopyTransformsRecurse(Transform src, Transform dst)
	{
		dst.position = src.position;
		dst.rotation = src.rotation;
		foreach (Transform child in dst)
		{
			Transform curSrc = src.Find(child.name);
			if (curSrc)
			{
				CopyTransformsRecurse(curSrc, child);
			}
		}
	}
}
