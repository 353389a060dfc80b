/// <summary>
/// Game state that stores the state active before it, which GameStateSetup inspects when it starts.
/// </summary>
public class GameStatePostOver : State
{
    public State StateBeforeOver;

    public override void OnStateStart(State lastState)
    {
        StateBeforeOver = lastState;
        base.OnStateStart(lastState);
    }

    public override void OnStateEnd(State nextState)
    {
        base.OnStateEnd(nextState);
    }
}
