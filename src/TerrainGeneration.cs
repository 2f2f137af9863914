/*
 * Streams a procedural terrain around the player using a 3x3 grid of reusable tile objects and a
 * list of data nodes that each hold a biome, a heightmap and a unique name. Start lays out a 5x5
 * lattice of detector points. LoadTerrain builds the tiles and starts two repeating checks.
 * CheckPlayerPosition shifts the grid when the player enters an outer tile, saving and recycling
 * the row or column left behind. CheckLoadTiles builds meshes and shows or hides tiles and their
 * object containers by distance. Start skips LoadTerrain while SaveManager.IsLoading, so the
 * ISaveable Load restores nodes and seed first and then calls LoadTerrain itself.
 */
using UnityEngine;
using Prinelix.Serialization.Json;
using System;
using System.Collections.Generic;
using Smooth.Slinq;
using Node = NodeGeneration.Node;
using DetectorNode = NodeGeneration.DetectorNode;

public class TerrainGeneration : Singleton<TerrainGeneration>, ISaveable
{
	/// <summary>
	/// Serializable named list of GameObjects, exposed through TerrainObjectsGroups; the editName
	/// and showGroup flags are only stored by this class.
	/// </summary>
	[System.Serializable]
	public class TerrainObjectsGroup
	{
		public string name
		{
			get
			{
				return _name;
			}
			set
			{
				_name = value;
			}
		}

		public List<GameObject> objects
		{
			get
			{
				return _objects;
			}
			set
			{
				_objects = value;
			}
		}

		public bool editName
		{
			get
			{
				return _editName;
			}
			set
			{
				_editName = value;
			}
		}

		public bool showGroup
		{
			get
			{
				return _showGroup;
			}
			set
			{
				_showGroup = value;
			}
		}

		[SerializeField]
		List<GameObject> _objects;
		[SerializeField]
		bool _editName;
		[SerializeField]
		string _name = "New Group";
		[SerializeField]
		bool _showGroup = true;
	}

	/// <summary>
	/// The grid is fixed at 3x3. The wrap logic in CheckPlayerPosition compares against the literal
	/// 2, and UpdateTileGridPositions places all nine cells by hand, so both depend on this value.
	/// </summary>
	const int GRID_SIZE = 3;
	/// <summary>
	/// Zero means no seed is set: LoadTerrain replaces zero with Environment.TickCount, and Load
	/// overwrites it from save data. Being static, it is shared by every instance.
	/// </summary>
	public static int WORLD_SEED;

	public List<TerrainObjectsGroup> TerrainObjectsGroups
	{
		get
		{
			return _terrainObjectsGroups;
		}
		set
		{
			_terrainObjectsGroups = value;
		}
	}

	public Texture2D IslandHeightmapBase
	{
		get
		{
			return _islandHeightmapBase;
		}
		set
		{
			_islandHeightmapBase = value;
		}
	}

	[SerializeField]
	List<TerrainObjectsGroup> _terrainObjectsGroups;
	[SerializeField]
	Texture2D _islandHeightmapBase;

	public delegate void BiomeChangeEventHandler();
	public event BiomeChangeEventHandler BiomeChanged;
	/// <summary>
	/// The setter raises BiomeChanged only when the value actually differs, so repeated assignments
	/// from CheckPlayerPosition stay silent while the player remains in one biome.
	/// </summary>
	public Node.BiomeType CurrentBiome
	{
		get
		{
			return _currentBiome;
		}
		set
		{
			if (_currentBiome == value) return;
			_currentBiome = value;
			OnBiomeChanged();
		}
	}

	protected virtual void OnBiomeChanged ()
	{
		if (BiomeChanged != null)
		{
			BiomeChanged();
		}
	}

	private NodeGeneration NodeGeneration;

	public Transform PlayerObject;

	public	GameObject	CameraObject;
	public	Material	terrainParallaxMaterial;
	public	Material	terrainMaterial;
	public	PhysicMaterial	terrainPhysicsMat;

	public	float		terrainYPosition;

	// NODE PERCENTAGES
	public int IslandPercentageRate					= 5;
	public int ShallowSandPlainsPercentageRate		= 5;
	public int ShallowPercentageRate				= 10;
	public int MediumPercentageRate					= 15;
	public int SandyPlainsPercentageRate			= 20;
	public int DeepSeaPercentageRate				= 20;
	public int BottomlessPercentageRate				= 20;
	public int BarrenPercentageRate					= 20;
	public int ReefPercentageRate					= 20;

	/// <summary>
	/// Indexed [row, column]. Rows 0 to 2 run from -terrainDimension to +terrainDimension along
	/// world X relative to the centre tile, and columns 0 to 2 run from +terrainDimension to
	/// -terrainDimension along world Z. [1,1] is the player's tile after every shift.
	/// </summary>
	GameObject[,] _terrainGrid;

	public	Node.BiomeType startUpNodeType;
	

	//Current player	BiomeType
	Node.BiomeType	_currentBiome;

	// HEIGHTMAP
	public	bool		generateObjects = true;

	// current world origin, posible 0,0 or birsell position
	[HideInInspector]
	public	Vector3		WorldOriginPoint;

	// 25 5x5 to show the visible nodes
	// the middle node is the one that will def be shown
	// the 24 nodes surrounding it will be checked to see if a node exists
	// or if a new one needs to be generated
	[HideInInspector]
	public	DetectorNode[]	DetectorNodes;
	
	/// <summary>
	/// Every node generated or loaded so far. FindNearestNode scans it linearly, and Load replaces
	/// it wholesale.
	/// </summary>
	[HideInInspector]
	public	List<Node>	VisitedTileNodes	= new List<Node>();
	[HideInInspector]
	public	List<Node>	IslandNodes			= new List<Node>();

	public	Transform	GeneratedSavingNodesContainer;
	public	Transform	GeneratedSeedNodesContainer;

	[SerializeField]
	Transform	_dumpedContainerTransform;
	Transform	_currentSavingNodeTransform;
	Transform	_currentSeedNodeTransform;

	public List<GameObject> proceduralObjects;

	PRINELIXTerrainEngine _playerTerrain;
	
	/// <summary>
	/// Keyed by node Name. Each value is the node's saved JObject, and once SaveNode has run it
	/// also carries an "Objects" field. Filled by SaveNode and Load, read by LoadNode, and written
	/// out in full by Save.
	/// </summary>
	public	Dictionary<string,JObject> NodeSavedObjectsLookup
	{
		get { return _nodeSavedObjectsLookup; }
	}
	/// <summary>
	/// Keyed by node Name, giving the parent transform for that node's saveable objects. Entries
	/// are removed and their objects destroyed when a tile is recycled in CheckPlayerPosition.
	/// </summary>
	public	Dictionary<string,Transform> GeneratedSavingNodeTransforms
	{
		get { return _generatedSavingNodeTransforms; }
	}
	public	Dictionary<string,Transform> GeneratedSeedNodeTransforms
	{
		get { return _generatedSeedNodeTransforms; }
	}

	public	Transform DumpedContainerTransform
	{ get { return _dumpedContainerTransform; } }

	public	PRINELIXTerrainEngine	PlayerTerrain { get { return _playerTerrain; } }

	Dictionary<string,JObject>	_nodeSavedObjectsLookup = new Dictionary<string, JObject>();
	Dictionary<string,Transform> _generatedSavingNodeTransforms = new Dictionary<string,Transform>();
	Dictionary<string,Transform> _generatedSeedNodeTransforms = new Dictionary<string,Transform>();

	/// <summary>
	/// False until the first GenerateNodeData finishes; it is passed to the stitcher so it can tell
	/// the first stitch from later streamed ones.
	/// </summary>
	private bool stitchingCalculated;

	[HideInInspector]
	public	bool nerfIslandGeneration = false;
	
	public	GameObject	IslandBillboard;
	public	GameObject	BillboardGroup;

	/// <summary>
	/// A box sized in Start (256 x 128 x 256 with the values forced there). CheckLoadTiles and
	/// SaveNode both move its centre to a node's x,z at y 0 before testing, so any new user must
	/// set the centre first.
	/// </summary>
	Bounds _tileBounds;
	public	delegate void TerrainGeneratedEventHandler ();
	public event TerrainGeneratedEventHandler TerrainGenerated;

	public float updateDelay = 10.0f; // how often to check player position
	public int terrainDimension = 512; // dimension values per terrain
	public int heightMapResolution = 65; // resolution of the heightmap
	public int stitchingSmoothness = 40; // how many values to check, zero = no check = bad
										// 10 or so is the magic number to have single neighbor

	[HideInInspector]
	public bool UseParallax = true;
	[SerializeField]
	bool		displayGUI = true;
	[SerializeField]
	bool		displayGizmos = true;

	Transform _transform;
	Vector3 detectorOffset;
	/// <summary>
	/// Lets the first UpdateTileGridPositions call skip updating detectorOffset, which stays
	/// Vector3.zero until the second call.
	/// </summary>
	bool memorised = false;

	/// <summary>
	/// Set once the player's own tile has loaded for the first time; it gates the rigidbody
	/// unfreeze and the single TerrainGenerated raise.
	/// </summary>
	bool _initialised;

	protected virtual void OnTerrainGenerated ()
	{
		if (TerrainGenerated !=null)
		{
			TerrainGenerated();
		}
	}
	
	/// <summary>
	/// Hides Component.transform with a cached GetComponent lookup. Start also assigns _transform
	/// directly.
	/// </summary>
	public Transform transform
	{
		get
		{
			if (!_transform)
			{
				_transform = GetComponent<Transform>();
			}

			return _transform;
		}

		set
		{
			_transform = value;
		}
	}

	#region INITIALIZATION

	void Start()
	{
		stitchingCalculated = false;

		if (!PlayerObject)
		{
			PlayerObject = GameObject.FindGameObjectWithTag("Player").GetComponent<Transform>();
		}

		if (!CameraObject)
		{
			CameraObject = Camera.main.gameObject;
		}

		// These assignments override whatever the inspector holds, so the serialized values of
		// these three fields have no effect after Start.
		terrainDimension		= 256;
		heightMapResolution		= 65;
		stitchingSmoothness		= 10;

		// GenerateNodeHeightmap calls into this component, so no node can be generated before
		// Start has run this line.
		NodeGeneration = gameObject.AddComponent<NodeGeneration>();

		_transform = GetComponent<Transform>();
		// push terrain down and place it on the playable level
		_transform.position = new Vector3(_transform.position.x,
				terrainYPosition, _transform.position.z);

		_terrainGrid = new GameObject[GRID_SIZE, GRID_SIZE];

		// 5x5 ffs
		DetectorNodes = new DetectorNode[25];
		// z ~~ y

		int index = 0;
		// Builds detectors at offsets of -512, -256, 0, 256 and 512 on each axis from the
		// transform. For y = 0, posZ = -2.5, so x = -2.5*256 + 128 = -512. The outer loop drives
		// world X and the inner loop drives world Z.
		for (int y = 0; y < 5; y++)
		{
			for (int x = 0; x < 5; x++)
			{
				float posX = x - 2.5f;
				float posZ = y - 2.5f;

				Vector3 position = Vector3.zero;
				position.x = posZ *terrainDimension
						+ _transform.position.x + terrainDimension / 2;
				position.y = terrainYPosition;
				position.z = posX *terrainDimension
						+ _transform.position.z + terrainDimension / 2;

				// index = y*5 + x. The centre detector, at index 12 (DetectorNodes.Length / 2),
				// lands exactly on the transform's x,z, and other methods single it out by that
				// index.
				DetectorNodes[index] = new DetectorNode(position);

				index++;
			}
		}

		_tileBounds = new Bounds();
		_tileBounds.size = new Vector3(
			terrainDimension, (terrainDimension / 2), terrainDimension
		);

		// During a save load, Load calls LoadTerrain after the seed, origin and nodes are
		// restored. Running it here would generate a fresh world first.
		if (SaveManager.IsLoading)
			return;
		
		WorldOriginPoint = Vector3.zero;
		LoadTerrain();
	}

	void OnDestroy()
	{
		// Both containers are destroyed with this component. The event fields are then cleared so
		// no subscriber outlives it.
		BravaNia.Destroy(GeneratedSeedNodesContainer.gameObject);
		BravaNia.Destroy(GeneratedSavingNodesContainer.gameObject);

		BiomeChanged = null;
		TerrainGenerated = null;
	}

	// initialise some checks to see player position
	// while moving it will make that check
	// also initialise the node from which we get some data
	void LoadTerrain()
	{
		if (WORLD_SEED == 0)
		{
			WORLD_SEED = Environment.TickCount;
			Debug.Log ("TerrainGeneration::LoadTerrain(): No seed loaded. Generating new seed: " + WORLD_SEED);
		}

		int visitedNodeCount = VisitedTileNodes.Count;

		// Rebuilds IslandNodes and gives every island node that lacks one a billboard at ground
		// height. This matters after Load, when nodes arrive without scene objects.
		foreach (var node in VisitedTileNodes)
		{
			if (node.Biome == Node.BiomeType.ISLAND)
			{
				IslandNodes.Add(node);
				
				if (!node.Billboard)
				{
					var billboard = (GameObject)Instantiate (IslandBillboard, node.Position, Quaternion.identity);
					var bTransform = billboard.GetComponent<Transform>();
					bTransform.position = new Vector3(node.Position.x, 0.0f, node.Position.z);
					bTransform.parent = BillboardGroup.transform;
					node.Billboard = bTransform.gameObject;
				}
			}
		}

		// All nine tiles are parented under the "TerrainTiles" child, which is therefore expected
		// to exist.
		var terrainParent = _transform.FindChild("TerrainTiles");

		for (int y = 0; y < GRID_SIZE; y++)
		{
			for (int x = 0; x < GRID_SIZE; x++)
			{
				_terrainGrid[y,x] = new GameObject();
				_terrainGrid[y,x].name = "Terrain_Grid " + y + "_" + x;
				_terrainGrid[y,x].tag = "Terrain";
				_terrainGrid[y,x].layer = Layers.TERRAIN;

				_terrainGrid[y,x].GetComponent<Transform>().parent = terrainParent;
				// Later code reads Renderer and TerrainCollider from each tile, so both must be on
				// the object once this engine component is added.
				_terrainGrid[y,x].AddComponent<PRINELIXTerrainEngine>();
				
				_terrainGrid[y,x].GetComponent<Renderer>().sharedMaterial =
					(UseParallax ? terrainParallaxMaterial : terrainMaterial);
			}
		}

		Vector3 terrainPosition = Vector3.zero;

		// Without visited nodes, the centre tile's corner sits at (-128, y, -128), so it spans
		// -128..128 around the world origin. Otherwise the tile is placed so that the node nearest
		// the player ends up at its centre.
		if (visitedNodeCount != 0)
		{
			terrainPosition = FindNearestNode(
				PlayerObject.position, Mathf.Infinity).Position;
			
			terrainPosition.x += -(terrainDimension / 2);
			terrainPosition.z += -(terrainDimension / 2);
			terrainPosition.y = terrainYPosition;
		}
		else
		{
			terrainPosition.x = -(terrainDimension / 2);
			terrainPosition.z = -(terrainDimension / 2);
			terrainPosition.y = terrainYPosition;
		}

		// Only the centre tile is placed here; UpdateTileGridPositions positions the other eight
		// relative to it.
		_terrainGrid[1,1].transform.position = terrainPosition;

		Vector3 offset = Vector3.zero;
		offset.x = terrainPosition.x + terrainDimension / 2;
		offset.z = terrainPosition.z + terrainDimension / 2;
		
		// offset the offset a bit
		for (int i = 0; i < DetectorNodes.Length; i++)
		{
			Vector3 displacement = DetectorNodes[i].Position - offset;
			displacement.y = DetectorNodes[i].Position.y;
			
			DetectorNodes[i].Position = offset + displacement;
		}

		_playerTerrain = _terrainGrid[1,1].GetComponent<PRINELIXTerrainEngine>();

		// start CheckPlayerPosition on a repeting interval
		// updateDelay is the interval
		// initial 0 seconds
		InvokeRepeating("CheckPlayerPosition", 0f, updateDelay);

		// start CheckLoadTiles on a repeting interval
		// initial 0 seconds
		InvokeRepeating("CheckLoadTiles", 0f, 0.1f);

		// UpdateTileGridPositions runs GenerateNodeData, which assigns Node on tiles flagged
		// CanLoadBiome. The next line reads _playerTerrain.Node, so it depends on that assignment
		// having happened.
		UpdateTileGridPositions();

		terrainPosition = _playerTerrain.Node.Position;
		terrainPosition.y = 0.0f;
		_tileBounds.center = terrainPosition;
	}
	#endregion

	#region MAIN UPDATING METHODS
	// runs on a repeating interval and checks players surroundings
	// will unload terrains where player crossed from and calculate any
	// new tiles they cross into
	void CheckPlayerPosition()
	{
		// these are set depending on which terrain you have crossed into
		// meaning we can perform a terrain swap and crop out the values
		// we've not crossed into
		int crossOverX = 0;
		int crossOverY = 0;

		// recalculate tile grid position
		for (int y = 0; y < GRID_SIZE; y++)
		{
			for (int x = 0; x < GRID_SIZE; x++)
			{
				Vector3 terrainPos = _terrainGrid[y,x]
					.GetComponent<Transform>().position;

				// Tile positions are their minimum corners, and the test is inclusive on both
				// edges. A point exactly on a shared border therefore matches more than one tile,
				// and the later match in scan order wins.
				if (PlayerObject.position.x >= terrainPos.x)
				{
					if (PlayerObject.position.x <= terrainPos.x + terrainDimension)
					{
						if(PlayerObject.position.z >= terrainPos.z)
						{
							if(PlayerObject.position.z <= terrainPos.z + terrainDimension)
							{
								_playerTerrain = _terrainGrid
									[y,x].GetComponent<PRINELIXTerrainEngine>();

								CurrentBiome = _playerTerrain.Node.Biome;

								// Shift needed to bring the found tile to [1,1]. If the player
								// stands in [2,1], crossOverX = -1 and crossOverY = 0, so every
								// tile moves one row down.
								crossOverX = 1 - y;// depth
								crossOverY = 1 - x;// width

								// dump me once found
								break;
							}
						}
					}
				}
			}
		}

		
		// HERE IS WHERE you can unload terrain
		// evaluating wether current terrain is dif FROM middle

		// IF a dif terrain, unload the diff tiles

		// IF NEW TERRAIN
		if (_playerTerrain.gameObject != _terrainGrid[1,1])
		{
			GameObject[,] newTerrainGrid = new GameObject[GRID_SIZE,GRID_SIZE];
			
			for (int y = 0; y < GRID_SIZE; y++)
			{
				for (int x = 0; x < GRID_SIZE; x++)
				{
					PRINELIXTerrainEngine terrainEngine =
						_terrainGrid[y,x].GetComponent<PRINELIXTerrainEngine>();

					int crossedX = y + crossOverX;
					int crossedY = x + crossOverY;

					// IF ITS NOT VALID, DESTROY THIS TILE
					if (crossedX < 0 || crossedX > 2
					||	crossedY < 0 || crossedY > 2)
					{
						var node = terrainEngine.Node;
						if (node != null)
						{
							if (_generatedSavingNodeTransforms.ContainsKey(node.Name))
							{
								// Save node and dump dynamic objects outside of tile bounds if player is heading that way
								SaveNode(node);

								var savingNodeTransform = _generatedSavingNodeTransforms[node.Name];
								_generatedSavingNodeTransforms.Remove(node.Name);
								Destroy(savingNodeTransform.gameObject);
							}

							if (_generatedSeedNodeTransforms.ContainsKey(node.Name))
							{
								var seedNodeTransform = _generatedSeedNodeTransforms[node.Name];
								// Seed containers hold category children with generated objects
								// under them; both levels go back to the object pool rather than
								// being destroyed outright.
								foreach (Transform categoryTransform in seedNodeTransform)
								{
									foreach (Transform objTransform in categoryTransform)
									{
										ObjectPoolManager.DestroyPooled(objTransform.gameObject);
									}
									ObjectPoolManager.DestroyPooled(categoryTransform.gameObject);
								}
								_generatedSeedNodeTransforms.Remove(node.Name);
								Destroy(seedNodeTransform.gameObject);
							}
						}

						// Flags the tile so that the next GenerateNodeData assigns it the node for
						// its new position and marks it ReadyToLoad.
						terrainEngine.CanLoadBiome = true;
						
						_terrainGrid[y,x].GetComponent<TerrainCollider>().enabled = false;
						_terrainGrid[y,x].GetComponent<Renderer>().enabled = false;
						
					}
					
					// re-assign correct value
					if (crossedX < 0) crossedX = GRID_SIZE - 1;
					else if (crossedX > 2) crossedX = 0;
					
					if (crossedY < 0) crossedY = GRID_SIZE - 1;
					else if (crossedY > 2) crossedY = 0;
					
					newTerrainGrid[crossedX,crossedY] = _terrainGrid[y,x];
					
					_terrainGrid[y,x].name = 
						"Terrain_Grid " + crossedX + "_" + crossedY;
				}
			}

			// Every tile is moved exactly once, so the new array has all nine cells filled before
			// the old one is dropped.
			_terrainGrid = newTerrainGrid;

			// The positions are recomputed around the new centre and the detectors are refreshed
			// before the world is recentred.
			UpdateTileGridPositions();

			Singleton<WorldRecenter>.Instance.Recenter();
		}
	}

	void UpdateTileGridPositions()
	{
		// currently its not reset, in order to stitch we need to check 24
		// tiles around the current tile, once we do a darn recalc of positions
		// this would reset the detector positions, so we wanna store it 

		if(memorised)
		{
			detectorOffset = Vector3.zero;
			detectorOffset.x = _terrainGrid[1,1].transform.position.x
										+ terrainDimension / 2;
			detectorOffset.z = _terrainGrid[1,1].transform.position.z
										+ terrainDimension / 2;
			detectorOffset.y = 0;
		}else
			memorised = true;

		// Fixed layout around [1,1]: the first index adds -1, 0 or +1 terrainDimension on X, and
		// the second index adds +1, 0 or -1 terrainDimension on Z. Y comes from this object's
		// transform.
		_terrainGrid[0,0].GetComponent<Transform>().position = new Vector3(
			_terrainGrid[1,1].GetComponent<Transform>().position.x
				- terrainDimension,
			_transform.position.y,
			_terrainGrid[1,1].GetComponent<Transform>().position.z
				+ terrainDimension);
		
		_terrainGrid[0,1].GetComponent<Transform>().position = new Vector3(
			_terrainGrid[1,1].GetComponent<Transform>().position.x
				- terrainDimension,
			_transform.position.y,
			_terrainGrid[1,1].GetComponent<Transform>().position.z);
		
		_terrainGrid[0,2].GetComponent<Transform>().position = new Vector3(
			_terrainGrid[1,1].GetComponent<Transform>().position.x
				- terrainDimension,
			_transform.position.y,
			_terrainGrid[1,1].GetComponent<Transform>().position.z
				- terrainDimension);
		
		_terrainGrid[1,0].GetComponent<Transform>().position = new Vector3(
			_terrainGrid[1,1].GetComponent<Transform>().position.x,
			_transform.position.y,
			_terrainGrid[1,1].GetComponent<Transform>().position.z
				+ terrainDimension);

		_terrainGrid[1,2].GetComponent<Transform>().position = new Vector3(
			_terrainGrid[1,1].GetComponent<Transform>().position.x,
			_transform.position.y,
			_terrainGrid[1,1].GetComponent<Transform>().position.z
				- terrainDimension);
		
		_terrainGrid[2,0].GetComponent<Transform>().position = new Vector3(
			_terrainGrid[1,1].GetComponent<Transform>().position.x
				+ terrainDimension,
			_transform.position.y,
			_terrainGrid[1,1].GetComponent<Transform>().position.z
				+ terrainDimension);
		
		_terrainGrid[2,1].GetComponent<Transform>().position = new Vector3(
			_terrainGrid[1,1].GetComponent<Transform>().position.x
				+ terrainDimension,
			_transform.position.y,
			_terrainGrid[1,1].GetComponent<Transform>().position.z);
		
		_terrainGrid[2,2].GetComponent<Transform>().position = new Vector3(
			_terrainGrid[1,1].GetComponent<Transform>().position.x
				+ terrainDimension,
			_transform.position.y,
			_terrainGrid[1,1].GetComponent<Transform>().position.z
				- terrainDimension);
		GenerateNodeData();
	}

	// method to generate the data required to calculate and generate the
	// values for the current tile
	void GenerateNodeData()
	{
		// Nodes that still need stitching. It is collected across both detector passes so the
		// stitcher sees old and new neighbours together.
		List<Node> detectedVisitedNodes = new List<Node>();

		// This first pass uses the detectors' previous positions, so nodes around the old centre
		// join the stitch set before the lattice moves.
		for (int i = 0; i < DetectorNodes.Length; i++)
		{
				// 10 units is the matching tolerance: detector and node positions come from the
				// same lattice, so a real match is essentially exact.
				Node foundNode = FindNearestNode(
							DetectorNodes[i].Position, 10.0f);

				if (foundNode != null) // the node has content
				{
					if (!foundNode.FullyStitched)
					{
						GenerateNodeHeightmap(foundNode);
						detectedVisitedNodes.Add(foundNode);
					}
				}else // it doesn't exist
				{
					// Generate a node at the center of the grid.
					if (i == DetectorNodes.Length / 2)
					{
						foundNode =
							GenerateNewNode(DetectorNodes[i].Position,
											startUpNodeType);
					}
					else
					{
						foundNode =
							GenerateNewNode(DetectorNodes[i].Position,
												Node.BiomeType.RANDOM);
					}
					detectedVisitedNodes.Add(foundNode);
				}

				if (foundNode != null && foundNode.Biome == Node.BiomeType.ISLAND)
				{
					if (!foundNode.Billboard)
					{
						var billboard = (GameObject) Instantiate(IslandBillboard, foundNode.Position, Quaternion.identity);
						var bTransform = billboard.GetComponent<Transform>();
						bTransform.position = new Vector3(foundNode.Position.x, 0.0f, foundNode.Position.z);
						bTransform.parent = BillboardGroup.transform;
						// Only one island nearby..
						if (i == DetectorNodes.Length / 2)
						{
							var renderer = bTransform.GetComponent<Renderer>();
							if (renderer)
							{
								renderer.enabled = false;
							}
						}
						foundNode.Billboard = bTransform.gameObject;
					}
					else
					{
						var renderer = foundNode.Billboard.GetComponent<Renderer>();
						if (renderer)
						{
							renderer.enabled = true;
						}
					}
				}
		}

		// Offset detectors with the first offset position again..
		Vector3 middle = DetectorNodes[DetectorNodes.Length / 2].Position;
		for (int i = 0; i < DetectorNodes.Length; i++)
		{
			Vector3 displacement = detectorOffset - DetectorNodes[i].Position;

			DetectorNodes[i].Position = new Vector3(
				middle.x + displacement.x,
				DetectorNodes[i].Position.y,
				middle.z + displacement.z
			);
		}

		// The second pass covers the new neighbourhood, creating any missing nodes as RANDOM and
		// avoiding duplicates in the stitch list.
		for (int i = 0; i < DetectorNodes.Length; i++)
		{
			Node foundNode = FindNearestNode(
						DetectorNodes[i].Position, 10.0f);
			
			if (foundNode != null) // the node has content
			{
				if (!foundNode.FullyStitched)
				{
					GenerateNodeHeightmap(foundNode);
					if (!detectedVisitedNodes.Contains(foundNode))
						detectedVisitedNodes.Add(foundNode);
				}
			}else // it doesn't exist
			{
					foundNode =
						GenerateNewNode(DetectorNodes[i].Position,
											Node.BiomeType.RANDOM);
					detectedVisitedNodes.Add(foundNode);
			}
		}
		
		// Stitch the heightmaps together
		TerrainStitcherPluginCS.StitchTerrainsStreamed(
			detectedVisitedNodes, stitchingSmoothness, terrainDimension, heightMapResolution, stitchingCalculated);

		// Only tiles flagged CanLoadBiome get a node, so unchanged tiles keep theirs. A tile whose
		// centre has no node within 10 units is deactivated.
		for (int y = 0; y < GRID_SIZE; y++)
		{
			for (int x = 0; x < GRID_SIZE; x++)
			{
				var playerDetector = _terrainGrid[y,x]
					.GetComponent<PRINELIXTerrainEngine>();
				
				if(!_terrainGrid[y,x].activeSelf)
					_terrainGrid[y,x].SetActive(true);
				
				// generate vertices
				if(playerDetector.CanLoadBiome)
				{
					playerDetector.CanLoadBiome = false;

					var terrainPos = Vector3.zero;
					terrainPos.x = _terrainGrid[y,x].GetComponent<Transform>().position.x
								+ terrainDimension / 2;
					terrainPos.y = _terrainGrid[y,x].GetComponent<Transform>().position.y;
					terrainPos.z = _terrainGrid[y,x].GetComponent<Transform>().position.z
								+ terrainDimension / 2;
					
					var foundNode = FindNearestNode(terrainPos, 10.0f);
					
					if (foundNode != null)
					{
						// Marking the node stitched keeps later GenerateNodeData passes from
						// adding it to the stitch list again.
						foundNode.FullyStitched = true;
						playerDetector.Node = foundNode;
						playerDetector.ReadyToLoad = true;
					}else
					{
						_terrainGrid[y,x].gameObject.SetActive(false);
					}
				}
			}
		}

		// The billboard pass is repeated on the moved detectors so that islands found only in the
		// second pass also get billboards.
		for (int i = 0; i < DetectorNodes.Length; i++)
		{
			Node foundNode = FindNearestNode(
						DetectorNodes[i].Position, 10.0f);
			
			if (foundNode != null && foundNode.Biome == Node.BiomeType.ISLAND)
			{
				if (!foundNode.Billboard)
				{
					var billboard = (GameObject) Instantiate(IslandBillboard, foundNode.Position, Quaternion.identity);
					var bTransform = billboard.GetComponent<Transform>();
					bTransform.position = new Vector3(foundNode.Position.x, 0.0f, foundNode.Position.z);
					bTransform.parent = BillboardGroup.transform;
					// Only one island nearby..
					if (i == DetectorNodes.Length / 2)
					{
						var renderer = bTransform.GetComponent<Renderer>();
						if (renderer)
						{
							renderer.enabled = false;
						}
					}
					foundNode.Billboard = bTransform.gameObject;
				}
				else
				{
					var renderer = foundNode.Billboard.GetComponent<Renderer>();
					if (renderer)
					{
						renderer.enabled = true;
					}
				}
			}
		}

		stitchingCalculated = true;
		
		detectedVisitedNodes.Clear();
	}

	// go through tiles and check if player is close to the border
	void CheckLoadTiles()
	{
		int i, j;
		for(i = 0; i < GRID_SIZE; i++)
		{
			for(j = 0; j < GRID_SIZE; j++)
			{
				var terrainEngine =
					_terrainGrid[i,j].GetComponent<PRINELIXTerrainEngine>();
				
				var node = terrainEngine.Node;
				if (node == null)
				{
					Debug.LogWarning ("TerrainGeneration::CheckLoadTiles(): No tile node to load.");
					continue;
				}
				
				var tPos = Vector3.zero;
				tPos.x = _terrainGrid[i,j].transform.position.x
								+ terrainDimension / 2;
				tPos.y = PlayerObject.position.y;
				tPos.z = _terrainGrid[i,j].transform.position.z
								+ terrainDimension / 2;
				
				var pos = PlayerObject.position;
				// The distance is measured from the tile centre at the player's height. With a
				// dimension of 256 the limit is 256 - 32 = 224, so only tiles whose centre lies
				// within 224 units count.
				bool withinRange =
						(Vector3.Distance(pos, tPos)
						< terrainDimension - (terrainDimension / 8));

				if (withinRange)
				{
					if (!terrainEngine.visible)
					{
						// ReadyToLoad is set by GenerateNodeData and cleared here, so each
						// assigned node has its mesh and objects built once.
						if (terrainEngine.ReadyToLoad && !SaveManager.IsLoading)
						{
							terrainEngine.ReadyToLoad = false;

							terrainEngine.GenerateTileMesh();
							terrainEngine.GenerateObjects();
							
							// The first time the player's own tile loads, its saved objects load
							// with a callback that makes the player's rigidbody non-kinematic.
							// LoadNode runs the callback even when the node has no saved entry.
							if (!_initialised && _playerTerrain)
							{
								if (node == _playerTerrain.Node)
								{
									LoadNode(
										node.Name,
										() =>
									{
										// The player is now ready to go. Unfreeze the keklords.
										PlayerObject.GetComponent<Rigidbody>().isKinematic = false;
									} );

									_initialised = true;
									OnTerrainGenerated();
									// Subscribers are dropped right after the raise, so
									// TerrainGenerated fires at most once per component.
									TerrainGenerated = null;
								}
								else
								{
									LoadNode(node.Name, null);
								}
							}
							else
							{
								LoadNode(node.Name, null);
							}
						}

						// Visibility is not switched on while a save is loading, so the tile is
						// handled again on a later check.
						if (!SaveManager.IsLoading)
						{
							terrainEngine.visible = true;
							_terrainGrid[i,j].GetComponent<TerrainCollider>().enabled = true;
							_terrainGrid[i,j].GetComponent<Renderer>().enabled = true;

							if (_generatedSavingNodeTransforms.ContainsKey(node.Name))
							{
								_generatedSavingNodeTransforms[node.Name].gameObject.SetActive(true);
							}
							if (_generatedSeedNodeTransforms.ContainsKey(node.Name))
							{
								_generatedSeedNodeTransforms[node.Name].gameObject.SetActive(true);
							}
						}
					}
				}
				else
				{
					if (terrainEngine.visible)
					{
						terrainEngine.visible = false;

						// The centre tile keeps its collider and renderer even when out of range,
						// so the player's own tile is never hidden.
						if (i != 1 || j != 1)
						{
							_terrainGrid[i,j].GetComponent<TerrainCollider>().enabled = false;
							_terrainGrid[i,j].GetComponent<Renderer>().enabled = false;
							
							// Before hiding a tile, saveables outside its bounds move to the dump
							// container and those inside move back. This way, objects follow the
							// tile they physically lie on. A recycled tile whose new node has no objects yet
							// has nothing to sort.
							var nodePos = node.Position;
							nodePos.y = 0f;
							_tileBounds.center = nodePos;
							if (_generatedSavingNodeTransforms.ContainsKey(node.Name))
							{
							_generatedSavingNodeTransforms[node.Name]
								.GetComponentsInChildren<SaveablePrefab>(true)
							.Slinq()
							.ForEach((SaveablePrefab sp) =>
							{
								if (!_tileBounds.Contains(sp.transform.position))
								{
									ParentObjectToTransform(
										sp, _dumpedContainerTransform);
								}
							} );
							
							_dumpedContainerTransform
								.GetComponentsInChildren<SaveablePrefab>(true)
							.Slinq()
							.ForEach((SaveablePrefab sp) =>
							{
								if (_tileBounds.Contains(sp.transform.position))
								{
									ParentObjectToTransform(
										sp, _generatedSavingNodeTransforms[node.Name] );
								}
							} );
							}
							if (_generatedSavingNodeTransforms.ContainsKey(node.Name))
							{
								_generatedSavingNodeTransforms[node.Name].gameObject.SetActive(false);
							}
							if (_generatedSeedNodeTransforms.ContainsKey(node.Name))
							{
								_generatedSeedNodeTransforms[node.Name].gameObject.SetActive(false);
							}
						}
					}
				}

				// An island's billboard shows only while its tile is out of range, and the real
				// terrain replaces it up close.
				if (node.Biome == Node.BiomeType.ISLAND)
				{
					if (node.Billboard)
					{
						var renderer = node.Billboard.GetComponent<Renderer>();
						if (renderer)
						{
							renderer.enabled = !withinRange;
						}
					}
				}
			}
		}
	}

	#endregion

	/// <summary>
	/// Objects derived from InteractiveObject are reparented through their own TransformParent and
	/// Parent(), and stabbed ones are left where they are. Every other saveable is reparented
	/// directly.
	/// </summary>
	void ParentObjectToTransform (SaveablePrefab sp, Transform parent)
	{
		var interactiveObject = sp as InteractiveObject;
		if (interactiveObject)
		{
			if (!interactiveObject.IsStabbed)
			{
				interactiveObject.transform.parent = null;
				interactiveObject.TransformParent = parent;
				interactiveObject.Parent();
			}
		}
		else
		{
			sp.GetComponent<Transform>().parent = parent;
		}
	}

	/// <summary>
	/// Will Get the current passed world position from the
	/// current world origin point
	/// </summary>
	/// <returns>seeded random</returns>
	public System.Random GenerateLocalSeed (Vector3 objectPosition, int addedValue = 0)
	{
		Vector3 worldOrigin = WorldOriginPoint;
		Vector3 nodePos = new Vector3(objectPosition.x, 0, objectPosition.z);
		float angle = Mathf.Atan2(
						nodePos.z - worldOrigin.z
						, nodePos.x - worldOrigin.x) * 180 / Mathf.PI;
		
		int distFromOrigin = (int) Vector3.Distance(worldOrigin, nodePos);

		// Int addition is unchecked by default in C#, so a large WORLD_SEED wraps instead of
		// throwing.
		return new System.Random(WORLD_SEED + (int)angle + distFromOrigin + addedValue);
	}

	///<summary>
	/// Create new node at passed position vector
	///</summary>
	Node GenerateNewNode(Vector3 nodePos, Node.BiomeType biomeType)
	{
		Node tempNode = new Node();

		nodePos = WorldOriginPoint - (WorldOriginPoint - nodePos);

		Vector3 worldOrigin = WorldOriginPoint;
		Vector3 newPos = new Vector3(nodePos.x, 0, nodePos.z);

		float angle = Mathf.Atan2(
						newPos.z - worldOrigin.z
						, newPos.x - worldOrigin.x) * 180 / Mathf.PI;

		// Same angle-plus-distance idea as GenerateLocalSeed, but without WORLD_SEED. The distance
		// here includes any y difference between the origin and the position.
		tempNode.SeedEffect = (int)(angle + (WorldOriginPoint - nodePos).magnitude);
		tempNode.Biome = biomeType;
		tempNode.Position = nodePos;
		// Load rebuilds Position as WorldOriginPoint - PositionOffset, so a node keeps its place
		// relative to whatever origin is restored.
		tempNode.PositionOffset = WorldOriginPoint - nodePos;

		GenerateNodeHeightmap(tempNode);

		// The GUID makes every name unique, and the name is the key in all three per-node
		// dictionaries. The biome part is read after heightmap generation.
		tempNode.Name = "NodeID_" + tempNode.Biome + "_" + Guid.NewGuid();

		VisitedTileNodes.Add(tempNode);
		return tempNode;
	}
	
	void GenerateNodeHeightmap(Node node)
	{
		// Generates only when no heightmap exists, so calling it again for the same node does
		// nothing.
		if (node.HeightMap == null)
		{
			NodeGeneration.GenerateNodeBiome(node.Biome, node);
		}
	}

	/// <summary>
	/// This method will find the nearest node in the node tracked array
	/// if it finds no node within the nearest param it will return null
	/// but it will return the value of a node if found
	/// </summary>
	Node FindNearestNode (Vector3 position, float nearest = Mathf.Infinity)
	{
		Node nearestNode = null;

		foreach (var node in VisitedTileNodes)
		{
			float distance;
			distance = Vector3.Distance(position, node.Position);
			if (distance < nearest)
			{
				nearestNode = node;
				nearest = distance;
			}
		}
		
		return nearestNode;
	}
	
	/// <summary>
	/// Requires _playerTerrain and its Node, which exist only after LoadTerrain has run.
	/// </summary>
	public Transform GetCurrentSavingNodeTransform ()
	{
		return GetSavingNodeTransform (_playerTerrain.Node.Name);
	}

	public Transform GetCurrentSeedNodeTransform ()
	{
		return GetSeedNodeTransform (_playerTerrain.Node.Name);
	}

	/// <summary>
	/// An unknown name falls back to the dump container with a warning instead of returning null.
	/// </summary>
	public Transform GetSavingNodeTransform (string name)
	{
		if (_generatedSavingNodeTransforms.ContainsKey(name))
		{
			return _generatedSavingNodeTransforms[name];
		}
		Debug.LogWarning (":: Could not find node in lookup [" + name + "]. Defaulted to dumping container.");
		return _dumpedContainerTransform;
	}

	public Transform GetSeedNodeTransform (string name)
	{
		if (_generatedSeedNodeTransforms.ContainsKey(name))
		{
			return _generatedSeedNodeTransforms[name];
		}
		Debug.LogWarning (":: Could not find node in lookup [" + name + "]. Defaulted to seed objects container.");
		return GeneratedSeedNodesContainer;
	}

	/// <summary>
	/// Returns the container recorded by the most recent LoadNode call, and the dump container
	/// before any load.
	/// </summary>
	public Transform GetCurrentLoadingSavingNodeTransform ()
	{
		if (_currentSavingNodeTransform)
		{
			return _currentSavingNodeTransform;
		}
		Debug.LogWarning (":: Could not find node in lookup [" + name + "]. Defaulted to dumping container.");
		return _dumpedContainerTransform;
	}

	public Transform GetCurrentLoadingSeedNodeTransform ()
	{
		if (_currentSeedNodeTransform)
		{
			return _currentSeedNodeTransform;
		}
		Debug.LogWarning (":: Could not find node in lookup [" + name + "]. Defaulted to seed objects container.");
		return GeneratedSeedNodesContainer;
	}

	/// <summary>
	/// Stores the node and every saveable inside its tile bounds into NodeSavedObjectsLookup.
	/// Objects outside the bounds move to the dump container. With destroy true, the saved objects
	/// are removed from the scene.
	/// </summary>
	void SaveNode (Node node, bool destroy = true)
	{
		var nodePos = node.Position;
		nodePos.y = 0f;
		_tileBounds.center = nodePos;

		// Time is frozen while saving and the two previous values are put back at the end, so
		// physics does not move objects during the bounds checks.
		var fixedDeltaTime = Time.timeScale;
		var timeScale = Time.fixedDeltaTime;
		Time.fixedDeltaTime = 0.0f;
		Time.timeScale = 0.0f;
		var nodeData = SavingUtilities.Save (node);
		int index = 0;
		var nodeObjects = new JObject();
		// Indexes the dictionary directly, so callers must ensure the node has a saving container.
		_generatedSavingNodeTransforms[node.Name]
			.GetComponentsInChildren<SaveablePrefab>(true)
		.Slinq()
		.ForEach((SaveablePrefab sp) =>
		{
			if (_tileBounds.Contains(sp.transform.position))
			{
				ParentObjectToTransform(sp, _generatedSavingNodeTransforms[node.Name]);
				// The running index prefixes each key, so objects with the same name get distinct
				// fields, such as "[0]Crate" and "[1]Crate".
				nodeObjects.AddField("[" + index++ + "]" + sp.name, SavingUtilities.SavePrefabToJObject(sp));
				if (destroy) BravaNia.Destroy (sp.gameObject);
			}
			else
			{
				ParentObjectToTransform(sp, _dumpedContainerTransform);
			}
		});

		// Dumped objects that now lie inside this tile are claimed and saved with it, continuing
		// the same index.
		_dumpedContainerTransform
			.GetComponentsInChildren<SaveablePrefab>(true)
		.Slinq()
		.ForEach((SaveablePrefab sp) =>
		{
			if (_tileBounds.Contains(sp.transform.position))
			{
				ParentObjectToTransform(sp, _generatedSavingNodeTransforms[node.Name]);
				nodeObjects.AddField("[" + index++ + "]" + sp.name, SavingUtilities.SavePrefabToJObject(sp));
				if (destroy) BravaNia.Destroy (sp.gameObject);
			}
		});
		nodeData.AddField ("Objects", nodeObjects);
		// Adding a null entry and then assigning makes the save overwrite any earlier entry for
		// this node.
		if (!_nodeSavedObjectsLookup.ContainsKey(node.Name)) _nodeSavedObjectsLookup.Add (node.Name, null);
		_nodeSavedObjectsLookup[node.Name] = nodeData;
		
		Time.fixedDeltaTime = timeScale;
		Time.timeScale = fixedDeltaTime;
	}

	/// <summary>
	/// Requires both a saved entry and a saving container for the node. It records the current
	/// loading containers for NodeLoader before loading. If either is missing, it logs an error.
	/// </summary>
	void LoadNode (string name, Action OnComplete)
	{
		if (_nodeSavedObjectsLookup.ContainsKey(name))
		{
			if (_generatedSavingNodeTransforms.ContainsKey(name))
			{
				_currentSavingNodeTransform = GetSavingNodeTransform(name);
				_currentSeedNodeTransform = GetSeedNodeTransform (name);
				NodeLoader.LoadNode (name, _currentSavingNodeTransform, _nodeSavedObjectsLookup[name], OnComplete);
			}
			else
			{
				Debug.LogError (":: No valid terrain parent found. Loading was aborted for node [" + name + "]");
			}
		}
		else
		{
			Debug.LogError (":: Node not found in lookup [" + name + "]");
			// With no saved entry, the callback still runs, so the player unfreeze in
			// CheckLoadTiles also happens for freshly generated nodes.
			if (OnComplete != null) OnComplete();
		}
	}

	public JObject Save ()
	{
		// Saves the nine current tiles without destroying their objects, so the lookup is up to
		// date while the scene stays intact.
		for (int i = 0; i < GRID_SIZE; i++)
		{
			for (int j = 0; j < GRID_SIZE; j++)
			{
				var tileEngine = _terrainGrid[i,j].GetComponent<PRINELIXTerrainEngine>();
				Node node = tileEngine.Node;
				if (node != null)
				{
					if (node.FullyGenerated && _generatedSavingNodeTransforms.ContainsKey(node.Name))
					{
						SaveNode (node, false);
					}
				}
				else
				{
					Debug.LogError ("TerrainGeneration::Save:: Node is null.");
				}
			}
		}

		var saveData = new JObject();
		saveData.AddField ("playerPosition", JSerializer.Serialize (PlayerObject.position));
		saveData.AddField ("worldSeed", JSerializer.Serialize (WORLD_SEED));
		saveData.AddField ("WorldOriginPoint", JSerializer.Serialize (WorldOriginPoint));
		var nodesData = new JObject ();
		
		int nodeIndex = 0;
		// A single counter runs across both groups. With two saved entries and three other visited
		// nodes, the keys are "[0]Node" through "[4]Node", and the saved entries come first.
		_nodeSavedObjectsLookup.Slinq().ForEach ((node) =>
		{
			nodesData.AddField ("[" + nodeIndex++ + "]" + "Node", node.Value);
		});

		// Nodes never saved with objects are stored bare, so every visited node appears exactly
		// once.
		VisitedTileNodes.Slinq().Where((node) => !_nodeSavedObjectsLookup.ContainsKey(node.Name))
			.ForEach ((node) =>
			{
				nodesData.AddField ("[" + nodeIndex++ + "]" + "Node", SavingUtilities.Save (node));
			});

		saveData.AddField ("Nodes", nodesData);
		
		return saveData;
	}

	public void Load (JObject data)
	{
		// Missing or empty data only logs an error; the world seed, origin and nodes stay as they
		// are.
		if (data != null && data.Type != JObject.FieldType.NULL && data.Children != null)
		{
			var loadedPlayerPosition = JSerializer.Deserialize <Vector3>(
				data.GetField("playerPosition")
			);

			int loadedSeed = data
				.GetField("worldSeed")
				.GetValue<int>();
			
			WORLD_SEED = loadedSeed;

			var loadedWorldOrigin = JSerializer.Deserialize <Vector3>(
				data.GetField("WorldOriginPoint")
			);

			WorldOriginPoint = loadedWorldOrigin;

			List <Node> loadedNodes = new List<Node>();
			var nodes = data.GetField ("Nodes");
			if (nodes.Children != null)
			{
				foreach (var nodeData in nodes.Children)
				{
					Node node = new Node();
					if (SavingUtilities.Load(node, nodeData))
					{
						loadedNodes.Add(node);
						var saveableObjects = nodeData.GetField("Objects");
						// Only nodes whose data has an Objects field go into the lookup, and the
						// whole node JObject is stored as LoadNode expects.
						if (saveableObjects)
						{
							if (!_nodeSavedObjectsLookup.ContainsKey(node.Name))
							{
								_nodeSavedObjectsLookup.Add(node.Name, null);
							}
							_nodeSavedObjectsLookup[node.Name] = nodeData;
						}

						// The position is rebuilt from the restored origin rather than read back
						// directly.
						node.Position = WorldOriginPoint - node.PositionOffset;
					}
					else
					{
						Debug.LogError ("TerrainGeneration::Load(): Error loading node.", this);
					}
				}
			}
			else
			{
				Debug.LogError ("TerrainGeneration::Load(): No nodes were saved.");
			}
			VisitedTileNodes = loadedNodes;

			// This runs LoadTerrain after VisitedTileNodes, WORLD_SEED and WorldOriginPoint are
			// set; Start skips it while SaveManager.IsLoading.
			LoadTerrain();
		}
		else
		{
			Debug.LogError("TerrainGeneration::Load(): Save Data was null or empty. A new world will be created.");
		}
	}
}
