using UnityEngine;

/// <summary>
/// The hex puzzle's screens, spawned over the board from Resources/Screens.
/// </summary>
public class StackManager : MonoSingleton<StackManager>
{
    public Transform screenParent;

    private void Start()
    {
        // The board is ready for input once the scene has started.
        SimpleSingleton<CusSceneManager>.Instance.isLoading = false;
    }

    public GameObject SpawnUIScreen(string _name)
    {
        return Instantiate(Resources.Load<GameObject>("Screens/" + _name), screenParent);
    }

    /// <summary>
    /// Starts a new round: HexCity afresh, with its screens closed, score cleared, timer running
    /// and no coins counted.
    /// </summary>
    public void RestartGamePlay()
    {
        SceneControl.instance.TransiteScene(SceneControl.HexCity);
    }
}
