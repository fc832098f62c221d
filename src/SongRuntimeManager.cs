/*
 * Singleton that relays game-over, game-over confirmation and continue events to callbacks other
 * objects register, and holds the Method_Mp3 flag that UI_Settlement sets for each song.
 */
using UnityEngine;

public class SongRuntimeManager : SimpleSingleton<SongRuntimeManager>
{
    public bool Method_Mp3 = true;

    private System.Action GameOverBroadCast;
    private System.Action GameOverConfirmBroadCast;
    private System.Action GameContinueBroadCast;

    /// <summary>
    /// Callbacks are added to multicast delegates, so one registered twice runs twice and needs two
    /// UnRegister calls; a null argument leaves its event unchanged.
    /// </summary>
    public void RegisterGameOverCB(System.Action _overCB,System.Action _confirmCB,System.Action _continueCB )
    {
        GameOverBroadCast += _overCB;
        GameOverConfirmBroadCast += _confirmCB;
        GameContinueBroadCast += _continueCB;
    }

    public void UnRegisterGameOverCB(System.Action _overCB, System.Action _confirmCB, System.Action _continueCB)
    {
        GameOverBroadCast -= _overCB;
        GameOverConfirmBroadCast -= _confirmCB;
        GameContinueBroadCast -= _continueCB;
    }

    public void RegisterBackGroundPressCB(System.Action<Vector2> _cb)
    {
    }

    public void BroadCastGameOver()
    {
        if (GameOverBroadCast != null)
        {
            GameOverBroadCast();
        }
    }

    public void BroadCastConfirmGameOver()
    {
        if (GameOverConfirmBroadCast != null)
        {
            GameOverConfirmBroadCast();
        }
    }

    public void BroadCastContinueGame()
    {
        if (GameContinueBroadCast != null)
        {
            GameContinueBroadCast();
        }
    }
}
