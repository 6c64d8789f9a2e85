/*
 * Holds a theme's sprites and picks a random valid index among them.
 */
using UnityEngine;
public class SpriteSkinz : MonoBehaviour {
	public Sprite[] spritez;

	public int GetRandomID() {
		return Random.Range(0, spritez.Length);
	}
}
