/*
 * Prepares gameplay on entry and, when AutoGoToGameplay is set, moves on to GameStateGameplay one
 * frame later. A new session is started unless the previous state was a post-over reached from a
 * won level, or the level is a bonus level.
 */
using System.Collections;
using UnityEngine;

public class GameStateSetup : State
{
    public bool ResetLevelKeepScore;
    public bool ShouldShowInterstitial;
    public bool AutoGoToGameplay = true;

    public void DoResetLevelKeepScore()
    {
        ShouldShowInterstitial = false;
        ResetLevelKeepScore = true;
        GameLogic.Instance.ChangeState<GameStatePostOver>();
    }

    public override void OnStateStart(State lastState)
    {
        base.OnStateStart(lastState);

        var postOver = lastState as GameStatePostOver;
        // && binds tighter than ||, so a bonus level continues the session whatever the previous
        // state was.
        bool continuesSession = postOver != null && postOver.StateBeforeOver is GameStateLevelWon
                                || GameplayManager.Instance.IsBonusLevel;
        if (!continuesSession)
        {
            GameplayManager.Instance.InvokeSessionStart();
        }

        if (ResetLevelKeepScore)
        {
            // A one-shot request from DoResetLevelKeepScore, cleared once used.
            GameplayManager.Instance.SetupGameplay(false, true);
            ResetLevelKeepScore = false;
        }
        else
        {
            GameplayManager.Instance.SetupGameplay(continuesSession, continuesSession);
        }

        ShouldShowInterstitial = false;
        if (AutoGoToGameplay)
        {
            StartCoroutine("GoToGameplayCRT");
        }
    }

    private IEnumerator GoToGameplayCRT()
    {
        yield return null;
        GameLogic.Instance.ChangeState<GameStateGameplay>();
    }

    public override void OnStateEnd(State nextState)
    {
        base.OnStateEnd(nextState);
    }
}
