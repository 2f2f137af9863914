/*
 * Keeps a 3×3 ring of 20-unit square cells around the player and fills each cell with pooled
 * scenery chosen per biome. When terrain generation finishes, SetupFollowSpawn sets the centre
 * cell's position: the saved position during a load, otherwise a fixed start. CreateGrid then
 * builds the nine cells and starts polling the player every 0.01 s. When the player enters an
 * outer cell, CheckPlayerPosition shifts the array so that cell becomes the centre and empties the
 * row or column that wrapped to the far side. UpdateGridPositions then lays the cells out again
 * and fills any cell flagged CanGenerate. Each cell draws from a generator seeded by its angle and
 * distance to the player's terrain node, so the same relative spot replays the same draws.
 */
using UnityEngine;
using Prinelix.Serialization.Json;

public class FollowSpawn : Singleton<FollowSpawn>, ISaveable
{
    /// <summary>
    /// Side length of one cell in world units; half of it, 20 / 2 = 10, is the distance from a
    /// cell's position to its edge in both the player test and the spawn sampling.
    /// </summary>
    const int GRID_DIMENSION = 20;
    /// <summary>
    /// Cells per side, so nine in all; UpdateGridPositions and the index shifts assume exactly 3,
    /// with [1,1] as the centre.
    /// </summary>
    const int GRID_SIZE = 3;

    /// <summary>
    /// Where CreateGrid puts the centre cell; set by Load from a save or by SetupFollowSpawn for a
    /// new game.
    /// </summary>
    Vector3 _centerGridPos;
    /// <summary>
    /// The first index moves along world x: [0,*] sits 20 units lower in x than the centre and
    /// [2,*] 20 higher. The second index moves along z the other way: [*,0] is at +20 and [*,2] at
    /// −20.
    /// </summary>
    SpawnGrid[,] _spawnGrids;

    /// <summary>
    /// Biome entries that CreateGridObjects walks for every cell; each entry holds the object kinds
    /// allowed there.
    /// </summary>
    [SerializeField]
    BiomeGrid[] GridObjects2;

    [HideInInspector]
    [SerializeField]
    GridObject[] GridObjects;

    /// <summary>
    /// Replaced at the start of each CreateGridObjects call, so every cell draws from its own
    /// sequence.
    /// </summary>
    System.Random _spawnSeed;

    /// <summary>
    /// One rule set: either tied to the single biome found under the cell centre, or, with
    /// allBiomes, used anywhere without a terrain lookup.
    /// </summary>
    [System.Serializable]
    public class BiomeGrid
    {
        public string name;
        public bool allBiomes;
        /// <summary>
        /// Compared with the biome of the terrain hit under the cell; an ISLAND entry only applies
        /// with allBiomes, because an ISLAND result is treated as no biome found.
        /// </summary>
        public NodeGeneration.Node.BiomeType _biome;
        public GridObject[] biomeParameters;
    }

    [System.Serializable]
    public class GridObject
    {
        public string Name;
        public GameObject[] objectsToSpawn;
        public LayerMask rayCastMasks;
        /// <summary>
        /// Step in world units between lattice samples when cycleGrid is set; it must be at least 1
        /// for the loops to advance. With 1 a cell gets 20 × 20 = 400 samples, with 5 it gets 4 × 4
        /// = 16.
        /// </summary>
        public int gridCheckDensity = 1;
        /// <summary>
        /// Set: a regular lattice over the cell is sampled until maxObjects are placed. Clear:
        /// maxObjects attempts are made at random spots.
        /// </summary>
        public bool cycleGrid;

        public int maxObjects = 1;
        /// <summary>
        /// Compared with a draw from 0 to 99; a sample goes ahead when the draw is at most rarity,
        /// so 0 gives a 1 in 100 chance and 99 or more lets every sample through.
        /// </summary>
        public int rarity;

        /// <summary>
        /// Blend from upright (0) to lying along the ground normal (1); the default 0.5 tilts the
        /// object halfway.
        /// </summary>
        public float align = 0.5f;

        /// <summary>
        /// Bounds in degrees between the hit normal and straight up: 0 is flat ground, 90 a
        /// vertical face.
        /// </summary>
        public float minslope;
        public float maxslope = 90;

        /// <summary>
        /// Bounds on the world y of the ray hit, both ends inclusive.
        /// </summary>
        public float minHeight;
        public float maxHeight = 50;

        public bool randomYRotation = false;
    }

    /// <summary>
    /// Reads the live centre cell, so CreateGrid must have run; the other eight cells are rebuilt
    /// around this one position.
    /// </summary>
    public JObject Save()
    {
        JObject data = new JObject();

        data.AddField("centerGridPos", JSerializer.Serialize(_spawnGrids[1,1].Grid.position));

        return data;
    }

    /// <summary>
    /// Sets only the stored field; the cells move to it the next time CreateGrid runs, not at once.
    /// </summary>
    public void Load(JObject data)
    {
        if (data != null && !data.IsNull())
        {
            // Absent or null data leaves the centre as it is; SetupFollowSpawn then keeps it only
            // if a load was in progress at Start, or at terrain generation if that came first.
            Vector3 _centerGridPos = JSerializer.Deserialize<Vector3>(data.GetField("centerGridPos"));
            this._centerGridPos = _centerGridPos;
        }
    }

    Transform _player;
    Transform _transform;

    /// <summary>
    /// Copied from SaveManager.IsLoading in Start; decides whether SetupFollowSpawn keeps a loaded
    /// centre.
    /// </summary>
    bool _isLoading;

    /// <summary>
    /// Subscribing here lets SetupFollowSpawn fire even before this object's Start, a case
    /// SetupFollowSpawn handles.
    /// </summary>
    void Awake()
    {
        Singleton<WorldRecenter>.Instance.RecenterWorld += RecenterWaypoints;
        Singleton<TerrainGeneration>.Instance.TerrainGenerated += SetupFollowSpawn;
    }

    void Start()
    {
        // The lookup result is used directly, so a scene with no object tagged Player throws here.
        _player = GameObject.FindWithTag("Player").GetComponent<Transform>();
        _transform = GetComponent<Transform>();
        // Spawned positions are later converted into this transform's local space.
        _transform.position = Vector3.zero;
        _isLoading = SaveManager.IsLoading;
    }

    void SetupFollowSpawn()
    {
        // Terrain generated before Start ran: Start's set-up is done here first.
        if (_transform == null)
        {
            Start();
        }
        if(!_isLoading)
        {
            // New-game centre at −50 on x and z, at this object's height.
            _centerGridPos = new Vector3(-50, _transform.position.y, -50);
        }
        CreateGrid();
    }

    void OnDestroy()
    {
        if(Singleton<WorldRecenter>.Instance)
        Singleton<WorldRecenter>.Instance.RecenterWorld -= RecenterWaypoints;

        if (Singleton<TerrainGeneration>.Instance)
            Singleton<TerrainGeneration>.Instance.TerrainGenerated -= SetupFollowSpawn;
    }

    /// <summary>
    /// Receives the world shift; every cell is emptied, moved by the opposite amount and filled
    /// again, which reseeds it from its new position.
    /// </summary>
    void RecenterWaypoints(Vector3 position)
    {

        foreach(SpawnGrid _sg in _spawnGrids)
        {
            // childCount is read once and index 0 is taken on each pass, so each pass works on
            // whichever child is first at that moment.
            int childCount = _sg.Grid.childCount;
            for (int i = 0; i < childCount; i++)
            {
                ObjectPoolManager.DestroyPooled(_sg.Grid.GetChild(0).gameObject);
            }
            _sg.Grid.position -= position;
            _sg.CanGenerate = true;
            CreateGridObjects(_sg);
        }
    }

    /// <summary>
    /// Makes nine new empty cell objects under this transform, each named by its indices, on this
    /// object's layer and flagged to generate.
    /// </summary>
    void CreateGrid()
    {
        _spawnGrids = new SpawnGrid[GRID_SIZE, GRID_SIZE];
        for (int z = 0; z < GRID_SIZE; z++)
        {
            for (int x = 0; x < GRID_SIZE; x++)
            {
                Transform go = new GameObject("Spawn_Grid_" + z + "_" + x).GetComponent<Transform>();
                go.parent = _transform;
                go.gameObject.layer = this.gameObject.layer;
                _spawnGrids[z, x] = new SpawnGrid(go);
                _spawnGrids[z, x].CanGenerate = true;
            }
        }

        // Only the centre gets an explicit position here; UpdateGridPositions places the other
        // eight from it and fills all nine.
        _spawnGrids[1, 1].Grid.position = _centerGridPos;

        // Polls by method name after 1 s, then every 0.01 s.
        InvokeRepeating("CheckPlayerPosition", 1f, 0.01f);
        UpdateGridPositions();
    }

    void CheckPlayerPosition()
    {
        // Skips polling until the grid's last cell is filled.
        if (_spawnGrids[2, 2] == null)
            return;

        Vector3 playerPos = _player.position;
        SpawnGrid closestGrid = null;
        int xIndexOffset = 0;
        int zIndexOffset = 0;

        for (int z = 0; z < GRID_SIZE; z++)
        {
            for (int x = 0; x < GRID_SIZE; x++)
            {
                Vector3 gridPos = _spawnGrids[z, x].Grid.position;

                // A cell covers 10 units either side of its position on x and z, edges included;
                // the player's height is ignored.
                if (playerPos.x >= gridPos.x - GRID_DIMENSION / 2 && playerPos.x <= gridPos.x + GRID_DIMENSION / 2 &&
                   playerPos.z >= gridPos.z - GRID_DIMENSION / 2 && playerPos.z <= gridPos.z + GRID_DIMENSION / 2)
                {
                    closestGrid = _spawnGrids[z, x];
                    // Offsets that bring the found cell to [1,1]; a player in [2,1], for example,
                    // gives xIndexOffset 0 and zIndexOffset −1.
                    xIndexOffset = 1 - x;
                    zIndexOffset = 1 - z;
                    // Leaves only the inner loop; the outer loop keeps scanning.
                    break;
                }
            }
        }

        // If no cell contains the player, closestGrid stays null and both offsets stay 0, so the
        // array is rebuilt with every cell in its old slot.
        if (closestGrid != _spawnGrids[1, 1])
        {
            SpawnGrid[,] grids = new SpawnGrid[GRID_SIZE, GRID_SIZE];

            for (int z = 0; z < GRID_SIZE; z++)
            {
                for (int x = 0; x < GRID_SIZE; x++)
                {
                    // In the example, offset −1 sends row 0 to −1, which is out of range, so that
                    // row is emptied and flagged. It then wraps to index 2, while rows 1 and 2
                    // move to 0 and 1.
                    int newIndexX = x + xIndexOffset;
                    int newIndexZ = z + zIndexOffset;
                    if (newIndexX < 0 || newIndexX > GRID_SIZE - 1 || newIndexZ < 0 || newIndexZ > GRID_SIZE - 1)
                    {
                        _spawnGrids[z, x].CanGenerate = true;

                        int count = _spawnGrids[z, x].Grid.childCount;
                        for (int i = 0; i < count; i++)
                        {
                            ObjectPoolManager.DestroyPooled(_spawnGrids[z, x].Grid.GetChild(0).gameObject);
                        }
                    }

                    // Offsets are only −1, 0 or 1, so wrapping sends −1 to the last index and 3 to
                    // index 0.
                    if (newIndexX < 0)
                        newIndexX = GRID_SIZE - 1;
                    else if (newIndexX > GRID_SIZE - 1)
                        newIndexX = 0;

                    if (newIndexZ < 0)
                        newIndexZ = GRID_SIZE - 1;
                    else if (newIndexZ > GRID_SIZE - 1)
                        newIndexZ = 0;

                    grids[newIndexZ, newIndexX] = _spawnGrids[z, x];
                    // Renamed so each cell's name keeps matching its array slot.
                    _spawnGrids[z, x].Grid.gameObject.name = "Spawn_Grid_" + newIndexZ + "_" + newIndexX;
                }
            }

            _spawnGrids = grids;

            // Recycled cells still carry CanGenerate and are filled at their new spots; the others
            // keep their objects.
            UpdateGridPositions();
        }
    }

    /// <summary>
    /// Places the eight outer cells 20 units from the centre on x, z or both, at this object's
    /// height (the centre keeps its own y). It then fills any cell still flagged.
    /// </summary>
    void UpdateGridPositions()
    {
        _spawnGrids[0, 0].Grid.position = new Vector3(_spawnGrids[1, 1].Grid.position.x - GRID_DIMENSION, _transform.position.y, _spawnGrids[1, 1].Grid.position.z + GRID_DIMENSION);
        _spawnGrids[0, 1].Grid.position = new Vector3(_spawnGrids[1, 1].Grid.position.x - GRID_DIMENSION, _transform.position.y, _spawnGrids[1, 1].Grid.position.z);
        _spawnGrids[0, 2].Grid.position = new Vector3(_spawnGrids[1, 1].Grid.position.x - GRID_DIMENSION, _transform.position.y, _spawnGrids[1, 1].Grid.position.z - GRID_DIMENSION);
        _spawnGrids[1, 0].Grid.position = new Vector3(_spawnGrids[1, 1].Grid.position.x, _transform.position.y, _spawnGrids[1, 1].Grid.position.z + GRID_DIMENSION);
        _spawnGrids[1, 2].Grid.position = new Vector3(_spawnGrids[1, 1].Grid.position.x, _transform.position.y, _spawnGrids[1, 1].Grid.position.z - GRID_DIMENSION);
        _spawnGrids[2, 0].Grid.position = new Vector3(_spawnGrids[1, 1].Grid.position.x + GRID_DIMENSION, _transform.position.y, _spawnGrids[1, 1].Grid.position.z + GRID_DIMENSION);
        _spawnGrids[2, 1].Grid.position = new Vector3(_spawnGrids[1, 1].Grid.position.x + GRID_DIMENSION, _transform.position.y, _spawnGrids[1, 1].Grid.position.z);
        _spawnGrids[2, 2].Grid.position = new Vector3(_spawnGrids[1, 1].Grid.position.x + GRID_DIMENSION, _transform.position.y, _spawnGrids[1, 1].Grid.position.z - GRID_DIMENSION);

        for (int z = 0; z < GRID_SIZE; z++)
        {
            for (int x = 0; x < GRID_SIZE; x++)
            {
                if(_spawnGrids[z,x].CanGenerate)
                {
                    CreateGridObjects(_spawnGrids[z,x]);
                }
            }
        }
    }

    /// <summary>
    /// Pairs a cell's transform, which parents everything spawned in it, with the flag
    /// UpdateGridPositions checks before filling it.
    /// </summary>
    public class SpawnGrid
    {
        public Transform Grid;
        public bool CanGenerate = true;

        public SpawnGrid(Transform grid)
        {
            Grid = grid;
        }
    }

    void CreateGridObjects(SpawnGrid grid)
    {
        // Cleared first, so the cell is not filled again until it is recycled or recentred.
        grid.CanGenerate = false;

        Vector3 playerTerrainpos = new Vector3(Singleton<TerrainGeneration>.Instance.PlayerTerrain.Node.Position.x, 0, Singleton<TerrainGeneration>.Instance.PlayerTerrain.Node.Position.z);
        Vector3 gridPos = new Vector3(grid.Grid.position.x, 0, grid.Grid.position.z);

        // Angle in degrees from the player's terrain node to the cell, on the XZ plane.
        float angle = Mathf.Atan2(gridPos.z - playerTerrainpos.z, gridPos.x - playerTerrainpos.x) * 180 / Mathf.PI;

        // dir keeps height, so its length is the 3D distance.
        Vector3 dir = Singleton<TerrainGeneration>.Instance.PlayerTerrain.Node.Position - grid.Grid.position;

        // Example: a cell 20 units along +x from the node, at the same height, gives angle 0 and
        // distance 20, so the seed is WORLD_SEED + 20; a cell 20 units along +z gives 90 + 20 =
        // 110. The sum is truncated to int, so nearby spots can share a seed.
        _spawnSeed = new System.Random(TerrainGeneration.WORLD_SEED + (int)(angle + dir.magnitude));
        // Create Objects in Grid Cell
        foreach (BiomeGrid _biome in GridObjects2)
        {
            // ISLAND stands for no biome found until the raycast sets a real one.
            NodeGeneration.Node.BiomeType biomeType = NodeGeneration.Node.BiomeType.ISLAND;          
            if (!_biome.allBiomes)
            {
                // Raycast to find Terrain Biome
                RaycastHit hit;
                // Cast from 50 units above the cell centre, straight down for up to 500 units,
                // against the terrain layer only.
                if (Physics.Raycast(grid.Grid.position + Vector3.up * 50, Vector3.down, out hit, 500f, 1 << Layers.TERRAIN))
                {
                    PRINELIXTerrainEngine be = hit.collider.GetComponent<PRINELIXTerrainEngine>();
                    if (be)
                        biomeType = be.Node.Biome;
                }

                // if the biome type is still island, we havent found our biome type, so skip this entry, there is a chance its between 2 nodes
                if (biomeType == NodeGeneration.Node.BiomeType.ISLAND)
                    continue;
            }
   
            // With allBiomes the lookup is skipped and biomeType stays ISLAND, so the entry passes
            // through allBiomes alone.
            if (_biome._biome == biomeType || _biome.allBiomes)
            {
                // Cycle object parameters
                foreach (GridObject _gridObject in _biome.biomeParameters)
                {
                    if (_gridObject.cycleGrid)
                    {
                        int totalObjsSpawned = 0;
                        // Sample offsets run from −10 upward in steps of gridCheckDensity and stay
                        // below 10, so the lattice starts at the cell's low corner and stops short
                        // of the far edge.
                        for (int k = 0; k < GRID_DIMENSION; k += _gridObject.gridCheckDensity)
                        {
                            for (int m = 0; m < GRID_DIMENSION; m += _gridObject.gridCheckDensity)
                            {
                                // Once the cap is reached, the rest of the lattice is passed over
                                // without drawing more numbers.
                                if (totalObjsSpawned >= _gridObject.maxObjects)
                                    continue;

                                Vector3 rayCastOrigin = grid.Grid.position + new Vector3(k - (GRID_DIMENSION/2), 50, m - GRID_DIMENSION/2);
                                // Drawn before the rarity test even when unused, so each sample
                                // consumes the same draws for a given seed.
                                int randomYRot = _spawnSeed.Next(360);

                                // Rarity
                                if (_spawnSeed.Next(100) <= _gridObject.rarity)
                                {
                                    // Raycast at found position
                                    RaycastHit hit;
                                    // Cast from 50 units above the sample, 200 units down, against
                                    // this entry's masks.
                                    if (Physics.Raycast(rayCastOrigin, Vector3.down, out hit, 200f, _gridObject.rayCastMasks.value))
                                    {
                                        // 57.29578 is 180/π; it converts the angle between the hit
                                        // normal and up from radians to degrees.
                                        float slope = Mathf.Acos(Vector3.Dot(hit.normal, Vector3.up)) * 57.29578f;
                                        Vector3 pos = hit.point;
                                        // when slope and height conditions are met
                                        if (slope >= _gridObject.minslope && slope <= _gridObject.maxslope && pos.y >= _gridObject.minHeight && pos.y <= _gridObject.maxHeight)
                                        {
                                            pos = _transform.worldToLocalMatrix.MultiplyPoint3x4(pos);
                                            Vector3 normal = _transform.worldToLocalMatrix.MultiplyVector(hit.normal);
                                            Vector3 newNormal = Vector3.Lerp(Vector3.up, normal, _gridObject.align).normalized;
                                            // This rotation only tilts the object; any turn about
                                            // up comes from randomYRot.
                                            Quaternion rot = Quaternion.FromToRotation(Vector3.up, newNormal);
                                            // Picks one prefab at random from the list, so
                                            // objectsToSpawn must not be empty.
                                            GameObject objToSpawn = ObjectPoolManager.CreatePooled(_gridObject.objectsToSpawn[_spawnSeed.Next(_gridObject.objectsToSpawn.Length)], pos, rot);
                                            if (_gridObject.randomYRotation)
                                                objToSpawn.GetComponent<Transform>().Rotate(Vector3.up * randomYRot);
                                            // Parenting to the cell is what lets clearing,
                                            // recentring and ClearPatch reach the object.
                                            objToSpawn.GetComponent<Transform>().parent = grid.Grid;
                                            totalObjsSpawned++;
                                            continue;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // Each of the maxObjects tries lands at a random point; a failed rarity,
                        // ray, slope or height test uses up the try, so a cell ends with at most
                        // maxObjects of this kind.
                        for (int i = 0; i < _gridObject.maxObjects; i++)
                        {
                            // Create Raycast to find Grid Objects
                            Vector3 rayCastOrigin = grid.Grid.position + new Vector3(_spawnSeed.Next(-GRID_DIMENSION/2, GRID_DIMENSION/2), 50, _spawnSeed.Next(-GRID_DIMENSION/2, GRID_DIMENSION/2));
                            int randomYRot = _spawnSeed.Next(360);

                            // Rarity
                            if (_spawnSeed.Next(100) > _gridObject.rarity)
                                continue;

                            // Raycast at found position
                            RaycastHit hit;
                            if (Physics.Raycast(rayCastOrigin, Vector3.down, out hit, 500f, _gridObject.rayCastMasks.value))
                            {
                                float slope = Mathf.Acos(Vector3.Dot(hit.normal, Vector3.up)) * 57.29578f;
                                Vector3 pos = hit.point;
                                // when slope and height conditions are met
                                if (slope >= _gridObject.minslope && slope <= _gridObject.maxslope && pos.y >= _gridObject.minHeight && pos.y <= _gridObject.maxHeight)
                                {
                                    pos = _transform.worldToLocalMatrix.MultiplyPoint3x4(pos);
                                    Vector3 normal = _transform.worldToLocalMatrix.MultiplyVector(hit.normal);
                                    Vector3 newNormal = Vector3.Lerp(Vector3.up, normal, _gridObject.align).normalized;
                                    Quaternion rot = Quaternion.FromToRotation(Vector3.up, newNormal);
                                    GameObject objToSpawn = ObjectPoolManager.CreatePooled(_gridObject.objectsToSpawn[_spawnSeed.Next(_gridObject.objectsToSpawn.Length)], pos, rot);
                                    if (_gridObject.randomYRotation)
                                        objToSpawn.GetComponent<Transform>().Rotate(Vector3.up * randomYRot);
                                    objToSpawn.GetComponent<Transform>().parent = grid.Grid;
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Removes every spawned object in all nine cells whose position lies within radius of the
    /// point, measured in 3D.
    /// </summary>
    public void ClearPatch(Vector3 position, float radius)
    {

        foreach (SpawnGrid grid in _spawnGrids)
        {
            foreach (Transform child in grid.Grid)
            {
                if (Vector3.Distance(child.position, position) <= radius)
                {
                    BravaNia.Destroy(child.gameObject);
                }
            }
        }
    }
}
