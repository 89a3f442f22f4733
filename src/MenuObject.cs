/*
 * Animates one menu entry. Start records its base highlight size, registers it with MenuCollection
 * and passes on its camera. Each frame, while its parentMenu is empty or matches
 * MenuCollection.menuName, it calls MenuCollection.Update and eases its highlight sprite size,
 * outline alpha and its own scale toward the selected or unselected target.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class MenuObject : MonoBehaviour
{
	public MenuObject itemToLeft;
	public MenuObject itemToRight;
	public MenuObject itemAbove;
	public MenuObject itemBelow;

	public string parentMenu = string.Empty;
	public string selectAction = string.Empty;
	public string cancelAction = string.Empty;
	public bool isSelectable = true;
	public Collider mouseCollision;
	public SpriteRenderer[] highlightSprites;
	public SpriteRenderer menuItemBG;
	public bool selected;
	[HideInInspector]
	public bool shadowSelected;

	public Vector2 highlightSizeChange = new Vector2(0.4f, 0.4f);
	private Vector2 unhighlightedScale;
	private Vector2 currentSize;
	private Color outlineCol = Color.white;

	/// <summary>
	/// The lerp factor is deltaTime times this speed. At 60 fps, 10 closes about a sixth of the
	/// remaining gap each frame.
	/// </summary>
	private const float speedIn = 10f;
	private const float speedOut = 8f;

	public Camera menuCam;

	void Start()
	{
		// Needs at least one highlight sprite, since the first one's size becomes the base size.
		unhighlightedScale = highlightSprites[0].size;
		currentSize = unhighlightedScale;

		MenuCollection.AddMenuObject(this);

		MenuCollection.cam = menuCam;

        shadowSelected = selected;
	}

	void Update()
	{
		if(parentMenu != string.Empty && MenuCollection.menuName != parentMenu)
		{
			return;
		}

		// Every active item calls this, so it runs once for each active item every frame.
		MenuCollection.Update();

		if(selected)
		{
			currentSize = Vector2.Lerp(currentSize, unhighlightedScale + highlightSizeChange, Time.deltaTime * speedIn);
			outlineCol.a = Mathf.Lerp(outlineCol.a, 1f, Time.deltaTime * speedIn);
		}
		else
		{
			currentSize = Vector2.Lerp(currentSize, unhighlightedScale, Time.deltaTime * speedOut);
			outlineCol.a = Mathf.Lerp(outlineCol.a, 0f, Time.deltaTime * speedOut);
		}

		for(int i = 0; i < highlightSprites.Length; i++)
		{
			highlightSprites[i].size = currentSize;
			highlightSprites[i].color = outlineCol;
			if(outlineCol.a > 0f)
			{
				highlightSprites[i].enabled = true;
			}
			else
			{
				highlightSprites[i].enabled = false;
			}
		}
		// Only the x size drives the uniform scale.
		transform.localScale = currentSize.x * Vector3.one;

		if(menuItemBG != null)
			menuItemBG.size = currentSize;
	}
}
