/*
 * A pick-up worth Life balls. AnimationTime 1 means no shrink is running; once it is set to 0,
 * each UpdateAnimation adds four times deltaTime, so the count is hidden and the scale falls from
 * 1 to 0 over a quarter second before the object deactivates.
 */
using UnityEngine;
using UnityEngine.UI;
public class bvbExtraBall : MonoBehaviour {
	public Text text;
	public SpriteRenderer MySpriteRenderer;
	public bool Alive;
	public int PosY;
	public int SpriteID;
	public int Life;
	public float AnimationTime = 1;

	public void SetLive(int life) {
		Life = life;
		text.text = string.Empty + life;
		text.enabled = true;
		AnimationTime = 1;
		transform.localScale = new Vector3(1, 1, 1);
		gameObject.SetActive(true);
	}

	// The pick-up: shrinks away, then is hidden.
	public void UpdateAnimation() {
		AnimationTime = Mathf.Clamp01(AnimationTime + Time.deltaTime * 4);
		float scale = 1 - AnimationTime;
		transform.localScale = new Vector3(scale, scale, 1);
		text.enabled = false;
		gameObject.SetActive(AnimationTime < 1);
	}
}
