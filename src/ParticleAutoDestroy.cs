/*
 * Destroys its GameObject once the attached ParticleSystem reports stopped; without one it does
 * nothing.
 */
using UnityEngine;

public class ParticleAutoDestroy : MonoBehaviour
{
	private static GameObject root;
	ParticleSystem m_ParticleSystem;

	void Awake()
	{
		m_ParticleSystem = GetComponent<ParticleSystem>();
	}

	void Update()
	{
		if (m_ParticleSystem != null)
		{
			if (m_ParticleSystem.isStopped)
			{
				Destroy(gameObject);
			}
		}
	}
}
