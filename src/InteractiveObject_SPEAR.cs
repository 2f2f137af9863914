/*
 * Spear that skewers stabbable food: DamageObject tries StabObject first, which kills the food and
 * pins it to AttachingAnchor. Interact, or the collect animation in PreUse and PreUseOnObject,
 * moves the skewered _child into the inventory. Save stores _child as prefab data or a reference
 * id, and Load re-stabs it either way.
 */
using UnityEngine;
using Prinelix.Scene;
using Prinelix.Serialization;
using Prinelix.Serialization.Json;

public class InteractiveObject_SPEAR : InteractiveObject 
{
	[SerializeField] private AnimationClip _collectAnimationClip;
	
	private InteractiveObject _child;

	protected override void Interact()
	{
		// Collecting needs a skewered item and an inventory slot found for its type; FindSlot
		// returning -1 leaves the spear untouched.
		if(_child && playerInventory.FindSlot(_child.Type) != -1)
		{
			base.Interact ();
			CollectStabbed();
			IsInteractive = false;
		}
	}

	protected override Coroutine PreUse()
	{
		// With a child and a slot found, the collect animation plays and calls CollectStabbed;
		// with no slot the same animation length is only waited out, so nothing is collected.
		// PreUseOnObject below mirrors this.
		if (_child)
		{
			if (playerInventory.FindSlot(_child.Type) != -1)
				return StartCoroutine(Singleton<ArmsAnimation>.Instance.PlayUseAnimation( _collectAnimationClip, 1.0f, 0.7f, CollectStabbed ));
			else
				return StartCoroutine( WaitForAnimationLength(_collectAnimationClip.length) );
		}
		else
			return base.PreUse();
	}
	
	protected override Coroutine PreUseOnObject( InteractiveObject io )
	{
		if (_child)
		{
			if (playerInventory.FindSlot(_child.Type) != -1)
				return StartCoroutine(Singleton<ArmsAnimation>.Instance.PlayUseAnimation( _collectAnimationClip, 1.0f, 0.7f, CollectStabbed ));
			else
				return StartCoroutine( WaitForAnimationLength(_collectAnimationClip.length) );
		} 
		else
			return base.PreUseOnObject( io );
	}

	public override void DamageObject(InteractiveObject io)
	{		
		// Stabbable food is skewered instead of damaged; of everything else only a shark takes
		// base damage, so other targets are left alone.
		if (!StabObject(io) && io.Type == InteractiveObjectType.ANIMALS_SHARK)
                base.DamageObject(io);
	}

	private bool StabObject(InteractiveObject io)
	{
		InteractiveObject_FOOD food = io as InteractiveObject_FOOD;
		if (food && food.CanStab)
		{
			_child = food;

            InteractiveObject_CRAB crab = food as InteractiveObject_CRAB;
            // A crab's rigidbody is destroyed here, which is why the crab class re-adds one in
            // EnablePhysics.
            if(crab)
                BravaNia.Destroy(crab.rigidbody);
            
			food.DisablePhysics();
			food.Kill();
			food.transform.parent		= AttachingAnchor;
			food.TransformParent		= AttachingAnchor;

			food.transform.localPosition= Vector3.zero;
			food.transform.localRotation= Quaternion.identity;

			//Remove player ability to interact with it
			food.CanPickup				= false;
			food.IsStabbed				= true;

			// Marking the spear interactive lets Interact collect the skewered item.
			IsInteractive				= true;

			return true;
		}
		
		return false;
	}
	
	private void CollectStabbed()
	{
		_child.EnablePhysics();

		// Make sure he can ststill be picked up
		_child.CanStab	  = false;
		_child.CanPickup  = true;
		_child.IsStabbed  = false;

		playerInventory.PickupObject(_child);
		_child = null;
	}
	
	public override void HighlightMaterial(bool val)
	{
		base.HighlightMaterial(val);		
		if (_child)
			_child.HighlightMaterial(val);
	}

	public override JObject Save()
	{
		JObject save   = base.Save();
		
		if (_child)
		{
			// Inside the player's inventory the child is embedded as prefab data; otherwise only
			// its ReferenceId is stored, to be looked up again after loading.
			if (playerInventory.HasObject(this))
            {
				JObject childValues	= SavingUtilities.SavePrefabToJObject( _child );
                save.AddField("childData", childValues);
            }
			else
			{
				save.AddField("child", JSerializer.Serialize(_child.ReferenceId));
			}
		}
		
		return save;
	}
	
	public override void Load(JObject data)
	{
		base.Load(data);
		
		JObject childValues = data.GetField("childData");
		if (childValues)
		{
			string prefab 			   	= childValues.GetField("prefab").GetValue<string>();
			GameObject instantiated    	= Singleton<PrefabManager>.Instance.CreatePrefabFromId(prefab);

			if (instantiated)
			{
				InteractiveObject child	= instantiated.GetComponent<InteractiveObject>();
				if (SavingUtilities.Load(child, childValues))
				{
					_child				= child;

					StabObject(_child);
				}
				else
				{
					Debug.LogError("InteractiveObject_SPEAR::Load:: Error loading manually saved child. Object has now been destroyed.");
					// Destroy child as it's state will be undefined
					BravaNia.Destroy(child.gameObject);
				}
			}
			else
				Debug.LogError("InteractiveObject_SPEAR::Load:: Error creating manually saved child.");
		}
		else
		{
			JObject childRef = data.GetField("child");
			if (childRef)
			{
				string childReferenceData = childRef.GetValue<string>();

				// The reference lookup is queued on SaveManager.DeferredReferenceSetting instead
				// of running now, and StabObject re-skewers the object once found.
				SaveManager.DeferredReferenceSetting.Add( () => 
				{
					InteractiveObject child = SavingUtilities.FindObjectByReferenceIdOfType<InteractiveObject>(childReferenceData);
					if(child)
						StabObject(child);
					else
						Debug.LogError("InteractiveObject_SPEAR::Load:: Error finding child.");
				});
			}
		}
	}
}
