using UnityEngine;

/// <summary>
/// Holds the particle systems of a UI element; PlayUIParticle plays them all from the start.
/// </summary>
public class ParticleContainer : MonoBehaviour
{
	public ParticleSystem[] Particles = new ParticleSystem[0];

	public void PlayUIParticle()
	{
		foreach (ParticleSystem particle in Particles)
		{
			particle.Play();
		}
	}
}
