using System.Collections.Generic;

using Smooth.Slinq;

using UnityEngine;

// ReSharper disable once CheckNamespace

/// <summary>
/// Subclass of InteractiveObjct that handles the tree <see cref="InteractiveObject"/>.
/// It generates the randomized tree, lops it down, and when it is destoryed.
/// </summary>
public class InteractiveObject_TREE : InteractiveObject
{
	[SerializeField]
	private Transform _treeTrunk;		// The main body of the tree
	[SerializeField]
	private GameObject _lod;			// The lod for reference when we are trying to cut down the tree

	[SerializeField]
	private GameObject[] _fruit;
	[SerializeField]
	private GameObject _fruitSpawnerPrefab;
	[SerializeField]
	private SplittingPrefab _logSplittingPrefab;
	[SerializeField]
	private GameObject _stump;
	[SerializeField]
	private AudioClip _fallAudio;
	private int _fruitAmount;

	#region SEGMENTS
	[SerializeField]
	private int _treeNumber = 1;		// The number of segments there are above the trunk
	private float _segmentOffset = 2.03f;		// The amount to transform the _treeTrunk to get the ideal location in which to spawn above segments
	#endregion SEGMENTS

	private List<GameObject> _segments = new List<GameObject>();

	private List<InteractiveObject_FOOD> _fruits = new List<InteractiveObject_FOOD>();

	/// <summary>
	/// Gettor for _fruits
	/// </summary>
	public List<InteractiveObject_FOOD> Fruits
	{
		get
		{
			return _fruits;
		}
	}

	protected override void Start()
	{
		base.Start();

		// While loading, the fruit is restored from saved data, so none is generated here.
		if(SaveManager.IsLoading)
		{
			return;
		}

		if (_fruitSpawnerPrefab)
			GenerateFruit();
	}

	/// <summary>
	/// Instantiates fruit spawner in a random position above tree trunk, also adds specified amount of randomly selected fruits to seperate tree branches
	/// </summary>
	private void GenerateFruit()
	{
		// The spawner is placed one unit above the top segment. With _treeNumber 3 this gives y =
		// 1 + 2.03 * 3 = 7.09.
		var pos = new Vector3(0, 1 + _segmentOffset * _treeNumber, 0);
		var fruitSpawner = (GameObject)Instantiate(_fruitSpawnerPrefab);
		var fruitSpawnerTransform = fruitSpawner.GetComponent<Transform>();
		// assign tree to prefab chopping parent, set it's possition to top of tree trunk
		fruitSpawnerTransform.parent = transform;
		fruitSpawnerTransform.localPosition = pos;
		var fruitSpawnerChildren =
			fruitSpawner.GetComponentsInChildren<Transform>().
			Slinq()
			.OrderBy(p => p.name)
			.ToList();

		// Random.Range with ints excludes the maximum, so fruitAmount lies between 1 and the child
		// count.
		var count = fruitSpawnerChildren.Count + 1;

		// make a random selection of fruits to spawn on tree
		var fruitAmount = Random.Range(1, count);

		// Set Fruit Amount if a value is provided in the Inspector
		if (_fruitAmount != 0)
		{
			fruitAmount = _fruitAmount;
		}
		// The loop starts at 1 because child 0 is sorted into place with the spawner root. That
		// means fruitAmount = 1 spawns no fruit at all.
		for (int i = 1; i < fruitAmount; i++)
		{
			// The fruit is parented to the tree's parent, not to the tree, so it survives when the
			// tree object is destroyed during lopping.
			var fruit = (GameObject)Instantiate(_fruit[Random.Range(0, _fruit.Length)]);
			var fruitTransform = fruit.GetComponent<Transform>();
			fruitTransform.parent = transform.parent;
			fruitTransform.position = fruitSpawnerChildren[i].position;
			fruitTransform.rotation = fruitSpawnerChildren[i].rotation;

			var ifood = fruit.GetComponent<InteractiveObject_FOOD>();
			ifood.Attach(this);
			_fruits.Add(ifood);
		}
		// deactivate unused spawn locations.
		for (int i = 1; i < fruitSpawnerChildren.Count; i++)
		{
			BravaNia.Destroy(fruitSpawnerChildren[i].gameObject);
		}
	}
	/// <summary>
	/// Swaps the standing tree for jointed log segments plus leaves, throws the top forward, then
	/// destroys this object. Children are detached first, so the segments remain in the scene.
	/// </summary>
	private void Lop()
	{
		//Disable collider so the the meshes wont merge
		GetComponent<BoxCollider>().enabled = false;

		//Generate the tree segments
		GenerateTreeSegments();

		//Deactivate the fake tree
		BravaNia.Destroy(_lod);

		//loop to go through all segments to add joints
		int segmentIndex = 0;
		// Every segment except the last (the leaves) gets a joint to the segment above it. Joints
		// have infinite break force, so the tree only comes apart when logs are destroyed.
		for (int j = 0; j < _segments.Count - 1; j++)
		{
			var log = _segments[j].GetComponent<InteractiveObject_LOG>();
			FixedJoint fixedJoint = _segments[j].AddComponent<FixedJoint>();
			InteractiveObject_LOG aboveLog = _segments[j + 1].GetComponent<InteractiveObject_LOG>();
			log.ConnectedAboveLog = aboveLog;
			if (j > 0)
			{
				InteractiveObject_LOG belowLog = _segments[j - 1].GetComponent<InteractiveObject_LOG>();
				log.ConnectedBelowLog = belowLog;
			}
			fixedJoint.connectedBody = aboveLog.rigidbody;
			fixedJoint.breakForce = Mathf.Infinity;
			fixedJoint.breakTorque = Mathf.Infinity;
			log.FixedJoint = fixedJoint;
			log.ConnectedAboveLog = aboveLog;
			segmentIndex++;
		}

		// set bottom log
		if (segmentIndex > 0)
		{
			InteractiveObject_LOG belowLog = _segments[segmentIndex - 1].GetComponent<InteractiveObject_LOG>();
			_segments[segmentIndex].GetComponent<InteractiveObject_LOG>().ConnectedBelowLog = belowLog;
		}

		// Disable tree trunk
		BravaNia.Destroy(_treeTrunk.gameObject);

		//Detach any fruit from the tree, if any exist
		if (_fruits.Count > 0)
		{
			// Loose fruit is flung partly in the player's facing direction and partly at random,
			// and it becomes damageable.
			foreach (InteractiveObject_FOOD fruit in _fruits)
			{
				fruit.Attach(null);
				var fruitRigidbody = fruit.GetComponent<Rigidbody>();
				if (fruitRigidbody)
				{
					fruitRigidbody.AddForce(Vector3.Lerp(playerMovement.GetComponent<Transform>().forward, Random.onUnitSphere, 0.5f) * 4, ForceMode.VelocityChange);
				}

				fruit.IsDamageable = true;
			}

			_fruits.Clear();
		}

		// Apply Force on falling tree
		var downForce = Mathf.Max(10f, 20f / _segments.Count);
		_segments[_segments.Count - 1].GetComponent<Rigidbody>().AddForce(playerMovement.GetComponent<Transform>().forward * downForce, ForceMode.Impulse);

		// Play audio
		if(_fallAudio)
		{
			audioManager.PlaySound(_fallAudio, 1, true);
		}

		if (_stump)
		{
			// The stump is moved to the seed node under the parent's name, so it is kept when the
			// tree is destroyed.
			_stump.transform.parent = TerrainGeneration.Instance.GetSeedNodeTransform(transform.parent.name);
		}

		transform.DetachChildren();
		BravaNia.Destroy(gameObject);
	}

	/// <summary>
	/// determines how tall the tree will be by instantiating new segments, log and leaf or logx2 and leaf.
	/// </summary>
	private void GenerateTreeSegments()
	{
		TreeManager treeManager = TreeManager.Instance; // Get a treeManager instance to access tree segment prefabs and leaves from

		// Make a vector the size and rotation of the initial Trunk section
		var pos = new Vector3(_treeTrunk.localPosition.x, 1.638f /* Y trunk position */, _treeTrunk.localPosition.z);

		// Instantiate the first log above the main tree trunk
		var obj = (Transform)Instantiate(treeManager.treeSegments[0],
			transform.position,
			transform.rotation);
		obj.gameObject.layer = Layers.INTERACTIVE_TREES;
		obj.parent = transform;	// set the parent to this interactive object
		obj.localPosition = pos;
		_segments.Add(obj.gameObject);

		// if the tree is just supposed to be a trunk, don't do this part, just add the leaves and return.
		if (_treeNumber != 1) // if this tree has a bigger top part, generate that here.
		{
			var whatTree = 1; // By Default make it a single wide log
			pos = new Vector3(_treeTrunk.localPosition.x, 3.773f /* Y segment position */, _treeTrunk.localPosition.z);

			// If it's two logs wide then change out the default log for one that is two wide.
			if (_treeNumber == 2)
			{
				whatTree = 2;
			}

			for (var i = 1; i < _treeNumber; i++)
			{
				// Place a segment.
				obj = (Transform)Instantiate(treeManager.treeSegments[whatTree],
				transform.position,
				transform.rotation);
				obj.gameObject.layer = Layers.INTERACTIVE_TREES;
				obj.parent = transform;
				obj.localPosition = pos;
				pos += new Vector3(0, _segmentOffset /*location picked by trial and error*/, 0);
				_segments.Add(obj.gameObject);
				whatTree = 2; // since there are 2 at minimum, start with two in the loop
							  // and if we have a tree 4 tall, use a one wide tree on the third log.
				if (_treeNumber == 4 && i == 3)
					whatTree = 1;
			}
		}

		var leafObj = (Transform)Instantiate(treeManager.leaves, pos, transform.rotation);
		leafObj.parent = transform;
		// The leaves sit above the last segment. With _treeNumber 2 this is 0.65 + 4.06 = 4.71.
		leafObj.localPosition = new Vector3(0, 0.65f /*location picked by trial and error*/ + _segmentOffset * _treeNumber, 0);
		_segments.Add(leafObj.gameObject);
	}

	#region DAMAGE
	/// <summary>
	/// Damages the tree. Adjusts the position of the tree trunk by 0.15 so that the tree lowers when damaged
	/// </summary>
	public override void Damage(float damage)
	{
		// Climbing the ladder blocks chopping.
		if (!playerMovement.onLadder)
		{
			base.Damage(damage);
			ParticleManager.CreateParticle(ParticleManager.Instance.woodChips, transform.position + transform.up * 0.5f);
			// Each hit lowers the trunk by 0.15 times damage / OriginalHealthPoints. Over the
			// tree's full health this adds up to 0.15, for example 0.05 per hit when each hit
			// deals a third of the health. A damage of 0 divides by zero and gives an infinite
			// value.
			Vector3 adjustPosition = new Vector3(0, 0.15f / (OriginalHealthPoints / damage), 0);

			_treeTrunk.localPosition += adjustPosition;
		}
	}
	#endregion DAMAGE

	/// <summary>
	/// Override the function. Lop the tree instead of destroying.
	/// </summary>
	public override void Destroy()
	{
		Lop();
	}

	#region FRUIT MANAGEMENT
	public void AddFruit(InteractiveObject io)
	{
		// The cast gives null for objects that are not food, and that null is still added.
		_fruits.Add(io as InteractiveObject_FOOD);
	}

	public override void Select()
	{
		//Suppress the base process as to not highlight the tree when hovering over
	}

	public override void Deselect()
	{
		//Suppress the base process as to not highlight the tree when hovering over
	}

	public override void HighlightMaterial(bool val)
	{
		//Suppress the base process as to not highlight the tree when current item is selected
	}

	public override void SetMaterial(Material mat)
	{
		//Suppress the base process as to not highlight the tree when current item is selected
	}

	public override void ResetMaterial()
	{
		//Suppress the base process as to not highlight the tree when current item is selected
	}
	#endregion FRUIT MANAGEMENT

}
