/*
 * Open reuses and reactivates a cached instance, and Hide only deactivates it and keeps the entry.
 * Close and CloseAll destroy instances and drop their entries, so the next Open loads the prefab
 * anew.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Opens view prefabs by path, once each, and keeps them by path until they are closed.
/// </summary>
public class UIManager : SimpleSingleton<UIManager>
{
    private Dictionary<string, GameObject> views = new Dictionary<string, GameObject>();

    public GameObject Open(string _path, Transform _parent)
    {
        GameObject go;
        // A cached view keeps the parent it was first made under, and the _parent of any later
        // call is not applied.
        if (!views.TryGetValue(_path, out go))
        {
            go = Object.Instantiate(Resources.Load<GameObject>(_path), _parent);
            views[_path] = go;
        }
        go.SetActive(true);
        return go;
    }

    public T Open<T>(string _path, EUILayer _layer, Transform _parent)
    {
        return Open(_path, _parent).GetComponent<T>();
    }

    public void Hide(string _path)
    {
        GameObject go;
        if (views.TryGetValue(_path, out go))
        {
            go.SetActive(false);
        }
    }

    public void Close(string _path)
    {
        GameObject go;
        if (views.TryGetValue(_path, out go))
        {
            Object.Destroy(go);
            views.Remove(_path);
        }
    }

    public void CloseAll()
    {
        foreach (var go in views.Values)
        {
            Object.Destroy(go);
        }
        // The dictionary is cleared after the loop, since removing entries while enumerating would
        // throw.
        views.Clear();
    }
}
