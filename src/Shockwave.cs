/*
 * Grows the object's scale from 0 toward radius over duration seconds after each Play, then sets
 * it to 0 and stays idle.
 */
using UnityEngine;
public class Shockwave : MonoBehaviour {
	public float duration = 0.5f;
	public float radius = 5;
	private float time = -1;

	public void Play() {
		time = 0;
	}

	void Update() {
		if (time < 0) {
			return;
		}
		time += Time.deltaTime;
		float size = (time < duration) ? radius * time / duration : 0;
		transform.localScale = new Vector3(size, size, 1);
		if (time >= duration) {
			time = -1;
		}
	}
}
