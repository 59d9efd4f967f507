/*
 * When it starts, assigns steamSprite to the Image on the same GameObject, which must have an
 * Image component.
 */
using UnityEngine;
using UnityEngine.UI;

public class TargetedImage : MonoBehaviour
{
	public Sprite nintendoSwitchSprite;

	public Sprite xboxOneSprite;

	public Sprite steamSprite;

	public Sprite windowsSprite;

	public Sprite ps4Sprite;

	public Sprite psVitaSprite;

	public Sprite nintendo3dsSprite;

	private void Start()
	{
		GetComponent<Image>().sprite = steamSprite;
	}
}
