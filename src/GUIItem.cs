using UnityEngine;

/// <summary>
/// Shared GUI assets and builders: the colours, the prefabs and textures loaded once by
/// LoadResources, the chalk rectangles drawn around quads, the darkening square behind popups,
/// rating stars and level tags. Rectangles are child quads of the ChildPrefab, one edge per side
/// named "Border", with the line texture repeated once a tile.
/// </summary>
public static class GUIItem
{
	// Text colours.
	public static readonly Color NormalTextColor = new Color(0.95f, 0.95f, 0.9f, 1f);
	public static readonly Color SCORE_COLOR = new Color(1f, 0.85f, 0.3f, 1f);
	public static readonly Color SCORE_ANIM_COLOR = new Color(0.55f, 1f, 0.55f, 1f);
	public static readonly Color SCORE_COLOR_DARK = new Color(0.75f, 0.55f, 0.1f, 1f);
	public static readonly Color SCORE_ANIM_COLOR_DARK = new Color(0.2f, 0.6f, 0.2f, 1f);
	public static readonly Color NUM_SHARED_COLOR = new Color(1f, 1f, 1f, 1f);
	/// <summary>
	/// Colours of InGameMenu's taps-left count while the gold (A) or silver (B) trophy is in reach.
	/// </summary>
	public static readonly Color LETTER_A = new Color(1f, 0.84f, 0f, 1f);
	public static readonly Color LETTER_B = new Color(0.78f, 0.78f, 0.8f, 1f);
	
	/// <summary>
	/// Material tints (_TintColor): NORMAL_COLOR shows a texture as it is, NO_COLOR hides the
	/// quad's own face (a button then shows only its border and text). NO_COLOR also hides a text.
	/// </summary>
	public static readonly Color NORMAL_COLOR = new Color(0.5f, 0.5f, 0.5f, 0.5f);
	public static readonly Color NO_COLOR = new Color(0f, 0f, 0f, 0f);
	private static readonly Color BACKGROUND_SQUARE_COLOR = new Color(0f, 0f, 0f, 0.3f);
	
	/// <summary>
	/// Tags in the order of their indices; the tag sounds are "Tag" + name.
	/// </summary>
	private static readonly string[] tagNames = new string[] { "Difficult", "Easy", "Fun", "MustPlay", "Fast", "Puzzle", "Lame", "Rubbish" };
	
	public static GameObject QuadPrefab { get; private set; }
	public static GameObject ChildPrefab { get; private set; }
	public static GameObject TextPrefab { get; private set; }
	public static Texture2D BackgroundTex { get; private set; }
	public static string[] TagNames { get { return tagNames; } }
	
	private static Texture2D[] lineTextures = new Texture2D[4];
	private static Texture2D starFull;
	private static Texture2D starEmpty;
	private static Texture2D[] tagTextures = new Texture2D[GlobalData.NUMBER_OF_TAGS];
	
	public static void LoadResources()
	{
		QuadPrefab = Resources.Load("Prefabs/GUI/Quad") as GameObject;
		ChildPrefab = Resources.Load("Prefabs/GUI/ChildQuad") as GameObject;
		TextPrefab = Resources.Load("Prefabs/GUI/Text") as GameObject;
		BackgroundTex = Resources.Load("Textures/Menu/background_tile") as Texture2D;
		
		for (int i = 0; i < lineTextures.Length; i++)
		{
			lineTextures[i] = Resources.Load("Textures/GUI/Rectangle/line" + i) as Texture2D;
		}
		
		starFull = Resources.Load("Textures/Menu/Stars/star_full") as Texture2D;
		starEmpty = Resources.Load("Textures/Menu/Stars/star_empty") as Texture2D;
		
		for (int i = 0; i < tagNames.Length; i++)
		{
			tagTextures[i] = Resources.Load("Textures/Menu/Tags/" + tagNames[i]) as Texture2D;
		}
	}
	
	/// <summary>
	/// Draws a rectangle of horizontal by vertical tiles inside a one-tile border around obj, so it
	/// spans horizontal + 2 by vertical + 2 tiles (the size callers give SetBoundsScale). obj's
	/// scale is horiScale by vertScale, which the children undo. lineStyle picks the chalk line
	/// texture; cornerStyle is the corner look of the original art, which the plain edges here do
	/// not draw.
	/// </summary>
	public static void AddRectangle(int horizontal, int vertical, GameObject obj, float horiScale, float vertScale, int lineStyle, int cornerStyle)
	{
		AddBorder(horizontal, vertical, obj, horiScale, vertScale, lineStyle, true);
	}
	
	public static void AddRectangleButton(int horizontal, int vertical, GameObject obj, float horiScale, float vertScale, int lineStyle = 0, int cornerStyle = 0)
	{
		AddBorder(horizontal, vertical, obj, horiScale, vertScale, lineStyle, true);
	}
	
	/// <summary>
	/// A rectangle open at the bottom, for the tabs above a panel.
	/// </summary>
	public static void AddTabButton(int horizontal, int vertical, GameObject obj, float horiScale, float vertScale, int lineStyle, int cornerStyle)
	{
		AddBorder(horizontal, vertical, obj, horiScale, vertScale, lineStyle, false);
	}
	
	private static void AddBorder(int horizontal, int vertical, GameObject obj, float horiScale, float vertScale, int lineStyle, bool bottom)
	{
		Texture2D line = lineTextures[Mathf.Clamp(lineStyle, 0, lineTextures.Length - 1)];
		float x = (horizontal + 1) * 0.5f;
		float y = (vertical + 1) * 0.5f;
		
		// Top and bottom run over the corners; the sides fit between them.
		AddPiece(obj, line, new Vector2(0f, y), new Vector2(horizontal + 2, 1f), horiScale, vertScale);
		if (bottom)
		{
			AddPiece(obj, line, new Vector2(0f, -y), new Vector2(horizontal + 2, 1f), horiScale, vertScale);
		}
		
		// A tab's sides reach down to the panel below it.
		float sideCentre = bottom ? 0f : -0.5f;
		float sideLength = bottom ? vertical : vertical + 1;
		AddPiece(obj, line, new Vector2(-x, sideCentre), new Vector2(1f, sideLength), horiScale, vertScale);
		AddPiece(obj, line, new Vector2(x, sideCentre), new Vector2(1f, sideLength), horiScale, vertScale);
	}
	
	/// <summary>
	/// One border quad at centre (in tiles from obj's centre) of size tiles, its texture repeated
	/// once a tile.
	/// </summary>
	private static void AddPiece(GameObject obj, Texture2D texture, Vector2 centre, Vector2 size, float horiScale, float vertScale)
	{
		GameObject piece = (GameObject)Object.Instantiate(ChildPrefab);
		piece.name = "Border";
		piece.transform.parent = obj.transform;
		piece.transform.localPosition = new Vector3(centre.x * GlobalData.INGAME_TILE_SIZE.x / horiScale, centre.y * GlobalData.INGAME_TILE_SIZE.y / vertScale, 0f);
		piece.transform.localScale = new Vector3(size.x / horiScale, size.y / vertScale, 1f);
		piece.renderer.material.mainTexture = texture;
		piece.renderer.material.mainTextureScale = size;
	}
	
	/// <summary>
	/// The square that darkens what lies behind a popup. Callers size it (100 by 100 tiles) and
	/// set its depth; it is centred on the camera.
	/// </summary>
	public static GUIQuad AddBackgroundSquare(GameObject parent, int style)
	{
		GUIQuad square = ((GameObject)Object.Instantiate(QuadPrefab)).GetComponent<GUIQuad>();
		square.Init(parent.transform, "BackgroundSquare", null, Vector3.zero);
		square.SetPosition(new Vector3(Camera.main.transform.position.x, Camera.main.transform.position.y, 0f));
		square.Material.SetColor("_TintColor", BACKGROUND_SQUARE_COLOR);
		square.Touchable = false;
		return square;
	}
	
	/// <summary>
	/// A row of GlobalData.NUM_STARS stars (the Stars component) on a quad whose own face callers
	/// hide. rating is the starting and Reset rating; showEmpty keeps unlit stars visible.
	/// </summary>
	public static GUIQuad InitStars(int rating, bool showEmpty)
	{
		GUIQuad quad = ((GameObject)Object.Instantiate(QuadPrefab)).GetComponent<GUIQuad>();
		quad.gameObject.name = "Stars";
		quad.gameObject.AddComponent<Stars>().Init(ChildPrefab, starFull, starEmpty, rating, showEmpty);
		return quad;
	}
	
	/// <summary>
	/// The quad of tag index, named "Tag" + its name, one tile high and as wide as the name needs,
	/// both times scale.
	/// </summary>
	public static GUIQuad InitTag(int index, float scale)
	{
		GUIQuad tag = ((GameObject)Object.Instantiate(QuadPrefab)).GetComponent<GUIQuad>();
		tag.gameObject.name = "Tag" + tagNames[index];
		tag.SetTexture(tagTextures[index]);
		tag.SetScale(new Vector3((1f + 0.4f * tagNames[index].Length) * scale, scale, 1f));
		return tag;
	}
}
