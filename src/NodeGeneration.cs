/*
 * Builds the height map and biome for one terrain node, using settings copied from the
 * TerrainGeneration singleton in Awake. GenerateNodeBiome seeds a System.Random from the world
 * seed and the node's SeedEffect, then picks a biome or takes the one passed in. It allocates a
 * square heightmapRes array and runs a chain of steps that depends on the biome: PerlinGenerator,
 * NormaliseTerrain, trench cuts and, for islands, a texture mound. Each generator stores its
 * parameters in shared fields and calls GenerateTerrain, which fills a working copy and blends it
 * back into the shared heightMap, so the generators only work while GenerateNodeBiome has that
 * array allocated. The finished array, height value and biome are handed to the Node, which saves
 * and loads its descriptive fields as JSON.
 */
using UnityEngine;
using System.Collections;
using System;
using Prinelix.Serialization.Json;

public class NodeGeneration : MonoBehaviour
{

	/// <summary>
	/// Width in cells of the border band of the height map; island counting skips it and island
	/// normalising treats it separately. Awake overwrites it from TerrainGeneration.
	/// </summary>
	private int _stitchingSmooth = 40;
	/// <summary>
	/// Biome chosen by the last GenerateNodeBiome call; GenerateTerrain reads it to pick the
	/// biome's remapping, so it must be set before any generator runs.
	/// </summary>
	private Node.BiomeType currentNodeBiome;
	/// <summary>
	/// Set for each biome, from 1 for BOTTOMLESS to 9 for ISLAND, and copied to the node.
	/// </summary>
	private int heightValue;

	//Island Tile values - can be instantly changed to Node
	private float IslandPercentageRate = 5f;
	//Shallow Sand Plains
	private float ShallowSandPlainsPercentageRate = 5f;
	//Shallow
	private float ShallowPercentageRate = 10f;
	//Medium
	private float MediumPercentageRate = 15f;
	//Sand Plains
	private float SandyPlainsPercentageRate = 20f;
	//Deep Seas
	private float DeepSeaPercentageRate = 20f;
	//Bottomless
	private float BottomlessPercentageRate = 20f;
	//Barren
	private float BarrenPercentageRate = 5f;
	//Reef
	private float ReefPercentageRate = 5f;


	/// <summary>
	/// Holds one terrain node's biome, placement, height map and flags. Save writes name, biome,
	/// fullyGenerated, heightValue, seedEffect, position and positionOffset; the height map,
	/// FullyStitched, Billboard and dominantStitch are not written, and Load leaves them unchanged.
	/// </summary>
	public class Node : ISaveable
	{
		/// <summary>
		/// RANDOM is only an input to GenerateNodeBiome, telling it to roll a biome; every other
		/// value is used as given.
		/// </summary>
		public enum BiomeType
		{
			RANDOM,
			ISLAND,
			SHALLOW_SAND_PLAINS,
			SHALLOW,
			MEDIUM,
			SAND_PLAINS,
			DEEP_SEA,
			BOTTOMLESS,
			BARREN,
			REEF
		}


		//bool if the node has been generated or not - so you cant regenerate a node which has been edited
		//Variables
		private string _name;
		private Node.BiomeType _biome;
		private Vector3 _position;
		private Vector3 _positionOffset;
		private int _heightValue;
		private float[,] _heightMap;
		private bool _fullyGenerated;
		private bool _fullyStitched;
		/// <summary>
		/// Subtracted from the world seed to seed the node's random generator, so equal values
		/// under the same world seed give the same draws.
		/// </summary>
		private int _seedEffect;
		private GameObject _billboard;
		public bool dominantStitch;

		//property rules
		public string Name { get { return this._name; } set { this._name = value; } }
		public Node.BiomeType Biome { get { return this._biome; } set { this._biome = value; } }
		public Vector3 Position { get { return this._position; } set { this._position = value; } }
		public Vector3 PositionOffset { get { return this._positionOffset; } set { this._positionOffset = value; } }
		public int HeightValue { get { return this._heightValue; } set { this._heightValue = value; } }
		public float[,] HeightMap { get { return this._heightMap; } set { this._heightMap = value; } }
		public bool FullyGenerated { get { return this._fullyGenerated; } set { this._fullyGenerated = value; } }
		public bool FullyStitched { get { return this._fullyStitched; } set { this._fullyStitched = value; } }
		public int SeedEffect { get { return this._seedEffect; } set { this._seedEffect = value; } }
		public GameObject Billboard { get { return this._billboard; } set { this._billboard = value; } }


		/*
		 * Saving
		 */
		public Prinelix.Serialization.Json.JObject Save()
		{
			// Keys here are the same names Load reads back.
			Prinelix.Serialization.Json.JObject data = new Prinelix.Serialization.Json.JObject();
			data.AddField("name", Prinelix.Serialization.Json.JSerializer.Serialize(this._name));
			data.AddField("biome", Prinelix.Serialization.Json.JSerializer.Serialize(this._biome));
			data.AddField("fullyGenerated", Prinelix.Serialization.Json.JSerializer.Serialize(this._fullyGenerated));
			data.AddField("heightValue", Prinelix.Serialization.Json.JSerializer.Serialize(this._heightValue));
			data.AddField("seedEffect", Prinelix.Serialization.Json.JSerializer.Serialize(this._seedEffect));
			data.AddField("position", Prinelix.Serialization.Json.JSerializer.Serialize(this._position));
			data.AddField("positionOffset", Prinelix.Serialization.Json.JSerializer.Serialize(this._positionOffset));
			return data;
		}

		/*
		 * Loading
		 */
		public void Load(Prinelix.Serialization.Json.JObject data)
		{
			string dataName = data.GetField("name").GetValue<string>();
			this._name = dataName;

			Node.BiomeType dataBiome = JSerializer.Deserialize<Node.BiomeType>(data.GetField("biome"));
			this._biome = dataBiome;

			bool dataFullyGenerated = data.GetField("fullyGenerated").GetValue<bool>();
			this._fullyGenerated = dataFullyGenerated;

			// Read as a float and truncated to int, so a stored 9.0 loads as 9.
			int dataHeightValue = (int)data.GetField("heightValue").GetValue<float>();

			this._heightValue = dataHeightValue;

			int dataSeedEffect = data.GetField("seedEffect").GetValue<int>();
			this._seedEffect = dataSeedEffect;

			Vector3 dataPosition = JSerializer.Deserialize<Vector3>(data.GetField("position"));
			this._position = dataPosition;

			Vector3 dataPositionOffset = JSerializer.Deserialize<Vector3>(data.GetField("positionOffset"));
			this._positionOffset = dataPositionOffset;
		}
	}

	/// <summary>
	/// Pairs a peak index with its distance to the current pixel; CompareTo orders by distance, so
	/// ArrayList.Sort puts the nearest peak first.
	/// </summary>
	public class PeakDistance : IComparable
	{
		public int id;
		public float dist;

		public int CompareTo(object obj)
		{
			// Comparing against any other type throws InvalidCastException at this cast.
			PeakDistance a = (PeakDistance)obj;
			int c = this.dist.CompareTo(a.dist);
			if (c == 0)
			{
				c = this.dist.CompareTo(a.dist);
			}
			return c;
		}
	}

	private int tileDimension;
	/// <summary>
	/// Side length of the square height map; every array here is heightmapRes by heightmapRes.
	/// </summary>
	private int heightmapRes;

	private TerrainGeneration _TerrainGeneration;
	/// <summary>
	/// Seeded once per GenerateNodeBiome call. The biome roll, trenches, Perlin layers and Voronoi
	/// peaks all draw from it in call order, so reordering those calls changes the terrain for the
	/// same seed.
	/// </summary>
	private System.Random _randomNodeSeed;

	//float heightValue per node
	private float[,] heightMap;
	/// <summary>
	/// Working copy filled by the active generator inside GenerateTerrain, then blended into
	/// heightMap and released.
	/// </summary>
	private float[,] generatedHeightMap;

	//CODE FROM EDITOR
	private enum ToolMode { Create, Texture };
	private enum GeneratorType { Perlin, Normalise, Voronoi };
	/// <summary>
	/// Set by the public generator methods; GenerateTerrain switches on it twice, once to compute
	/// and once to blend.
	/// </summary>
	private GeneratorType generatorType;

	//Voronoi params
	private int voronoiTypeInt;
	public enum FeatureType { Mountains, Hills, Plateaus };
	private enum VoronoiType { Linear, Sine, Tangent };
	private VoronoiType voronoiType;
	/// <summary>
	/// Must be at least two, since GenerateVoronoi reads the second-closest peak.
	/// </summary>
	private int voronoiCells = 16;
	private float voronoiFeatures = 1f;
	private float voronoiScale = 1f;
	private float voronoiBlend = 1f;

	//Perlin params
	private int perlinFrequency = 4;
	private float perlinAmplitude = 1f;
	private int perlinOctaves = 8;
	private float perlinBlend = 1f;

	//Normalise params
	private float normaliseMin = 0f;
	private float normaliseMax = 1f;
	private float normaliseBlend = 1f;
	//Voronoi Functions
	public struct Peak
	{
		/// <summary>
		/// Pixel coordinates in the height map and a height in [0, 1), or 0 when voronoiFeatures
		/// suppresses the peak.
		/// </summary>
		public Vector2 peakPoint;
		public float peakHeight;
	}

	/// <summary>
	/// Seeds the node's generator, picks the biome, builds the node's height map and hands it over.
	/// heightMap is cleared at the end, so the node keeps the array and the next call allocates a
	/// new one.
	/// </summary>
	public void GenerateNodeBiome(Node.BiomeType BiomeType, Node _node)
	{
		this._randomNodeSeed = new System.Random(TerrainGeneration.WORLD_SEED - _node.SeedEffect);

		heightMap = new float[heightmapRes, heightmapRes];

		//Generate a random node Biome from a set percentage
		int maxrange = 100;
		int minrange = 0;
		// Roll in 0..99, since the upper bound of Next is exclusive. It is drawn even when a fixed
		// biome is passed, so the generator advances the same way in both cases.
		int biomeTypeInt = _randomNodeSeed.Next(minrange, maxrange);

		if (BiomeType == Node.BiomeType.RANDOM)
		{
			//Island

			//lets try and stop islands spawning too close together
			bool IslandDistanceToggle = false;

			// A roll in the island band only becomes an island if no existing island node is
			// within 450 units; otherwise it falls through to the bands below.
			if (biomeTypeInt >= ((100f - IslandPercentageRate)))
			{
				IslandDistanceToggle = true;

				float islandDistanceFromWorldOrigin = Vector3.Distance(_TerrainGeneration.WorldOriginPoint, _node.Position);

				foreach (Node node in _TerrainGeneration.IslandNodes)
				{
					float distanceDifference = Vector3.Distance(node.Position, _node.Position);
					//if the island nodes differnce is too close, toggle off island creation
					if (distanceDifference < 450)
					{
						IslandDistanceToggle = false;
						break;
					}
					//if there is a island at the start of game, make sure the gap is larger
					else if ((_TerrainGeneration.startUpNodeType == Node.BiomeType.ISLAND) && islandDistanceFromWorldOrigin < 450)
					{
						// Checked inside the loop, so this origin-distance rule only applies once
						// at least one island exists.
						IslandDistanceToggle = false;
						break;
					}
				}
			}

			// Thresholds count down from 100 by the cumulative rates. With the field defaults,
			// 95..99 is ISLAND, 90..94 SHALLOW_SAND_PLAINS, 80..89 SHALLOW, 65..79 MEDIUM, 45..64
			// SAND_PLAINS, 25..44 DEEP_SEA, 5..24 BOTTOMLESS and 0..4 BARREN; Awake replaces these
			// rates. If no band matches, currentNodeBiome keeps the previous call's value.
			if (IslandDistanceToggle == true)
				currentNodeBiome = Node.BiomeType.ISLAND; //ISLAND
			else if (biomeTypeInt >= (100f - (IslandPercentageRate + ShallowSandPlainsPercentageRate)))
				currentNodeBiome = Node.BiomeType.SHALLOW_SAND_PLAINS; //Shallow Sand Plains
			else if (biomeTypeInt >= (100f - (IslandPercentageRate + ShallowSandPlainsPercentageRate + ShallowPercentageRate)))
				currentNodeBiome = Node.BiomeType.SHALLOW; //Shallow
			else if (biomeTypeInt >= (100f - (IslandPercentageRate + ShallowSandPlainsPercentageRate + ShallowPercentageRate + MediumPercentageRate)))
				currentNodeBiome = Node.BiomeType.MEDIUM; //Medium Depth
			else if (biomeTypeInt >= (100f - (IslandPercentageRate + ShallowSandPlainsPercentageRate + ShallowPercentageRate + MediumPercentageRate + SandyPlainsPercentageRate)))
				currentNodeBiome = Node.BiomeType.SAND_PLAINS; //Sand Plains
			else if (biomeTypeInt >= (100f - (IslandPercentageRate + ShallowSandPlainsPercentageRate + ShallowPercentageRate + MediumPercentageRate + SandyPlainsPercentageRate + DeepSeaPercentageRate)))
				currentNodeBiome = Node.BiomeType.DEEP_SEA; //Deep Sea
			else if (biomeTypeInt >= (100f - (IslandPercentageRate + ShallowSandPlainsPercentageRate + ShallowPercentageRate + MediumPercentageRate + SandyPlainsPercentageRate + DeepSeaPercentageRate + BottomlessPercentageRate)))
				currentNodeBiome = Node.BiomeType.BOTTOMLESS; //Bottomless
			else if (biomeTypeInt >= (100f - (IslandPercentageRate + ShallowSandPlainsPercentageRate + ShallowPercentageRate + MediumPercentageRate + SandyPlainsPercentageRate + DeepSeaPercentageRate + BottomlessPercentageRate + BarrenPercentageRate)))
				currentNodeBiome = Node.BiomeType.BARREN; //Barren
			else if (biomeTypeInt >= (100f - (IslandPercentageRate + ShallowSandPlainsPercentageRate + ShallowPercentageRate + MediumPercentageRate + SandyPlainsPercentageRate + DeepSeaPercentageRate + BottomlessPercentageRate + BarrenPercentageRate + ReefPercentageRate)))
				currentNodeBiome = Node.BiomeType.REEF; //Reef
		}
		else
		{
			// A fixed biome skips the island spacing check.
			currentNodeBiome = BiomeType;
		}

		switch (currentNodeBiome)
		{
			case Node.BiomeType.ISLAND:
				// Registered before generation, so spacing checks for later nodes see this one.
				_TerrainGeneration.IslandNodes.Add(_node);

				heightValue = 9;


				if (_TerrainGeneration.nerfIslandGeneration == false)
				{
					// The mound texture comes first, then Perlin at half blend, then a rescale to
					// 0.835..1.46. Normalise clamps that rescale at 1, and GenerateTerrain then
					// applies the island remapping.
					this.GenerateIslandMound();
					PerlinGenerator(5, 1f, 4, 0.5f);
					NormaliseTerrain(0.835f, 1.46f, 0.8f);
				}
				else
				{
					int protection = 0;
					// Regenerates until the interior, outside the stitching band, has more than 15
					// and at most 35 cells at or above 0.965. Each pass reloads the mound texture,
					// so earlier attempts leave no trace, while the random generator keeps
					// advancing and gives a new result.
					while (true)
					{
						this.GenerateIslandMound();
						PerlinGenerator(5, 1f, 4, 0.5f);
						NormaliseTerrain(0.835f, 1.46f, 0.8f);
						int submergedCount = 0;
						int islandCount = 0;
						int tooFlatCount = 35; //if the island it too flat
						int islandTooSmallCount = 15;

						for (int x = _stitchingSmooth; x < heightmapRes - _stitchingSmooth; x++)
						{
							for (int y = _stitchingSmooth; y < heightmapRes - _stitchingSmooth; y++)
							{
								float heightmapValue = this.heightMap[x, y];
								if (heightmapValue >= 0.96500000f) //islands
								{
									islandCount += 1;
								}
								else if (heightmapValue >= 0.95550000f)
								{
									submergedCount += 1;
								}
								heightmapValue = 0f;
							}
						}

						if (islandCount <= tooFlatCount &&
							islandCount > islandTooSmallCount)
						{
							break;
						}

						// After more than 25 failures, a node at x = 0, z = 0 resets the counter
						// and keeps trying without limit. Other nodes stop with a warning only
						// when the island is too small, and keep retrying when it has too many
						// cells.
						if (protection > 25)
						{
							if (_node.Position.x == 0 && _node.Position.z == 0)
							{
								protection = 0;
							}
							else if (islandCount <= tooFlatCount)
							{
								Debug.LogWarning("NodeGeneration:: Failed sufficient island generation.");
								break;
							}
						}

						protection++;
					}
				}
				break;
			case Node.BiomeType.REEF:
				//Reef
				heightValue = 8;

				// Each of the three trenches starts from a new random position.
				PerlinGenerator(16, 0.7f, 8, 1f);
				NormalizeTerrain(0.8f, 0.9f, 1f);



				GenerateTrench();
				GenerateTrench();
				GenerateTrench();
				break;
			case Node.BiomeType.SHALLOW:
				//shallow
				heightValue = 7;

				PerlinGenerator(6, 0.5f, 6, 1f);
				NormalizeTerrain(0.65f, 0.8f, 1f);
				GenerateTrench();
				break;
			case Node.BiomeType.BARREN:
				heightValue = 6;


				// The only biome that passes the node to Perlin, which forwards it to each
				// PerlinNoise2D layer.
				PerlinGenerator(7, 0.5f, 6, 1f, _node);
				NormalizeTerrain(0.8f, 0.85f, 1f);

				GenerateTrench();
				GenerateTrench();
				break;
			case Node.BiomeType.MEDIUM:
				//medium depth
				heightValue = 5;

				PerlinGenerator(12, 0.5f, 6, 1f);
				NormalizeTerrain(0.6f, 0.8f, 1f);
				GenerateTrench();
				break;
			case Node.BiomeType.SHALLOW_SAND_PLAINS:
				//shallow sand
				heightValue = 4;

				PerlinGenerator(4, 0.5f, 6, 1f);
				NormaliseTerrain(0.843f, 0.852f, 1f);
				GenerateTrench();
				break;
			case Node.BiomeType.SAND_PLAINS:
				heightValue = 3;

				PerlinGenerator(4, 0.5f, 6, 1f);
				NormaliseTerrain(0.72f, 0.73f, 1f);
				GenerateTrench();
				break;
			case Node.BiomeType.DEEP_SEA:
				//deep seas
				heightValue = 2;

				PerlinGenerator(11, 0.5f, 6, 1f);
				// Shares the 0.05..0.25 range with BOTTOMLESS; they differ in Perlin frequency (11
				// against 4) and in the extra remapping GenerateTerrain applies to BOTTOMLESS.
				NormalizeTerrain(0.05f, 0.25f, 1f);
				break;
			case Node.BiomeType.BOTTOMLESS:
				//bottomless
				heightValue = 1;

				PerlinGenerator(4, 0.5f, 6, 1f);
				NormalizeTerrain(0.05f, 0.25f, 1f);
				break;
		}

		_node.HeightMap = heightMap;
		_node.HeightValue = heightValue;
		_node.Biome = currentNodeBiome;

		// Drops this component's reference, leaving the node as the holder of the array.
		heightMap = null;
	}

	/// <summary>
	/// Copies settings from the TerrainGeneration singleton over the field defaults, so the
	/// singleton must exist before this component awakes.
	/// </summary>
	private void Awake()
	{
		_TerrainGeneration = Singleton<TerrainGeneration>.Instance;
		heightmapRes = _TerrainGeneration.heightMapResolution;
		_stitchingSmooth = _TerrainGeneration.stitchingSmoothness;
		IslandPercentageRate = _TerrainGeneration.IslandPercentageRate;
		ShallowSandPlainsPercentageRate = _TerrainGeneration.ShallowSandPlainsPercentageRate;
		ShallowPercentageRate = _TerrainGeneration.ShallowPercentageRate;
		MediumPercentageRate = _TerrainGeneration.MediumPercentageRate;
		SandyPlainsPercentageRate = _TerrainGeneration.SandyPlainsPercentageRate;
		DeepSeaPercentageRate = _TerrainGeneration.DeepSeaPercentageRate;
		BottomlessPercentageRate = _TerrainGeneration.BottomlessPercentageRate;
		BarrenPercentageRate = _TerrainGeneration.BarrenPercentageRate;
		ReefPercentageRate = _TerrainGeneration.ReefPercentageRate;

		tileDimension = _TerrainGeneration.terrainDimension;
	}



	/// <summary>
	/// Value type wrapping one position.
	/// </summary>
	public struct DetectorNode
	{
		private Vector3 _position;
		public DetectorNode(Vector3 position)
		{
			this._position = position;
		}
		public Vector3 Position { get { return this._position; } set { this._position = value; } }
	}

	private void GenerateIslandMound()
	{
		// Overwrites every cell of heightMap from the island base texture.
		ApplyHeightmapTexture(_TerrainGeneration.IslandHeightmapBase);
	}

	//Used by the Island
	private void ApplyHeightmapTexture(Texture2D heightmapTex)
	{
		//GENERATE IMAGE
		int width = this.heightmapRes;
		int height = width;
		// GetPixels returns rows from bottom to top. The index x * width + y makes x the texture
		// row and y the column, so the texture needs exactly heightmapRes columns and at least
		// heightmapRes rows to line up.
		Color[] pix = heightmapTex.GetPixels();

		for (int x = 0; x < width; x++)
		{
			for (int y = 0; y < height; y++)
			{
				heightMap[x, y] = pix[x * width + y].grayscale;
			}
		}
	}

    /// <summary>
    /// Cuts a groove along the first index, from a start column in the first half to an end column
    /// in the second half, lowering seven cells around a wandering row at each step.
    /// </summary>
    public void GenerateTrench()
	{
		//heightMap
		int width = this.heightmapRes;
		int height = width;
		//generate two random pixel holes as x and y, generate a sine wave between them and cut the heightmap

		int sizePixelMinFromCorner = 15;
		// With width 256, the start falls in 15..127, the end in 143..240 and the row in 15..240.
		int randomXstartPos = this._randomNodeSeed.Next(sizePixelMinFromCorner, (width / 2));
		int randomXEndPos = this._randomNodeSeed.Next(width / 2 + sizePixelMinFromCorner, width - sizePixelMinFromCorner);
		int randomYPixelPos = this._randomNodeSeed.Next(sizePixelMinFromCorner, (height - sizePixelMinFromCorner));

		for (int z = randomXstartPos; z < randomXEndPos; z++)
		{

			//curtail the lowered values

			randomYPixelPos = Mathf.Clamp(randomYPixelPos, 5, height - 5);

			// The clamp keeps the row within 5..height-5, so the ±3 offsets stay inside the array.
			// The first column gets light 0.04 cuts, offset one column back; inner columns lose
			// 0.4 at the centre and ±1, 0.2 at ±2 and 0.04 at ±3.
			if (z == randomXstartPos)
				this.heightMap[z, randomYPixelPos] -= (0.04f);
			else if (z == randomXEndPos)
				this.heightMap[z, randomYPixelPos] -= (0.04f);
			else
				this.heightMap[z, randomYPixelPos] -= (0.4f);

			if (z == randomXstartPos)
				this.heightMap[z - 1, randomYPixelPos + 1] -= (0.04f);
			else if (z == randomXEndPos)
				this.heightMap[z + 1, randomYPixelPos + 1] -= (0.04f);
			else
				this.heightMap[z, randomYPixelPos + 1] -= (0.4f);

			if (z == randomXstartPos)
				this.heightMap[z - 1, randomYPixelPos - 1] -= (0.04f);
			else if (z == randomXEndPos)
				this.heightMap[z + 1, randomYPixelPos - 1] -= (0.04f);
			else
				this.heightMap[z, randomYPixelPos - 1] -= (0.4f);

			if (z == randomXstartPos)
				this.heightMap[z - 1, randomYPixelPos + 2] -= (0.04f);
			else if (z == randomXEndPos)
				this.heightMap[z + 1, randomYPixelPos + 2] -= (0.04f);
			else
				this.heightMap[z, randomYPixelPos + 2] -= (0.2f);
			if (z == randomXstartPos)
				this.heightMap[z - 1, randomYPixelPos - 2] -= (0.04f);
			else if (z == randomXEndPos)
				this.heightMap[z + 1, randomYPixelPos - 2] -= (0.04f);
			else
				this.heightMap[z, randomYPixelPos - 2] -= (0.2f);

			if (z == randomXstartPos)
				this.heightMap[z - 1, randomYPixelPos + 3] -= (0.04f);
			else if (z == randomXEndPos)
				this.heightMap[z + 1, randomYPixelPos + 3] -= (0.04f);
			else
				this.heightMap[z, randomYPixelPos + 3] -= (0.04f);

			if (z == randomXstartPos)
				this.heightMap[z - 1, randomYPixelPos - 3] -= (0.04f);
			else if (z == randomXEndPos)
				this.heightMap[z + 1, randomYPixelPos - 3] -= (0.04f);
			else
				this.heightMap[z, randomYPixelPos - 3] -= (0.04f);

			// Next(-1, 1) returns -1 or 0, so at each column the row either stays or moves one
			// step toward lower indices.
			randomYPixelPos = randomYPixelPos + this._randomNodeSeed.Next(-1, 1);
		}
	}
	
	/// <summary>
	/// Clones heightMap as the starting working copy, runs the active generator, then writes back a
	/// blend of generated and original values for each cell. Normalise works on this clone, while
	/// Perlin replaces it with a new array. heightMap must be allocated, which in this flow holds
	/// only inside GenerateNodeBiome.
	/// </summary>
	public void GenerateTerrain(Node _node = null)
	{
		int width = this.heightmapRes;
		int height = width;

		//Perlin things:
		generatedHeightMap = (float[,])heightMap.Clone();

		switch (generatorType)
		{
			case GeneratorType.Perlin:
				GeneratePerlin(new Vector2(width, height), _node);
				break;
			case GeneratorType.Normalise:
				Normalise(new Vector2(width, height));
				break;
			case GeneratorType.Voronoi:
				GenerateVoronoi(new Vector2(width, height));
				break;
		}

		for (int _x = 0; _x < height; _x++)
		{
			for (int _y = 0; _y < width; _y++)
			{
				float origValue = heightMap[_y, _x];
				float generatedValue = generatedHeightMap[_y, _x];
				float newValue = 0f;
				switch (generatorType)
				{
					case GeneratorType.Perlin:
						// Blend 1 takes the generated value; the island's Perlin pass uses 0.5,
						// averaging noise and mound.
						newValue = (generatedValue * perlinBlend) + (origValue * (1f - perlinBlend));
						break;
					case GeneratorType.Voronoi:
						newValue = (generatedValue * voronoiBlend) + (origValue * (1f - voronoiBlend));
						break;
					case GeneratorType.Normalise:
						float normaliseValue = (generatedValue * normaliseBlend) + (origValue * (1f - normaliseBlend));
						if (currentNodeBiome == Node.BiomeType.ISLAND)
						{
							//flatten edge of heightmap
							if (_x < _stitchingSmooth || _x > height - _stitchingSmooth || _y < _stitchingSmooth || _y > width - _stitchingSmooth)
							{
								// In the edge band, high values are pulled down: 0.98 becomes 0.57
								// + 0.98 * 0.4 ≈ 0.962.
								if (normaliseValue >= 0.95f)
								{
									newValue = 0.57f + (normaliseValue * 0.39999998f);
								}
								else
								{
									newValue = normaliseValue;
								}
							}
							else
							{
								// In the interior, 0.98 becomes 0.485 + 0.49 = 0.975, which the
								// later 0.9725..0.995 check then changes to 0.2865 + 0.98 * 0.7 =
								// 0.9725.
								if (normaliseValue >= 0.97f)
								{
									newValue = 0.485f + (normaliseValue * 0.5f);   //this confirms its an island
								}
								else if (normaliseValue >= 0.895f && normaliseValue <= 0.955f)
								{
									//do the sea level bit from North to South
									//is it the top of heightmap?- if yes, let it be at sea level
									//or is it greater than 32?
									if (_y > 32)
									{
										// Rows past 32 on the second index get the higher mapping.
										// The first 32 get 0.194 + v * 0.8, so 0.9 becomes 0.914
										// there instead of 0.935.
										newValue = 0.485f + (normaliseValue * 0.5f);
									}
									else
									{
										newValue = 0.194f + (normaliseValue * 0.8f);
									}

								}
								else
								{
									newValue = normaliseValue;
								}


								//hiding a small island with crevices
								if ((normaliseValue >= 0.76f && normaliseValue <= 0.79f)
									|| (normaliseValue >= 0.89f && normaliseValue <= 0.9f)
								   )
								{
									// Overrides the earlier branches for these two bands and tests
									// the value before remapping; the else-if tests the remapped
									// newValue instead.
									newValue = 0.17f + (normaliseValue * 0.8f);
								}
								else if (newValue >= 0.9725f && newValue <= 0.995f)
								{
									newValue = 0.2865f + (normaliseValue * 0.7f);
								}
							}
						}
						else if (currentNodeBiome == Node.BiomeType.SHALLOW)
						{
							newValue = normaliseValue;
						}
						else if (currentNodeBiome == Node.BiomeType.MEDIUM)
						{
							newValue = normaliseValue;
						}
						else if (currentNodeBiome == Node.BiomeType.SAND_PLAINS)
						{
							// Sand plains, bottomless, barren and shallow sand plains test the raw
							// generated value before blending; with blend 1 this equals
							// normaliseValue.
							if (generatedValue >= 0.53f && generatedValue <= 0.56f)
							{
								newValue = 0.20740001f + (normaliseValue * 0.65999997f);
							}
							else
							{
								newValue = normaliseValue;
							}

						}
						else if (currentNodeBiome == Node.BiomeType.BOTTOMLESS)
						{
							if (generatedValue >= 0.12f && generatedValue <= 0.36f)
							{
								newValue = 0.1f + (normaliseValue * 0.5f);
							}
							else
							{
								newValue = normaliseValue;
							}
						}
						else if (currentNodeBiome == Node.BiomeType.BARREN)
						{
							if (generatedValue >= 0.62f && generatedValue <= 0.66f)
							{
								newValue = 0.29f + (normaliseValue * 0.5f);
							}
							else
							{
								newValue = normaliseValue;
							}
						}
						else if (currentNodeBiome == Node.BiomeType.SHALLOW_SAND_PLAINS)
						{
							if (generatedValue >= 0.8435f && generatedValue <= 0.846f)
							{
								newValue = 0.35f + (normaliseValue * 0.5f);
							}
							else
							{
								newValue = normaliseValue;
							}
						}
						else if (currentNodeBiome == Node.BiomeType.REEF)
						{
							// Anything at or below 0.82 is squeezed into 0.32..0.484; 0.8 becomes
							// 0.48.
							if (generatedValue <= 0.82f)
							{
								newValue = 0.32000002f + (normaliseValue * 0.19999999f);
							}
							else
							{
								newValue = normaliseValue;
							}
						}
						else
						{
							newValue = normaliseValue;
						}
						break;
				}
				heightMap[_y, _x] = newValue;
			}
		}

		//release the array
		generatedHeightMap = null;
	}

	//CODE FROM THE EDITOR
	private void GeneratePerlin(Vector2 arraySize, Node _node)
	{
		// Sums perlinOctaves layers of value noise, each with double the grid frequency and half
		// the amplitude of the last. Frequency 4 with 8 octaves gives grids of 4, 8, ..., 512 with
		// weights 1 down to 1/128. The sum is rescaled to 0..1 and then multiplied by
		// perlinAmplitude.
		int width = (int)arraySize.x;
		int height = (int)arraySize.y;

		// Replaces the clone made by GenerateTerrain, so the noise does not build on the current
		// heights; the blend step mixes the two afterwards.
		generatedHeightMap = new float[this.heightmapRes,this.heightmapRes];

		PerlinNoise2D[] layers = new PerlinNoise2D[perlinOctaves];

		int layerFrequency = perlinFrequency;
		float layerAmplitude = 1f;
		for (int i = 0; i < perlinOctaves; i++)
		{
			layers[i] = new PerlinNoise2D(layerFrequency, layerAmplitude, this._randomNodeSeed, _node);
			layerFrequency *= 2;
			layerAmplitude /= 2f;
		}

		for (int i = 0; i < perlinOctaves; i++)
		{
			//we do all of the x per layer
			double pixelDistance_X = (float)width / (float)layers[i].Frequency;
			double pixelDistance_Y = (float)height / (float)layers[i].Frequency;
			for (int x = 0; x < width; x++)
			{
				for (int y = 0; y < height; y++)
				{
					// Each layer spans the map with Frequency grid cells. With width 256 and
					// frequency 4 a cell is 64 pixels, so x = 100 uses grid points 1 and 2 at
					// fraction 0.5625.
					int _xa = (int)(x / pixelDistance_X);
					int _xb = _xa + 1;
					int _ya = (int)(y / pixelDistance_Y);
					int _yb = _ya + 1;
					double PerlinNoiseNumber = layers[i].getInterpolatedPoint(
						_xa, _xb, _ya, _yb,
						(x / pixelDistance_X - _xa), (y / pixelDistance_Y - _ya)
					);
					//interpolated value is generated at the point
					//this appends the current layer perlin value
					//* the layers amplitude
					generatedHeightMap[x, y] += (float)(PerlinNoiseNumber * layers[i].Amplitude);
				}
			}
		}

		//AFTER THE PERLIN HAS FLATTENED THE HEIGHTMAP OUT, NORMALIZE THE TERRAIN
		float tempNormaliseMin = normaliseMin;
		float tempNormaliseMax = normaliseMax;
		float tempNormaliseBlend = normaliseBlend;

		// Normalise reads the shared fields, so they are set to 0, 1 and 1 for a plain 0..1
		// rescale and restored afterwards for the NormaliseTerrain call that follows.
		normaliseMin = 0f;
		normaliseMax = 1f;
		normaliseBlend = 1f;

		this.Normalise(arraySize);

		normaliseMin = tempNormaliseMin;
		normaliseMax = tempNormaliseMax;
		normaliseBlend = tempNormaliseBlend;

		//scaling all the points
		for (int x = 0; x < width; x++)
		{
			for (int y = 0; y < height; y++)
			{
				generatedHeightMap[x, y] = generatedHeightMap[x, y] * perlinAmplitude;
			}
		}

		//release the layers
		for (int i = 0; i < perlinOctaves; i++)
		{
			layers[i] = null;
		}

		layers = null;
	}

	/// <summary>
	/// Scatters voronoiCells peaks and gives each pixel a height from its nearest peak, fading to
	/// zero where the nearest and second-nearest peaks are equally far. Results are clamped to 0..1
	/// and then divided by the largest value, so the top reaches 1.
	/// </summary>
	private void GenerateVoronoi(Vector2 arraySize)
	{
		int width = (int)arraySize.x;
		int height = (int)arraySize.y;

		ArrayList peaks = new ArrayList();

		//creat peaks randomly
		for (int i = 0; i < voronoiCells; i++)
		{
			NodeGeneration.Peak peak;
			peak = new Peak();
			int peakPointX = (int)Mathf.Floor((float)this._randomNodeSeed.NextDouble() * width);
			int peakPointY = (int)Mathf.Floor((float)this._randomNodeSeed.NextDouble() * height);
			float peakHeight = (float)this._randomNodeSeed.NextDouble();
			// With voronoiFeatures 1 no peak is flattened, since NextDouble stays below 1; at 0.5
			// about half get height 0.
			if (this._randomNodeSeed.NextDouble() > voronoiFeatures)
			{
				peakHeight = 0f;
			}
			peak.peakPoint = new Vector2(peakPointX, peakPointY);
			peak.peakHeight = peakHeight;
			peaks.Add(peak);
		}

		int x;
		int y;
		float maxHeight = 0f;

		for (y = 0; y < height; y++)
		{
			for (x = 0; x < width; x++)
			{
				// A new list for each pixel holds every peak with its distance and is sorted, so
				// the first two entries are the nearest.
				ArrayList distances = new ArrayList();
				//find closest peak
				for (int i = 0; i < voronoiCells; i++)
				{
					NodeGeneration.Peak peak = (NodeGeneration.Peak)peaks[i];
					Vector2 peakPoint = peak.peakPoint;
					float dist = Vector2.Distance(peakPoint, new Vector2(x, y));
					NodeGeneration.PeakDistance pd = new PeakDistance();
					pd.id = i;
					pd.dist = dist;
					distances.Add(pd);
				}

				//Sort array
				distances.Sort();

				NodeGeneration.PeakDistance closestPeakDist = (NodeGeneration.PeakDistance)distances[0];
				NodeGeneration.PeakDistance secondClosestPeakDist = (NodeGeneration.PeakDistance)distances[1];
				int closestPeakId = closestPeakDist.id;
				float distToClosestPeak = closestPeakDist.dist;
				float distToSecondClosestPeak = secondClosestPeakDist.dist;
				// Divided by (width + height) / sqrt(cells), a typical cell spacing; for 256 by
				// 256 with 16 cells that is 128.
				float distanceBetweenPeaks = Mathf.Abs(distToClosestPeak - distToSecondClosestPeak) / ((width + height) / Mathf.Sqrt(voronoiCells));


				NodeGeneration.Peak controllingPeak = (NodeGeneration.Peak)peaks[closestPeakId];

				//Determine percentage between the peaks
				float heightValue = controllingPeak.peakHeight;
				// Equals h * (1 - d1 / d2): the full peak height at the peak, falling to 0 on the
				// border with the next cell. With h 0.8, d1 10 and d2 40 this gives 0.6.
				float percentFromClosestPeak = heightValue - Mathf.Abs((distToClosestPeak / distToSecondClosestPeak)) * heightValue;

				switch (voronoiType)
				{
					case VoronoiType.Linear:
						break;
					case VoronoiType.Sine:
						// Sine reshapes p in [0, 1] to (1 - cos(p·π)) / 2, easing both ends.
						float pifac = percentFromClosestPeak * (Mathf.PI) - (Mathf.PI / 2f);
						percentFromClosestPeak = 0.5f + (Mathf.Sin(pifac) / 2f);
						break;
					case VoronoiType.Tangent:
						// Tangent gives 0.5 + tan(p·π/2) / 2, which climbs steeply as p nears 1;
						// the clamp below caps it at 1.
						pifac = percentFromClosestPeak * (Mathf.PI) / 2f;
						percentFromClosestPeak = 0.5f + (Mathf.Tan(pifac) / 2f);
						break;
				}

				//Final height generation
				heightValue = percentFromClosestPeak;
				// voronoiScale 1 applies the border-distance factor fully; 0 ignores it.
				heightValue = (heightValue * distanceBetweenPeaks * voronoiScale) + (heightValue * (1f - voronoiScale));

				if (heightValue < 0f)
				{
					heightValue = 0f;
				}
				else if (heightValue > 1f)
				{
					heightValue = 1f;
				}

				generatedHeightMap[x, y] = heightValue;

				if (heightValue > maxHeight)
				{
					maxHeight = heightValue;
				}
			}
		}

		//Normalise all the points
		for (y = 0; y < height; y++)
		{
			for (x = 0; x < width; x++)
			{
				float heightValue = generatedHeightMap[x, y] * (1f / maxHeight);
				generatedHeightMap[x, y] = heightValue;
			}
		}
	}

	/// <summary>
	/// Maps generatedHeightMap linearly from its own min..max onto normaliseMin..normaliseMax, then
	/// clamps to 0..1. With data in 0.2..0.6 and a target of 0.8..0.9, 0.4 becomes 0.8 + 0.5 * 0.1
	/// = 0.85.
	/// </summary>
	private void Normalise(Vector2 arraySize)
	{
		int width = (int)arraySize.x;
		int height = (int)arraySize.y;

		//find lowest and heighest points
		float maxHeightVal = 0f;
		float minHeightVal = 1f;
		for (int y = 0; y < height; y++)
		{
			for (int x = 0; x < width; x++)
			{
				float heightValue = generatedHeightMap[x, y];
				if (heightValue < minHeightVal)
				{
					minHeightVal = heightValue;
				}
				else if (heightValue > maxHeightVal)
				{
					maxHeightVal = heightValue;
				}
			}
		}

		//normalise between range
		float oldRange = maxHeightVal - minHeightVal;
		float newRange = normaliseMax - normaliseMin;

		for (int y = 0; y < height; y++)
		{
			for (int x = 0; x < width; x++)
			{
				float normHeightVal = (generatedHeightMap[x, y] - minHeightVal) / oldRange * newRange;
				generatedHeightMap[x, y] = (normaliseMin + normHeightVal);
				if (generatedHeightMap[x, y] > 1f)
				{
					generatedHeightMap[x, y] = 1f;
				}
				if (generatedHeightMap[x, y] < 0f)
				{
					generatedHeightMap[x, y] = 0f;
				}
			}
		}
	}

	/// <summary>
	/// One noise layer: a freq by freq grid of random values in [0, 1), drawn from the shared
	/// generator and sampled with cosine interpolation.
	/// </summary>
	public class PerlinNoise2D
	{
		private double[,] noiseValues;
		private float amplitude = 1;
		private int frequency = 1;

		public PerlinNoise2D(int freq, float _amp, System.Random _wSeed, Node _node)
		{
			//initialise the arrays for the noise values
			noiseValues = new double[freq, freq];

			amplitude = _amp;
			frequency = freq;

			//seed the current level with random numbers
			for (int x = 0; x < freq; x++)
			{
				for (int y = 0; y < freq; y++)
				{
					noiseValues[x, y] = _wSeed.NextDouble();
				}
			}
		}
		public double getInterpolatedPoint(int _xa, int _xb, int _ya, int _yb, double Px, double Py)
		{
			// Indices wrap with % frequency, so the last cells interpolate back toward the first
			// grid row and column.
			double Pa = interpolate(noiseValues[_xa % Frequency, _ya % frequency], noiseValues[_xb % Frequency, _ya % frequency], Px);
			double Pb = interpolate(noiseValues[_xa % Frequency, _yb % frequency], noiseValues[_xb % Frequency, _yb % frequency], Px);

			return interpolate(Pa, Pb, Py);
		}

		private double interpolate(double Pa, double Pb, double Px)
		{
			// Cosine easing: t = 0.5 gives f = 0.5 and t = 0.25 gives f ≈ 0.146, which flattens
			// the slope at grid points.
			double ft = Px * Mathf.PI;
			double f = (1f - Mathf.Cos((float)ft)) * 0.5;

			//interpolate the values
			return Pa * (1 - f) + Pb * f;
		}

		public float Amplitude { get { return this.amplitude; } }
		public int Frequency { get { return this.frequency; } }

	}

	//GENERATORS

	public void PerlinGenerator(int frequency, float amplitude, int octaves, float blend, Node _node = null)
	{
		// Each public generator stores its parameters in shared fields and runs GenerateTerrain at
		// once, changing the heights immediately, so call order defines the result.
		generatorType = GeneratorType.Perlin;
		perlinFrequency = frequency;
		perlinAmplitude = amplitude;
		perlinOctaves = octaves;
		perlinBlend = blend;
		this.GenerateTerrain(_node);
	}

	/// <summary>
	/// Maps the feature type to a falloff curve: Mountains linear, Hills sine, Plateaus tangent.
	/// </summary>
	public void VoronoiGenerator(FeatureType featureType, int cells, float features, float scale, float blend)
	{
		generatorType = GeneratorType.Voronoi;

		switch (featureType)
		{
			case FeatureType.Mountains:
				voronoiTypeInt = 0;
				voronoiType = VoronoiType.Linear;
				break;
			case FeatureType.Hills:
				voronoiTypeInt = 1;
				voronoiType = VoronoiType.Sine;
				break;
			case FeatureType.Plateaus:
				voronoiTypeInt = 2;
				voronoiType = VoronoiType.Tangent;
				break;
		}

		voronoiCells = cells;
		voronoiFeatures = features;
		voronoiScale = scale;
		voronoiBlend = blend;
		this.GenerateTerrain();
	}

	/// <summary>
	/// Rescales the current heights to minHeight..maxHeight, clamped to 0..1, then applies the
	/// current biome's remapping in GenerateTerrain.
	/// </summary>
	public void NormaliseTerrain(float minHeight, float maxHeight, float blend)
	{
		generatorType = GeneratorType.Normalise;
		normaliseMin = minHeight;
		normaliseMax = maxHeight;
		normaliseBlend = blend;

		GenerateTerrain();
	}

	//alternative spelling
	public void NormalizeTerrain(float minHeight, float maxHeight, float blend)
	{
		this.NormaliseTerrain(minHeight, maxHeight, blend);
	}

	bool isBusy;
}
