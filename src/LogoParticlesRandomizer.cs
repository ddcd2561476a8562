/*
 * Plays logo sparkles forever: each round restarts a random count of distinct particle systems
 * between MinStarsAtOnce and MaxStarsAtOnce, then reschedules itself after a random MinDelay to
 * MaxDelay seconds.
 */
using UnityEngine;
using System.Collections.Generic;

public class LogoParticlesRandomizer : MonoBehaviour {
	public List <ParticleSystem > Particles;
	public float MinDelay=5f;
	public float MaxDelay=10f;

	public int MinStarsAtOnce=1;
	public int MaxStarsAtOnce=1;


	// Use this for initialization
	void Start () {
		PlayNextParticle ();
	}

	void PlayNextParticle(){
		List <int > l = new List <int>();
		for (int i = 0; i < Particles.Count; i++) {
			l.Add (i);
		}
		// The int overload excludes the upper bound, hence the +1; with 1 and 3 it yields 1, 2 or
		// 3.
		int starsAtOnce= Random.Range (MinStarsAtOnce, MaxStarsAtOnce+1);
		for (int i = 0; i < starsAtOnce; i++) {
			int index = Random.Range (0, l.Count);
			int nextParticleIndex = l [index];
			// Removing the picked index keeps one system from being chosen twice in a round.
			l.RemoveAt (index);
			Particles [nextParticleIndex].Stop ();
			Particles [nextParticleIndex].Play ();
		}
		float delay = Random.Range (MinDelay, MaxDelay);
		Invoke ("PlayNextParticle", delay);
	}
}
