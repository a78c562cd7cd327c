using UnityEngine;

public class LevelCompletePopup : Menu {
	private GUIQuad next;
	private GUIQuad quit;
	private GUIQuad image;
	private GUIQuad retry;
	private GUIQuad background;
	
	private GUIQuad cup;
	
	private GameObject dash;
	
	private GameObject levelCompletePopup;
	
	private int horizontal = 10;
	private int vertical = 2;
	private int horizontalBG = 24;
	private int verticalBG = 18;
	
	private Texture2D[] trophies = new Texture2D[3];
	
	public override void Init(MenuManager _manager){
		manager = _manager;
		
		levelCompletePopup = new GameObject();
		levelCompletePopup.name = "levelCompletePopup";
		levelCompletePopup.transform.parent = manager.PopupHolder.transform;

		InitPrefabs();
		UpdateScreen();
		
		InitScoreButton(levelCompletePopup.transform);
		
		GUIQuads[GUIQuads.Count-1].Depth = popupItemDepth;
		
		next = InitButton(levelCompletePopup.transform, next,
			quadPrefab, 
			new Vector3(1.22f,-0.65f,0),
			popupItemDepth, horizontal, vertical, 1, 1,
			true, "NEXT");
		AddText(next.transform.position, "NEXT", "Next level",
			GlobalData.Scale(34), GUIItem.NormalTextColor, next.transform);
		
		retry = InitButton(levelCompletePopup.transform, retry,
			quadPrefab, 
			new Vector3(-1.22f,-0.65f,0),
			popupItemDepth, horizontal, vertical, 1, 1,
			true, "RETRY");
		AddText(retry.transform.position, "RETRY", "Replay",
			GlobalData.Scale(34), GUIItem.NormalTextColor, retry.transform);

		quit = InitButton(levelCompletePopup.transform, quit,
			quadPrefab, 
			new Vector3(0,-1.5f,0),
			popupItemDepth, horizontal, vertical, 1, 1,
			true, "QUIT");
		AddText(quit.transform.position, "QUIT", "Select level",
			GlobalData.Scale(34), GUIItem.NormalTextColor, quit.transform);
		
		InitPopupBackground(levelCompletePopup.transform, horizontalBG, verticalBG, popupBackgroundDepth);
		
		horiImageSides = vertImageSides = 7;
		GUIQuads.Add(image = ((GameObject)(Instantiate(quadPrefab))).transform.GetComponent<GUIQuad>());
		image.Init(levelCompletePopup.transform, "image",
			SetPositionMiddle(0.5f, 0.5f, 6f, 4.6f, image));
		
		InitImageRectangle(image, popup.transform.position-new Vector3(1.525f,-0.925f,0),
			horiImageSides, vertImageSides, image.transform.localScale.x, image.transform.localScale.y);
		image.Depth = popupItemDepth;
		
		GUIQuads.Add(background = GUIItem.AddBackgroundSquare(levelCompletePopup,0));
		SetPositionMiddle(0.5f, 0.5f, 100, 100, background);
		background.Depth = backgroundDepth;

		popup.AddChild(childQuadPrefab, (Texture2D)Resources.Load("Textures/Menu/shine"), 18, new Vector3(-0.9f,0.9f,0.5f)).renderer.material.SetColor("_TintColor", new Color(0.5f,0.5f,0.5f,0.375f));
		
		trophies[0] = (Texture2D)Resources.Load("Textures/Menu/score_cup_bronze");
		trophies[1] = (Texture2D)Resources.Load("Textures/Menu/score_cup_silver");
		trophies[2] = (Texture2D)Resources.Load("Textures/Menu/score_cup_gold");
		
		cup = popup.AddQuadChild(quadPrefab, trophies[0], 5, new Vector3(-0.9f,0.9f,0.75f));
		
		AddText(popup.transform.position+new Vector3(0.9f,1.6f,-1), "CLEARED", "Level cleared!",
			GlobalData.Scale(34), GUIItem.NormalTextColor, popup.transform);

		AddText(popup.transform.position+new Vector3(0.9f,0.2f,-1), "TAPS", "You did it in X taps!",
			GlobalData.Scale(30), GUIItem.NormalTextColor, popup.transform);

		dash = (GameObject)Instantiate(Resources.Load("Prefabs/GUI/DashLine"));
		dash.transform.position = popup.transform.position-new Vector3(0,0.1f,0.5f);
		dash.transform.parent = levelCompletePopup.transform;
	}

	public override void Update(){
		next.CheckPressed(GetPositionFromMouse(Input.mousePosition, popupItemDepth));
		retry.CheckPressed(GetPositionFromMouse(Input.mousePosition, popupItemDepth));
		quit.CheckPressed(GetPositionFromMouse(Input.mousePosition, popupItemDepth));
		
		if(Input.GetMouseButtonUp(0)){
			if(next.MouseTouch(GetPositionFromMouse(Input.mousePosition, popupItemDepth))){
				
				if(GlobalData.AdsEnabled){
#if (UNITY_IPHONE || UNITY_ANDROID)
					GameManager.Instance.AdvertSystem.ShowInterstitial();
					GameManager.Instance.AdvertSystem.HideBanner();
					GlobalData.LevelsPlayedSinceLastAd = 0;
#endif
				}

				if(LevelData.CurrentLevel == LevelData.TextAssets.Length-1){
					currentPage = numPages;
					ToMenu(manager.GetComponent<LevelSelectMenu>());
				} else if(LevelData.CurrentLevel+1 < LevelData.TextAssets.Length){
					LevelData.CurrentLevel++;
					LevelData.ConvertTextAssetToLevel(LevelData.TextAssets[LevelData.CurrentLevel]);
					ToMenu(manager.GetComponent<InGameMenu>());
				}
				ScoreText.TextQuad.GetComponent<ScoreAnimation>().StopCounting();
			}
			if(retry.MouseTouch(GetPositionFromMouse(Input.mousePosition, popupItemDepth))){
				manager.CurrentPopup = null;
				GameManager.Instance.LevelSystem.ResetLevel();
				ScoreText.TextQuad.GetComponent<ScoreAnimation>().StopCounting();
			}
			if(quit.MouseTouch(GetPositionFromMouse(Input.mousePosition, popupItemDepth))){
				ToMenu(manager.GetComponent<LevelSelectMenu>());
				ScoreText.TextQuad.GetComponent<ScoreAnimation>().StopCounting();
			}
		}
	}
	
	public override void Enable(){
		if(manager.CurrentMenuName == "InGameMenu"){
			((InGameMenu)manager.CurrentMenu).DisableOptions();
		}
		
		cup.SetTexture(trophies[TrophyData.GetTrophy(LevelData.CurrentLevel, LevelData.ClickCount)-1]);
		
		image.SetTexture(LevelData.TempThumb);
		
		HandleData.SetLevelPlayed(LevelData.CurrentLevel, TrophyData.GetTrophy(LevelData.CurrentLevel, LevelData.ClickCount));
		
		UpdateText("TAPS", "You did it in "+LevelData.ClickCount+" taps!");
		
		Playtomic.Log.LevelRangedMetric("Finished level", LevelData.CurrentLevel, LevelData.ClickCount);
		Playtomic.Log.ForceSend();
		
		Achievements.CheckAchievements();
		Achievements.UpdateScore();
		
		GlobalData.LevelsPlayedSinceLastAd++;
		
		dash.SetActive(true);
		
		if(GlobalData.AdsEnabled){
			GameManager.Instance.AdvertSystem.HideBanner();
		}
		base.Enable();
	}
	
	public override void Disable(){
		if(manager.CurrentMenuName == "InGameMenu"){
			((InGameMenu)manager.CurrentMenu).EnableOptions();
		}
		
		dash.SetActive(false);
		
		base.Disable();
	}
}
