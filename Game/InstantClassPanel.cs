/*
 * Lets the player choose an instant class length with a slider and then starts the class.
 * OnSliderChange keeps the minutes, and StartInstantClass writes them as seconds to GameController
 * and moves to the class-starting page.
 */
using UnityEngine;
using GameCore;

public class InstantClassPanel : BasePanel
{
    public UILabel DurationLabel;
    /// <summary>
    /// Stays 0 until OnSliderChange first runs, and StartInstantClass uses whatever value it holds.
    /// </summary>
    private float DurationInMinutes;

    protected override void OnEnable()
    {
        base.OnEnable();
    }

    // Calcula la duracion (entre 20 y 60 minutos) segun la posicion del slider
    void OnSliderChange(float Value)
    {
        // Maps slider value 0..1 linearly onto 20..60 minutes: 0.5 gives 40 minutes, which
        // StartInstantClass turns into 2400 seconds.
        DurationInMinutes = Value * 60.0f + (1.0f - Value) * 20.0f;
        if (DurationLabel)
        {
            DurationLabel.text = string.Format(Localization.instance.Get("MENU_FULL_INSTANT_MINUTE"), DurationInMinutes);
        }
        SendMessageUpwards("PlaySound", "OnNavigate");
    }

    void StartInstantClass()
    {
        Singleton<GameController>.Instance.SessionLength = 60.0f * DurationInMinutes;
        Singleton<GameController>.Instance.ElapsedTime = 0.0f;
        Singleton<GameController>.Instance.SelectedMode = Mode.FULL_CLASS;
        Singleton<GameController>.Instance.currentPlayListIndex = -1;
        GoToNextPage("MenuInstantClassStarting");
        ForwardTweener.Play(false);
    }
}
