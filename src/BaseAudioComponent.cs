/*
 * Maps a chosen tap option to a system sound-effect name and plays that name through the shared
 * AudioService. Subclasses call Initialize in Awake to fill the protected audioSE field, then hook
 * PlayAudioCallback to a UI event. The inspector's AudioSE string matters only when the option is
 * AudioSEString.
 */
using Jalrivia.Shared.Base;
using UnityEngine;

public class BaseAudioComponent : BaseMonoBehaviour
{
    [Header("Audio Option")]
    public TapAudioOptions AudioOption;

    [Header("Audio Name")]
    public string AudioSE = string.Empty;

    /// <summary>
    /// Resolved name passed to PlaySystemSE. It is empty for None and keeps its initial value until
    /// Initialize runs.
    /// </summary>
    protected string audioSE = string.Empty;

    /// <summary>
    /// Unity stores enum fields by their numeric value, so inserting or reordering members shifts
    /// the option saved on existing components.
    /// </summary>
    public enum TapAudioOptions
    {
        None,

        // Positive Tap
        PositiveTap,
        PositiveTap2,
        PositiveTap3,

        // Neutral Tap
        NeutralTap,
        NeutralTap2,
        NeutralTap3,

        // Negative Tap
        NegativeTap,
        NegativeTap2,

        // Special Events Tap
        Cristal3,
        StartChapter,

        // Custom String
        AudioSEString
    };

    protected virtual void Initialize()
    {
        // Each named option maps to a fixed sound name, and AudioSEString copies the inspector's
        // AudioSE instead. A value with no case leaves audioSE unchanged.
        switch (AudioOption)
        {
            case TapAudioOptions.None:
                {
                    audioSE = string.Empty;
                    break;
                }
            case TapAudioOptions.PositiveTap:
                {
                    audioSE = "ps_tap_01";
                    break;
                }
            case TapAudioOptions.PositiveTap2:
                {
                    audioSE = "ps_tap_02";
                    break;
                }
            case TapAudioOptions.PositiveTap3:
                {
                    audioSE = "ps_tap_03";
                    break;
                }
            case TapAudioOptions.NeutralTap:
                {
                    audioSE = "nt_tap_01";
                    break;
                }
            case TapAudioOptions.NeutralTap2:
                {
                    audioSE = "nt_tap_02";
                    break;
                }
            case TapAudioOptions.NeutralTap3:
                {
                    audioSE = "nt_tap_03";
                    break;
                }
            case TapAudioOptions.NegativeTap:
                {
                    audioSE = "ng_tap_01";
                    break;
                }
            case TapAudioOptions.NegativeTap2:
                {
                    audioSE = "ng_tap_02";
                    break;
                }
            case TapAudioOptions.Cristal3:
                {
                    audioSE = "crystal_03";
                    break;
                }
            case TapAudioOptions.StartChapter:
                {
                    audioSE = "start_chap";
                    break;
                }
            case TapAudioOptions.AudioSEString:
                {
                    audioSE = AudioSE;
                    break;
                }
            default:
                {
                    break;
                }
        }
    }

    /// <summary>
    /// Passes audioSE straight to the AudioService singleton. The subclasses shown wire this to UI
    /// events only when audioSE is non-empty.
    /// </summary>
    protected void PlayAudioCallback()
    {
        ZalviDor.Common.AudioService.Instance.PlaySystemSE(audioSE);
    }
}
