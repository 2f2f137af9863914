/*
 * Gives each ScriptableObject type T one shared instance through Instance, found on first access
 * and cached in a static field kept per type argument.
 */
using UnityEngine;

/// <summary>
/// Singleton pattern for MonoBehaviour's scripatble object classes.
/// </summary>
/// <typeparam name="T"></typeparam>
public class ScriptableObjectSingleton<T> : ScriptableObject
    where T : ScriptableObject
{
    #region Fields
    private static T _Instance;
    #endregion

    #region Properties
    public static T Instance
    {
        get
        {
            if (!_Instance)
            {
                _Instance = FindObjectOfType<T>() as T;

                if (!_Instance)
                {
                    // When no loaded object of type T is found, a new one is created and cached,
                    // and a warning is logged.
                    _Instance = CreateInstance<T>();
                    Debug.LogWarning("ScriptableObjectSingleton::Instance::get(): Could not find an instance of ScriptableObject [" + typeof(T).Name +
                                                                                    "] in the scene.\nA new instance has been created.");
                }
            }
            return _Instance;
        }
    }
    #endregion
}
