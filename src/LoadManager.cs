using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Makes objects from prefabs and reads song charts from Resources.
/// </summary>
public class LoadManager : SimpleSingleton<LoadManager>
{
    /// <summary>
    /// Fills the list up to _count copies under _parent; the first _count are set to _active and any
    /// extra ones are hidden, so a list can be reused for fewer items.
    /// </summary>
    public void LoadSeed(List<GameObject> _list, Transform _parent, int _count, GameObject _prefab, bool _active)
    {
        while (_list.Count < _count)
        {
            _list.Add(LoadObj(_parent, _prefab, _active));
        }
        for (int i = 0; i < _list.Count; i++)
        {
            _list[i].SetActive(i < _count && _active);
        }
    }

    public void LoadSeed(List<GameObject> _list, Transform _parent, int _count, string _path, bool _active)
    {
        LoadSeed(_list, _parent, _count, Resources.Load<GameObject>(_path), _active);
    }

    public GameObject LoadObj(Transform _parent, GameObject _prefab, bool _active)
    {
        GameObject go = Object.Instantiate(_prefab, _parent);
        go.SetActive(_active);
        return go;
    }

    public GameObject LoadObj(Transform _parent, string _path)
    {
        return LoadObj(_parent, Resources.Load<GameObject>(_path), true);
    }

    /// <summary>
    /// The chart Resources/Songs/_name, or null when there is none.
    /// </summary>
    public SongModel LoadJsonFile(string _name)
    {
        TextAsset ta = Resources.Load<TextAsset>("Songs/" + _name);
        if (ta == null)
        {
            return null;
        }
        return JsonUtility.FromJson<SongModel>(ta.text);
    }
}
