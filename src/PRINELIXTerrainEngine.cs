/*
 * Turns one terrain node's height map into a render mesh and a TerrainCollider, then places
 * procedural objects on the tile with a random generator seeded per node. GenerateTileMesh must
 * run first, because GenerateObjects reads the collider's TerrainData. From it GenerateObjects
 * builds a 64 × 64 grid of sample points holding height, ground rotation and steepness, and
 * reseeds _randomTileSeed from the world seed and the node. It then hands each procedural object
 * type to that type's GenerateObjects component. Both placement methods draw from _randomTileSeed
 * and filter by the node's biome; GenerateProceduralObject also reads the grid and marks points
 * occupied as objects claim them.
 */
using UnityEngine;
using UnityEngine.Rendering;
using System;

[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
[RequireComponent(typeof(TerrainCollider))]

public class PRINELIXTerrainEngine : MonoBehaviour
{
    public bool visible;

    TerrainGeneration _terrainGeneration;
    /// <summary>
    /// GenerateTileMesh logs an error and stops when this is null.
    /// </summary>
    public NodeGeneration.Node Node { get { return _node; } set { _node = value; } }

    public string nodeName;
    NodeGeneration.Node _node;

    [SerializeField]
    NodeGeneration.Node.BiomeType _biome;

    /// <summary>
    /// Seeded in GenerateObjects from WORLD_SEED − SeedEffect, so a node replays the same sequence
    /// each time, as long as draws happen in the same order.
    /// </summary>
    System.Random _randomTileSeed;
    public bool ReadyToLoad;

    /// <summary>
    /// Cached in Awake; added to sampled heights in GenerateObjects and subtracted from the node
    /// position in GenerateProceduralObjectPos.
    /// </summary>
    float _terrainYPosition;

    Transform _transform;
    /// <summary>
    /// Components are looked up on first use and then cached.
    /// </summary>
    public Transform Transform { get { if (_transform == null) _transform = GetComponent<Transform>(); return _transform; } set { _transform = value; } }

    Renderer _renderer;
    public Renderer Renderer { get { if (_renderer == null) _renderer = GetComponent<Renderer>(); return _renderer; } set { _renderer = value; } }

    TerrainCollider _terrainCollider;
    public TerrainCollider TerrainCollider { get { if (_terrainCollider == null) _terrainCollider = GetComponent<TerrainCollider>(); return _terrainCollider; } set { _terrainCollider = value; } }

    /// <summary>
    /// Points per side of the sample grid; must match the 64 × 64 size of _gridVector.
    /// </summary>
    int indexSize = 64;
    /// <summary>
    /// Set after the first GenerateTileMesh. Later calls reuse the existing mesh and rewrite only
    /// vertices, UVs and normals, so the height map resolution must stay the same between calls or
    /// the kept triangles no longer fit.
    /// </summary>
    bool _memorised;

    /// <summary>
    /// Rebuilt by each GenerateObjects; its occupied flags are shared by every object type placed
    /// afterwards on this tile.
    /// </summary>
    Points[,] _gridVector = new Points[64, 64];
    public bool CanLoadBiome = true;

    public int currentSeed;
    public int newcurrentSeed;

    /// <summary>
    /// TerrainGeneration must already exist, since its height offset is read here.
    /// </summary>
    void Awake()
    {
        _terrainGeneration = Singleton<TerrainGeneration>.Instance;
        _terrainYPosition = _terrainGeneration.terrainYPosition;
    }

    public void GenerateTileMesh()
    {
        if (_node == null)
        {
            Debug.LogError("PrinelixTerrainEngine::GenerateTileMesh:: Node is null.");
            return;
        }

        _biome = _node.Biome;

        Mesh mesh = null;
        if (_memorised)
        {
            mesh = GetComponent<MeshFilter>().mesh;
        }
        else
        {
            mesh = new Mesh();
            mesh.name = "TerrainMesh";
        }

        // The tile spans 256 world units on x and z whatever the resolution.
        int worldPatchWith = 256;
        // Example: heightMapResolution 257 gives 256 quads per side, 257 × 257 vertices and a
        // meshScale of 256 / 256 = 1 unit per vertex; at 129 the spacing is 2.
        int hmResolution = (_terrainGeneration.heightMapResolution - 1);

        int verticesWithSize = hmResolution + 1;
        int verticesHeightSize = hmResolution + 1;
        int verticesTotalLength = verticesWithSize * verticesHeightSize;

        Vector3[] meshVertices = new Vector3[verticesTotalLength];
        Vector2[] meshUVs = new Vector2[verticesTotalLength];

        Vector2 uvScale = new Vector2(1.0f / (verticesWithSize - 1f), 1.0f / (verticesHeightSize - 1f));
        Vector3 meshScale = new Vector3(worldPatchWith / (verticesWithSize - 1f), 1f, worldPatchWith / (verticesHeightSize - 1f));

        for (int y = 0; y < verticesHeightSize; y++)
        {
            for (int x = 0; x < verticesWithSize; x++)
            {
                // HeightMap is indexed [y, x]; each value is multiplied by 135, matching the
                // TerrainData height of 135.
                float height = _node.HeightMap[y, x];
                Vector3 vertexPoint = new Vector3(x, height * 135, y);

                // Vertices are stored with x as the major index (x × width + y); width and height
                // are equal, so every index stays in range.
                meshVertices[x * verticesWithSize + y] = Vector3.Scale(meshScale, vertexPoint);
                meshUVs[x * verticesWithSize + y] = Vector2.Scale(new Vector2(x, y), uvScale);
            }
        }

        mesh.vertices = meshVertices;
        mesh.uv = meshUVs;

        if (!_memorised)
        {
            int quadsWithSize = hmResolution;
            int quadsHeightSize = hmResolution;

            // Two triangles per quad, three indices each; 256 quads per side gives 256 × 256 × 6 =
            // 393,216 indices.
            int[] meshTriangles = new int[quadsHeightSize * quadsWithSize * 6];
            int quadVertexStride = hmResolution + 1;
            int index = 0;

            for (int y = 0; y < quadsHeightSize; y++)
            {
                for (int x = 0; x < quadsWithSize; x++)
                {
                    meshTriangles[index++] = (y + 0) * quadVertexStride + (x + 0);
                    meshTriangles[index++] = (y + 0) * quadVertexStride + (x + 1);
                    meshTriangles[index++] = (y + 1) * quadVertexStride + (x + 1);
                    meshTriangles[index++] = (y + 0) * quadVertexStride + (x + 0);
                    meshTriangles[index++] = (y + 1) * quadVertexStride + (x + 0 + 1);
                    meshTriangles[index++] = (y + 1) * quadVertexStride + (x + 0);
                }
            }

            mesh.triangles = meshTriangles;
            // Normals and tangents are computed on the first build; later calls recompute normals
            // only.
            mesh.RecalculateNormals();
            mesh.RecalculateTangents();
            mesh.Optimize();
        }
        else
            mesh.RecalculateNormals();

        GetComponent<MeshFilter>().mesh = mesh;
        // An existing TerrainData keeps its earlier resolution and size; a new one is made to
        // cover 256 × 135 × 256 units.
        _terrainCollider = GetComponent<TerrainCollider>();

        TerrainData data;
        if (_terrainCollider.terrainData)
            data = _terrainCollider.terrainData;
        else
        {
            data = new TerrainData();
            data.heightmapResolution = hmResolution + 1;
            data.size = new Vector3(worldPatchWith, 135, worldPatchWith);
        }

        // SetHeights takes [y, x] heights normalised to 0–1, so a stored 1 reaches 135 units, the
        // same as the mesh.
        data.SetHeights(0, 0, _node.HeightMap);

        _terrainCollider.terrainData = data;
        _memorised = true;
    }

    public void GenerateObjects()
    {
        nodeName = _node.Name;

        Transform savingTransform = null;
        Transform seedTransform = null;

        // One saving container and one seed container exist per node name; each is made on the
        // node's first visit, kept in TerrainGeneration's dictionaries and reused afterwards.
        if (!_terrainGeneration.GeneratedSavingNodeTransforms.ContainsKey(_node.Name))
        {
            GameObject generator = new GameObject();
            savingTransform = generator.GetComponent<Transform>();
            savingTransform.parent = _terrainGeneration.GeneratedSavingNodesContainer;
            savingTransform.name = _node.Name;
            _terrainGeneration.GeneratedSavingNodeTransforms.Add(_node.Name, savingTransform);
        }
        else
        {
            savingTransform = _terrainGeneration.GeneratedSavingNodeTransforms[_node.Name];
        }

        if (!_terrainGeneration.GeneratedSeedNodeTransforms.ContainsKey(_node.Name))
        {
            GameObject generator = new GameObject();
            seedTransform = generator.GetComponent<Transform>();
            seedTransform.parent = _terrainGeneration.GeneratedSeedNodesContainer;
            seedTransform.name = _node.Name;
            _terrainGeneration.GeneratedSeedNodeTransforms.Add(_node.Name, seedTransform);
        }
        else
        {
            seedTransform = _terrainGeneration.GeneratedSeedNodeTransforms[_node.Name];
        }

        // Moved to the node every time, even when object generation is turned off.
        savingTransform.position = Node.Position;
        seedTransform.position = Node.Position;

        if (!_terrainGeneration.generateObjects)
            return;

        _randomTileSeed = new System.Random(TerrainGeneration.WORLD_SEED - _node.SeedEffect);
        
        int gridDensity = indexSize;
        // Integer division happens before the float conversion: (257 − 1) / 64 gives 4 height
        // samples per grid step, and heightMapSteps is 256 / 64 = 4 world units.
        float dividedBy = (_terrainGeneration.heightMapResolution - 1) / gridDensity;
        float heightMapSteps = 256 / gridDensity;

        TerrainData _tData = GetComponent<TerrainCollider>().terrainData;

        _gridVector = new Points[indexSize,indexSize];

        for (int row = 0; row < gridDensity; row++)
        {
            for (int col = 0; col < gridDensity; col++)
            {
                // GetHeight takes height-map sample indices, so at resolution 257 column 10 reads
                // sample 40; the tile's height offset is then added.
                float correctHeight = _tData.GetHeight((int)dividedBy * col, (int)dividedBy * row);
                correctHeight += _terrainYPosition;
                Vector3 position = new Vector3(transform.position.x + heightMapSteps * col, correctHeight, transform.position.z + heightMapSteps * row);

                // Normalised 0–1 tile coordinates for the interpolated normal and steepness;
                // column 63 gives 252 / 256 ≈ 0.98, so the far edge is never sampled.
                float normX = (position.x - transform.position.x) / 256;
                float normY = (position.z - transform.position.z) / 256;
                Quaternion rotation = Quaternion.FromToRotation(Vector3.up, _tData.GetInterpolatedNormal(normX, normY));

                // Unity gives steepness in degrees; GenerateProceduralObject compares it with
                // maxSteepness.
                float steepNess = _tData.GetSteepness(normX, normY);

                // Rows run along z and columns along x.
                _gridVector[row, col] = new Points(position, rotation, false, steepNess);
            }
        }

        foreach(GameObject _go in _terrainGeneration.proceduralObjects)
        {
            bool saving = false;

            GenerateObjects _genObjs = _go.GetComponent<GenerateObjects>();

            // saving is true only when the node was already fully generated and the type keeps
            // saved objects; on a node's first generation it stays false.
            if (_node.FullyGenerated && _genObjs.saveObjects)
                saving = true;

            else if (_node.FullyGenerated && !_node.FullyGenerated && _genObjs.saveObjects || _node.FullyGenerated && !_genObjs.saveObjects)
                saving = false;

            _genObjs.GenerateObject(gameObject, seedTransform, savingTransform, saving);
        }

        // Set after every type has run, so on this node's next GenerateObjects, types that save
        // objects get saving true and GenerateProceduralObjectPos skips them.
        _node.FullyGenerated = true;
        _node.FullyStitched = true;
    }

    /// <summary>
    /// Makes spawnAmount attempts for one type, all at the same spot: the node position, lowered by
    /// the terrain height offset, plus the type's offsetPosition.
    /// </summary>
    public void GenerateProceduralObjectPos(GenerateObjects _genObjs, Transform _generatedNormalParent, Transform _generatedSaveParent)
    {
        if (!_genObjs.allBiomes)
        {
            bool hasBiome = false;

            // The type applies only when _biome appears in biomesToAffect, unless allBiomes is
            // set.
            for (int i = 0; i < _genObjs.biomesToAffect.Length; i++)
            {
                if (_genObjs.biomesToAffect[i] == _biome)
                    hasBiome = true;
            }

            if (!hasBiome)
                return;
        }

        Transform spawnParent = null;

        if (_genObjs.saveObjects)
            spawnParent = _generatedSaveParent;
        else
            spawnParent = _generatedNormalParent;

        int objectCount = 0;

        for (int i = 0; i < _genObjs.spawnAmount; i++)
        {
            // All three draws happen on every attempt, including failed ones, so the sequence
            // stays aligned for a given seed.
            int index = _randomTileSeed.Next(0, _genObjs.objects.Length);

            float scaleModifier = (float)_randomTileSeed.NextDouble();
            float spawnModifier = (float)_randomTileSeed.NextDouble();

            // spawnChance is a percentage: a value of 25 passes when the draw is below 0.25.
            if (spawnModifier < _genObjs.spawnChance / 100f)
            {
                // Types that save objects are skipped once the node has been fully generated.
                if (_node.FullyGenerated && _genObjs.saveObjects)
                    continue;

                // A capLimit of 0 means no cap.
                if (_genObjs.capLimit == 0 || objectCount < _genObjs.capLimit)
                {
                    GameObject newObject = null;
                    if (_genObjs.poolObjects)
                        newObject = ObjectPoolManager.CreatePooled(_genObjs.objects[index], Node.Position + Vector3.up * -_terrainGeneration.terrainYPosition + _genObjs.offsetPosition, Quaternion.identity);
                    else
                        newObject = Instantiate(_genObjs.objects[index], Node.Position + Vector3.up * -_terrainGeneration.terrainYPosition + _genObjs.offsetPosition, Quaternion.identity) as GameObject;

                    newObject.transform.parent = spawnParent;

                    if (_genObjs.randomScale)
                    {
                        // Example: maxScale 2, minScale 0.5 and a draw of 0.1 give 0.2, which is
                        // raised to 0.5; the scale is the same on all axes.
                        float newScale = scaleModifier * _genObjs.maxScale;
                        if (newScale < _genObjs.minScale)
                        {
                            newScale = _genObjs.minScale;
                        }
                        newObject.transform.localScale = new Vector3(newScale, newScale, newScale);
                    }

                    objectCount++;
                }
            }
        }
    }

    /// <summary>
    /// Spreads one type over the sample grid, checking height, steepness and occupancy at each
    /// point, and repeats passes until more than minObjectCount points have passed.
    /// </summary>
    public void GenerateProceduralObject(GenerateObjects _genObjs, Transform _generatedNormalParent, Transform _generatedSaveParent, bool loadOccupiedPoints)
    {
        if (!_genObjs.allBiomes)
        {
            bool hasBiome = false;

            for (int i = 0; i < _genObjs.biomesToAffect.Length; i++)
            {
                if (_genObjs.biomesToAffect[i] == _biome)
                    hasBiome = true;
            }

            if (!hasBiome)
                return;
        }

        Transform spawnParent = null;

        if (_genObjs.saveObjects)
            spawnParent = _generatedSaveParent;
        else
            spawnParent = _generatedNormalParent;

        int objectCount = 0;
        int loopCount = 0;
    
        // Loops while the count is at most minObjectCount, for at most four passes (loopCount 0 to
        // 3); with minObjectCount 0, the break at the end stops after one pass. The count carries
        // over, so later passes only add.
        while (objectCount <= _genObjs.minObjectCount)
        {
            if (loopCount > 3)
                break;

            loopCount++;

            int detailAmount = _genObjs.detailAmountFactor;

            // Steps by detailAmount and skips a border of that width: with 4 it visits 4, 8 … 56,
            // so 14 × 14 = 196 points. detailAmountFactor must be at least 1.
            for (int row = detailAmount; row < indexSize - detailAmount; row += detailAmount)
            {
                for (int col = detailAmount; col < indexSize - detailAmount; col += detailAmount)
                {
                    Points point = _gridVector[ row , col];

                    if(point == null)
                    {
                        Debug.LogError("Missing Grid Point");
                        // These breaks end only the current row; once maxObjectCount is reached,
                        // each later row also ends at its first point.
                        break;
                    }

                    if (objectCount >= _genObjs.maxObjectCount)
                        break;

                    float spawnModifier = (float)_randomTileSeed.NextDouble();

                    if (spawnModifier < _genObjs.spawnChance / 100f)
                    {
                        // Types that occupy points skip points already taken; other types ignore
                        // occupancy.
                        if (_genObjs.occupyPoint && !point.occupied || !_genObjs.occupyPoint)
                        {
                            // The height test includes minHeight and excludes maxHeight; steepness
                            // must be strictly under maxSteepness.
                            if (point.Position.y >= _genObjs.minHeight && point.Position.y < _genObjs.maxHeight && point.steepNess < _genObjs.maxSteepness)
                            {
                                GameObject newObject = null;

                                int index = _randomTileSeed.Next(0, _genObjs.objects.Length);
                                int randomYRot = _randomTileSeed.Next(0, 360);

                                float scaleModifier = (float)_randomTileSeed.NextDouble();

                                // Offsets are drawn in hundredths with the upper bound excluded:
                                // min −0.5 and max 0.5 give Next(−50, 50), so −0.50 to 0.49. Equal
                                // bounds give exactly that value.
                                Vector3 randomPosition = new Vector3(_randomTileSeed.Next((int)(_genObjs.minPositionOffset.x * 100), (int)(_genObjs.maxPositionOffset.x * 100)) / 100f,
                                                 _randomTileSeed.Next((int)(_genObjs.minPositionOffset.y * 100), (int)(_genObjs.maxPositionOffset.y * 100)) / 100f,
                                                 _randomTileSeed.Next((int)(_genObjs.minPositionOffset.z * 100), (int)(_genObjs.maxPositionOffset.z * 100)) / 100f);
              
                                // With loadOccupiedPoints set nothing is spawned, but the same
                                // draws are made and points are still marked and counted, so
                                // occupancy matches a normal run.
                                if (!loadOccupiedPoints)
                                {
                                    if (_genObjs.capLimit == 0 || objectCount < _genObjs.capLimit)
                                    {
                                        if (_genObjs.poolObjects)
                                            newObject = ObjectPoolManager.CreatePooled(_genObjs.objects[index], point.Position + _genObjs.offsetPosition, Quaternion.identity);
                                        else
                                            newObject = Instantiate(_genObjs.objects[index], point.Position + _genObjs.offsetPosition, Quaternion.identity) as GameObject;
                                    
                                        newObject.transform.parent = spawnParent.transform;

                                        // Random Position shift
                                        newObject.transform.position += randomPosition;

                                        RaycastHit hit;
                                        // Casts up to 15 units down from the shifted position onto
                                        // terrain, then lifts the object above the hit by the
                                        // random and fixed y offsets.
                                        if (_genObjs.raycastSnap && Physics.Raycast(newObject.transform.position, -Vector3.up, out hit, 15, 1 << Layers.TERRAIN))
                                        {
                                            newObject.transform.position = hit.point + Vector3.up * (float)(randomPosition.y + _genObjs.offsetPosition.y);
                                        }

                                        if (_genObjs.randomScale)
                                        {
                                            float newScale = (float)scaleModifier * _genObjs.maxScale;
                                            if (newScale < _genObjs.minScale)
                                            {
                                                newScale = (float)_genObjs.minScale;
                                            }
                                            newObject.transform.localScale = new Vector3(newScale, newScale, newScale);
                                        }

                                        // terrainSnap replaces the rotation with the ground
                                        // normal's; randomRotation then turns the object about its
                                        // own up axis.
                                        if (_genObjs.terrainSnap)
                                        {
                                            newObject.transform.rotation = point.Rotation;
                                        }

                                        if (_genObjs.randomRotation)
                                        {
                                            Vector3 rot = Vector3.up * (float)randomYRot;
                                            newObject.transform.Rotate(rot);
                                        }
                                    }
                                }

                                if (_genObjs.occupyPoint)
                                    point.occupied = true;

                                // Counted even when capLimit stopped the spawn.
                                objectCount++;
                            }
                        }
                    }
                }
            }

            if (_genObjs.minObjectCount == 0) break;
        }
    }

    /// <summary>
    /// One sample of the tile grid: world position including the height offset, a rotation from up
    /// to the ground normal, the occupied flag and steepness in degrees.
    /// </summary>
    class Points
    {
        public Vector3 Position;
        public Quaternion Rotation;
        public bool occupied;

        public float steepNess;

        public Points(Vector3 pos, Quaternion rot, bool occ, float steepness)
        {
            Position = pos;
            Rotation = rot;
            occupied = occ;    
            steepNess = steepness;
        }
    }
}
