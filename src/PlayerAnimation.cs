using UnityEngine;

public class PlayerAnimation : MonoBehaviour
{

    /// <summary>
    /// Assigned in the Inspector; private yet serialized by Unity.
    /// </summary>
    [SerializeField] Animation _armAnimation;
    /// <summary>
    /// Not serialized, so it stays null until set in code.
    /// </summary>
    AnimationClip _defaultAnimation;

    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
    }
}
