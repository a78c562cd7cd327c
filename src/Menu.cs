/*
 * Base component for menu screens that builds on-screen quads and text objects placed relative to
 * the main camera's view. Every quad it creates goes into GUIQuads and every text into textQuads,
 * so Enable, Disable and DestroyAssets can act on the whole screen at once. Call UpdateScreen
 * before any positioning helper, because they all read topLeft and screenSize, and call
 * InitPrefabs before any builder that instantiates quadPrefab or textPrefab. Level buttons are
 * stored in level order, so level i sits on page i / factor. Paging, clicking and showing all work
 * on the slice from currentPage * factor up to (currentPage + 1) * factor, and changes of menu go
 * through manager.StartTransition.
 */
using UnityEngine;
using System.Collections.Generic;

public class Menu : MonoBehaviour
{
	protected Color	color = new Color(1f, 1f, 1f, 1f);
	
	/// <summary>
	/// World-space corner and extent of the camera view, filled by UpdateScreen. Every fractional
	/// position is topLeft plus screenSize times a fraction, with y measured from the top edge, as
	/// the mouse flip in GetPositionFromMouse shows.
	/// </summary>
	protected Vector2 topLeft;
	protected Vector2 screenSize;
	
	/// <summary>
	/// Loop counters shared by many methods; each loop resets its counter at the start.
	/// </summary>
	protected int guiQuadIterator;
	protected int textQuadIterator;
	
	protected GameObject	quadPrefab;
	protected GameObject 	childQuadPrefab;
	protected GameObject	textPrefab;
	
	protected Texture2D backgroundTex;
	protected List<GUIQuad> GUIQuads = new List<GUIQuad>();
	protected List<GUITextQuad> textQuads = new List<GUITextQuad>();
	
	protected GUIQuad	score;
	protected GUIQuad	back;
	protected GUIQuad	bg;
	protected GUIQuad 	popup;
	
	private GUITextQuad	scoreText;
	
	/// <summary>
	/// Paging and grid state: factor is the number of buttons per page, set in InitLevelButtons.
	/// horiWidth and vertHeight are the screen fractions spanned by the button centres, and
	/// vertOffset is the vertical fraction of the first row.
	/// </summary>
	protected int currentPage = 0;
	protected int pageIter = 0;
	protected int factor;
	protected int numLevels;
	/// <summary>
	/// Number of levels already given buttons, so a later InitLevelButtons call after numLevels
	/// grows creates only the new ones.
	/// </summary>
	protected int previousNumLevels = 0;
	protected int currentLevel;
	protected int numHorizontal;
	protected int numVertical;
	protected int horiIter;
	protected int vertIter;
	protected float horiWidth;
	protected float vertHeight;
	protected float vertOffset;
	protected int horiSides;
	protected int vertSides;
	
	/// <summary>
	/// Starts at one page; the arrows and the page indicator both read it.
	/// </summary>
	protected int numPages = 1;
	protected List<GUIQuad> levelQuads = new List<GUIQuad>();
	protected List<GUITextQuad> levelTextQuads = new List<GUITextQuad>();
	/// <summary>
	/// -1 means no level is selected; EnableLevelMenu resets levelClicked to 0.
	/// </summary>
	protected int previousClicked = -1;
	protected int levelClicked = -1;
	protected GUIQuad tempLevelQuad;
	
	protected List<GUIQuad> imageQuads = new List<GUIQuad>();
	protected GUIQuad tempImageQuad;
	protected int horiImageSides = 3;
	protected int vertImageSides = 3;
	
	/// <summary>
	/// Width and height in tiles of the text field's hit area; keyLimit caps a typed name at 15
	/// characters.
	/// </summary>
	protected int horizontalTX = 13;
	protected int verticalTX = 2;
	protected int keyLimit = 15;
	
	protected int levelIter;
	
	/// <summary>
	/// Z layers: the values fall step by step, so popups and then error popups get a more negative
	/// z than the menu items and background they cover.
	/// </summary>
	protected float levelObjectDepth = -1f;
	protected float menuItemDepth = -2.5f;
	protected float imageItemDepth = -2.75f;
	protected float overImageDepth = -3.25f;
	protected float backgroundDepth = -3.5f;
	
	protected float popupBackgroundDepth = -4.25f;
	protected float popupItemDepth = -4.75f;
	
	protected float errorPopupBackgroundDepth = -5.5f;
	protected float errorPopupItemDepth = -6f;

	protected MenuManager	manager;
	
	protected GUIQuad	arrowLeft;
	protected GUIQuad	arrowRight;
	
	protected GUIQuad	textField;
	
	protected bool		textMode;
	protected int		charIterator;
	protected char		c;
	
	/// <summary>
	/// pagesIndicator is a strip of empty dots, one tile per page; pageIndicator is the single
	/// filled dot that slides along it.
	/// </summary>
	private GUIQuad		pageIndicator;
	private GUIQuad		pagesIndicator;
	private int			extraPages;
	
	private bool transitionActive = false;
	protected ThumbnailTransition trans;
	
	public GUITextQuad ScoreText
	{
		get { return scoreText; }
	}
	public int CurrentPage
	{
		get { return currentPage; }
	}
	public bool TransitionActive
	{
		get { return transitionActive; }
		set { transitionActive = value; }
	}
	
	/// <summary>
	/// Stores the manager that ToMenu, BackToMainMenu and the typed-name handler rely on;
	/// subclasses extend this.
	/// </summary>
	public virtual void Init(MenuManager _manager)
	{
		manager = _manager;
	}
	
	/// <summary>
	/// Copies the shared prefabs and texture from GUIItem; this must run before any Init method
	/// here calls Instantiate on them.
	/// </summary>
	protected void InitPrefabs()
	{
		// Load stuff.
		quadPrefab = GUIItem.QuadPrefab;
		childQuadPrefab = GUIItem.ChildPrefab;
		textPrefab = GUIItem.TextPrefab;
		backgroundTex = GUIItem.BackgroundTex;
	}
	
	/// <summary>
	/// Builds a centred field, its own face hidden, whose rectangle is horizontalTX by height. Its
	/// hit area is horizontalTX + 2 by verticalTX + 2, whatever height is.
	/// </summary>
	protected void InitTextField(GameObject prefab, int height)
	{
		GUIQuads.Add(textField = ((GameObject)Instantiate(quadPrefab)).transform.GetComponent<GUIQuad>());
		textField.Init(prefab.transform, "textField", SetPositionMiddle(0.5f, 0.5f, 1f, 1f, textField));
		textField.Material.SetColor("_TintColor", GUIItem.NO_COLOR);
		GUIItem.AddRectangle(horizontalTX, height, textField.gameObject, 1f, 1f, 2, -1);
		textField.Depth = popupItemDepth;
		textField.SetBoundsScale(new Vector3(horizontalTX + 2, verticalTX + 2, 1f));
		textField.SoundEffect = "ItemPress";
	}
	
	/// <summary>
	/// The "CODE" text is parented to the field itself, so it moves and toggles with it.
	/// </summary>
	protected void AddTextFieldText()
	{
		AddText(textField.transform.position, "CODE", "",  GlobalData.Scale(34), Color.white, textField.transform);
	}
	
	/// <summary>
	/// Each offset is subtracted from the field's centre, and the texts are parented to the field's
	/// parent. The lower-left anchor makes each text grow rightward and upward from its point.
	/// </summary>
	protected void AddTextFieldText(Vector3 levelNameOffset, Vector3 byOffset, Vector3 userNameOffset)
	{
		AddText(textField.transform.position - levelNameOffset, "LevelName", "My Level",  GlobalData.Scale(34), Color.white, textField.transform.parent);
		AddText(textField.transform.position - byOffset,		"By", 	  	 "By:",  	   GlobalData.Scale(28), Color.white, textField.transform.parent);
		AddText(textField.transform.position - userNameOffset,	"UserName",  "User name",  GlobalData.Scale(28), Color.green, textField.transform.parent);
		
		UpdateText("LevelName", TextAnchor.LowerLeft);
		UpdateText("By", 		TextAnchor.LowerLeft);
		UpdateText("UserName", 	TextAnchor.LowerLeft);
	}
	
	/// <summary>
	/// The button argument is overwritten at once and C# passes it by value, so callers must keep
	/// the return value. position is added to the screen centre, and hideFace hides the button's own
	/// face, so it shows only its border and text.
	/// </summary>
	protected GUIQuad InitButton(Transform parent, GUIQuad button, GameObject prefab, Vector3 position, float depth, int horizontal, int vertical, float horizontalScale, float verticalScale,
						bool hideFace, string id)
	{
		GUIQuads.Add(button = ((GameObject)Instantiate(prefab)).transform.GetComponent<GUIQuad>());
		GUIItem.AddRectangleButton(horizontal, vertical, button.gameObject, 1f, 1f, 0, 1);
		button.Init(parent, id, SetPositionMiddle(0.5f, 0.5f, horizontalScale, verticalScale, button));
		button.SetPosition(button.transform.position + position);
		button.SetBoundsScale(new Vector3(horizontal + 2, vertical + 2, 1f));
		button.Depth = depth;
		
		if (hideFace)
		{
			button.Material.SetColor("_TintColor", GUIItem.NO_COLOR);
		}
		
		button.SoundEffect = "ButtonPress";
		
		return button;
	}
	
	/// <summary>
	/// The popup is created hidden (renderer off) and stored in popup; a second call replaces the
	/// field, but the first popup stays in GUIQuads.
	/// </summary>
	protected void InitPopupBackground(Transform parent, int horizontal, int vertical, float depth)
	{
		GUIQuads.Add(popup = ((GameObject)Instantiate(quadPrefab)).transform.GetComponent<GUIQuad>());
		popup.Init(parent, "popup", SetPositionMiddle(0.5f, 0.5f, 1f, 1f, popup));
		GUIItem.AddRectangle(horizontal, vertical, popup.gameObject, 1f, 1f, 3, -1);
		popup.renderer.enabled = false;
		popup.Depth = depth;
	}
	
	/// <summary>
	/// The button's top-right corner sits at the screen's top-right corner, 8 by 8 tiles. Two texts
	/// are placed at the same point: SCORE and SCORE_ANIM, both handed to the ScoreAnimation on the
	/// SCORE text. Each is taken as the last entry of textQuads right after AddText, which relies
	/// on AddText appending.
	/// </summary>
	public void InitScoreButton(Transform parent)
	{
		GUIQuads.Add(score = ((GameObject)Instantiate(quadPrefab)).transform.GetComponent<GUIQuad>());
		score.Init(parent, "score", (Texture2D)Resources.Load("Textures/Menu/Buttons/score"),
					SetPositionTopRight(1f, 0f, 8f, 8f, score));

		AddText(score.transform.position + new Vector3(0.7f, 0.635f, 0f),
			"SCORE", "0", GlobalData.Scale(26), GUIItem.SCORE_COLOR, score.transform);
		
		scoreText = textQuads[textQuads.Count - 1];
		UpdateText("SCORE", TextAnchor.UpperRight);
		scoreText.TextQuad.AddComponent<ScoreAnimation>().TextQuad = scoreText;
		
		AddText(score.transform.position + new Vector3(0.7f, 0.635f, 0f),
			"SCORE_ANIM", string.Empty, GlobalData.Scale(26), GUIItem.SCORE_ANIM_COLOR, score.transform);
		UpdateText("SCORE_ANIM", TextAnchor.UpperRight);
		scoreText.TextQuad.GetComponent<ScoreAnimation>().AnimationQuad = textQuads[textQuads.Count-1];
		
		// Moves the hit area 1.85 tiles up and right of the quad centre and sizes it to 4.3 tiles
		// square.
		score.UpdateBounds(score.transform.position + new Vector3(1.85f * GlobalData.INGAME_TILE_SIZE.x, 1.85f * GlobalData.INGAME_TILE_SIZE.y, 0f), 
							new Vector3(4.3f * GlobalData.INGAME_TILE_SIZE.x, 4.3f * GlobalData.INGAME_TILE_SIZE.y, 0f));
		
		score.SoundEffect = "ButtonPress";
	}
	
	/// <summary>
	/// Sets back, which BackToMainMenu checks; InitCreditsBackButton differs only in texture.
	/// </summary>
	public void InitBackButton(Transform parent)
	{
		GUIQuads.Add(back = ((GameObject)Instantiate(quadPrefab)).transform.GetComponent<GUIQuad>());
		back.Init(parent, "back", (Texture2D)Resources.Load("Textures/Menu/Buttons/Back"), 
					SetPositionTopLeft(0f, 0f, 4f, 4f, back));
		
		back.SoundEffect = "ButtonPress";
	}
	
	public void InitCreditsBackButton(Transform parent)
	{
		GUIQuads.Add(back = ((GameObject)Instantiate(quadPrefab)).transform.GetComponent<GUIQuad>());
		back.Init(parent, "back", (Texture2D)Resources.Load("Textures/Menu/Buttons/back_credits"), 
					SetPositionTopLeft(0f, 0f, 4f, 4f, back));
		
		back.SoundEffect = "ButtonPress";
	}
	
	/// <summary>
	/// Instantiating the material gives this background its own copy, so the shader change below
	/// does not alter the shared asset. The position and 80 by 60 scale set afterwards replace what
	/// SetPositionMiddle produced.
	/// </summary>
	public void InitBackground(Transform parent, Texture2D texture)
	{
		GUIQuads.Add(bg = ((GameObject)Instantiate(quadPrefab)).transform.GetComponent<GUIQuad>());
		bg.renderer.material = (Material)Instantiate(Resources.Load("Materials/Background/background"));
		bg.Init(parent, "Background", texture, 
					SetPositionMiddle(0.5f, 0.5f,
						bg.transform.localScale.x, bg.transform.localScale.y, bg));
		
		// Setting scale for tiling.
		bg.transform.position = new Vector3(-0.3f, 0.1f - 0.2f, 0f);
		bg.transform.localScale = new Vector3(80f, 60f, 1f);
		
		bg.transform.eulerAngles = new Vector3(0f, 180f, 0f);
		
		// Do not want any effects, such as rain droplets or glow convolve to background.
		bg.Material.shader = Shader.Find("Unlit/Texture");
	}
	
	/// <summary>
	/// Positioning helpers: x and y are screen fractions, and width and height are in tiles. Half
	/// the size is added or subtracted so the named corner or edge of the quad lands on the point.
	/// For example (0, 0, 4, 4) puts the centre 2 tiles right of and 2 tiles below the top-left
	/// corner. Vertical offsets also use the tile's x size, z is always menuItemDepth, and only
	/// this variant accepts a null quad (it then skips scaling).
	/// </summary>
	protected Vector3 SetPositionTopLeft(float x, float y, float width, float height, GUIQuad quad)
	{
		if (quad != null)
		{
			quad.SetScale(new Vector3(width, height, 1f));
		}
		return new Vector3(topLeft.x + screenSize.x * x + width * 0.5f * GlobalData.INGAME_TILE_SIZE.x,
						topLeft.y + screenSize.y * y - height * 0.5f * GlobalData.INGAME_TILE_SIZE.x, 
						menuItemDepth);
	}
	
	protected Vector3 SetPositionMiddleLeft(float x, float y, float width, float height, GUIQuad quad)
	{
		quad.SetScale(new Vector3(width, height, 1f));
		return new Vector3(topLeft.x + screenSize.x * x + width * 0.5f * GlobalData.INGAME_TILE_SIZE.x,
						topLeft.y + screenSize.y * y, menuItemDepth);
	}
	
	protected Vector3 SetPositionBottomLeft(float x, float y, float width, float height, GUIQuad quad)
	{
		quad.SetScale(new Vector3(width, height, 1f));
		return new Vector3(topLeft.x + screenSize.x * x + width * 0.5f * GlobalData.INGAME_TILE_SIZE.x,
						topLeft.y + screenSize.y * y + height * 0.5f * GlobalData.INGAME_TILE_SIZE.x, menuItemDepth);
	}
	
	protected Vector3 SetPositionMiddle(float x, float y, float width, float height, GUIQuad quad)
	{
		quad.SetScale(new Vector3(width, height, 1f));
		return new Vector3(topLeft.x + screenSize.x * x, topLeft.y + screenSize.y * y, menuItemDepth);
	}
	
	protected Vector3 SetPositionTopRight(float x, float y, float width, float height, GUIQuad quad)
	{
		quad.SetScale(new Vector3(width, height, 1f));
		return new Vector3(topLeft.x + screenSize.x * x - width * 0.5f * GlobalData.INGAME_TILE_SIZE.x, 
						topLeft.y + screenSize.y * y - height * 0.5f * GlobalData.INGAME_TILE_SIZE.x, menuItemDepth);
	}
	
	protected Vector3 SetPositionMiddleRight(float x, float y, float width, float height, GUIQuad quad)
	{
		quad.SetScale(new Vector3(width, height, 1f));
		return new Vector3(topLeft.x + screenSize.x * x - width * 0.5f * GlobalData.INGAME_TILE_SIZE.x,
						topLeft.y + screenSize.y * y, menuItemDepth);
	}
	
	protected Vector3 SetPositionBottomRight(float x, float y, float width, float height, GUIQuad quad)
	{
		quad.SetScale(new Vector3(width, height, 1f));
		return new Vector3(topLeft.x + screenSize.x * x - width * 0.5f * GlobalData.INGAME_TILE_SIZE.x,
						topLeft.y + screenSize.y * y + height * 0.5f * GlobalData.INGAME_TILE_SIZE.x, menuItemDepth);
	}
	
	/// <summary>
	/// Reads Camera.main every call; positions are computed once when items are built, so call this
	/// again before building after the camera moves or resizes.
	/// </summary>
	protected void UpdateScreen()
	{
		topLeft = GlobalData.TopLeft(Camera.main.orthographicSize, Camera.main.transform.position.x, Camera.main.transform.position.y);
		screenSize = GlobalData.ScreenSize(Camera.main.orthographicSize, Camera.main.transform.position.x, Camera.main.transform.position.y);
	}
	
	/// <summary>
	/// Always appends, so callers read textQuads[Count - 1] to get the new text. Ids may repeat:
	/// the UpdateText overloads change every match, while GetText reads only the first.
	/// </summary>
	protected void AddText(Vector3 position, string id, string text, int size, Color color, Transform parent)
	{
		textQuads.Add(
			new GUITextQuad(id, text, position, size, textPrefab, color)
		);
		textQuads[textQuads.Count - 1].TextQuad.transform.parent = parent;
	}
	
	/// <summary>
	/// The strip is numPages + extraPages tiles wide, and its texture is tiled the same count so
	/// each tile shows one dot. It sits 2.2 units below the centre, with the filled dot 0.25
	/// further along negative z.
	/// </summary>
	protected void InitPageIndicator(Transform parent, int _extraPages)
	{
		extraPages = _extraPages;
		GUIQuads.Add(pagesIndicator = ((GameObject)Instantiate(quadPrefab)).transform.GetComponent<GUIQuad>());
		pagesIndicator.Init(parent, "PagesIndicator", (Texture2D)Resources.Load("Textures/Misc/paginabol_half"),
						SetPositionMiddle(0.5f, 0.5f, numPages + extraPages, 1f, pagesIndicator));
		pagesIndicator.SetPosition(pagesIndicator.transform.position - new Vector3(0f, 2.2f, 0f));
		pagesIndicator.Depth = menuItemDepth;
		pagesIndicator.Material.mainTextureScale = new Vector2(numPages + extraPages, 1f);
		
		GUIQuads.Add(pageIndicator = ((GameObject)Instantiate(quadPrefab)).transform.GetComponent<GUIQuad>());
		pageIndicator.Init(parent, "PageIndicator", (Texture2D)Resources.Load("Textures/Misc/paginabol_full"),
						SetPositionMiddle(0.5f, 0.5f, 1f, 1f, pageIndicator));
		pageIndicator.SetPosition(pagesIndicator.transform.position);
		pageIndicator.Depth = menuItemDepth - 0.25f;
		
		UpdatePageIndicator();
	}
	
	/// <summary>
	/// Does nothing until InitPageIndicator has run. The dot's x is the strip centre minus (width -
	/// 1) / 2 tiles plus currentPage tiles; with 3 pages, page 0 sits 1 tile left of centre and
	/// page 2 sits 1 tile right.
	/// </summary>
	public void UpdatePageIndicator()
	{
		if (pageIndicator != null)
		{
			pagesIndicator.transform.localScale = new Vector3(numPages + extraPages, 1f, 1f);
			pagesIndicator.Material.mainTextureScale = new Vector2(numPages + extraPages, 1f);
			pageIndicator.SetPosition(pagesIndicator.transform.position + new Vector3(-((pagesIndicator.transform.localScale.x - 1f) * 0.5f * GlobalData.INGAME_TILE_SIZE.x) + currentPage * GlobalData.INGAME_TILE_SIZE.x, 0f, 0f));
		}
	}
	
	/// <summary>
	/// Returns the first match; the empty result for an unknown id cannot be told apart from an
	/// empty text.
	/// </summary>
	protected string GetText(string id)
	{
		for (textQuadIterator = 0; textQuadIterator < textQuads.Count; textQuadIterator++)
		{
			if (textQuads[textQuadIterator].ID == id)
			{
				return textQuads[textQuadIterator].TextComponent.text;
			}
		}
		return string.Empty;
	}
	
	protected int GetTextLength(string id)
	{
		for (textQuadIterator = 0; textQuadIterator < textQuads.Count; textQuadIterator++)
		{
			if (textQuads[textQuadIterator].ID == id)
			{
				return textQuads[textQuadIterator].TextComponent.text.Length;
			}
		}
		return 0;
	}
	
	/// <summary>
	/// Handles this frame's typed characters for a name field. Backspace clears the "Type to change
	/// name" placeholder, then drops the last character. Enter commits. Other characters pass
	/// GlobalData.CheckChar and are appended while the text is shorter than keyLimit. Each change
	/// is pushed to manager.CurrentMenu, which must be a LevelEditorMenu or the cast throws.
	/// Example: "Lvl" with input "a\b" becomes "Lvla", then "Lvl".
	/// </summary>
	protected void UpdateText(string id)
	{
		for (charIterator = 0; charIterator < Input.inputString.Length; charIterator++)
		{
			c = Input.inputString[charIterator];
			if (c == '\b')
			{
				if (GetText(id) == "Type to change name")
				{
					UpdateText(id, string.Empty);
				}
				
				if (GetTextLength(id) > 0)
				{
					UpdateText(id, GetText(id).Substring(0, GetTextLength(id) - 1));
					((LevelEditorMenu)manager.CurrentMenu).LevelName = GetText(id);
				}
			}
			else if (c == '\n' || c == '\r')
			{
				((LevelEditorMenu)manager.CurrentMenu).LevelName = GetText(id);
			}
			else
			{
				if (GlobalData.CheckChar(c))
				{
					if (GetText(id) == "Type to change name")
					{
						UpdateText(id, string.Empty);
					}
					
					if (GetText(id).Length < keyLimit)
					{
						UpdateText(id, GetText(id) + c);
						((LevelEditorMenu)manager.CurrentMenu).LevelName = GetText(id);
					}
				}
			}
		}
	}
		
	/// <summary>
	/// Like the other overloads below, this applies to every text with the id and silently does
	/// nothing if none matches.
	/// </summary>
	protected void UpdateText(string id, Color color)
	{
		for (textQuadIterator = 0; textQuadIterator < textQuads.Count; textQuadIterator++)
		{
			if (textQuads[textQuadIterator].ID == id)
			{
				textQuads[textQuadIterator].Color = color;
			}
		}
	}
	
	protected void UpdateText(string id, TextAnchor anchor)
	{
		for (textQuadIterator = 0; textQuadIterator < textQuads.Count; textQuadIterator++)
		{
			if (textQuads[textQuadIterator].ID == id)
			{
				textQuads[textQuadIterator].TextComponent.anchor = anchor;
			}
		}
	}
	
	protected void UpdateText(string id, TextAlignment alignment)
	{
		for (textQuadIterator = 0; textQuadIterator < textQuads.Count; textQuadIterator++)
		{
			if (textQuads[textQuadIterator].ID == id)
			{
				textQuads[textQuadIterator].TextComponent.alignment = alignment;
			}
		}
	}
	
	protected void UpdateText(string id, float lineSpacing)
	{
		for (textQuadIterator = 0; textQuadIterator < textQuads.Count; textQuadIterator++)
		{
			if (textQuads[textQuadIterator].ID == id)
			{
				textQuads[textQuadIterator].TextComponent.lineSpacing = lineSpacing;
			}
		}
	}
	
	protected void UpdateText(string id, Vector3 position)
	{
		for (textQuadIterator = 0; textQuadIterator < textQuads.Count; textQuadIterator++)
		{
			if (textQuads[textQuadIterator].ID == id)
			{
				textQuads[textQuadIterator].UpdateText(position);
			}
		}
	}
	
	protected void UpdateText(string id, string text)
	{
		for (textQuadIterator = 0; textQuadIterator < textQuads.Count; textQuadIterator++)
		{
			if (textQuads[textQuadIterator].ID == id)
			{
				textQuads[textQuadIterator].UpdateText(text);
			}
		}
	}
	
	/// <summary>
	/// Maps screen fractions to world space with the given z, without scaling anything.
	/// </summary>
	protected Vector3 GetPosition(float x, float y, float z)
	{
		return new Vector3(topLeft.x + screenSize.x * x, topLeft.y + screenSize.y * y, z);
	}
	
	/// <summary>
	/// Mouse y counts from the bottom, so it is flipped. On an 800 by 600 screen, mouse (400, 150)
	/// gives fractions (0.5, 0.75).
	/// </summary>
	protected Vector3 GetPositionFromMouse(Vector2 mousePosition, float z)
	{
		return GetPosition(mousePosition.x / Screen.width, (Screen.height - mousePosition.y) / Screen.height, z);
	}
	
	/// <summary>
	/// Requires numPages, the grid counts and spans, and numLevels to be set first; levels beyond
	/// numPages * factor get no button. Buttons are built disabled and tinted, and UpdateLevelQuads
	/// shows the current page.
	/// </summary>
	protected virtual void InitLevelButtons(Transform parent)
	{
		factor = numVertical * numHorizontal;
		
		// Every page.
		for (pageIter = 0; pageIter < numPages; pageIter++)
		{
			for (vertIter = 0; vertIter < numVertical; vertIter++)
			{
				for (horiIter = 0; horiIter < numHorizontal; horiIter++)
				{
					// Level index = column + row * numHorizontal + page * factor; in a 4 by 3 grid
					// (factor 12), page 1, row 2, column 3 gives 3 + 8 + 12 = 23.
					currentLevel = horiIter + numHorizontal * vertIter + numHorizontal * numVertical * pageIter;
					// Skipping indices below previousNumLevels keeps levelQuads indexed by level
					// number across repeated calls, provided the first call started at 0.
					if (currentLevel < numLevels && currentLevel >= previousNumLevels)
					{
						GUIQuads.Add(tempLevelQuad = ((GameObject)Instantiate(quadPrefab)).transform.GetComponent<GUIQuad>());
						GUIItem.AddRectangleButton(horiSides, vertSides, tempLevelQuad.gameObject, 1f, 1f, 0, 3);
						// Columns start at (1 - horiWidth) / 2 and step by horiWidth /
						// (numHorizontal - 1); for 5 columns with horiWidth 0.6 the centres are
						// 0.2, 0.35, 0.5, 0.65, 0.8. A single column or row uses step 0 to avoid
						// dividing by zero.
						tempLevelQuad.SetPosition(SetPositionMiddle((1f - horiWidth) * 0.5f + (numHorizontal > 1 ? horiWidth / (numHorizontal - 1) : 0f) * horiIter,
																	vertOffset + (numVertical > 1 ? vertHeight / (numVertical - 1) : 0f) * vertIter,
																	tempLevelQuad.transform.localScale.x, tempLevelQuad.transform.localScale.y, tempLevelQuad));
						tempLevelQuad.Depth = menuItemDepth;
						tempLevelQuad.transform.parent = parent;
						//The actual bounds (hitboxes) might be smaller than we want, depeding on theme, and therefore we could need more bounds than 2:
						tempLevelQuad.SetBoundsScale(new Vector3(horiSides + 2, vertSides + 2, 0f));
						tempLevelQuad.Disable();
						// The text is named "Level" plus the index and then moved under the
						// button, so it follows the button's transform.
						AddText(tempLevelQuad.transform.position, "Level" + currentLevel.ToString(), currentLevel.ToString(), GlobalData.Scale(26), GUIItem.NormalTextColor, parent);
						levelTextQuads.Add(textQuads[textQuads.Count - 1]);
						textQuads[textQuads.Count - 1].TextQuad.transform.parent = tempLevelQuad.transform;
						levelTextQuads[levelTextQuads.Count - 1].Disable();
						levelQuads.Add(tempLevelQuad);
						tempLevelQuad.Material.SetColor("_TintColor", GUIItem.NO_COLOR);
					}
				}
			}
		}
		previousNumLevels = numLevels;
		UpdateLevelQuads();
	}
	
	/// <summary>
	/// Adds images only for level buttons past imageQuads.Count, so imageQuads stays index-aligned
	/// with levelQuads; a zero offset leaves each image at its button's centre.
	/// </summary>
	protected void InitImageRectangles(Vector3 imageOffset)
	{
		for (levelIter = 0; levelIter < levelQuads.Count; levelIter++)
		{
			if (imageQuads.Count <= levelIter)
			{
				InitImageRectangle(levelQuads[levelIter], horiImageSides, vertImageSides, 3f, 2.3f);
				
				if (imageOffset != Vector3.zero)
				{
					imageQuads[imageQuads.Count - 1].SetPosition(levelQuads[levelIter].transform.position + imageOffset);
				}
			}
		}
	}
	
	/// <summary>
	/// After attaching the image, this moves the parent quad, not the image, to position.
	/// </summary>
	protected void InitImageRectangle(GUIQuad parent, Vector3 position, int _horiImageSides, int _vertImageSides, float horiFactor, float vertFactor)
	{
		InitImageRectangle(parent, _horiImageSides, _vertImageSides, horiFactor, vertFactor);
		parent.SetPosition(position);
	}
	
	/// <summary>
	/// The image is scaled by the factors, centred on and parented to the parent quad, and tinted.
	/// It starts disabled when the parent component is disabled, which matches hidden off-page
	/// buttons.
	/// </summary>
	protected void InitImageRectangle(GUIQuad parent, int _horiImageSides, int _vertImageSides, float horiFactor, float vertFactor)
	{
		GUIQuads.Add(tempImageQuad = ((GameObject)Instantiate(quadPrefab)).transform.GetComponent<GUIQuad>());
		tempImageQuad.SetScale(new Vector3(horiFactor, vertFactor, 1f));
		GUIItem.AddRectangle(_horiImageSides, _vertImageSides, tempImageQuad.gameObject, horiFactor, vertFactor, 0, 1);
		tempImageQuad.SetPosition(parent.transform.position);
		tempImageQuad.Depth = imageItemDepth;
		tempImageQuad.transform.parent = parent.transform;
		//The actual bounds (hitboxes) might be smaller than we want, depeding on theme, and therefore we could need more bounds than 2:
		tempImageQuad.SetBoundsScale(new Vector3(_horiImageSides + 2, _vertImageSides + 2, 0f));
		if (!parent.enabled)
		{
			tempImageQuad.Disable();
		}
		imageQuads.Add(tempImageQuad);
		tempImageQuad.Material.SetColor("_TintColor", GUIItem.NO_COLOR);
	}
	
	protected void InitImages()
	{
	}
		
	/// <summary>
	/// The arrows sit at 0.5% and 99.5% of the width; yOffset is added to the vertical screen
	/// fraction. Each starts disabled when it has no page to move to.
	/// </summary>
	protected void InitArrows(Transform parent, float yOffset)
	{
		GUIQuads.Add(arrowRight = ((GameObject)Instantiate(quadPrefab)).transform.GetComponent<GUIQuad>());
		GUIQuads.Add(arrowLeft = ((GameObject)Instantiate(quadPrefab)).transform.GetComponent<GUIQuad>());
		arrowRight.Init(parent, "arrowRight", (Texture2D)Resources.Load("Textures/Menu/Buttons/Arrows/arrow_right"), 
						SetPositionMiddleRight(0.995f, 0.5f + yOffset, 4f, 4f, arrowRight));
		arrowLeft.Init(parent, "arrowLeft", (Texture2D)Resources.Load("Textures/Menu/Buttons/Arrows/arrow_left"), 
						SetPositionMiddleLeft(0.005f, 0.5f + yOffset, 4f, 4f, arrowLeft));
		arrowRight.SoundEffect = "ButtonPress";
		arrowLeft.SoundEffect = "ButtonPress";
		
		if (currentPage == 0)
		{
			arrowLeft.Disable();
		}
		
		if (numPages == 1)
		{
			arrowRight.Disable();
		}
	}
	
	/// <summary>
	/// The current page is hidden before currentPage changes, because DisableCurrentPage and
	/// UpdateLevelQuads both work on currentPage's slice. With factor 12, going from page 0 to 1
	/// hides 0 to 11 and shows 12 to 23. Only the right branch checks the page range itself.
	/// </summary>
	public virtual void ArrowsClicked()
	{
			if (arrowLeft.MouseTouch(GetPositionFromMouse(Input.mousePosition, menuItemDepth)))
			{
				if (currentPage == numPages - 1)
				{
					arrowRight.Enable();
				}
				
				DisableCurrentPage();
				
				--currentPage;
				UpdateLevelQuads();
				
				// Enable or disable arrows.
				if (currentPage == 0)
				{
					arrowLeft.Disable();
				}
			}
			if (arrowRight.MouseTouch(GetPositionFromMouse(Input.mousePosition, menuItemDepth)) && currentPage < numPages - 1)
			{
				if (currentPage == 0)
				{
					arrowLeft.Enable();
				}
				
				DisableCurrentPage();
				
				++currentPage;
				UpdateLevelQuads();
				
				if (currentPage == numPages - 1)
				{
					arrowRight.Disable();
				}
			}
	}
	/// <summary>
	/// Only enables, never hides, so the previous page must be hidden first. Each list is
	/// bounds-checked because texts and images may be fewer than buttons or the last page may be
	/// partial.
	/// </summary>
	public virtual void UpdateLevelQuads() {
		for (levelIter = currentPage * factor; levelIter < (currentPage + 1) * factor; levelIter++)
		{
			if (levelIter < levelQuads.Count)
			{
				levelQuads[levelIter].Enable();
				if (levelIter < levelTextQuads.Count)
				{
					levelTextQuads[levelIter].Enable();
				}
				if (levelIter < imageQuads.Count)
				{
					imageQuads[levelIter].Enable();
				}
			}
		}	
		UpdatePageIndicator();
	}
	protected void DisableCurrentPage()
	{
		for (levelIter = currentPage * factor; levelIter < (currentPage + 1) * factor; levelIter++)
		{
			if (levelIter < levelQuads.Count)
			{
				levelQuads[levelIter].Disable();
				if (levelIter < levelTextQuads.Count)
				{
					levelTextQuads[levelIter].Disable();
				}
				if (levelIter < imageQuads.Count)
				{
					imageQuads[levelIter].Disable();
				}
			}
		}
	}
	/// <summary>
	/// Returns the first current-page index under the mouse, which is also the level number, or -1.
	/// </summary>
	public virtual int LevelClicked()
	{
			for (levelIter = currentPage * factor; levelIter < (currentPage + 1) * factor; levelIter++)
			{
				if (levelIter < levelQuads.Count && levelQuads[levelIter].MouseTouch(GetPositionFromMouse(Input.mousePosition, menuItemDepth)))
				{
					return levelIter;
				}
			}
		return -1;
	}
	
	/// <summary>
	/// Deactivates every quad's GameObject and every text. Turning off this component also stops
	/// Unity from calling its Update.
	/// </summary>
	public virtual void Disable()
	{
		for (guiQuadIterator = 0; guiQuadIterator < GUIQuads.Count; guiQuadIterator++)
		{
			GUIQuads[guiQuadIterator].gameObject.SetActive(false);
		}
		
		for (textQuadIterator = 0; textQuadIterator < textQuads.Count; textQuadIterator++)
		{
			textQuads[textQuadIterator].Disable();
		}
		
		enabled = false;
	}
	
	/// <summary>
	/// Reactivates everything, including level buttons on every page; EnableLevelMenu restores the
	/// paging instead.
	/// </summary>
	public virtual void Enable()
	{
		for (guiQuadIterator = 0; guiQuadIterator < GUIQuads.Count; guiQuadIterator++)
		{
			GUIQuads[guiQuadIterator].gameObject.SetActive(true);
		}
		
		for (textQuadIterator = 0; textQuadIterator < textQuads.Count; textQuadIterator++)
		{
			textQuads[textQuadIterator].Enable();
		}
		
		UpdateScore();
		
		enabled = true;
	}
	
	/// <summary>
	/// score is null on menus without a score button; InitScoreButton sets score and scoreText
	/// together.
	/// </summary>
	public void UpdateScore()
	{
		if (score != null)
		{
			scoreText.TextComponent.text = HandleData.PreviousScore.ToString();
			scoreText.TextQuad.GetComponent<ScoreAnimation>().UpdateScore();
		}
	}
	
	/// <summary>
	/// Like Enable, but it then hides every level item and re-shows only the current page's slice
	/// before resetting arrow state. It needs InitArrows to have run.
	/// </summary>
	public void EnableLevelMenu()
	{
		for (guiQuadIterator = 0; guiQuadIterator < GUIQuads.Count; guiQuadIterator++)
		{
			GUIQuads[guiQuadIterator].gameObject.SetActive(true);
		}
		
		for (textQuadIterator = 0; textQuadIterator < textQuads.Count; textQuadIterator++)
		{
			textQuads[textQuadIterator].Enable();
		}
		
		UpdateScore();
		
		for (levelIter = 0; levelIter < levelQuads.Count; levelIter++)
		{
			levelQuads[levelIter].Disable();
			if (levelIter < levelTextQuads.Count)
			{
				levelTextQuads[levelIter].Disable();
			}
			if (levelIter < imageQuads.Count)
			{
				imageQuads[levelIter].Disable();
			}
		}
		levelClicked = 0;
		for (levelIter = currentPage * factor; levelIter < (currentPage + 1) * factor; levelIter++)
		{
			if (levelIter < levelQuads.Count)
			{
				levelQuads[levelIter].Enable();
				if (levelIter < levelTextQuads.Count)
				{
					levelTextQuads[levelIter].Enable();
				}
				if (levelIter < imageQuads.Count)
				{
					imageQuads[levelIter].Enable();
				}
			}
		}
		
		if (currentPage == 0)
		{
			arrowLeft.Disable();
		}
		
		if (numPages == 1)
		{
			arrowRight.Disable();
		}
		else if (currentPage == numPages - 1)
		{
			arrowRight.Disable();
		}
		
		enabled = true;
	}
	
	//***************************
	//		Methods
	//***************************
	
	public virtual void Update()
	{
		if (score != null)
		{
		}
	}
	
	protected void BackToAndroid()
	{
	}
	
	/// <summary>
	/// With a back button, it leaves only when the mouse is over it; without one, it leaves at
	/// once. Either way the manager's GameObject must carry a MainMenu.
	/// </summary>
	protected void BackToMainMenu()
	{
		if (back != null)
		{
			if (back.MouseTouch(GetPositionFromMouse(Input.mousePosition, menuItemDepth)))
			{
				ToMenu(manager.gameObject.GetComponent<MainMenu>());
			}
		}
		else
		{
			ToMenu(manager.gameObject.GetComponent<MainMenu>());
		}
	}
	
	protected void ToMenu(Menu _menu)
	{
		manager.StartTransition(_menu);
	}
	
	
	/// <summary>
	/// Materials are destroyed one by one because they are objects separate from the GameObjects
	/// removed with holder. A null holder leaves everything in place. previousNumLevels is not
	/// reset, so a rebuild afterwards creates buttons only from that count upward unless the field
	/// is reset.
	/// </summary>
	protected void DestroyAssets(GameObject holder)
	{
		if(holder != null)
		{
			for (guiQuadIterator = 0; guiQuadIterator < GUIQuads.Count; guiQuadIterator++)
			{
				if (GUIQuads[guiQuadIterator].HighMaterial != null)
				{
					DestroyImmediate(GUIQuads[guiQuadIterator].HighMaterial);
				}
				DestroyImmediate(GUIQuads[guiQuadIterator].Material);
			}
			
			GUIQuads.Clear();
			textQuads.Clear();
			imageQuads.Clear();
			levelQuads.Clear();
			levelTextQuads.Clear();
			// Destroys everything attached to the gameobject.
			DestroyImmediate(holder);
		}
	}
}
