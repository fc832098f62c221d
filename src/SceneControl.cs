using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Moves between scenes. It lives on a kept object, so the callback runs after the new scene is built.
/// </summary>
public class SceneControl : MonoBehaviour
{
    public const string HexCity = "HexCity";
    public const string MainCity = "MainCity";
    public const string Fight = "Fight";

    private static SceneControl _instance;

    public static SceneControl instance
    {
        get
        {
            if (_instance == null)
            {
                GameObject go = new GameObject("SceneControl");
                DontDestroyOnLoad(go);
                _instance = go.AddComponent<SceneControl>();
            }
            return _instance;
        }
    }

    /// <summary>
    /// Set when the song results start the next run.
    /// </summary>
    public bool _fromSettlement;

    /// <summary>
    /// With _loading, input stays blocked until the new scene reports it is ready.
    /// </summary>
    public void TransiteScene(string _name, bool _loading = true, Action _onLoaded = null)
    {
        SimpleSingleton<CusSceneManager>.Instance.isLoading = _loading;
        StartCoroutine(LoadScene(_name, _onLoaded));
    }

    private IEnumerator LoadScene(string _name, Action _onLoaded)
    {
        AsyncOperation ao = SceneManager.LoadSceneAsync(_name);
        while (!ao.isDone)
        {
            yield return null;
        }
        if (_onLoaded != null)
        {
            _onLoaded();
        }
    }
}
