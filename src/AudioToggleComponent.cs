/*
 * Plays a system sound when the attached Toggle is switched on. It reuses the base class's name
 * resolution, but always with the neutral tap option.
 */
using UnityEngine;
using UnityEngine.UI;

public class AudioToggleComponent : BaseAudioComponent
{
    [Header("Button Reference")]
    public Toggle ToggleRef;

    void Awake()
    {
        if (ToggleRef == null)
        {
            ToggleRef = GetComponent<Toggle>();
        }

        // Overrides whatever option the inspector set, so toggles always use the neutral tap
        // sound.
        AudioOption = TapAudioOptions.NeutralTap;
        base.Initialize();
    }

    protected override void OnEnable()
    {
        if ((ToggleRef != null) && (audioSE != string.Empty))
        {
            ToggleRef.onValueChanged.AddListener(PlayAudioOnTap);
        }
        base.OnEnable();
    }

    protected override void OnDisable()
    {
        if (ToggleRef != null)
        {
            ToggleRef.onValueChanged.RemoveListener(PlayAudioOnTap);
        }
        base.OnDisable();
    }

    void PlayAudioOnTap(bool changed)
    {
        // Only a change to on plays a sound; switching off is silent.
        if (changed)
            PlayAudioCallback();
    }
}
