/*
 * Plays a system sound effect each time the attached Button is clicked, using the sound name the
 * base class resolves in Awake.
 */
using UnityEngine;
using UnityEngine.UI;

public class AudioButtonComponent : BaseAudioComponent
{
    [Header("Button Reference")]
    public Button ButtonRef;

    void Awake()
    {
        if (ButtonRef == null)
        {
            ButtonRef = GetComponent<Button>();
        }

        base.Initialize();
    }

    protected override void OnEnable()
    {
        // Unity runs Awake before the first OnEnable, so audioSE is already resolved here; when no
        // sound was chosen, no listener is added.
        if ((ButtonRef != null) && (audioSE != string.Empty))
        {
            ButtonRef.onClick.AddListener(PlayAudioOnClick);
        }
        base.OnEnable();
    }

    protected override void OnDisable()
    {
        if (ButtonRef != null)
        {
            ButtonRef.onClick.RemoveListener(PlayAudioOnClick);
        }
        base.OnDisable();
    }

    void PlayAudioOnClick()
    {
        PlayAudioCallback();
    }
}
