/*
 * Pools inactive clones of one sprite renderer for drawing per frame. StartOfFrame rewinds the
 * count, each GetObject activates and hands out the next clone, growing the array by growBy when
 * all are taken, and EndOfFrame hides those not handed out since StartOfFrame.
 */
using UnityEngine;
public class SpriteRendererContainer {
	public SpriteRenderer[] objects = new SpriteRenderer[0];
	private SpriteRenderer prefab;
	private int growBy;
	private int used = 0;

	public SpriteRendererContainer(SpriteRenderer prefab, int count, int growBy) {
		this.prefab = prefab;
		this.growBy = growBy;
		Grow(count);
	}

	void Grow(int amount) {
		int oldLength = objects.Length;
		System.Array.Resize(ref objects, oldLength + amount);
		for (int i = oldLength; i < objects.Length; i++) {
			objects[i] = Object.Instantiate(prefab);
			objects[i].gameObject.SetActive(false);
		}
	}

	public void StartOfFrame() {
		used = 0;
	}

	public SpriteRenderer GetObject() {
		if (used == objects.Length) {
			Grow(growBy);
		}
		SpriteRenderer spriteRenderer = objects[used++];
		spriteRenderer.gameObject.SetActive(true);
		return spriteRenderer;
	}

	public void EndOfFrame() {
		for (int i = used; i < objects.Length; i++) {
			objects[i].gameObject.SetActive(false);
		}
	}
}
