using UnityEngine;

public static class ResUtil
{
    /// <summary>
    /// Loads the prefab at the Resources path and instantiates it under parent; null when the path
    /// holds no prefab.
    /// </summary>
    public static GameObject CreateGameObject(string path, Transform parent)
    {
        GameObject prefab = Resources.Load(path) as GameObject;
        if (prefab == null)
        {
            Debug.LogErrorFormat("ResUtil::CreateGameObject@ no prefab at {0}", path);
            return null;
        }

        GameObject go = Object.Instantiate(prefab) as GameObject;
        go.transform.parent = parent;
        go.transform.localPosition = Vector3.zero;
        go.transform.localScale = Vector3.one;
        return go;
    }
}
