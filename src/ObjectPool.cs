/*
 * The constructor makes _count inactive copies up front. GetObject activates the first inactive
 * copy, or makes a new one when all are in use. Returning a copy only deactivates it, so it stays
 * listed and is reused.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Copies of one prefab under one parent; an inactive copy is free for reuse.
/// </summary>
public class ObjectPool
{
    public enum PoolBehaviour
    {
        GameObject
    }

    private GameObject prefab;
    private Transform parent;
    private List<GameObject> objects = new List<GameObject>();

    public ObjectPool(GameObject _prefab, int _count, Transform _parent, PoolBehaviour _behaviour)
    {
        prefab = _prefab;
        parent = _parent;
        for (int i = 0; i < _count; i++)
        {
            GameObject go = Object.Instantiate(prefab, parent);
            go.SetActive(false);
            objects.Add(go);
        }
    }

    public GameObject GetObject()
    {
        // This is a linear search over all copies, and the first inactive one is taken.
        GameObject go = objects.Find(o => !o.activeSelf);
        if (go == null)
        {
            go = Object.Instantiate(prefab, parent);
            objects.Add(go);
        }
        go.SetActive(true);
        return go;
    }

    public T GetObject<T>()
    {
        return GetObject().GetComponent<T>();
    }

    public void ReturnAllObjectsToPool()
    {
        foreach (GameObject go in objects)
        {
            go.SetActive(false);
        }
    }

    /// <summary>
    /// This works on any object, since a free copy is simply an inactive one.
    /// </summary>
    public static void ReturnObjectToPool(GameObject _go)
    {
        _go.SetActive(false);
    }
}
