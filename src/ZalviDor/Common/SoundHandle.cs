/*
 * Wraps a CriAtomExPlayback so callers can stop, pause, resume or query one sound; Setup must be
 * called first, because every other method acts on the stored playback.
 */
using UnityEngine;

namespace ZalviDor.Common
{
    public class SoundHandle
    {
        private CriAtomExPlayback m_criPlayback;
        public SoundHandle()
        {
        }
        public void Setup(CriAtomExPlayback criPlayback)
        {
            m_criPlayback = criPlayback;
        }
        public void Stop()
        {
            m_criPlayback.Stop();
        }
        public void Pause()
        {
            m_criPlayback.Pause();
        }
        public void Resume()
        {
            m_criPlayback.Resume(CriAtomEx.ResumeMode.PreviousPauseState);
        }
        public bool IsPlaying()
        {
            // Any status other than Playing counts as not playing.
            return m_criPlayback.GetStatus() == CriAtomExPlayback.Status.Playing;
        }
    }
}
