/*
 * Pairs an NGUI button with its sprite so toggle groups and subclasses can restyle it.
 */
using UnityEngine;
public class dhUISpriteButton : MonoBehaviour {
	public UIButton Button;
	public UISprite Sprite;
}
