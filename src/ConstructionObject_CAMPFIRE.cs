/*
 * Implements a fire that burns fuel, heats nearby objects and cooks food. Fuel items raise
 * _fuelPoints, a lighter starts the Burn coroutine, and Burn drains fuel each frame at a rate set
 * by the structure variant until it runs out. Each frame Burn also passes heat to every entry in
 * _cookables. When the spit variant is active, a cookable item can be held on its anchor, and
 * Interact returns that item to the player. Stick height tracks the remaining fuel. Fuel, the
 * burning flag and the attached item's reference are saved, and Load restarts burning.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Prinelix.Serialization.Json;
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class ConstructionObject_CAMPFIRE : ConstructionObject
{
	public List<Cooking> Cookables
	{
		get
		{
			return this._cookables;
		}
		set
		{
			this._cookables = value;
		}
	}

	protected override void Awake()
	{
		base.Awake();
		this._burningTrigger = base.GetComponentInChildren<BurningTrigger>();
		if (this._burningTrigger)
		{
			// The heat trigger stays off until Burn enables it, so an unlit fire does not burn
			// things.
			this._burningTrigger.Collider.enabled = false;
			this._burningTrigger.Heat = this._burningPerSecond;
		}
		else
		{
			Debug.LogError("InteractiveObject_CAMPFIRE::Start(): No [BurningTrigger] component could be found.");
		}
		this._audio = base.GetComponent<AudioSource>();
		this._originalDisplayName = this.DisplayName;
		this.RepositionSticks();
	}

	public override void ModifyStructure()
	{
		base.ModifyStructure();
		this.CheckModifications();
	}

	private void CheckModifications()
	{
		// The spit variant wins if both structures are active; it turns off the area heat and
		// forgets existing cookables, so only a spit-attached item cooks.
		if (this.ModifiedStructure1.activeSelf)
		{
			this._isSpit = true;
			this.Type = InteractiveObjectType.CRAFTING_FIRE_SPIT;
			this.TypeId = InteractiveObjectType.CRAFTING_FIRE_SPIT.ToString();
			this.CanUse = true;
			this.IsInteractive = true;
			this._burningTrigger.Collider.enabled = false;
			this._cookables.Clear();
			// Fuel drains at _efficiency per second: 540 points last 540 s normally, 720 s as a
			// pit (0.75) and 1080 s as a spit (0.5).
			this._efficiency = 0.5f;
		}
		else if (this.ModifiedStructure0.activeSelf)
		{
			this._isFirePit = true;
			this.Type = InteractiveObjectType.CRAFTING_FIRE_PIT;
			this.TypeId = InteractiveObjectType.CRAFTING_FIRE_PIT.ToString();
			this._efficiency = 0.75f;
		}
	}

	private void CheckAttached()
	{
		// The attachment is dropped only if the inventory accepted the item.
		if (this._attached && this.playerInventory.PickupObject(this._attached))
		{
			this._cookables.Remove(this._attached.Cooking);
			this._attached = null;
			this.DisplayName = this._originalDisplayName;
		}
	}

	protected override void Interact()
	{
		this.CheckAttached();
	}

	protected override void InteractWithObject(InteractiveObject io)
	{
		if (io.Burning && !io.Cooking)
		{
			// An unlit fire takes fuel whenever it is below max; a lit one only when the whole
			// item fits. E.g. lit at 500 with a 60-point stick: 500 < 480 fails. Unlit: 500 < 540
			// passes and 560 clamps to 540.
			if (io.Burning.FuelPoints > 0f && this._fuelPoints < this._maxFuelPoints - ((!this._isBurning) ? 0f : io.Burning.FuelPoints))
			{
				this._fuelPoints += io.Burning.FuelPoints;
				this._fuelPoints = Mathf.Clamp(this._fuelPoints, 0f, this._maxFuelPoints);
				this.playerInventory.RemoveAndDestroyObject(io);
				this.RepositionSticks();
			}
		}
		else if (this._isSpit && !this._attached && io.Cooking && io.CanAttach)
		{
			this.playerInventory.DropHoldingObject();
			this._attached = io;
			this._attached.DisablePhysics();
			// Offsets by the item's own anchor so that its anchor, not its pivot, lands on the
			// spit's anchor.
			this._attached.transform.position = this.AttachingAnchor.position - ((!this._attached.AttachingAnchor) ? Vector3.zero : this._attached.AttachingAnchor.localPosition);
			this._attached.transform.rotation = this.AttachingAnchor.rotation;
			this._cookables.Add(this._attached.Cooking);
			this.audioManager.PlaySound(this._attached.AttachSound, 1f, true);
			this.DisplayName = this._originalDisplayName + " - " + this._attached.DisplayName;
		}
		else if (io.Type == InteractiveObjectType.TOOLS_LIGHTER)
		{
			io.Interact_(null);
			// The _isBurning check keeps a second Burn coroutine from starting on an already lit
			// fire.
			if (this._fuelPoints > 0f && !this._isBurning)
			{
				this._isBurning = true;
				base.StartCoroutine(this.Burn());
			}
		}
		else
		{
			this.CheckAttached();
		}
	}

	private IEnumerator Burn()
	{
		if (!this._isSpit)
		{
			// A spit never enables area heat; it cooks only through _cookables.
			this._burningTrigger.Collider.enabled = true;
		}
		this._particles.Play(true);
		this._light.SetActive(true);
		this._audio.Play();
		while (this._isBurning)
		{
			if (this._cookables.Count > 0)
			{
				if (!this._cookingAudioSource.isPlaying)
				{
					this._cookingAudioSource.Play();
				}
				for (int i = 0; i < this._cookables.Count; i++)
				{
					// Heat is applied per frame at _burningPerSecond, without scaling by
					// deltaTime.
					this._cookables[i].Burn(this._burningPerSecond);
				}
				// Refreshes the label once the item is cooked so the shown name follows the item's
				// current DisplayName.
				if (this._attached && this._attached.Cooking.Cooked)
				{
					this.DisplayName = this._originalDisplayName + " - " + this._attached.DisplayName;
				}
			}
			else if (this._cookingAudioSource.isPlaying)
			{
				this._cookingAudioSource.Stop();
			}
			this._fuelPoints -= this._efficiency * Time.deltaTime;
			this._ash += this._efficiency * Time.deltaTime;
			// Clearing _isBurning ends the loop after this frame, and then the fire and cooking
			// sounds stop.
			if (this._fuelPoints <= 0f)
			{
				this._isBurning = false;
				this._burningTrigger.Collider.enabled = false;
				this._particles.Stop(true);
				this._light.SetActive(false);
			}
			this.RepositionSticks();
			yield return null;
		}
		this._audio.Stop();
		this._cookingAudioSource.Stop();
		yield break;
	}

	public override void Placing()
	{
		base.Placing();
		this.CanPlace = !this._colliding;
		this.playerCrafting.SetHighlightColor((!this.CanPlace) ? Color.red : this.playerCrafting.CraftingHighlightColor);
	}

	public override void Place()
	{
		base.Place();
		if (Singleton<FollowSpawn>.Instance)
		{
			Singleton<FollowSpawn>.Instance.ClearPatch(base.transform.position, 1.5f);
		}
	}

	private void RepositionSticks()
	{
		foreach (Transform transform in this._sticksTransforms)
		{
			Vector3 localPosition = transform.localPosition;
			// Offset is the empty depth divided by max/fuel. At 270 fuel: 540/270 = 2, 0.44/2 =
			// 0.22, so y = -0.22. At 0 fuel the ratio is infinite, the offset is 0 and the sticks
			// sit at -0.44; full fuel gives 0.
			localPosition.y = this._emptyFuelStickPosition + Mathf.Abs(this._emptyFuelStickPosition) / (this._maxFuelPoints / this._fuelPoints);
			localPosition.y = Mathf.Clamp(localPosition.y, this._emptyFuelStickPosition, 0f);
			transform.localPosition = localPosition;
		}
	}

	public override void EnablePhysics()
	{
		base.EnablePhysics();
		if (this.rigidbody)
		{
			// Even with physics on, the fire stays kinematic and does not move.
			this.rigidbody.isKinematic = true;
		}
	}

	public override void DisablePhysics()
	{
		base.DisablePhysics();
		base.gameObject.layer = Layers.IGNORE_TERRAIN;
		// The collider stays enabled while placing so the trigger callbacks can count overlaps.
		base.GetComponent<Collider>().enabled = true;
	}

	public override void Destroy()
	{
		if (this._attached)
		{
			// Before the fire goes, the spit item is released with physics and reparented to the
			// fire's parent so it survives.
			this._attached.EnablePhysics();
			this._attached.rigidbody.WakeUp();
			this._attached.transform.parent = base.transform.parent;
			this._attached.TransformParent = base.transform.parent;
			this._attached = null;
		}
		base.Destroy();
	}

	private void OnTriggerEnter(Collider collided)
	{
		// Counts overlapping triggers; Placing blocks placement while it is non-zero.
		this._colliding++;
	}

	private void OnTriggerExit(Collider collided)
	{
		this._colliding--;
	}

	public override JObject Save()
	{
		JObject jobject = base.Save();
		jobject.AddField("fuelPoints", JSerializer.Serialize(this._fuelPoints));
		jobject.AddField("isBurning", JSerializer.Serialize(this._isBurning));
		if (this._attached)
		{
			jobject.AddField("attached", JSerializer.Serialize(this._attached.ReferenceId));
		}
		return jobject;
	}

	public override void Load(JObject data)
	{
		base.Load(data);
		float fuelPoints = data.GetField("fuelPoints").GetValue<float>();
		this._fuelPoints = fuelPoints;
		bool isBurning = data.GetField("isBurning").GetValue<bool>();
		this._isBurning = isBurning;
		// Re-derives the type and efficiency from whichever modified structure was restored as
		// active.
		this.CheckModifications();
		this.RepositionSticks();
		JObject field = data.GetField("attached");
		if (field)
		{
			string attachedData = field.GetValue<string>();
			SaveManager.DeferredReferenceSetting.Add(delegate()
			{
				InteractiveObject interactiveObject = SavingUtilities.FindObjectByReferenceIdOfType<InteractiveObject>(attachedData);
				if (interactiveObject)
				{
					this._attached = interactiveObject;
					this._attached.DisablePhysics();
					// The item joins _cookables only if it has a Cooking component.
					if (this._attached.Cooking)
					{
						this._cookables.Add(this._attached.Cooking);
					}
				}
				else
				{
					Debug.LogError("ConstructionObject_CAMPFIRE::Load:: Error finding attached.");
				}
			});
		}
		// A saved lit fire is relit only when it still has fuel.
		if (this._fuelPoints > 0f && this._isBurning)
		{
			base.StartCoroutine(this.Burn());
		}
	}

	[SerializeField]
	private Transform[] _sticksTransforms;

	[SerializeField]
	private ParticleSystem _particles;

	[SerializeField]
	private GameObject _light;

	[SerializeField]
	private AudioSource _cookingAudioSource;

	/// <summary>
	/// Cooking components that receive heat each Burn frame; spit attachment adds to it,
	/// CheckAttached removes from it.
	/// </summary>
	private List<Cooking> _cookables = new List<Cooking>(3);

	/// <summary>
	/// Local y of the sticks when fuel is empty; 0 is their full height.
	/// </summary>
	private float _emptyFuelStickPosition = -0.44f;

	private float _burningPerSecond = 1f;

	private float _fuelPoints = 540f;

	private float _maxFuelPoints = 540f;

	private float _efficiency = 1f;

	private BurningTrigger _burningTrigger;

	private InteractiveObject _attached;

	private AudioSource _audio;

	/// <summary>
	/// Grows at the same rate fuel drains.
	/// </summary>
	private float _ash;

	private bool _isBurning;

	private bool _isFirePit;

	private bool _isSpit;

	private Condition _colliding = default(Condition);

	private string _originalDisplayName;
}
