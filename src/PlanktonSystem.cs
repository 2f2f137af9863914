/*
 * Spawns a cloud of textured quads around a followed transform and moves them each frame against
 * the player's velocity plus a small drift for each quad. Quads that leave a cube centred on the
 * target are wrapped to the opposite side. Awake builds the materials, one shared quad mesh and
 * the child objects, but only when a follow target is set. Start then reads the player movement
 * and the ocean's visibility value. Update relies on both having run.
 */
using UnityEngine;

public class PlanktonSystem : MonoBehaviour
{
    [SerializeField]
    private Transform _transformToFollow;
    private Plankton[] _plankton;
        
    [SerializeField]
    private Shader _planktonShader;
    [SerializeField]
    private Material[] _planktonMaterials;
    [SerializeField]
    private Texture2D[] _planktonTextures;

    private PlayerMovement _playerMovement;
    private Transform _transform;

    public int particleCount = 1;
    public float particleSize = 1f;
    /// <summary>
    /// Side length of the wrap cube; Awake places the plankton using this default, and Start
    /// replaces it afterwards.
    /// </summary>
    private float _diameter = 30f;
    public Vector3 startSpeed = Vector3.zero;
    public float rotationSpeed = 1f;

    private class Plankton
    {
        public Transform Transform;
        
        public Vector3 Position { get; set; }
        public Vector3 Direction { get; set; }
    }
    
    private void Awake()
    {
        _transform = GetComponent<Transform>();
        if (_transformToFollow)
        {
            CreatePlankton();
        }
    }

    private void Start()
    {
        _playerMovement = Singleton<PlayerMovement>.Instance;
        _diameter = Singleton<Ocean>.Instance.BelowVisibility;
    }

    private void CreatePlankton()
    {
        // Replaces any serialized materials with one per texture, so quads with the same texture
        // share one material.
        _planktonMaterials = new Material[_planktonTextures.Length];
        for (int i = 0; i < _planktonMaterials.Length; i++)
        {
            _planktonMaterials[i] = new Material(_planktonShader);
            _planktonMaterials[i].SetTexture("_MainTex", _planktonTextures[i]);            
        }
        
        // Every plankton object gets this same mesh instance.
        var mesh = CreateMesh();        
        _plankton = new Plankton[particleCount];
        for (var i = 0; i < particleCount; i++)
        {
            var go = new GameObject();
            go.layer = gameObject.layer;
            go.name = "["+i+"]Plankton";
            var mr = go.AddComponent<MeshRenderer>();
            mr.sharedMaterial = _planktonMaterials[Random.Range(0, _planktonMaterials.Length)];
            mr.castShadows = false;
            mr.receiveShadows = false;
            var mf = go.AddComponent<MeshFilter>();
            mf.mesh = mesh;

            _plankton[i] = new Plankton();
            _plankton[i].Transform = go.GetComponent<Transform>();
            _plankton[i].Transform.parent = _transform;
            // This sets the world position, so the starting sphere is centred on the world origin,
            // not on this object.
            _plankton[i].Transform.position = Random.insideUnitSphere * (_diameter / 2);
            // Fixed drift of 0.005 units per frame in a random direction.
            _plankton[i].Direction = Random.onUnitSphere * 0.005f + new Vector3(0, 0, 0);
        }
    }

    private Mesh CreateMesh()
    {
        var mesh = new Mesh();
        var vertices = new Vector3[4];
        // The quad's pivot is a corner at the local origin, and it spans particleSize along x and
        // y.
        vertices[0] = new Vector3(0f, 0f, 0);
        vertices[1] = new Vector3(particleSize, 0f, 0);
        vertices[2] = new Vector3(0f, particleSize, 0);
        vertices[3] = new Vector3(particleSize, particleSize, 0);
        var tris = new int[6];
        tris[0] = 0;
        tris[1] = 2;
        tris[2] = 1;
        tris[3] = 2;
        tris[4] = 3;
        tris[5] = 1;

        var normals = new Vector3[4] { -Vector3.forward, -Vector3.forward, -Vector3.forward, -Vector3.forward };
        var uvs = new Vector2[4];
        uvs[0] = new Vector2(0f, 0f);
        uvs[1] = new Vector2(1f, 0f);
        uvs[2] = new Vector2(0f, 1f);
        uvs[3] = new Vector2(1f, 1f);
        mesh.vertices = vertices;
        mesh.normals = normals;
        mesh.triangles = tris;
        mesh.uv = uvs;

        // The normals are flipped to +z, and the loop below swaps the first two indices of each
        // triangle to reverse the winding. For example, (0,2,1) becomes (2,0,1), which changes
        // which side is front-facing.
        var meshNormals = mesh.normals;
        for (var i = 0; i < meshNormals.Length; i++)
            meshNormals[i] = -meshNormals[i];
        mesh.normals = meshNormals;
        
        for (var m = 0; m < mesh.subMeshCount; m++)
        {
            var triangles = mesh.GetTriangles(m);
            for (var i = 0; i < triangles.Length; i += 3)
            {
                var temp = triangles[i + 0];
                triangles[i + 0] = triangles[i + 1];
                triangles[i + 1] = temp;
            }
            mesh.SetTriangles(triangles, m);
        }
        return mesh;                          
    }
    
    private void Update()
    {
        // Keeps this object on the target, so the local-space wrapping below stays centred on it.
        _transform.position = _transformToFollow.position;
        var velocity = _playerMovement.GetVelocity();

        var halfDiameter = _diameter / 2;
        for (var i = 0; i < _plankton.Length; i++)
        {
            // Turns each quad's +z axis toward the target, which is the side the flipped normals
            // and winding treat as front.
            _plankton[i].Transform.LookAt(_transformToFollow);
            // The step is applied per frame and is not scaled by deltaTime, so faster frame rates
            // move the quads faster.
            _plankton[i].Transform.Translate(-velocity + _plankton[i].Direction, Space.World);                 
            
            // Each axis wraps by one diameter at most once per frame. With a diameter of 30, a
            // local x of 15.2 becomes -14.8.
            if (_plankton[i].Transform.localPosition.x > halfDiameter)
                _plankton[i].Transform.localPosition -= new Vector3(_diameter, 0, 0);
            else if (_plankton[i].Transform.localPosition.x < -halfDiameter)
                _plankton[i].Transform.localPosition += new Vector3(_diameter, 0, 0);
            
            if (_plankton[i].Transform.localPosition.y > halfDiameter)
                _plankton[i].Transform.localPosition -= new Vector3(0, _diameter, 0);
            else if (_plankton[i].Transform.localPosition.y < -halfDiameter)
                _plankton[i].Transform.localPosition += new Vector3(0, _diameter, 0);
            
            if (_plankton[i].Transform.localPosition.z > halfDiameter)
                _plankton[i].Transform.localPosition -= new Vector3(0, 0, _diameter);
            else if (_plankton[i].Transform.localPosition.z < -halfDiameter)
                _plankton[i].Transform.localPosition += new Vector3(0, 0, _diameter);
        }        
    }
}
