/*
 * Draws a shadow that copies the menu display's scale, position plus its initial offset, and
 * texture tiling every frame, and hides itself when the display is inactive.
 */
using UnityEngine;

public class GUIShadow : MonoBehaviour
{
	public GameObject guiDisplay;

	protected Renderer myRenderer;
	protected Material guiMaterial;
	protected Vector3 offsetPos;

	private void Start()
	{
		myRenderer = GetComponent<Renderer>();

		offsetPos = transform.localPosition;

		UpdateGUIMaterial();
	}

	/// <summary>
	/// Call again whenever the display's renderer gets a new material, or the shadow keeps copying
	/// the old one.
	/// </summary>
	public void UpdateGUIMaterial()
	{
		guiMaterial = guiDisplay.GetComponent<Renderer>().material;
	}

	private void Update()
	{
		if (guiDisplay.activeSelf)
		{
			myRenderer.enabled = true;
			transform.localScale = guiDisplay.transform.localScale;
			transform.localPosition = guiDisplay.transform.localPosition + offsetPos;

			myRenderer.material.mainTextureScale = guiMaterial.mainTextureScale;
			myRenderer.material.mainTextureOffset = guiMaterial.mainTextureOffset;
		}
		else
		{
			myRenderer.enabled = false;
		}
	}
}
