/*
 * Component holding only a bar's in-play flag and its vertical position.
 */
using UnityEngine;
public class bvbBar : MonoBehaviour {
	public bool Alive;
	public int PosY;
}
