/*
 * Pauses play: entering sets the time scale to 0 and makes the whole screen an ignore area for the
 * gameplay manager, and leaving sets the time scale back to 1 and clears that flag.
 */
using UnityEngine;

public class GameStatePaused : State
{

    public override void OnStateStart(State lastState)
    {
        base.OnStateStart(lastState);
        Time.timeScale = 0;
        GameplayManager.Instance.UseEntireScreehAsIgnoreArea = true;
    }

    public override void OnStateEnd(State nextState)
    {
        base.OnStateEnd(nextState);
        Time.timeScale = 1;
        GameplayManager.Instance.UseEntireScreehAsIgnoreArea = false;
    }

    public void GoToMenu()
    {
        GameplayManager.Instance.ForceUnsetup();
        GameLogic.Instance.ChangeState<GameStateMenu>();
    }
}
