/*
 * Shows a gift screen, or a buy screen when GlobalData.isLiteVersion is set. Enable builds a
 * holder under the manager's menu holder with a back button, a background, a centered screen image
 * and a labeled button placed on that image. Disable destroys the holder. Init must run before
 * Enable, because InitAssets reads manager.
 */
using UnityEngine;

public class GiftMenu  : Menu {
	
	private GUIQuad giftScreen;
	private GUIQuad giftButton;
	private GameObject giftMenu;
	
	public override void Init(MenuManager _manager)
	{
		manager = _manager;
		InitPrefabs();
	}
	
	public void InitAssets()   
	{
		giftMenu = new GameObject();
		giftMenu.name = "giftMenu";
		giftMenu.transform.parent = manager.MenuHolder.transform;		
		
		UpdateScreen();
		
		InitBackButton(giftMenu.transform);

		InitBackground(giftMenu.transform, backgroundTex);
		GUIQuads.Add(giftScreen = ((GameObject) Instantiate(quadPrefab)).transform.GetComponent<GUIQuad>());
		giftScreen.Init(giftMenu.transform, "GIFT_SCREEN",
			GlobalData.isLiteVersion ? (Texture2D)Resources.Load("Textures/Menu/buyScreen"): (Texture2D)Resources.Load("Textures/Menu/giftScreen") ,
						 SetPositionMiddle(0.5f,
						 				   0.5f,
						 				   33.333333f,
						 				   25f,
						 				   giftScreen));
		
		// The button is parented to giftScreen, and its returned quad is kept because Update tests
		// it on every frame.
		giftButton = InitButton(giftScreen.transform, giftButton, quadPrefab, new Vector3(0f,-1.65f, 0f), popupItemDepth, 9, 2, 0.9f,0.9f, true, "GIFT_BUTTON");
	     AddText(giftButton.transform.position, "GIFT", GlobalData.isLiteVersion ? "Buy Ichi! ": "Gift Ichi!",  GlobalData.Scale(34), GUIItem.NormalTextColor, giftButton.transform);
		
	}
	
	public override void Update()
	{
		// Press state is checked on every frame, not only on release.
		giftButton.CheckPressed(GetPositionFromMouse(Input.mousePosition, popupItemDepth));
		if(Input.GetMouseButtonUp(0))
		{
			if (giftButton.MouseTouch(GetPositionFromMouse (Input.mousePosition, popupItemDepth)))
			{
                if(GlobalData.isLiteVersion)
                    Debug.Log("BUY ICHI!");
                else
                {
				Application.OpenURL("http://www.puzzle-shop.example");
				Debug.Log ("GIFT ICHI!");
                }
			}

			// This check is separate from the gift check, and it converts the mouse position at
			// menuItemDepth rather than popupItemDepth.
			if (back.MouseTouch(GetPositionFromMouse(Input.mousePosition, menuItemDepth)))
			{
				ToMenu(manager.GetComponent<SharedLevelsMenu>());
			}			
		}	
	}
	
	
	public override void Enable()
	{
		InitAssets();
		enabled = true;
	}
	
	public override void Disable()
	{
		DestroyAssets(giftMenu);
		enabled = false;
	}
	
	  
}
