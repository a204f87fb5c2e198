/*
 * Fades the shader value _Fader on every MeshRenderer under this object between 1 and m_darkLimit.
 * Darken and Lighten only set a direction and start the transition. Update then moves the value
 * each frame, scaled by the battle's game speed and frozen while paused, and writes it through
 * per-renderer property blocks until it reaches the end of its range.
 */
using UnityEngine;

namespace ZalviDor.ElbeTo
{
    public class StageRenderControl : MonoBehaviour
    {
        /// <summary>
        /// Per-frame steps at game speed 1: m_transitionSpeedLighten is used while the value falls
        /// toward m_darkLimit, and m_transitionSpeedDarken while it rises toward 1.
        /// </summary>
        [SerializeField]
        private float m_transitionSpeedLighten = 0.035f;
        [SerializeField]
        private float m_transitionSpeedDarken = 0.018f;
        /// <summary>
        /// Lower bound of the fade; a falling transition stops and clamps here.
        /// </summary>
        [SerializeField]
        private float m_darkLimit = 0.5f;

        private MeshRenderer[] m_renderers;
        private float m_fader = 1;
        private bool  m_playing;
        /// <summary>
        /// Negative makes Update lower the value and positive raises it.
        /// </summary>
        private float m_sign  = 1;

        public float faderValue { get { return m_fader; } private set { } }

        #region MonoBehaviour
        private void Start()
        {
            if (this.gameObject == null) return;

            m_renderers = this.gameObject.GetComponentsInChildren<MeshRenderer>();
            if (m_renderers == null) return;

            SetFastSettings();

            m_fader = 1.0f;
            SetFaderValue(m_fader);
            m_playing = false;
        }

        private void Update()
        {
            if (!m_playing) return;

            var speed = 1.0f;
            if (BattleCoreMain.instance)
            {
                // While paused nothing moves and the property blocks are not rewritten; otherwise
                // each step is multiplied by the game speed.
                if (BattleCoreMain.instance.IsGamePaused()) return;
                speed = BattleCoreMain.instance.GetGameSpeed();
            }

            if (m_sign > 0)
            {
                // Rising from 0.5 by 0.018 at speed 1 reaches 0.986 after 27 frames and is clamped
                // to 1 on the 28th, which also ends the transition.
                m_fader += (m_sign * m_transitionSpeedDarken) * speed;
                if (m_fader >= 1.0f)
                {
                    m_playing = false;
                    m_fader = 1.0f;
                }
            }
            else
            {
                // Falling from 1 by 0.035 reaches 0.51 after 14 frames and is clamped to 0.5 on
                // the 15th.
                m_fader += (m_sign * m_transitionSpeedLighten) * speed;
                if (m_fader <= m_darkLimit)
                {
                    m_playing = false;
                    m_fader = m_darkLimit;
                }
            }

            SetFaderValue(m_fader);
        }
        #endregion

        #region Private
        private void SetFastSettings()
        {
            foreach (MeshRenderer renderer in m_renderers)
            {
                renderer.shadowCastingMode      = UnityEngine.Rendering.ShadowCastingMode.Off;
                renderer.lightProbeUsage        = UnityEngine.Rendering.LightProbeUsage.Off;
                renderer.reflectionProbeUsage   = UnityEngine.Rendering.ReflectionProbeUsage.Off;
                renderer.motionVectorGenerationMode = MotionVectorGenerationMode.ForceNoMotion;
                renderer.receiveShadows = false;
            }
        }

        private void SetFaderValue(float val)
        {
            // A property block sets _Fader per renderer without editing the shared materials, and
            // reading the existing block first keeps other per-renderer overrides.
            MaterialPropertyBlock props = new MaterialPropertyBlock();
            foreach (MeshRenderer renderer in m_renderers)
            {
                renderer.GetPropertyBlock(props);
                props.SetFloat("_Fader", val);
                renderer.SetPropertyBlock(props);
            }
        }
        #endregion

        #region Public
        public void Darken()
        {
            // Only starts the transition; Update moves the value from wherever it currently is.
            m_playing = true;
            m_sign = -1;
        }

        public void Lighten()
        {
            m_playing = true;
            m_sign = 1;
        }

        public void Half()
        {
            m_playing = true;
            m_sign = 0;
        }
        #endregion
    }
}
