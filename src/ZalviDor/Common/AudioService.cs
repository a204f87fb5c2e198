/*
 * Keeps the player's music and sound-effect settings as persisted values and applies them to the
 * CRI Atom categories BGM, SE and VOICE, with SE and VOICE always sharing one volume and one mute
 * flag. Initialize must run first: it creates the settings, may start menu music, pushes volumes
 * and mutes to the categories, and finds the CriAtom scene object whose source plays system
 * effects. System effects are looked up by cue name across three cue sheets, while music is handed
 * to the BGM controller. The instance comes from the service locator, or is created with its own
 * listeners when that lookup throws.
 */
using System;
using Jalrivia.Shared.Base;
using Jalrivia.Shared.Storage;
using Jalrivia.Shared.Utilities;
using UnityEngine;


namespace ZalviDor.Common
{

    public class AudioService : BaseMonoBehaviour
    {

        #region Data

        public ObservableValue<bool> MusicEnabled;
        public ObservableValue<bool> SFXEnabled;

        public ObservableValue<float> MusicVolume;
        public ObservableValue<float> SFXVolume;

        /// <summary>
        /// Set only by Initialize, and only when an object named CriAtom exists; the play, stop and
        /// parameter methods below need it set.
        /// </summary>
        private CriAtomSource SoundSource;

        #endregion

        #region Resource assignment Data

        const string SystemSoundCueSheetName = "se_Aly_Basic";
        const string SystemSoundCueSheetNameVo = "se_Sys_vo";
        const string SystemSoundCueSheetNameBattle = "se_Btl_Battle";
        #endregion

        public void Initialize()
        {
            try
            {
                // Each setting is bound to its own storage key, with true or 1 passed as its
                // default.
                MusicEnabled = new PersistentValue<bool>("SETTINGS.MUSICENABLED", true);
                SFXEnabled = new PersistentValue<bool>("SETTINGS.SFXENABLED", true);

                MusicVolume = new PersistentValue<float>("SETTINGS.MUSICVOLUME", 1f);
                SFXVolume = new PersistentValue<float>("SETTINGS.SFXVOLUME", 1f);

                if (MusicEnabled.Value)
                {
                    // A music start failure is logged here so the volume and mute settings below
                    // are still applied.
                    try
                    {
                        PlayMusic("menu");
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                    }
                }

                CriAtom.SetCategoryVolume("BGM", MusicVolume.Value);
                CriAtom.SetCategoryVolume("SE", SFXVolume.Value);
                CriAtom.SetCategoryVolume("VOICE", SFXVolume.Value);
                // Re-applying the stored flags through the toggles sets the category mutes to
                // match them.
                ToggleMusic(MusicEnabled.Value);
                ToggleSFX(SFXEnabled.Value);

                GameObject objGameMain = GameObject.Find("CriAtom");
                if (objGameMain != null)
                {
                    SoundSource = objGameMain.GetComponent<CriAtomSource>();
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        public void SetMusicVolume(float volume)
        {
            // Clamped to 0..1, so 1.4 is stored and applied as 1 and -0.2 as 0.
            MusicVolume.Value = Mathf.Clamp01(volume);
            CriAtom.SetCategoryVolume("BGM", MusicVolume.Value);
        }

        public void SetSFXVolume(float volume)
        {
            SFXVolume.Value = Mathf.Clamp01(volume);
            CriAtom.SetCategoryVolume("SE", SFXVolume.Value);
            CriAtom.SetCategoryVolume("VOICE", SFXVolume.Value);
        }

        public void ToggleMusic(bool enable)
        {
            MusicEnabled.Value = enable;
            CriAtomExCategory.Mute("BGM", !enable);
        }

        public void ToggleSFX(bool enable)
        {
            SFXEnabled.Value = enable;
            CriAtomExCategory.Mute("SE", !enable);
            CriAtomExCategory.Mute("VOICE", !enable);
        }

        //SystemSE
        public SoundHandle PlaySystemSE(string name)
        {
            SoundHandle soundHandle = new SoundHandle();

            string cueSheetName = string.Empty;

            CriAtomExAcb acbSe = CriAtom.GetAcb(SystemSoundCueSheetName);
            CriAtomExAcb acbVo = CriAtom.GetAcb(SystemSoundCueSheetNameVo);
            CriAtomExAcb acbEffect = CriAtom.GetAcb(SystemSoundCueSheetNameBattle);

            CriAtomEx.CueInfo cueInfo;

            // Sheets are tried in a fixed order, SystemSoundCueSheetName, then the Vo sheet, then
            // the Battle sheet; the first that holds the cue wins, so a name in two sheets plays
            // from the earlier one.
            if (acbSe.GetCueInfo(name, out cueInfo) == true)
            {
                cueSheetName = SystemSoundCueSheetName;
            }
            else if (acbVo.GetCueInfo(name, out cueInfo) == true)
            {
                cueSheetName = SystemSoundCueSheetNameVo;
            }
            else if (acbEffect.GetCueInfo(name, out cueInfo) == true)
            {
                cueSheetName = SystemSoundCueSheetNameBattle;
            }

            // An unknown cue is logged and returns a handle that was never set up.
            if (cueSheetName == string.Empty)
            {
                Debug.LogError("CueName not found:" + name);
                return soundHandle;
            }

            // The shared source is pointed at the found sheet before playing, so each call changes
            // which sheet it plays from.
            SoundSource.cueSheet = cueSheetName;
            CriAtomExPlayback playBack = SoundSource.Play(name);
            soundHandle.Setup(playBack);

            return soundHandle;
        }

        public SoundHandle PlayRandomSEFromArray(string[] names)
        {
            // Integer Range excludes the upper bound, so for three names the index is 0, 1 or 2.
            int randomNumber = UnityEngine.Random.Range(0, names.Length);
            D.Log("index nnme " + names[randomNumber]);
            return PlaySystemSE(names[randomNumber]);
        }

        public void StopAllSystemSE()
        {
            // Stops playback on the shared source that PlaySystemSE plays through.
            SoundSource.Stop();
        }

        public void SetInteractiveSoundParam(string controlName, float value)
        {
            SoundSource.SetAisac(controlName, value);
        }

        public void PlayMusic(string sceneName)
        {
            BGMController.GetInstance().PlayBGM(sceneName);
        }

        public void StopMusic(float fadeOutTime = 0.5f)
        {
            BGMController.GetInstance().StopBGM();
        }

        private static AudioService instance;

        public static AudioService Instance
        {
            get
            {
                if (instance == null)
                {
                    try
                    {
                        // A throwing lookup is taken to mean no service is registered yet.
                        instance = ServiceLocator.Get<AudioService>();
                    }
                    catch
                    {
                        // The fallback builds a new object, registers it with the locator so later
                        // lookups find it, and gives it both a Unity and a CRI audio listener.
                        instance = new GameObject().AddComponent<AudioService>();
                        ServiceLocator.Add<AudioService>(instance);
                        instance.gameObject.name = "AudioService";

                        instance.gameObject.AddComponent<AudioListener>();

                        CriAtomListener listener = instance.gameObject.AddComponent<CriAtomListener>();
                        listener.activateListenerOnEnable = true;
                        listener.ActivateListener();
                    }
                }

                return instance;
            }
        }
    }
}
