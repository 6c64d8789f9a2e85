/*
 * Round-robin pool of particle system clones: each Play moves the next one, wrapping after the
 * last, to the position and starts it.
 */
using UnityEngine;
public class psContainer {
	public ParticleSystem[] systems;
	private int next = 0;

	public psContainer(ParticleSystem prefab, int count) {
		systems = new ParticleSystem[count];
		for (int i = 0; i < count; i++) {
			systems[i] = Object.Instantiate(prefab);
		}
	}

	public void Play(Vector3 position) {
		ParticleSystem system = systems[next];
		next = (next + 1) % systems.Length;
		system.transform.position = position;
		system.Play();
	}
}
