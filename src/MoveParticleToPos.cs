/*
 * Pulls the live particles of the assigned particle system toward the target's position each
 * frame. It reads the particles into a reused buffer, moves each one and writes them back.
 */
using UnityEngine;

[RequireComponent(typeof(ParticleSystem))]
public class MoveParticleToPos : MonoBehaviour
{
    public ParticleSystem m_System;
    private ParticleSystem.Particle[] m_Particles;
    public GameObject target;
    public float speed;

    /// <summary>
    /// Quadratic Bezier: t = 0 gives Start, t = 1 gives End, and t = 0.5 gives 0.25·Start +
    /// 0.5·Control + 0.25·End.
    /// </summary>
    Vector3 Bezier2(Vector3 Start, Vector3 Control, Vector3 End, float t)
    {
        return (1 - t) * (1 - t) * Start + 2 * t * (1 - t) * Control + t * t * End;
    }

    private void LateUpdate()
    {
        if ((m_System != null) && m_System.isPlaying)
        {
            // The buffer is reallocated only when it is smaller than the current particle count.
            if (m_Particles == null || m_Particles.Length < m_System.particleCount)
            {
                m_Particles = new ParticleSystem.Particle[m_System.particleCount];
            }

            int count = m_System.GetParticles(m_Particles);

            if(m_Particles != null)
            {
                Vector3 des = target.transform.position;

                for (int i = 0; i < count; i++)
                {
                    // Slerp treats the positions as vectors from the world origin and blends both
                    // angle and length; with speed 5 at 60 frames per second it moves about 0.083
                    // of the way each frame.
                    m_Particles[i].position = Vector3.Slerp(m_Particles[i].position, des, Time.deltaTime * speed);
                    m_System.SetParticles(m_Particles, count);
                }

            }
            else
            {
                Debug.Log("no Particle");
            }
        }
    }
}
