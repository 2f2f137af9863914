/*
 * Keeps a pooled population of fish around the main camera and fills it according to the biome the
 * player is in. When terrain generation finishes, CreateFishPopulation loads the inspector biome
 * lists into _actualFish and pre-creates disabled fish per species. It then fills the current
 * biome up to each species' maximum and records species lookups and prefabs for every biome. After
 * that it subscribes to biome changes and starts a periodic top-up. On a biome change, UpdateBiome
 * runs before CheckAndCreateFishPopulation, so previous and current biome are shifted before fish
 * move from the old biome's lists or come from the pool.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using Node = NodeGeneration.Node;
using Smooth.Slinq;

public class FishSystem : Singleton<FishSystem>
{
	public enum FishSpecies { ARCHER, SARDINE, PILCHARD, COD, DISUCS, CLOWN_TRIGGERFISH, BASS, ROCKFISH, ANGELFISH, CICHLID, TANG, GRUNT, UNICORNFISH, SUNFISH, BUTTERFLYFISH, FRONTOSA, JELLYFISH, LIONFISH };

	[System.Serializable]
	public class BiomePopulation
	{
		public string Name;
		public Node.BiomeType Biome;
		public List<FishPopulation> FishSpecies;
	}

	[System.Serializable]
	public class FishPopulation
	{
		public Fish FishComponent;
		public int MaxPopulation;
		public List<Fish> ActiveFish;
	}

	[SerializeField]
	int _width;

	[SerializeField]
	LayerMask _fishCollisionDetectionLayerMask;

	// Pooling
	[SerializeField]
	Transform _pooledParent;

	[SerializeField]
	bool _allowPoolGrowth;

	[SerializeField]
	List<BiomePopulation> _biomePopulations;
	List<FishPopulation> _validSpecies;

	/// <summary>
	/// Maps biome to species to population settings. CheckForRespawn and the biome-change transfer
	/// read it to tell which species a biome holds.
	/// </summary>
	Dictionary<Node.BiomeType, Dictionary<FishSpecies, FishPopulation>> _biomesSpeciesLookup = new Dictionary<Node.BiomeType, Dictionary<FishSpecies, FishPopulation>>();
	Dictionary<Node.BiomeType, List<FishPopulation>> _actualFish = new Dictionary<Node.BiomeType, List<FishPopulation>>();
	/// <summary>
	/// One stack of disabled fish per species, parented under _pooledParent until PopFish hands
	/// them out.
	/// </summary>
	Dictionary<FishSpecies, Stack<Fish>> _fishPool = new Dictionary<FishSpecies, Stack<Fish>>();

	/// <summary>
	/// Prefab per species, used by PopFish to grow a pool once it runs empty.
	/// </summary>
	Dictionary<FishSpecies, GameObject> _speciesPrefabs = new Dictionary<FishSpecies, GameObject>();

	[SerializeField]
	float _populationCheckInterval = 1f;

	Transform _mainCameraTransform;
	Transform _transform;

	Node.BiomeType _previousBiome;
	Node.BiomeType _currentBiome;

	public Dictionary<Node.BiomeType, Dictionary<FishSpecies, FishPopulation>> BiomesSpeciesLookup
	{
		get
		{
			return _biomesSpeciesLookup;
		}
	}

	public Dictionary<Node.BiomeType, List<FishPopulation>> ActualFish
	{
		get
		{
			return _actualFish;
		}
	}

	/// <summary>
	/// The whole population setup is driven by the TerrainGenerated event, so with no
	/// TerrainGeneration instance no fish are ever created.
	/// </summary>
	void Awake()
	{
		if (TerrainGeneration.Instance)
		{
			TerrainGeneration.Instance.TerrainGenerated += CreateFishPopulation;
		}
	}

	void Start()
	{
		_transform = GetComponent<Transform>();

		_mainCameraTransform = Cameras.Main.GetComponent<Transform>();
	}

	void OnDestroy()
	{
		if (TerrainGeneration.Instance)
		{
			TerrainGeneration.Instance.BiomeChanged -= UpdateBiome;
			TerrainGeneration.Instance.BiomeChanged -= CheckAndCreateFishPopulation;

			TerrainGeneration.Instance.TerrainGenerated -= CreateFishPopulation;
		}
	}

	void Update()
	{
		Vector3 mainCameraPosition = _mainCameraTransform.position;

		// Clamps the height so the fish centre stays at or below the water surface, e.g. camera y
		// 12 with water height 10 gives y 10.
		mainCameraPosition.y = Mathf.Min(Ocean.Instance.WaterHeight, mainCameraPosition.y);

		_transform.position = mainCameraPosition;
	}

	void DeserializeBiomePopulations()
	{
		foreach (var biomePopulation in _biomePopulations)
		{
			// Add throws on a repeated biome key, so each biome may appear once in
			// _biomePopulations. The lists are stored by reference, so ActiveFish changes also
			// show in the serialized settings.
			_actualFish.Add(biomePopulation.Biome, biomePopulation.FishSpecies);
		}
	}

	void CreatePool()
	{
		// Flattens every biome's species settings, groups them by species and keeps the entry with
		// the largest MaxPopulation. For example, COD with a maximum of 5 in one biome and 8 in
		// another gives 8 pooled fish built from the prefab of the biome with 8.
		_actualFish.Slinq()
			.Select(biome => biome.Value)
			.SelectMany(fishPop => fishPop.Slinq().Select(fish => new { Species = fish.FishComponent.Species, Prefab = fish.FishComponent.gameObject, Count = fish.MaxPopulation }))
			.GroupBy(fishSettings => fishSettings.Species)
			.Select(fishSettings => fishSettings.values.OrderByDescending(poo => poo.Count).First())
			.ForEach(fishSettings =>
			{
				Stack<Fish> pool = new Stack<Fish>();

				for (int i = 0; i < fishSettings.Count; i++)
				{
					Fish fish = CreateFishFromPrefab(fishSettings.Prefab);

					fish.gameObject.SetActive(false);

					fish.Transform.parent = _pooledParent;

					pool.Push(fish);
				}

				// Add throws if a species already has a pool, so the pool can only be built once.
				_fishPool.Add(fishSettings.Species, pool);
			});
	}

	/// <summary>
	/// Only deactivates the fish and stacks it; removing it from its ActiveFish list is the
	/// caller's job. The species must already have a pool, or the indexer throws
	/// KeyNotFoundException.
	/// </summary>
	public void PoolFish(Fish fish)
	{
		fish.gameObject.SetActive(false);

		fish.Transform.parent = _pooledParent;

		_fishPool[fish.Species].Push(fish);
	}

	/// <summary>
	/// Reuses a pooled fish when one is available. Otherwise it builds a new one only if growth is
	/// allowed and a prefab is known, and it returns null in every other case.
	/// </summary>
	public Fish PopFish(FishSpecies species)
	{
		if (_fishPool[species].Count > 0)
		{
			var fish = _fishPool[species].Pop();

			fish.gameObject.SetActive(true);

			fish.Transform.parent = _transform;

			return fish;
		}
		else
		{
			if (_allowPoolGrowth)
			{
				if (_speciesPrefabs.ContainsKey(species))
				{
					return CreateFishFromPrefab(_speciesPrefabs[species]);
				}
			}
		}

		return null;
	}

	public void CreateFish()
	{
	}

	Fish CreateFishFromPrefab(GameObject prefab)
	{
		// New fish start at the world origin, parented under this object, which follows the
		// camera.
		GameObject go = (GameObject)Instantiate(prefab, Vector3.zero, Quaternion.identity);

		go.GetComponent<Transform>().parent = _transform;

		go.layer = Layers.INTERACTIVE_ANIMALS;

		var fish = go.GetComponent<Fish>();

		fish.Width = _width;
		fish.Layermask = _fishCollisionDetectionLayerMask;

		return fish;
	}

	public void CreateFishPopulation()
	{
		// Sets _currentBiome before the lists below are read by it.
		UpdateBiome();

		DeserializeBiomePopulations();
		CreatePool();

		if (!_biomesSpeciesLookup.ContainsKey(_currentBiome))
		{
			_biomesSpeciesLookup.Add(_currentBiome, new Dictionary<FishSpecies, FishPopulation>());
		}

		// The current biome must have an entry in _biomePopulations, or this lookup throws
		// KeyNotFoundException.
		foreach(var populationSetting in _actualFish[_currentBiome])
		{
			// The number fish to spawn or retrieve from pool will be determined
			// by maximum population allowed for that species
			for (int i = 0; i < populationSetting.MaxPopulation; i++)
			{
				var component = PopFish(populationSetting.FishComponent.Species);
				component.Population = populationSetting.ActiveFish;
				populationSetting.ActiveFish.Add(component);
			}

			_biomesSpeciesLookup[_currentBiome].Add(populationSetting.FishComponent.Species, populationSetting);

			// A species listed twice in the current biome makes this Add throw.
			_speciesPrefabs.Add(populationSetting.FishComponent.Species, populationSetting.FishComponent.gameObject);
		}

		// Other biomes get lookup and prefab entries but no fish, so a later biome change can see
		// which species the old and new biomes share.
		_actualFish.Slinq()
			.Where(biome => biome.Key != _currentBiome)
			.ForEach(biome =>
			{
				if (_biomesSpeciesLookup.ContainsKey(biome.Key) == false)
				{
					_biomesSpeciesLookup.Add(biome.Key, new Dictionary<FishSpecies, FishPopulation>());
				}

				foreach (var fish in biome.Value)
				{
					if (_biomesSpeciesLookup[biome.Key].ContainsKey(fish.FishComponent.Species) == false)
					{
						_biomesSpeciesLookup[biome.Key].Add(fish.FishComponent.Species, null);
					}

					if (_speciesPrefabs.ContainsKey(fish.FishComponent.Species) == false)
					{
						_speciesPrefabs.Add(fish.FishComponent.Species, null);
					}

					_biomesSpeciesLookup[biome.Key][fish.FishComponent.Species] = fish;
					_speciesPrefabs[fish.FishComponent.Species] = fish.FishComponent.gameObject;
				}
			});

		if (TerrainGeneration.Instance)
		{
			// Multicast delegates run in subscription order, so UpdateBiome shifts previous and
			// current biome before the population check reads them.
			TerrainGeneration.Instance.BiomeChanged += UpdateBiome;
			TerrainGeneration.Instance.BiomeChanged += CheckAndCreateFishPopulation;
		}

		// The method is found by name, so renaming CheckFishPopulation breaks the periodic top-up.
		InvokeRepeating("CheckFishPopulation", 0f, _populationCheckInterval);
	}

	/// <summary>
	/// Adds at most one fish per under-filled species per tick. For example, a maximum of 6 with 3
	/// active takes three ticks to fill.
	/// </summary>
	void CheckFishPopulation()
	{
		_actualFish[_currentBiome].Slinq()
			.Where(fishPop => fishPop.ActiveFish.Count < fishPop.MaxPopulation)
			.ForEach(fishPop =>
			{
				var component = PopFish(fishPop.FishComponent.Species);
				component.Population = fishPop.ActiveFish;
				fishPop.ActiveFish.Add(component);
			});
	}

	/// <summary>
	/// Species found in the previous biome's lookup take over that biome's fish. The rest are
	/// filled straight from the pool up to their maximum.
	/// </summary>
	void CheckAndCreateFishPopulation()
	{
		if (_currentBiome != _previousBiome)
		{
			_actualFish[_currentBiome].Slinq()
				.Where(fishPop => _biomesSpeciesLookup[_previousBiome].ContainsKey(fishPop.FishComponent.Species))
				.ForEach(fishPop => TransferFishPopulation(fishPop, true));

			_actualFish[_currentBiome].Slinq()
				.Where(fishPop => !_biomesSpeciesLookup[_previousBiome].ContainsKey(fishPop.FishComponent.Species))
				.Where(fishPop => fishPop.ActiveFish.Count < fishPop.MaxPopulation)
				.ForEach(fishPop =>
				{
					int missing = fishPop.MaxPopulation - fishPop.ActiveFish.Count;

					for (int i = 0; i < missing; i++)
					{
						var component = PopFish(fishPop.FishComponent.Species);
						component.Population = fishPop.ActiveFish;
						fishPop.ActiveFish.Add(component);
					}
				});
		}
	}

	/// <summary>
	/// With repopulate set, required is the new biome's shortfall, otherwise 1. If required is 5
	/// and the old biome had 3, all 3 move and 2 are popped. If required is 2 and the old biome had
	/// 4, 2 move and the other 2 go back to the pool.
	/// </summary>
	void TransferFishPopulation(FishPopulation fishPop, bool repopulate = true)
	{
		int previousCount = _biomesSpeciesLookup[_previousBiome][fishPop.FishComponent.Species].ActiveFish.Count;
		int required = repopulate ? fishPop.MaxPopulation - fishPop.ActiveFish.Count : 1;
		int toSpawn = 0;
		bool poolRemaining = false;

		if (required > previousCount)
		{
			toSpawn = required - previousCount;
		}

		if (required < previousCount)
		{
			poolRemaining = true;
		}

		for (int i = 0; i < required - toSpawn; i++)
		{
			// Always takes index 0, because Remove below shifts the remaining fish down.
			Fish component = _biomesSpeciesLookup[_previousBiome][fishPop.FishComponent.Species].ActiveFish[0];

			component.Population = fishPop.ActiveFish;
			fishPop.ActiveFish.Add(component);

			_biomesSpeciesLookup[_previousBiome][fishPop.FishComponent.Species].ActiveFish.Remove(component);
		}

		for (int i = 0; i < toSpawn; i++)
		{
			var component = PopFish(fishPop.FishComponent.Species);
			component.Population = fishPop.ActiveFish;
			fishPop.ActiveFish.Add(component);
		}

		if (poolRemaining)
		{
			// Pool and remove fish from transfer biome
			for (int i = 0; i < _biomesSpeciesLookup[_previousBiome][fishPop.FishComponent.Species].ActiveFish.Count; i++)
			{
				Fish component = _biomesSpeciesLookup[_previousBiome][fishPop.FishComponent.Species].ActiveFish[i];
				PoolFish(component);
			}
		}

		// Empties the old biome's list for this species after its fish have been moved or pooled.
		_biomesSpeciesLookup[_previousBiome][fishPop.FishComponent.Species].ActiveFish.Clear();
	}

	/// <summary>
	/// True only when the species is listed for the current biome.
	/// </summary>
	public bool CheckForRespawn(FishSpecies species)
	{
		if (_biomesSpeciesLookup.ContainsKey(_currentBiome))
		{
			return _biomesSpeciesLookup[_currentBiome].ContainsKey(species);
		}

		return false;
	}

	void UpdateBiome()
	{
		_previousBiome = _currentBiome;

		// Falls back to ISLAND when no TerrainGeneration instance exists.
		_currentBiome = TerrainGeneration.Instance ? TerrainGeneration.Instance.CurrentBiome : Node.BiomeType.ISLAND;
	}

	void UpdateBiomeSpecies()
	{
		// Collects the current biome's species that are still below their maximum population.
		_validSpecies = _actualFish[_currentBiome].Slinq().Where(fishPop => fishPop.ActiveFish.Count < fishPop.MaxPopulation).ToList();
	}
}
