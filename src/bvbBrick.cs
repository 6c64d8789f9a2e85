/*
 * Keeps a brick's life and label in step; at zero or below the label and the brick are hidden.
 */
using UnityEngine;
using UnityEngine.UI;
public class bvbBrick : MonoBehaviour {
	public Text text;
	public SpriteRenderer spriteRenderer;
	public int Life;
	public int PosY;

	public void SetLive(int life) {
		Life = life;
		text.text = string.Empty + life;
		text.enabled = life > 0;
		gameObject.SetActive(life > 0);
	}
}
