/*
 * Gives a sea turtle a random display name unless it is being loaded, and carries that name over
 * to its ragdoll.
 */
using UnityEngine;

public class InteractiveObject_GREEN_SEA_TURTLE : InteractiveObject_MIDFISH
{
	protected override void Awake()
	{
		if (!SaveManager.IsLoading)
		{
			var names = new string[] {"Leonardus Chelonia", "Donatellus Chelonia", "Raphaelus Chelonia", "Michelangelus Chelonia"};
			DisplayName = names[Random.Range(0, names.Length)];
		}
		base.Awake();
	}

	protected override void InstantiateRagdoll()
	{
		GameObject ragdollObj = (GameObject)Instantiate(RagdollPrefab, transform.position, Quaternion.identity);
		InteractiveObject ragdoll = ragdollObj.GetComponent<InteractiveObject>();
		if (ragdoll)
		{
			ragdoll.DisplayName = DisplayName;
		}
		// The ragdoll spawns unrotated at the turtle's position before transforms are copied over.
		CopyTransformsRecurse(transform, ragdollObj.transform);
	}
}
