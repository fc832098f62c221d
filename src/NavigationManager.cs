using System;
using UnityEngine;

/// <summary>
/// The device back key: the view shown last registers what it does, and the key runs that once.
/// </summary>
public class NavigationManager : MonoSingleton<NavigationManager>
{
    public enum LocalView
    {
        Settlement
    }

    private Action backAction;

    public void SetLocalView(LocalView _view, Action _back)
    {
        backAction = _back;
    }

    private void Update()
    {
        if (backAction != null && Input.GetKeyDown(KeyCode.Escape))
        {
            Action _back = backAction;
            backAction = null;
            _back();
        }
    }
}
