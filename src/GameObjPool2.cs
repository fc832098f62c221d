/*
 * Pools GameObjects by prefab name. objDic caches prefabs loaded from Resources under Prefabs/,
 * poolDic holds inactive spares and UsingDic holds the instances handed out. New takes a spare or
 * instantiates one, records it as in use, resets its rotation and activates it. Store moves it
 * back and deactivates it. The DestroyPool overloads destroy everything, or everything under one
 * name.
 */
using System;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;
using Object = UnityEngine.Object;

public class GameObjPool2 : SimpleSingleton<GameObjPool2>
{
    public Dictionary<string, List<GameObject>> poolDic = new Dictionary<string, List<GameObject>>();
    public Dictionary<string, List<GameObject>> UsingDic = new Dictionary<string, List<GameObject>>();
    /// <summary>
    /// Caches the component New&lt;T&gt; found for each instance.
    /// </summary>
    Dictionary<GameObject, Component> objMonoDic = new Dictionary<GameObject, Component>();
    private Dictionary<string, GameObject> objDic = new Dictionary<string, GameObject>();

    private GameObject temp;
    private Component mono;

    /// <summary>
    /// Runs only when the prefab cache is empty, which UnLoad ensures. The Unit spare and in-use
    /// lists are then replaced by empty ones, which drops earlier instances from tracking.
    /// </summary>
    public void PreLoad()
    {
        if (objDic.Count == 0)
        {
            UnityEngine.Object gj = Resources.Load("Prefabs/Unit");
            objDic[gj.name] = gj as GameObject;
            poolDic[gj.name] = new List<GameObject>();
            UsingDic[gj.name] = new List<GameObject>();
        }
    }

    public void PreLoadInstance()
    {
    }

    public void UnLoad()
    {
        objDic.Clear();
        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// The prefab is stored under its asset name but read back under _name, so the two must match.
    /// Renaming the instance drops Unity's clone suffix.
    /// </summary>
    public GameObject InstanGameObj(string _name, Transform par)
    {
        if (!objDic.ContainsKey(_name))
        {
            UnityEngine.Object gj = Resources.Load("Prefabs/" + _name);
            objDic[gj.name] = gj as GameObject;
        }
        GameObject go = GameObject.Instantiate(objDic[_name]);

        go.transform.parent = par;
        go.name = _name;
        return go;
    }

    public T New<T>(string str, Transform par = null) where T : Component
    {
        temp = New(str, par);
        // The cache is keyed by instance alone. The component found the first time is returned for
        // that instance on every later call, cast to whatever T is asked then.
        if (!objMonoDic.TryGetValue(temp, out mono))
        {
            mono = temp.GetComponent<T>();
            objMonoDic[temp] = mono;
        }
        return mono as T;
    }


    public GameObject New(string str, Transform par = null)
    {
        GameObject go = null;

        // Spares are taken from the front of the list. An unknown name gets an empty pool entry
        // before the object is instantiated.
        if (poolDic.ContainsKey(str))
        {
            if (poolDic[str].Count > 0)
            {
                go = poolDic[str][0];
                poolDic[str].Remove(go);
                go.transform.parent = par;
            }
            else
            {
                go = InstanGameObj(str, par);
            }
        }
        else
        {
            poolDic.Add(str, new List<GameObject>());
            go = InstanGameObj(str, par);
        }

        if (!UsingDic.ContainsKey(str))
        {
            UsingDic[str] = new List<GameObject>();
        }

        UsingDic[str].Add(go);
        // Rotation is reset on every handout, so callers set their own afterwards, as GameControl
        // does.
        go.transform.localRotation = Quaternion.Euler(0, 0, 0);
        go.SetActive(true);
        return go;
    }

    /// <summary>
    /// 不使用对象池
    /// </summary>
    /// <param name="str"></param>
    /// <param name="par"></param>
    /// <returns></returns>
    public GameObject NewNoStore(string str, Transform par = null)
    {
        GameObject go = InstanGameObj(str, par);
        return go;
    }

    /// <summary>
    /// The name must already have a pool entry, which New creates. The Contains check stops a
    /// double store from listing one object twice.
    /// </summary>
    public void Store(string str, GameObject g)
    {
        if (!poolDic[str].Contains(g))
        {
            poolDic[str].Add(g);
        }

        if (UsingDic.ContainsKey(str))
        {
            UsingDic[str].Remove(g);
        }
        g.SetActive(false);
    }

    /// <summary>
    /// 返回使用中的物体列表
    /// </summary>
    /// <param name="_name"></param>
    /// <returns></returns>
    public List<GameObject> GetUsingListByName(string _name)
    {
        // Returns the live list, not a copy. For an unknown name TryGetValue writes null to gos,
        // so the result is null.
        List<GameObject> gos = new List<GameObject>();
        UsingDic.TryGetValue(_name, out gos);
        return gos;
    }


    /// <summary>
    /// Moves in-use objects to the spares without deactivating them.
    /// </summary>
    public void ReInitPool()
    {
        foreach (var item in UsingDic)
        {
            if (!poolDic.ContainsKey(item.Key))
            {
                poolDic[item.Key] = new List<GameObject>();
            }

            poolDic[item.Key].AddRange(item.Value);
            UsingDic[item.Key].Clear();
        }
    }

    public void DestroyPool()
    {
        temp = null;
        mono = null;
        objMonoDic.Clear();

        foreach (var item in UsingDic)
        {
            if (!poolDic.ContainsKey(item.Key))
            {
                poolDic[item.Key] = new List<GameObject>();
            }

            poolDic[item.Key].AddRange(item.Value);
            UsingDic[item.Key].Clear();
        }

        // Keys and cached prefabs remain, so New can refill these pools afterwards.
        foreach (var key in poolDic.Keys)
        {
            foreach (GameObject item in poolDic[key])
            {
                Object.Destroy(item);
            }
            poolDic[key].Clear();
        }
    }

    //删除所有池子中物体
    public void DestroyPool(string str)
    {
        if (poolDic.ContainsKey(str))
        {
            if (poolDic[str] != null && poolDic[str].Count != 0)
            {
                foreach (GameObject item in poolDic[str])
                {
                    Object.Destroy(item);
                }
            }
            // Removing the key makes a later New for this name start a fresh pool entry.
            poolDic.Remove(str);
        }
        //删除正在使用的物体
        if (UsingDic.ContainsKey(str))
        {
            if (UsingDic[str] != null && UsingDic[str].Count != 0)
            {
                foreach (GameObject item in UsingDic[str])
                {
                    Object.Destroy(item);
                }
            }
            UsingDic.Remove(str);
        }
    }
}
