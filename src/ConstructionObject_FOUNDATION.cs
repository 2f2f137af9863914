/*
 * Drives placement of a foundation under the player's view each frame and, on placing, turns it
 * into a raft, an upper-storey floor or a normal foundation. Placing first allows placement, then
 * runs the water, collision, snapping and slope tests in that order; each may clear CanPlace or
 * switch the mesh before the body is moved to a snap point. The foundation and support triggers
 * stay disabled on the ignore-raycast layer while placing and are switched on only when placed as
 * a normal foundation. Save and Load store each trigger's object and collider state in array
 * order.
 */
using System.Linq;
using Prinelix.Serialization.Json;
using UnityEngine;

public class ConstructionObject_FOUNDATION : ConstructionObject
{
    [SerializeField]
    private GameObject _raftPrefab;
    [SerializeField]
    private GameObject _multistoryFoundationPrefab;

    [SerializeField]
    private MeshFilter _foundationMeshFilter;
    [SerializeField]
    private Mesh _raftMesh;
    [SerializeField]
    private Mesh _floorMesh;

    [SerializeField]
    private FoundationTrigger[] _foundationTriggers;
    [SerializeField]
    private SupportTrigger[] _supportTriggers;

    /// <summary>
    /// Compared to 4 by the snapping checks here and in the roof piece to decide whether a
    /// roof-level snap is allowed.
    /// </summary>
    private int _supports;

    /// <summary>
    /// Height above the object at which the slope rays start. They reach down twice this far, so
    /// terrain from 1.8 above to 1.8 below each corner counts.
    /// </summary>
    private float _maxSupportHeight = 1.8f;
    private bool _isRaft;
    private bool _isSnapping;
    [SerializeField]
    private bool _isMultistory;

    /// <summary>
    /// Incremented on every trigger enter and decremented on every exit, with no filter on what was
    /// hit. CollisionTest blocks placing while it tests true.
    /// </summary>
    private Condition _colliding = default(Condition);
    /// <summary>
    /// Keeps the original mesh from Awake so the water and snapping tests can switch back from the
    /// raft or floor mesh.
    /// </summary>
    private Mesh _foundationMesh;

    public SupportTrigger[] SupportTriggers { get { return _supportTriggers; } set { _supportTriggers = value; } }
    public int Supports { get { return _supports; } set { _supports = value; } }
    public bool IsMultistory { get { return _isMultistory; } set { _isMultistory = value; } }

    protected override void Awake()
    {
        base.Awake();

        _foundationMesh = _foundationMeshFilter.mesh;
    }

    protected override void Start()
    {
        base.Start();

        // While a save is loading, the triggers keep the state Load restores instead of being
        // reset for placing.
        if (SaveManager.IsLoading) { return; }
        if (IsPlacing)
        {
            foreach (var trigger in _foundationTriggers)
            {
                trigger.gameObject.layer = Layers.IGNORE_RAYCAST;
                trigger.Collider.enabled = false;
            }
            foreach (var trigger in _supportTriggers)
            {
                trigger.gameObject.layer = Layers.IGNORE_RAYCAST;
                trigger.Collider.enabled = false;
            }

            // Non-kinematic and without gravity while placing, so the piece does not fall as it is
            // moved.
            rigidbody.isKinematic = false;
            rigidbody.useGravity = false;
        }
    }

    public override void Placing()
    {
        base.Placing();

        // Order matters: ResetPlacing allows placement first, and the snapping test sets the
        // multistory flag that SlopeTest and Position read. SlopeTest also skips its rays once an
        // earlier test has cleared CanPlace.
        ResetPlacing();
        WaterTest();
        CollisionTest();
        FoundationSnappingTest();
        SlopeTest();

        Position();
        
        playerCrafting.SetHighlightColor(CanPlace ? playerCrafting.BuildingHighlightColor : Color.red);
    }

    protected virtual void ResetPlacing()
    {
        CanPlace = true;
    }
    protected virtual void WaterTest()
    {
        // Foundations should not be able to be placed in water.
        _isRaft = false;

        RaycastHit hit;
        // Casts from one unit above, straight down, against terrain only. With no terrain below,
        // the raft flag stays false and nothing else changes.
        if (!Physics.Raycast(new Ray(transform.position + new Vector3(0, 1, 0), Vector3.down), out hit, float.PositiveInfinity, 1 << Layers.TERRAIN)) { return; }

        // Terrain at or below -0.4 counts as underwater, so the piece becomes a raft, is set to
        // the water height and bobs.
        if (hit.point.y <= -0.4f)
        {
            _isRaft = true;

            var position = rigidbody.position;
            position.y = Ocean.Instance.WaterHeight;
            rigidbody.MovePosition(position);

            // Both offsets cycle once per second with amplitude 0.25. The later MovePosition adds
            // half of zSine, up to 0.125, to the water height, and both offsets tilt the rotation.
            float xSine = Mathf.Cos(Time.time * Mathf.PI * 2) * 0.25f;
            float zSine = Mathf.Sin(Time.time * Mathf.PI * 2) * 0.25f;
            rigidbody.MovePosition(position + new Vector3(0, zSine * 0.5f, 0));
            rigidbody.MoveRotation(rigidbody.rotation * Quaternion.Euler(new Vector3(zSine, 0, xSine)));

            if (_foundationMeshFilter.mesh != _raftMesh)
            {
                _foundationMeshFilter.mesh = _raftMesh;
            }
        }
        else
        {
            // On land, pitch and roll are cleared so the foundation stays level but keeps its yaw.
            var rotation = rigidbody.rotation.eulerAngles;
            rotation.x = 0;
            rotation.z = 0;
            rigidbody.MoveRotation(Quaternion.Euler(rotation));

            if (_foundationMeshFilter.mesh != _foundationMesh)
            {
                _foundationMeshFilter.mesh = _foundationMesh;
            }
        }
    }
    protected virtual void CollisionTest()
    {
        if (_colliding)
        {
            CanPlace = false;
        }
    }
    protected virtual void FoundationSnappingTest()
    {
        _isSnapping = false;
        _isMultistory = false;

        RaycastHit hit;
        // The ray starts 0.3 ahead of the camera and is shortened by the same amount, so it ends
        // at the interaction distance. It hits only the construction-trigger layer, which placed
        // foundations switch their triggers onto.
        if (!Physics.Raycast(new Ray(Cameras.MainTransform.position + (Cameras.MainTransform.forward * 0.3f), Cameras.MainTransform.forward), out hit, playerCrafting.InteractingDistance - 0.3f, 1 << Layers.CONSTRUCTION_TRIGGER)) { return; }

        var transform = hit.collider.GetComponent<Transform>();
        var trigger = transform.GetComponent<FoundationTrigger>();
        if (!trigger || trigger.Occupied) { return; }

        PlacingPosition = transform.position;
        PlacingRotationEuler = transform.rotation.eulerAngles;

        // A roof-level trigger on a foundation with four supports makes this an upper-storey floor
        // with the floor mesh. Any other free trigger gives an ordinary snap with the normal mesh.
        if (trigger.IsRoofLevel && trigger.Foundation.Supports == 4)
        {
            _isMultistory = true;
            _isRaft = false;

            if (_foundationMeshFilter.mesh != _floorMesh)
            {
                _foundationMeshFilter.mesh = _floorMesh;
            }
        }
        else
        {
            _isSnapping = true;
            _isRaft = false;

            if (_foundationMeshFilter.mesh != _foundationMesh)
            {
                _foundationMeshFilter.mesh = _foundationMesh;
            }
        }
    }
    protected virtual void SlopeTest()
    {
        // An upper floor skips the terrain check and forces CanPlace back to true, even if
        // CollisionTest cleared it.
        if (_isMultistory)
        {
            CanPlace = true;
            return;
        }

        // Rafts skip the terrain check, and so does a piece that an earlier test has already
        // rejected.
        if (!CanPlace || _isRaft) { return; }

        bool located = true;

        // Casts one ray over each corner at local offsets of plus or minus 1 on x and z. A corner
        // with no terrain within the ray's length rejects placement.
        Ray[] rays = new Ray[4];
        rays[0] = new Ray(transform.position + transform.localRotation * new Vector3(-1f, _maxSupportHeight, 1f), Vector3.down);
        rays[1] = new Ray(transform.position + transform.localRotation * new Vector3(1, _maxSupportHeight, 1), Vector3.down);
        rays[2] = new Ray(transform.position + transform.localRotation * new Vector3(-1, _maxSupportHeight, -1), Vector3.down);
        rays[3] = new Ray(transform.position + transform.localRotation * new Vector3(1, _maxSupportHeight, -1), Vector3.down);

        foreach (var ray in rays)
        {
            if (!Physics.Raycast(ray, _maxSupportHeight * 2, 1 << Layers.TERRAIN))
            {
                located = false;
                break;
            }
        }
        if (located == false)
        {
            CanPlace = false;
        }
    }

    protected virtual void Position()
    {
        // && binds before ||, so an upper floor always moves to the snap point, while an ordinary
        // snap moves only when placeable.
        if (_isMultistory || _isSnapping && CanPlace)
        {
            rigidbody.MovePosition(PlacingPosition);
            rigidbody.MoveRotation(Quaternion.Euler(PlacingRotationEuler));
        }
    }
    public override void Place()
    {
        // Rafts and upper floors are replaced by their own prefab at this pose and the placing
        // object is destroyed. Only a normal foundation keeps itself and enables its triggers.
        if (_isRaft)
        {
            Instantiate(_raftPrefab, transform.position, transform.rotation);
            Destroy();
        }
        else if (_isMultistory)
        {
            Instantiate(_multistoryFoundationPrefab, transform.position, transform.rotation);
            Destroy();
        }
        else
        {
            for (int i = 0; i < _foundationTriggers.Length; i++)
            {
                _foundationTriggers[i].gameObject.layer = Layers.CONSTRUCTION_TRIGGER;
                _foundationTriggers[i].Collider.enabled = true;
            }
            for (int i = 0; i < _supportTriggers.Length; i++)
            {
                // Support triggers go on their own layer, which is the layer the support piece's
                // placing ray looks for.
                _supportTriggers[i].gameObject.layer = Layers.CONSTRUCTION_TRIGGER_SUPPORT;
                _supportTriggers[i].Collider.enabled = true;
            }

            // Refresh collider state
            rigidbody.MovePosition(transform.position);
        }
    }
    public override void Destroy()
    {
        // Locate all foundation triggers affected by this foundations destruction.
        Collider[] colliders = Physics.OverlapSphere(transform.position, 1);
        // A radius of 1 reaches the triggers of this and neighbouring foundations. Each one found
        // is updated before base.Destroy runs.
        for (int i = 0; i < colliders.Length; i++)
        {
            var trigger = colliders[i].GetComponent<FoundationTrigger>();
            if (trigger)
            {
                // Have them subtract this foundation from their surrounding foundations.
                trigger.Remove(this);
            }
        }

        base.Destroy();
    }
    public override void EnablePhysics()
    {
        base.EnablePhysics();

        if (rigidbody)
        {
            // Placed foundations stay kinematic and do not use gravity.
            rigidbody.isKinematic = true;
            rigidbody.useGravity = false;
        }
    }
    public override void DisablePhysics()
    {
        base.DisablePhysics();

        // After the base call, the object's own layer becomes ignore-terrain and every collider in
        // the base's list is switched back on.
        gameObject.layer = Layers.IGNORE_TERRAIN;
        for (int i = 0; i < colliders.Count; i++)
        {
            colliders[i].enabled = true;
        }
    }

    private void OnTriggerEnter(Collider collided)
    {
        _colliding++;
    }
    private void OnTriggerExit(Collider collided)
    {
        _colliding--;
    }

    public override JObject Save()
    {
        var jBase = base.Save();

        // Each trigger is stored under an index-prefixed key, holding its game object data plus a
        // collider entry keyed by the collider's type name.
        var jFoundationTriggers = new JObject();
        for (int i = 0; i < _foundationTriggers.Length; i++)
        {
            var jTriggerData = new JObject();

            jTriggerData.AddField("GameObject", _foundationTriggers[i].gameObject.SerializeGameObject());

            var collider = _foundationTriggers[i].GetComponent<Collider>();
            jTriggerData.AddField(collider.GetType().Name, JSerializer.Serialize(collider));

            jFoundationTriggers.AddField("[" + i + "]FoundationTrigger", jTriggerData);
        }

        var jSupportTriggers = new JObject();
        for (int i = 0; i < _supportTriggers.Length; i++)
        {
            var jSupportData = _supportTriggers[i].Save();
            jSupportTriggers.AddField("[" + i + "]SupportTrigger", jSupportData);
        }

        jBase.AddField("FoundationTriggers", jFoundationTriggers);
        jBase.AddField("SupportTriggers", jSupportTriggers);

        return jBase;
    }
    public override void Load(JObject data)
    {
        base.Load(data);

        var jFoundationTriggers = data.GetField("FoundationTriggers");
        // Entries are read back by position, not by key, so the save must hold at least as many
        // entries as the arrays, in the same order.
        for (int i = 0; i < _foundationTriggers.Length; i++)
        {
            var jTriggerData = jFoundationTriggers.Children[i];
            var jGameObject = jTriggerData.GetField("GameObject");
            jGameObject.DeserializeGameObject(_foundationTriggers[i].gameObject);

            var collider = _foundationTriggers[i].GetComponent<Collider>();
            var jCollider = jTriggerData.GetField(collider.GetType().Name);
            JSerializer.DeserializeInto(jCollider, collider);
        }

        var jSupportTriggers = data.GetField("SupportTriggers");
        for (int i = 0; i < _supportTriggers.Length; i++)
        {
            var jSupportData = jSupportTriggers.Children[i];
            _supportTriggers[i].Load(jSupportData);
        }
    }
}
