using UnityEngine;

//This script recenters game world to avoid floating point errors. 
public class WorldRecenter : Singleton<WorldRecenter>
{
    public delegate void WorldRecenterEventHandler(Vector3 position);
    public event WorldRecenterEventHandler RecenterWorld;

    protected virtual void OnWorldRecenter(Vector3 position)
    {
        if (RecenterWorld != null)
            RecenterWorld(position);
    }

    [SerializeField]
    private Transform _player;
    [SerializeField]
    private Transform[] _objectsToRecenter; //these are objects that do need recentering

    void Start()
    {
        if (!_player)
        {
            GameObject player = GameObject.FindGameObjectWithTag("Player");
            if (player) _player = player.GetComponent<Transform>();

            if (!_player)
                Debug.LogError("WorldRecenter::Start:: No player Transform is assigned in the inspector.");
        }
    }

    /// <summary>
    /// Moves the world so the player's terrain node lands on the origin on the horizontal plane,
    /// keeping the player's offset within that node. Requires a player Transform and a current
    /// player terrain; height is never shifted.
    /// </summary>
    public void Recenter()
    {
        //calculate distance offset between the player's node
        //and player transform
        Vector3 toCenter = _player.position;
        toCenter.y = 0f;

        PRINELIXTerrainEngine playerTController = TerrainGeneration.Instance.PlayerTerrain;
        NodeGeneration.Node playerNode = playerTController.Node;
        Vector3 toPlayer = _player.position - playerNode.Position;
        toPlayer.y = 0f;
        // toCenter is now the node's horizontal position. For example, player at (1005, 3, 2010)
        // on node (1000, 0, 2000) gives toPlayer (5, 0, 10) and toCenter (1000, 0, 2000).
        toCenter -= toPlayer;

        // Time is paused while positions are shifted, so nothing moves between the individual
        // updates.
        Time.timeScale = 0f;

        //move objects that need recentering
        for (int i = 0; i < _objectsToRecenter.Length; i++)
        {
            _objectsToRecenter[i].position -= toCenter;
        }

        //apply offset to center node generation
        TerrainGeneration.Instance.WorldOriginPoint -= toCenter;
        //move all nodes that have been visited
        for (int i = 0; i < TerrainGeneration.Instance.VisitedTileNodes.Count; i++)
        {
            TerrainGeneration.Instance.VisitedTileNodes[i].Position -= toCenter;
        }
        //move player detector nodes
        for (int i = 0; i < TerrainGeneration.Instance.DetectorNodes.Length; i++)
        {
            TerrainGeneration.Instance.DetectorNodes[i].Position -= toCenter;
        }
        
        // The player keeps its height and is placed at its offset from the node, which now sits at
        // the origin.
        toPlayer.y = _player.position.y;
        _player.position = toPlayer;

        // Listeners get the amount the world was shifted by, so they can move their own positions
        // by the same amount.
        OnWorldRecenter(toCenter);
        Time.timeScale = 1f;
    }
}
