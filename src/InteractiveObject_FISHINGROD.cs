/*
 * Runs a fishing rod as a cycle driven by repeated use. The first use casts a bobber and starts
 * the Fish coroutine, a use during a bite hooks the fish, a further use moves the hooked fish into
 * the player's inventory, and a use with nothing biting or hooked reels in. The coroutine and
 * UseEvent share the _fishing, _fishBiting, _fishOnLine and _caughtFish flags. BobberInWater gates
 * all bite timing, so nothing bites until it is set true.
 */
using System.Collections;
using Smooth.Slinq;
using UnityEngine;

public class InteractiveObject_FISHINGROD : InteractiveObject
{
	[SerializeField] private GameObject _bobberPrefab;

	private InteractiveObject_BOBBER _bobber;
	private bool _fishing = false;
	private bool _fishBiting = false;
	private bool _fishOnLine = false;
	private Fish _caughtFish;
	private bool _bobberInWater = false;

	public bool BobberInWater
	{
		get
		{
			return _bobberInWater;
		}
		set
		{
			_bobberInWater = value;
		}
	}

	/// <summary>
	/// Makes the bobber only once and reuses it on later casts; it gets a back reference to this
	/// rod.
	/// </summary>
	void CreateBobber()
	{
		if (!_bobber)
		{
			GameObject newBobber = (GameObject) Instantiate(_bobberPrefab, Vector3.zero, Quaternion.identity);
			_bobber = newBobber.GetComponent<InteractiveObject_BOBBER>();
			_bobber.FishingRod = this;
		}
	}

	protected override void UseEvent()
	{
		base.UseEvent();

		if (!_fishing)
		{
			_fishing = true;
			CreateBobber();
			_bobber.StartFishing();
			// Started by name so that the StopCoroutine("Fish") on reel-in can stop it.
			StartCoroutine("Fish");
		}
		else 
		{
			if (_fishBiting)
			{
				_fishOnLine = true;
				_fishBiting = false;
			}
			else
			{
				if(_fishOnLine)
				{
					// If the pickup fails, the fish stays on the line and the next use retries.
					if (playerInventory.PickupObject(_caughtFish.InteractiveObject))
					{
						_fishOnLine = false;
						_caughtFish = null;
					}
				}
				else
				{
					_fishing = false;
					_bobber.StopFishing();
					StopCoroutine("Fish");
				}
			}
		}
	}

	private IEnumerator Fish()
	{
		BobberInWater = false;
		// Keeps the thrown bobber from colliding with the player who casts it.
		Physics.IgnoreCollision(playerMovement.collider, _bobber.collider);

		_bobber.transform.position = transform.position + new Vector3(0, 1f, 0);
		// With a forward of (0,0,1), the bobber gets an instant velocity of (0,1.6,8).
		_bobber.rigidbody.AddForce((playerMovement.transform.forward + Vector3.up * 0.2f) * 8f, ForceMode.VelocityChange);
		float catchTimer = 0f;
		float caughtTimer = 0f;

		while (true)
		{
			if (BobberInWater)
			{
				if (!_fishBiting)
				{
					catchTimer += Time.deltaTime;
					if (catchTimer > 20f)
					{
                        RaycastHit rh;
                        // Only the terrain layer is hit; if the ray misses, rh keeps its default
                        // point and height is 0.
                        Physics.Raycast(_bobber.transform.position, Vector3.down, out rh, float.PositiveInfinity, 1 << Layers.TERRAIN);
                        float height = rh.point.y;
                        var fishList = Singleton<FishSystem>.Instance.ActualFish;
                        NodeGeneration.Node.BiomeType biome = Singleton<TerrainGeneration>.Instance.CurrentBiome;

                        // As the fish trap does: a random live fish of the biome whose depth band holds the
                        // sea floor under the bobber bites, and the next try waits another 20 seconds.
                        var possibleFish = fishList[biome].Slinq().Select(fishPop => fishPop.ActiveFish)
                            .SelectMany(list => list.Slinq().Where(fish => fish.MinimumHeight > height && fish.MaximumHeight < height))
                            .OrderBy(fish => UnityEngine.Random.value).FirstOrDefault();
                        if (possibleFish)
                        {
                            _caughtFish = possibleFish;
                            _fishBiting = true;
                        }
                        catchTimer = 0f;
					}
				}
				else
				{
					// A bite lasts 5 seconds of the loop; if it isn't hooked by then, it ends and
					// the catch timer runs again.
					caughtTimer += Time.deltaTime;
					if (caughtTimer > 5f)
					{
						caughtTimer = 0f;
						_fishBiting = false;
					}
				}
			}
			yield return null;
		}
	}
}
