/*
 * Gives each MonoBehaviour type T one shared instance through Instance, found in the scene on
 * first access and cached in a static field per type argument.
 */
using UnityEngine;

/// <summary>
/// Singleton pattern for MonoBehaviour classes.
/// </summary>
/// <typeparam name="T"></typeparam>
public class Singleton<T> : MonoBehaviour
    where T : MonoBehaviour
{
    #region *Control*
    #region Fields
    private static T _Instance;
    #endregion 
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
                    // Nothing is created here: Instance returns null, and the search runs again on
                    // the next access.
                    Debug.LogWarning("Singleton::Instance::get(): Could not find an instance of component [" + typeof(T).Name + "] in the scene.");
                }
            }
            return _Instance;
        }
        protected set { _Instance = value; }
    } 
    #endregion
}
