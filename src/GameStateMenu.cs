/*
 * Menu state that sets up audio on its first entry, forces the setup state to continue into
 * gameplay, and saves the volume when left.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameStateMenu : State
{
    public Slider VolumeSlider;

    public override void OnStateStart(State lastState)
    {
        base.OnStateStart(lastState);

        // Runs only when entered with no previous state: it caps the frame rate at 60, loads the
        // stored volume and shows it on the slider.
        if (lastState == null)
        {
            Application.targetFrameRate = 60;
            AudioManager.Instance.LoadVolume();
            VolumeSlider.value = AudioManager.Instance.SliderVolume;
        }

        GameStateSetup setupState = GameLogic.Instance.GetState<GameStateSetup>();
        setupState.AutoGoToGameplay = true; //Menu is always transparent
    }

    public override void OnStateUpdate (float t)
    {
        base.OnStateUpdate(t);
    }

    public override void OnStateEnd(State nextState)
    {
        base.OnStateEnd(nextState);

        // SaveVolume writes only if the slider value changed.
        AudioManager.Instance.SaveVolume();
    }
}
