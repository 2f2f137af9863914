/*
 * Turns a placed trap into a bait-driven catcher. Feeding it food parents the bait, and while the
 * trap sits in water it polls once per second. Once the catch time passes undisturbed, it picks a
 * random active fish for the biome and the trap's height, kills it, and holds it at the bait spot
 * until the player interacts. SetTrap, InWater and CatchFish start and stop the same "PollTrap"
 * repeat, and _trapSet decides whether entering water resumes it. Save and Load keep the timers
 * and the bait and fish references.
 */
using System;
using Prinelix.Serialization.Json;
using Smooth.Slinq;
using UnityEngine;

public class InteractiveObject_FISHTRAP : ConstructionObject
{
	/// <summary>
	/// Both bounds are 5, so every catch time is 5 seconds.
	/// </summary>
	private float minCatchTime = 5f;
	private float maxCatchTime = 5f;

	[SerializeField] private Transform _foodPlacementPos;

	private InteractiveObject _currentBait;
	private InteractiveObject_FISH _caughtFish;
	private float _pollingInterval = 1f;
	private float _catchingTimer;
	private float _timeToCatch;
	private bool _trapSet = false;
	private string _originalDisplayName;

	protected override void Awake()
	{
		base.Awake();

		_originalDisplayName = DisplayName;
	}

	protected override void Interact()
	{
		CheckTrap();
	}

	protected override void InteractWithObject(InteractiveObject io)
	{
		// A trap holding a catch hands it over first, and the held item is then not used as bait;
		// only food items are accepted as bait.
		if (!CheckTrap())
		{
			if (io is InteractiveObject_FOOD)
			{
				_currentBait = io;
				playerInventory.DropHoldingObject();
				SetTrap(io);
			}
		}
	}

	bool CheckTrap()
	{
		// Re-enables physics, pickup and drag on the held fish before giving it to the player;
		// true means the trap was emptied.
		if (_caughtFish)
		{
			_caughtFish.EnablePhysics();
			_caughtFish.CanPickup = true;
			_caughtFish.CanDrag = true;
			playerInventory.PickupObject(_caughtFish);
			_caughtFish = null;
			DisplayName = _originalDisplayName;
			return true;
		}
		return false;
	}

	void SetTrap(InteractiveObject io)
	{
		_currentBait = io;
		ResetTimer();
		ParentBait();
		// Out of water, polling waits for InWater(true), which starts it because _trapSet is true.
		if (IsInWater)
			InvokeRepeating("PollTrap", 0, _pollingInterval);

		_trapSet = true;
	}

	void ResetTimer()
	{
		_catchingTimer = 0f;
		_timeToCatch = UnityEngine.Random.Range(minCatchTime, maxCatchTime);
	}

	void ParentBait()
	{
		_currentBait.DisablePhysics();
		_currentBait.transform.position = _foodPlacementPos.position;
		_currentBait.transform.parent = _foodPlacementPos;
		_currentBait.TransformParent = _foodPlacementPos;
	}

	void PollTrap()
	{
		// Being dragged or moving faster than 0.3 restarts the count.
		if (IsDragging || rigidbody.velocity.magnitude > 0.3f)
		{
			_catchingTimer = 0f;
			return;
		}
		// The check runs before the increment, so with a 5 second target the polls see 0 to 5 and
		// the catch comes on the seventh poll, about 6 seconds after setting.
		if (_catchingTimer > _timeToCatch)
			TrapCaught();

		_catchingTimer += _pollingInterval;
	}

	void TrapCaught()
	{
        float height = transform.position.y;
        var actualFish = Singleton<FishSystem>.Instance.ActualFish;
        NodeGeneration.Node.BiomeType biome = Singleton<TerrainGeneration>.Instance.CurrentBiome;

        var possibleFish = actualFish[biome]
                                                .Slinq()
                                                .Select(fishPop => fishPop.ActiveFish)
                                                .SelectMany(fishList => fishList.Slinq().Where(fish => fish.MinimumHeight > height && fish.MaximumHeight < height))
                                                .OrderBy(fish => UnityEngine.Random.value).FirstOrDefault();

		if (possibleFish)
		{
			InteractiveObject_FISH fish = possibleFish.InteractiveObject as InteractiveObject_FISH;
			CatchFish(fish);
			// Bait is used up only on a catch; an empty roll keeps it and draws a new catch time.
			BravaNia.Destroy(_currentBait.gameObject);
		}
		else
		{
			ResetTimer();
		}
	}

	void CatchFish(InteractiveObject_FISH fish)
	{
		_caughtFish = fish;
		_caughtFish.SetRenderer(true);
		_caughtFish.DisablePhysics();
		_caughtFish.Kill();
		_caughtFish.transform.parent = _foodPlacementPos;
		_caughtFish.TransformParent = _foodPlacementPos;
		_caughtFish.transform.localPosition = Vector3.zero;
		_caughtFish.transform.localRotation = Quaternion.identity;
		DisplayName = _originalDisplayName + " - " + _caughtFish.DisplayName;
		// Clearing _trapSet keeps InWater from restarting polling while a fish is held.
		_trapSet = false;
		ResetTimer();
		CancelInvoke("PollTrap");
	}

	public override void InWater(bool inWater)
	{
		base.InWater(inWater);
		if (inWater)
		{
			if (_trapSet)
			{
				_catchingTimer = 0f;
				InvokeRepeating("PollTrap", 0, _pollingInterval);
			}
		}
		else if (_trapSet)
		{
			_catchingTimer = 0f;
			CancelInvoke("PollTrap");
		}
	}

	public override JObject Save()
	{
		var dataObj = base.Save();

		dataObj.AddField("timeToCatch", JSerializer.Serialize(_timeToCatch));
		dataObj.AddField("catchingTimer", JSerializer.Serialize(_catchingTimer));

		if (_currentBait)
			dataObj.AddField("currentBait", JSerializer.Serialize(_currentBait.ReferenceId));

		if (_caughtFish)
			dataObj.AddField("caughtFish", JSerializer.Serialize(_caughtFish.ReferenceId));

		return dataObj;
	}

	public override void Load(JObject data)
	{
		base.Load(data);

		float _loadTimeToCatch = data.GetField("timeToCatch").GetValue<float>();
		_timeToCatch = _loadTimeToCatch;

		float _loadCatchingTimer = data.GetField("catchingTimer").GetValue<float>();
		_catchingTimer = _loadCatchingTimer;

		JObject currentBaitData = data.GetField("currentBait");
		if (currentBaitData)
		{
			string currentBait = currentBaitData.GetValue<string>();
			// Lookups by reference id are queued rather than run here, and a missing object leaves
			// the trap empty.
			SaveManager.DeferredReferenceSetting.Add(() =>
			{
				InteractiveObject io = SavingUtilities.FindObjectByReferenceIdOfType<InteractiveObject>(currentBait);
				if (io)
				{
					SetTrap(io);
				}
			});
		}

		JObject caughtFishData = data.GetField("caughtFish");
		if (caughtFishData)
		{
			string caughtFish = caughtFishData.GetValue<string>();
			SaveManager.DeferredReferenceSetting.Add(() =>
			{
				InteractiveObject_FISH fish = SavingUtilities.FindObjectByReferenceIdOfType<InteractiveObject_FISH>(caughtFish);
				if (fish)
				{
					CatchFish(fish);
				}
			});
		}
	}
}
