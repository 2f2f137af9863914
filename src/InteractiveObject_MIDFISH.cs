/*
 * A mid-sized fish food object. When hit, it crossfades a TakeDamage animation. When destroyed, it
 * spawns a ragdoll posed to match its current bones before running the base destroy.
 */
using UnityEngine;

/// <summary>
/// Mid sized fish subclass
/// </summary>
public class InteractiveObject_MIDFISH : InteractiveObject_FOOD
{
	[SerializeField]
	private GameObject _ragdollPrefab;

	[SerializeField]
	private Animation _animation;

	protected GameObject RagdollPrefab
	{
		get
		{
			return _ragdollPrefab;
		}
	}

	public override void Destroy()
	{
		InstantiateRagdoll();

		base.Destroy();
	}

	protected virtual void InstantiateRagdoll()
	{
		GameObject go = (GameObject)Instantiate(_ragdollPrefab, transform.position, Quaternion.identity);
		CopyTransformsRecurse(transform, go.transform);
	}

	public override void Damage(float damage)
	{
		if (_animation && _animation["TakeDamage"])
		{
			_animation.CrossFade("TakeDamage", 0.1f);
		}
		base.Damage(damage);
	}

	protected void CopyTransformsRecurse(Transform src, Transform dst)
	{
		dst.position = src.position;
		dst.rotation = src.rotation;
		// Children are matched by name against direct children of the source. A ragdoll bone with
		// no same-named source keeps its spawned pose, and so does its whole subtree.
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
