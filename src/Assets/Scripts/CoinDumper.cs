/*
 * Plays the attached ParticleSystem as a coin shower for a set number of seconds, counted down in
 * Update; StopCoins ends it early, and Awake stops any automatic play.
 */
using UnityEngine;

/// <summary>
/// Pours coins (its ParticleSystem) for a given time.
/// </summary>
[RequireComponent(typeof(ParticleSystem))]
public class CoinDumper : MonoBehaviour {

	ParticleSystem	coins;
	double			timeLeft;

	void Awake()
	{
		coins		= GetComponent<ParticleSystem>();
		coins.Stop();
	}

	public void DumpCoins(double time)
	{
		timeLeft	= time;
		coins.Play();
	}

	public void StopCoins()
	{
		timeLeft	= 0;
		coins.Stop();
	}

	void Update()
	{
		if (timeLeft > 0)
		{
			timeLeft -= Time.deltaTime;
			if (timeLeft <= 0)
			{
				StopCoins();
			}
		}
	}
}
