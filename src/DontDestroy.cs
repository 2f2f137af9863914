using UnityEngine;

public class DontDestroy : MonoBehaviour {

	// Use this for initialization
	void Awake () {
		// Keeps the whole GameObject across scene loads; Unity applies this only to root objects.
		DontDestroyOnLoad(this);
	}
}
