using System.Collections.Generic;
using UnityEngine;
using Smooth.Slinq;
using Prinelix.Serialization.Json;

/// <summary>
/// This class has a collection of extension methods.
/// Extension methods are applied to the object type instead of the actual object.
/// </summary>
public static class ExtensionMethods
{
    #region Game Object
    #region SetLayerRecursively
    /// <summary>
    /// Sets the layer of the transform AND all of its children to the selected layer.
    /// </summary>
    /// <param name="go">Source GameObject</param>
    /// <param name="layer">Layer to set the GameObject's Transform to</param>
    public static void SetLayerRecursively(this GameObject go, int layer)
    {
        // Unity's overloaded bool check treats a destroyed GameObject as false as well as a null
        // one, so both are skipped silently.
        if (!go) return;

        // Passing true includes inactive children, and the result also holds go's own Transform,
        // so the root gets the layer too.
        Transform[] transforms = go.GetComponentsInChildren<Transform>(true);
        foreach (Transform child in transforms)
        {
            child.gameObject.layer = layer;
        }
    } 
    #endregion
    #endregion

    #region Find List
    /// <summary>
    /// Searches the contents of a IList to see if it contains the object.
    /// </summary>
    /// <typeparam name="T">The object type of the list.</typeparam>
    /// <param name="list">The reference to the IList.</param>
    /// <param name="item">The item to search for.</param>
    /// <returns></returns>
    public static bool DoesntContain<T>(this IList<T> list, T item)
    {
        // Equality follows the element type's Equals through IList.Contains.
        return !list.Contains(item);
    } 
    
    /// <summary>
    /// Searches the contents of a IList to see if it contains the object.
    /// </summary>
    /// <typeparam name="T">The object type of the list.</typeparam>
    /// <param name="list">The reference to the IList.</param>
    /// <param name="item">The item to search for.</param>
    /// <returns></returns>
    public static bool DoesntContain<T, C>(this Slinq<T, C> list, T item)
    {
        return !list.Contains(item);
    } 
    #endregion

    #region List Methods
    /// <summary>
    /// Swaps the content of two indices in the given list.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="list"></param>
    /// <param name="indexA">Index of the Parent Object in the list.</param>
    /// <param name="indexB">Index of the Target Object in the list.</param>
    /// <returns>List of the given list with their indices swapped.</returns>
    public static List<T> Swap<T>(this List<T> list, int indexA, int indexB)
    {
        // Both indices must be in range or the indexer throws. The list is changed in place and
        // the same instance is returned, so calls can be chained.
        T tmp = list[indexA];
        list[indexA] = list[indexB];
        list[indexB] = tmp;
        return list;
    } 
    #endregion

    #region *Material*
    #region FindObject
    /// <summary>
    /// Finds item in an IList by using Object.Equals.
    /// This is a weak narrow-scoped testing of extension methods.
    /// </summary>
    /// <param name="list"></param>
    /// <param name="obj"></param>
    /// <returns></returns>
    public static bool FindObject<T>(this IList<T> list, T obj)
    {
        // Count is read once, so the list must not change during the scan. Each element must be
        // non-null, because Equals is called on it.
        int count = list.Count;
        for (int i = 0; i < count; i++)
        {
            // Returns on the first match, and an empty list gives false.
            if (list[i].Equals(obj))
            {
                return true;
            }
        }
        return false;
    } 
    #endregion

    #region ContainsAnyMaterialOf
    /// <summary>
    /// Searches IList to see if it contains anything equivalent to the given item.
    /// This should only be used with Material.name, i.e. Material.ContainsAnyMaterialOf(material.name).
    /// </summary>
    /// <typeparam name="T">Type of object.</typeparam>
    /// <param name="list">List to search for item.</param>
    /// <param name="material">Item to search for.</param>
    /// <returns>True if match is found, false if there are not matches.</returns>
    public static bool ContainsAnyMaterialOf<T>(this IList<T> list, T material)
    {
        // Matching uses T's Equals on the whole item, not a name comparison.
        int count = list.Count;
        for (int i = 0; i < count; i++)
        {
            if (list[i].Equals(material))
            {
                return true;
            }
        }
        return false;
    } 
    #endregion

    #region ContainsAllMaterials
    /// <summary>
    /// The method checks whether every value of IList list1 is found in IList list2. 
    /// </summary>
	/// <typeparam name="T">Type of object.</typeparam>
	/// <param name="list1">List whose items are searched for in list2.</param>
	/// <param name="list2">List to search in.</param>
    /// <returns>True if all values of list1 are found in list2, false if one or more values missing.</returns>
    public static bool ContainsAllMaterials<T>(this IList<T> list1, IList<T> list2)
    {
        // itemsFound counts list1 entries that have at least one match. The break stops a single
        // entry being counted twice when list2 holds duplicates. For example, {A,B} checked
        // against {A,A} gives 1 of 2, so false. An empty list1 gives 0 == 0, so true.
        int itemsFound = 0;
        int count1 = list1.Count;
        int count2 = list2.Count;
        for (int i = 0; i < count1; i++)
        {
            for (int j = 0; j < count2; j++)
            {
                if (list1[i].Equals(list2[j]))
                {
                    itemsFound++;
                    break;
                }
            }
        }
        return (itemsFound == list1.Count);
    }
    #endregion
    #endregion

    #region ErrorHandler
    #region Error Handling
    /// <summary>
    /// Sends out an error.
    /// Uses the supplied string. If the supplied string is NULL or EMPTY, then a default error message is supplied.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="script"></param>
    /// <param name="errorMsg"></param>
    /// <param name="disable"></param>
    public static void LogError<T>(this T script, string errorMsg, bool disable = false) where T : MonoBehaviour
    {
        if (!string.IsNullOrEmpty(errorMsg))
            Debug.LogError(errorMsg);
        else
        {
            Debug.LogError("ErrorHandler::LogError(): " + (script != null ? script.name + ", Error." : "Error."));
        }

        // Disabling happens after logging, so the message is written even when the behaviour is
        // switched off.
        if (disable)
            script.enabled = false;
    }
    #endregion

    #region FindGameObject
    /// <summary>
    /// Searches for the GameObject with the gameObjectName.
    /// This method is commonly used in classes that inherit from the MonoBehavior class.
    /// </summary>
    /// <param name="gameObjectName"></param>
    /// <returns>
    /// The GameObject object with gameObjectName as its name.
    /// </returns>
    public static GameObject FindGameObject(string gameObjectName, bool logError = true)
    {
        string msg = gameObjectName;
        // GameObject.Find only returns active objects, and the name may be a '/'-separated
        // hierarchy path.
        GameObject retVal = GameObject.Find(msg);
        if (retVal != null)
            return retVal;
        if (logError)
            Debug.LogError("::FindGameObject():");
        return null;
    }

    /// <summary>
    /// Searches for the GameObject with the given tag.
    /// </summary>
    /// <param name="gameObjectTag"></param>
    /// <param name="logError"></param>
    /// <returns></returns>
    public static GameObject FindGameObjectByTag(string gameObjectTag, bool logError = true)
    {
        string msg = gameObjectTag;
        // Returns a single active object with the tag. Which one is picked when several share the
        // tag is not defined.
        GameObject retVal = GameObject.FindWithTag(msg);
        if (retVal != null)
            return retVal;
        if (logError)
            Debug.LogError("::FindGameObjectByTag():");
        return null;
    }
    #endregion

    #region FindComponent
    /// <summary>
    /// Tries to find the component by searching through the gameObject. If no component is found, the default value is parsed instead.
    /// </summary>
    /// <typeparam name="T">The Component you are searching for.</typeparam>
    /// <param name="gameObject"></param>
    /// <param name="logError"></param>
    /// <returns>The component, or otherwise default(T)</returns>
    public static T FindComponent<T>(this GameObject gameObject, bool logError = true)
        where T : UnityEngine.Component
    {
        // A missing component compares equal to null through Unity's operator, so it falls through
        // to the log and default.
        T retVal = gameObject.GetComponent(typeof(T)) as T;

        if (retVal != null)
            return retVal;

        if (logError)
            Debug.LogError(gameObject.name + "::FindComponent(): ");
        // For component types default(T) is null.
        return default(T);
    }
    #endregion

    #region FindGameObjectName
    /// <summary>
    /// Searches for a GameObject by the given gameObjectName then tries to find the component by looking into the GameObject.
    /// This method is commonly used in classes that inherit from the MonoBehavior class.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="gameObjectName"></param>
    /// <param name="errorMessage"></param>
    /// <returns></returns>
    public static T FindGameObjectComponent<T>(string gameObjectName, string errorMessage = "")
        where T : Component
    {
        // Inner lookups are called with logging off, so this method writes its own messages
        // instead.
        GameObject retVal = FindGameObject(gameObjectName, false);

        if (retVal != null)
        {
            T retValComponent = retVal.FindComponent<T>(false);
            if (retValComponent != null)
                return retValComponent;
            else
                Debug.LogError("FindGameObjectAndFindItsComponent()::FindComponent(): ");
        }
        else
        {
            Debug.LogError("FindGameObjectAndFindItsComponent(): GameObject with name '" + gameObjectName + "' could not be found!");
            return default(T);
        }

        return default(T);
    }
    #endregion

    #region FindGameObjectTag
    /// <summary>
    /// Searches for the GameObject by the given gameObjectTag then tries to find its component by looking into the GameObject.
    /// This method is commonly used in classes that inherit from the MonoBehavior class.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="gameObjectTag"></param>
    /// <returns></returns>
    public static T FindGameObjectByTagComponent<T>(string gameObjectTag)
        where T : Component
    {
        // Unlike the name-based version, the inner lookups log too, so one failure can produce two
        // errors.
        GameObject retVal = FindGameObjectByTag(gameObjectTag, true);

        if (retVal != null)
        {
            T retValComponent = retVal.FindComponent<T>(true);
            if (retValComponent != null)
                return retValComponent;
            else
                Debug.LogError("::FindGameObjectByTagAndFindItsComponent():");
        }
        return default(T);
    }
    #endregion
    #endregion

    #region Material
    public static void Pool(this Material material)
    {
        // The manager check comes before the material check, so nothing is pooled when no manager
        // exists in the scene.
        if (!MaterialManager.Instance)
        {
            Debug.LogError("ExtensionMethods::Pool(): Material Manager Instance could not be found." +
                           "Material has not been pooled");
            return;
        }

        if (!material)
        {
            Debug.LogError("ExtensionMethods::Pool(): Material is null");
            return;
        }

        MaterialManager.Instance.PoolMaterial(ref material);
    } 
    #endregion

    #region Mesh
    /// <summary>
    /// Accumulates a UV-space tangent (sdir) and bitangent (tdir) per triangle at each of its
    /// vertices, then orthogonalises them against the normals. normals and uv must have vertexCount
    /// entries.
    /// </summary>
    public static void RecalculateTangents(this Mesh mesh)
    {
        int vertexCount = mesh.vertexCount;
        // Mesh array getters return copies, so the data is read once into locals instead of per
        // access.
        Vector3[] vertices = mesh.vertices;
        Vector3[] normals = mesh.normals;
        Vector2[] uv = mesh.uv;
        int[] triangles = mesh.triangles;
        int triangleCount = triangles.Length / 3;
        Vector4[] tangents = new Vector4[vertexCount];
        Vector3[] tan1 = new Vector3[vertexCount];
        Vector3[] tan2 = new Vector3[vertexCount];
        int triangle = 0;
        int index = 0;
        while (triangle < triangleCount)
        {
            int i1 = triangles[index];
            int i2 = triangles[index + 1];
            int i3 = triangles[index + 2];
            Vector3 v1 = vertices[i1];
            Vector3 v2 = vertices[i2];
            Vector3 v3 = vertices[i3];
            Vector2 w1 = uv[i1];
            Vector2 w2 = uv[i2];
            Vector2 w3 = uv[i3];
            float x1 = v2.x - v1.x;
            float x2 = v3.x - v1.x;
            float y1 = v2.y - v1.y;
            float y2 = v3.y - v1.y;
            float z1 = v2.z - v1.z;
            float z2 = v3.z - v1.z;
            float s1 = w2.x - w1.x;
            float s2 = w3.x - w1.x;
            float t1 = w2.y - w1.y;
            float t2 = w3.y - w1.y;
            // r is the inverse of the UV triangle's determinant. For example, uv (0,0), (1,0),
            // (0,1) gives s1=1, t2=1, s2=t1=0, so r=1. Collinear UVs make the determinant 0, and
            // then r is 0 so the triangle adds nothing.
            float det = s1 * t2 - s2 * t1;
            float r = det == 0f ? 0f : 1f / det;
            Vector3 sdir = new Vector3((t2 * x1 - t1 * x2) * r, (t2 * y1 - t1 * y2) * r, (t2 * z1 - t1 * z2) * r);
            Vector3 tdir = new Vector3((s1 * x2 - s2 * x1) * r, (s1 * y2 - s2 * y1) * r, (s1 * z2 - s2 * z1) * r);
            // Vertices shared by several triangles sum their contributions, and the sum is
            // normalised afterwards.
            tan1[i1] += sdir;
            tan1[i2] += sdir;
            tan1[i3] += sdir;
            tan2[i1] += tdir;
            tan2[i2] += tdir;
            tan2[i3] += tdir;
            index += 3;
            triangle++;
        }

        for (int i = 0; i < vertexCount; i++)
        {
            Vector3 normal = normals[i];
            Vector3 tangent = tan1[i];
            // Normalises normal and makes tangent perpendicular to it.
            Vector3.OrthoNormalize(ref normal, ref tangent);
            tangents[i].x = tangent.x;
            tangents[i].y = tangent.y;
            tangents[i].z = tangent.z;
            // w holds handedness: -1 where the UV mapping is mirrored, so shaders can flip the
            // bitangent built from cross(normal, tangent).
            tangents[i].w = ((Vector3.Dot(Vector3.Cross(normal, tangent), tan2[i]) < 0f) ? -1f : 1f);
        }
        // The whole array has to be assigned back, because writes into the copy returned by
        // mesh.tangents would not reach the mesh.
        mesh.tangents = tangents;
    } 
    #endregion
}
