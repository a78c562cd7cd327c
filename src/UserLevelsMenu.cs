using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// The player's levels, read from the save slots SaveLevel writes, six to a page in save index
/// order. A slot shows the level's thumbnail and name, and for a published level its code and its
/// downloads and rating (Database.GetLevelStats). A tap on the thumbnail edits the level, Play plays
/// a published one from the server and Remove asks MessagePopup to delete it, or to take it off the
/// server. The empty slot after the last level opens LevelTemplatePopup for a new one. The slot
/// tapped last is the one StartLevel, LevelCode, RemoveLevel and UnPublishLevel act on. Its assets
/// are rebuilt on every Enable and destroyed on Disable.
/// </summary>
public class UserLevelsMenu : Menu
{
	private GameObject userLevelsMenu;
	
	/// <summary>
	/// One entry a saved level, in save index order; a code is empty for a level not published.
	/// </summary>
	private List<int> saveIndices = new List<int>();
	private List<string> levelNames = new List<string>();
	private List<string> levelCodes = new List<string>();
	private int selected;
	
	/// <summary>
	/// One entry a slot, the empty slot last. Each slot's quads and texts sit under its holder, so
	/// showing a page is activating its holders. Play is null for a level not published, Remove
	/// for the empty slot, and a stats entry goes back to null once shown.
	/// </summary>
	private List<GameObject> slots = new List<GameObject>();
	private List<GUIQuad> thumbs = new List<GUIQuad>();
	private List<GUIQuad> playButtons = new List<GUIQuad>();
	private List<GUIQuad> removeButtons = new List<GUIQuad>();
	private List<UserLevelData> levelStats = new List<UserLevelData>();
	
	public override void Init(MenuManager _manager)
	{
		manager = _manager;
		InitPrefabs();
		numHorizontal = 3;
		numVertical = 2;
		factor = numHorizontal * numVertical;
	}
	
	/// <summary>
	/// Reads the save slots in use.
	/// </summary>
	private void ReadLevels()
	{
		saveIndices = SaveLevel.SavedLevels();
		levelNames.Clear();
		levelCodes.Clear();
		foreach (int index in saveIndices)
		{
			string[] info = SaveLevel.LoadLevelInfo(index);
			levelNames.Add(info[0]);
			levelCodes.Add(info[1]);
		}
	}
	
	public void InitAssets()
	{
		userLevelsMenu = new GameObject("userLevelsMenu");
		userLevelsMenu.transform.parent = manager.MenuHolder.transform;
		
		UpdateScreen();
		ReadLevels();
		
		numLevels = saveIndices.Count + 1;
		numPages = Mathf.CeilToInt((float)numLevels / factor);
		currentPage = Mathf.Min(currentPage, numPages - 1);
		
		for (levelIter = 0; levelIter < numLevels; levelIter++)
		{
			InitSlot(levelIter);
		}
		
		InitArrows(userLevelsMenu.transform, 0f);
		if (currentPage == numPages - 1)
		{
			arrowRight.Disable();
		}
		InitBackButton(userLevelsMenu.transform);
		InitBackground(userLevelsMenu.transform, backgroundTex);
		
		UpdateLevelQuads();
	}
	
	/// <summary>
	/// Columns at 0.2, 0.5 and 0.8 of the width, rows at 0.32 and 0.71 of the height: the thumbnail
	/// (5.2 by 4 tiles, the board's shape) above the name, the code and stats, and the buttons.
	/// </summary>
	private void InitSlot(int slot)
	{
		GameObject holder = new GameObject("slot" + slot);
		holder.transform.parent = userLevelsMenu.transform;
		slots.Add(holder);
		
		Vector3 centre = GetPosition(0.2f + 0.3f * (slot % numHorizontal), 0.32f + 0.39f * (slot % factor / numHorizontal), menuItemDepth);
		bool level = slot < saveIndices.Count;
		
		GUIQuad thumb;
		GUIQuads.Add(thumb = ((GameObject)Instantiate(quadPrefab)).transform.GetComponent<GUIQuad>());
		thumb.Init(holder.transform, level ? "LEVEL" + slot : "NEW",
			level ? GameManager.Instance.ThumbnailSystem.GetThumbnail(SaveLevel.LoadLevelFromFolder(saveIndices[slot]), true, true) : null,
			centre + new Vector3(0f, 0.35f, 0f));
		thumb.SetScale(new Vector3(5.2f, 4f, 1f));
		thumb.SoundEffect = "ButtonPress";
		thumbs.Add(thumb);
		
		AddText(centre - new Vector3(0f, 0.2f, 0f), "NAME" + slot, level ? levelNames[slot] : "New level", GlobalData.Scale(26), GUIItem.NormalTextColor, holder.transform);
		
		GUIQuad play = null;
		GUIQuad remove = null;
		UserLevelData stats = null;
		if (level)
		{
			AddText(centre - new Vector3(0f, 0.45f, 0f), "INFO" + slot, levelCodes[slot] != string.Empty ? "Code: " + levelCodes[slot] : string.Empty,
				GlobalData.Scale(22), GUIItem.NormalTextColor, holder.transform);
			remove = InitSlotButton(holder, centre, "REMOVE" + slot, "Remove", 0.55f);
			
			if (levelCodes[slot] != string.Empty)
			{
				play = InitSlotButton(holder, centre, "PLAY" + slot, "Play", -0.55f);
				
				stats = new UserLevelData();
				WWWForm form = new WWWForm();
				form.AddField("level_id", levelCodes[slot]);
				Database.Instance.GetLevelStats(stats, form);
			}
		}
		playButtons.Add(play);
		removeButtons.Add(remove);
		levelStats.Add(stats);
	}
	
	private GUIQuad InitSlotButton(GameObject holder, Vector3 centre, string id, string text, float x)
	{
		GUIQuad button = InitButton(holder.transform, null, quadPrefab, Vector3.zero, menuItemDepth, 3, 1, 1f, 1f, true, id);
		button.SetPosition(centre + new Vector3(x, -0.85f, 0f));
		AddText(button.transform.position, id, text, GlobalData.Scale(22), GUIItem.NormalTextColor, button.transform);
		return button;
	}
	
	/// <summary>
	/// Shows the current page's slots only.
	/// </summary>
	public override void UpdateLevelQuads()
	{
		for (levelIter = 0; levelIter < slots.Count; levelIter++)
		{
			slots[levelIter].SetActive(levelIter / factor == currentPage);
		}
	}
	
	public override void Update()
	{
		if (userLevelsMenu == null)
		{
			return;
		}
		
		// The stats come in a frame or more after Enable asked for them.
		for (levelIter = 0; levelIter < levelStats.Count; levelIter++)
		{
			if (levelStats[levelIter] != null && levelStats[levelIter].Loaded)
			{
				UpdateText("INFO" + levelIter, "Code: " + levelCodes[levelIter] + "\nDownloads: " + levelStats[levelIter].Downloads +
					"  Rating: " + levelStats[levelIter].Rating.ToString("0.0", CultureInfo.InvariantCulture));
				levelStats[levelIter] = null;
			}
		}
		
		// Popups and transitions have the input.
		if (manager.CurrentPopup != null || !GameManager.Instance.InputSystem.InputEnabled)
		{
			return;
		}
		
		Vector3 mouse = GetPositionFromMouse(Input.mousePosition, menuItemDepth);
		back.CheckPressed(mouse);
		arrowLeft.CheckPressed(mouse);
		arrowRight.CheckPressed(mouse);
		for (levelIter = currentPage * factor; levelIter < (currentPage + 1) * factor && levelIter < slots.Count; levelIter++)
		{
			thumbs[levelIter].CheckPressed(mouse);
			if (playButtons[levelIter] != null) playButtons[levelIter].CheckPressed(mouse);
			if (removeButtons[levelIter] != null) removeButtons[levelIter].CheckPressed(mouse);
		}
		
		if (Input.GetMouseButtonUp(0))
		{
			ArrowsClicked();
			BackToMainMenu();
			
			for (int slot = currentPage * factor; slot < (currentPage + 1) * factor && slot < slots.Count; slot++)
			{
				if (thumbs[slot].MouseTouch(mouse))
				{
					selected = slot;
					if (slot < saveIndices.Count)
					{
						// A CurrentTemplate of -1 makes MenuManager call StartLevel.
						LevelData.CurrentTemplate = -1;
						ToMenu(LevelEditorManager.Instance.gameObject.GetComponent<LevelEditorMenu>());
					}
					else
					{
						OpenTemplates();
					}
				}
				else if (playButtons[slot] != null && playButtons[slot].MouseTouch(mouse))
				{
					selected = slot;
					Database.Instance.LoadLevel(levelCodes[slot]);
				}
				else if (removeButtons[slot] != null && removeButtons[slot].MouseTouch(mouse))
				{
					selected = slot;
					manager.CurrentPopup = manager.GetComponent<MessagePopup>();
					manager.CurrentPopup.Enable();
					manager.GetComponent<MessagePopup>().InitRemoveLevelMessage(levelCodes[slot] != string.Empty, levelNames[slot]);
				}
			}
		}
	}
	
	/// <summary>
	/// The template thumbnails are made for each showing and go again in Disable.
	/// </summary>
	private void OpenTemplates()
	{
		LevelTemplatePopup templates = manager.GetComponent<LevelTemplatePopup>();
		templates.RemoveLevelButtons();
		templates.PreInitLevelButtons();
		manager.CurrentPopup = templates;
		templates.Enable();
	}
	
	/// <summary>
	/// The code of the level chosen last, empty when it is not published.
	/// </summary>
	public string LevelCode()
	{
		return levelCodes[selected];
	}
	
	/// <summary>
	/// Deletes the chosen level's save slot (MessagePopup's "Delete").
	/// </summary>
	public void RemoveLevel()
	{
		SaveLevel.RemoveLevelFromFolder(saveIndices[selected]);
		Disable();
		Enable();
	}
	
	/// <summary>
	/// Opens the chosen level in the editor (MenuManager, once the editor is shown). A published
	/// level's code becomes the only open ID, so publishing it again replaces it on the server.
	/// </summary>
	public void StartLevel()
	{
		LevelData.ConvertStringToLevel(SaveLevel.LoadLevelFromFolder(saveIndices[selected]));
		OpenInEditor(saveIndices[selected], levelNames[selected], levelCodes[selected]);
	}
	
	/// <summary>
	/// Opens the template chosen in LevelTemplatePopup in the editor, as a new level in the first
	/// free save slot.
	/// </summary>
	public void StartTemplate()
	{
		LevelData.ConvertStringToLevel(LevelData.TemplateTextAssets[LevelData.CurrentTemplate].text);
		LevelData.CurrentTemplate = -1;
		
		int index = 0;
		while (saveIndices.Contains(index))
		{
			index++;
		}
		OpenInEditor(index, LevelEditorMenu.NAME_PLACEHOLDER, string.Empty);
	}
	
	private void OpenInEditor(int saveIndex, string levelName, string code)
	{
		HandleData.OpenIDs.Clear();
		if (code != string.Empty)
		{
			HandleData.AddID(code);
		}
		HandleData.SaveGame();
		
		LevelEditorMenu editor = LevelEditorManager.Instance.GetComponent<LevelEditorMenu>();
		editor.SaveIndex = saveIndex;
		editor.LevelName = levelName;
		LevelEditorManager.Instance.Init(true);
	}
	
	/// <summary>
	/// The chosen level is no longer on the server (taken off it, or not found there) and stays as
	/// a local level. The downloads it took with it are now counted as deleted downloads
	/// (Database.DeleteLevel), so they leave the current ones; -1 means none.
	/// </summary>
	public void UnPublishLevel(int deletedDownloads)
	{
		if (deletedDownloads > 0)
		{
			HandleData.CurrentDownloads -= deletedDownloads;
		}
		HandleData.SaveGame();
		
		SaveLevel.SavePublishedLevelInfoToFolder(saveIndices[selected], levelNames[selected], string.Empty);
		Disable();
		Enable();
	}
	
	public override void Enable()
	{
		InitAssets();
		enabled = true;
	}
	
	/// <summary>
	/// The thumbnails are made for this menu, so they go with it.
	/// </summary>
	public override void Disable()
	{
		if (manager.GetComponent<LevelTemplatePopup>() != null)
		{
			manager.GetComponent<LevelTemplatePopup>().RemoveLevelButtons();
		}
		for (levelIter = 0; levelIter < thumbs.Count; levelIter++)
		{
			if (thumbs[levelIter].Material.mainTexture != null)
			{
				DestroyImmediate(thumbs[levelIter].Material.mainTexture);
			}
		}
		DestroyAssets(userLevelsMenu);
		slots.Clear();
		thumbs.Clear();
		playButtons.Clear();
		removeButtons.Clear();
		levelStats.Clear();
		enabled = false;
	}
}
