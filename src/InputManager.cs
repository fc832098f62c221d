/// <summary>
/// Presses count only while no scene is loading.
/// </summary>
public class InputManager : SimpleSingleton<InputManager>
{
    public bool canInput()
    {
        return !SimpleSingleton<CusSceneManager>.Instance.isLoading;
    }
}
