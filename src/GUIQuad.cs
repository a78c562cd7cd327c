using UnityEngine;

/// <summary>
/// A quad of the menus, on the quad prefab. Sizes are in tiles (GlobalData.INGAME_TILE_SIZE): a
/// localScale of 4 by 4 is a quad 4 tiles square. The hit area used by MouseTouch is, in order of
/// precedence: what UpdateBounds set (it then follows the quad as it moves), the SetBoundsScale
/// size centred on the quad, or the quad's own size. Rectangle borders made by GUIItem are child
/// quads named "Border"; HighlightChilds tints those.
/// </summary>
public class GUIQuad : MonoBehaviour
{
	/// <summary>
	/// Tint of a highlighted quad or border without a highlight texture, and the scale of a quad
	/// while the mouse holds it down.
	/// </summary>
	private static readonly Color HIGHLIGHT_TINT = new Color(0.2f, 0.2f, 0.2f, 0.35f);
	private const float PRESSED_SCALE = 0.92f;
	
	private bool touchable = true;
	private string soundEffect = string.Empty;
	
	private bool useBoundsScale;
	private Vector3 boundsScale;
	private bool useBounds;
	private Vector3 boundsOffset;
	private Vector3 boundsSize;
	
	private bool pressed;
	private Vector3 normalScale;
	
	private bool highlighted;
	private Material normalMaterial;
	private Material highMaterial;
	private Color normalTint;
	
	/// <summary>
	/// Set on quads made by AddQuadChild, which are named after their texture and keep that name
	/// in step with it.
	/// </summary>
	private bool namedAfterTexture;
	
	/// <summary>
	/// The quad's own material; while a highlight texture is shown, the one it returns to.
	/// </summary>
	public Material Material
	{
		get { return (highlighted && highMaterial != null) ? normalMaterial : renderer.material; }
	}
	public Material HighMaterial
	{
		get { return highMaterial; }
	}
	/// <summary>
	/// The texture shown while highlighted (a copy of the material with it).
	/// </summary>
	public Texture2D HighlightMaterial
	{
		set
		{
			highMaterial = new Material(Material);
			highMaterial.mainTexture = value;
		}
	}
	public bool Touchable
	{
		set { touchable = value; }
	}
	/// <summary>
	/// Sound played by CheckPressed when the mouse goes down on the quad.
	/// </summary>
	public string SoundEffect
	{
		set { soundEffect = value; }
	}
	/// <summary>
	/// World z of the quad; its children move with it.
	/// </summary>
	public float Depth
	{
		set { transform.position = new Vector3(transform.position.x, transform.position.y, value); }
	}
	
	/// <summary>
	/// Names the quad after id and puts it under parent at position, which is local to the parent
	/// (menu holders sit at the origin, so there it is also the world position).
	/// </summary>
	public void Init(Transform parent, string id, Vector3 position)
	{
		gameObject.name = id;
		transform.parent = parent;
		transform.localPosition = position;
	}
	
	public void Init(Transform parent, string id, Texture2D texture, Vector3 position)
	{
		Init(parent, id, position);
		SetTexture(texture);
	}
	
	public void SetTexture(Texture2D texture)
	{
		Material.mainTexture = texture;
		if (namedAfterTexture && texture != null)
		{
			gameObject.name = texture.name;
		}
	}
	
	public void SetPosition(Vector3 position)
	{
		transform.position = position;
	}
	
	public void SetScale(Vector3 scale)
	{
		normalScale = scale;
		transform.localScale = pressed ? new Vector3(scale.x * PRESSED_SCALE, scale.y * PRESSED_SCALE, scale.z) : scale;
	}
	
	/// <summary>
	/// Tint alpha of the quad's material.
	/// </summary>
	public void SetAlpha(float alpha)
	{
		Color tint = Material.GetColor("_TintColor");
		tint.a = alpha;
		Material.SetColor("_TintColor", tint);
	}
	
	/// <summary>
	/// Hit area of scale tiles, centred on the quad.
	/// </summary>
	public void SetBoundsScale(Vector3 scale)
	{
		boundsScale = scale;
		useBoundsScale = true;
		useBounds = false;
	}
	
	/// <summary>
	/// Hit area centred on position with size, both in world units.
	/// </summary>
	public void UpdateBounds(Vector3 position, Vector3 size)
	{
		boundsOffset = position - transform.position;
		boundsSize = size;
		useBounds = true;
	}
	
	/// <summary>
	/// Whether the point (z ignored) lies in the hit area of an active, touchable quad.
	/// </summary>
	public bool MouseTouch(Vector3 position)
	{
		if (!touchable || !gameObject.activeInHierarchy)
		{
			return false;
		}
		
		Vector3 centre = transform.position;
		Vector3 size;
		if (useBounds)
		{
			centre += boundsOffset;
			size = boundsSize;
		}
		else
		{
			Vector3 tiles = useBoundsScale ? boundsScale : (pressed ? normalScale : transform.lossyScale);
			size = new Vector3(Mathf.Abs(tiles.x) * GlobalData.INGAME_TILE_SIZE.x, Mathf.Abs(tiles.y) * GlobalData.INGAME_TILE_SIZE.y, 0f);
		}
		
		return Mathf.Abs(position.x - centre.x) <= size.x * 0.5f && Mathf.Abs(position.y - centre.y) <= size.y * 0.5f;
	}
	
	/// <summary>
	/// The pressed look: the quad shrinks a little while the mouse button is held on it, and the
	/// sound effect plays when the button goes down on it.
	/// </summary>
	public void CheckPressed(Vector3 position)
	{
		bool touched = MouseTouch(position);
		
		if (touched && Input.GetMouseButtonDown(0) && soundEffect != string.Empty)
		{
			AudioManager.Instance.PlaySound(soundEffect);
		}
		
		if (touched && Input.GetMouseButton(0))
		{
			if (!pressed)
			{
				normalScale = transform.localScale;
				pressed = true;
				transform.localScale = new Vector3(normalScale.x * PRESSED_SCALE, normalScale.y * PRESSED_SCALE, normalScale.z);
			}
		}
		else if (pressed)
		{
			pressed = false;
			transform.localScale = normalScale;
		}
	}
	
	/// <summary>
	/// Shows the highlight texture when one was given, else tints the quad; the border follows.
	/// </summary>
	public void Highlight(bool highlight)
	{
		if (highlight != highlighted)
		{
			if (highMaterial != null)
			{
				if (highlight)
				{
					normalMaterial = renderer.material;
					renderer.material = highMaterial;
				}
				else
				{
					renderer.material = normalMaterial;
				}
			}
			else if (highlight)
			{
				normalTint = renderer.material.GetColor("_TintColor");
				renderer.material.SetColor("_TintColor", new Color(HIGHLIGHT_TINT.r, HIGHLIGHT_TINT.g, HIGHLIGHT_TINT.b, normalTint.a * HIGHLIGHT_TINT.a / 0.5f));
			}
			else
			{
				renderer.material.SetColor("_TintColor", normalTint);
			}
			highlighted = highlight;
		}
		HighlightChilds(highlight);
	}
	
	/// <summary>
	/// Tints the rectangle border around the quad (greyed or selected, as the caller means it).
	/// </summary>
	public void HighlightChilds(bool highlight)
	{
		for (int i = 0; i < transform.childCount; i++)
		{
			Transform child = transform.GetChild(i);
			if (child.name == "Border" && child.renderer != null)
			{
				child.renderer.material.SetColor("_TintColor", highlight ? HIGHLIGHT_TINT : GUIItem.NORMAL_COLOR);
			}
		}
	}
	
	/// <summary>
	/// Adds a plain child quad named after its texture, scale tiles square, at offset from this
	/// quad's centre (world units; a positive z puts it behind).
	/// </summary>
	public GameObject AddChild(GameObject prefab, Texture2D texture, float scale, Vector3 offset = default(Vector3))
	{
		GameObject child = (GameObject)Instantiate(prefab);
		child.name = texture != null ? texture.name : prefab.name;
		child.transform.parent = transform;
		child.transform.position = transform.position + offset;
		Vector3 parentScale = transform.lossyScale;
		child.transform.localScale = new Vector3(scale / parentScale.x, scale / parentScale.y, 1f);
		child.renderer.material.mainTexture = texture;
		return child;
	}
	
	/// <summary>
	/// Like AddChild, for a prefab carrying a GUIQuad; its name follows later SetTexture calls.
	/// </summary>
	public GUIQuad AddQuadChild(GameObject prefab, Texture2D texture, float scale, Vector3 offset)
	{
		GUIQuad child = AddChild(prefab, texture, scale, offset).GetComponent<GUIQuad>();
		child.namedAfterTexture = true;
		return child;
	}
	
	/// <summary>
	/// Shows the quad with everything under it (locks, trophies, texts of a level button).
	/// </summary>
	public void Enable()
	{
		enabled = true;
		SetActiveRecursively(transform, true);
	}
	
	public void Disable()
	{
		enabled = false;
		gameObject.SetActive(false);
	}
	
	private void SetActiveRecursively(Transform target, bool active)
	{
		target.gameObject.SetActive(active);
		for (int i = 0; i < target.childCount; i++)
		{
			SetActiveRecursively(target.GetChild(i), active);
		}
	}
}
