/*
 * Holds a UI button's three visual states by swapping the Image sprite and moving an optional
 * label away from the position captured in Awake. It also stores neighbour links and an action
 * event.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

[RequireComponent(typeof(Image))]
public class CustomButton : MonoBehaviour
{
	public enum State
	{
		Normal,
		Pressed,
		Highlighted
	}

	public Sprite normalSprite;
	public Sprite pressedSprite;
	public Sprite highlightedSprite;

	public GameObject text;
	public Vector3 textPressedOffset;
	public Vector3 textHighlightedOffset;

	public CustomNavigation navigation;

	public UnityEvent action;

	[HideInInspector]
	public Image image;
	[HideInInspector]
	public State buttonState;

	/// <summary>
	/// Rest position of the label; the pressed and highlighted offsets are added to it rather than
	/// accumulated, so repeated state changes never drift.
	/// </summary>
	protected Vector3 textNormalPos;

	void Awake()
	{
		image = gameObject.GetComponent<Image>();
		buttonState = State.Normal;
		if (text != null)
		{
			textNormalPos = text.transform.localPosition;
		}
	}

	public void SetNormalState()
	{
		image.sprite = normalSprite;
		buttonState = State.Normal;
		if (text != null)
		{
			text.transform.localPosition = textNormalPos;
		}
	}

	public void SetPressedState()
	{
		image.sprite = pressedSprite;
		buttonState = State.Pressed;
		if (text != null)
		{
			text.transform.localPosition = textNormalPos + textPressedOffset;
		}
	}
	public void SetHighlightedState()
	{
		image.sprite = highlightedSprite;
		buttonState = State.Highlighted;
		if (text != null)
		{
			text.transform.localPosition = textNormalPos + textHighlightedOffset;
		}
	}

	/// <summary>
	/// One neighbour button per direction, serializable so the links can be set in the Inspector.
	/// </summary>
	[System.Serializable]
	public class CustomNavigation
	{
		public CustomButton selectOnUp;
		public CustomButton selectOnDown;
		public CustomButton selectOnLeft;
		public CustomButton selectOnRight;
	}
}
