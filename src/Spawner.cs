/*
 * On start, places one copy of the prefab at each listed position with no rotation, then passes
 * its own GameObject to BravaNia.Destroy.
 */
using UnityEngine;

public class Spawner : MonoBehaviour {
    [SerializeField]
    private GameObject _prefab;
    [SerializeField]
    private Transform[] _positions;

    private void Start() {
        for ( int i = 0; i < _positions.Length; i++ ) {
            Instantiate( _prefab, _positions[i].position, Quaternion.identity );
        }

        BravaNia.Destroy<GameObject>( gameObject );
    }
}
