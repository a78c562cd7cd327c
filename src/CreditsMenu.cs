/*
 * Shows a credits screen as one menu. Enable builds a fresh holder object under the manager's menu
 * holder, with a back button, a centered credits image and a tiled background. Disable destroys
 * that holder, so these assets exist only while the menu is enabled. Init must run first, because
 * InitAssets reads manager.
 */
using UnityEngine;

public class CreditsMenu  : Menu
{
	private GUIQuad credits;
	
	private GameObject creditsMenu;
	
	public override void Init(MenuManager _manager)
	{
		manager = _manager;
		InitPrefabs();
	}
	
	public void InitAssets()   
	{
		creditsMenu = new GameObject();
		creditsMenu.name = "creditsMenu";
		creditsMenu.transform.parent = manager.MenuHolder.transform;
		
	    UpdateScreen();
		
		InitCreditsBackButton(creditsMenu.transform);
		
		GUIQuads.Add(credits = ((GameObject) Instantiate(quadPrefab)).transform.GetComponent<GUIQuad>());
		// Scale is set before Init because SetPositionMiddle takes its x and y as the size.
		credits.transform.localScale = new Vector3(33.333333f, 25f, 1f);
		credits.Init(creditsMenu.transform, "Credits",
					 (Texture2D)Resources.Load("Textures/Menu/menuCredits"),
					 SetPositionMiddle(0.5f,
					 				   0.5f,
					 				   credits.transform.localScale.x,
					 				   credits.transform.localScale.y,
					 				   credits));
		
		InitBackground(creditsMenu.transform, (Texture2D)Resources.Load("Textures/Menu/background_tile"));
		// One texture tile spans four units, so a background scaled 40 by 30 repeats the texture
		// 10 by 7.5 times.
		bg.Material.mainTextureScale = new Vector2(bg.transform.localScale.x/4f , bg.transform.localScale.y/4f);
	}
	
	public override void Update()
	{
		// A release over the back button returns to the main menu.
		if(Input.GetMouseButtonUp(0))
		{
			BackToMainMenu();
		}
		
		BackToAndroid();		
	}
	
	public override void Enable()
	{
		InitAssets();
		enabled = true;
	}
	
	public override void Disable()
	{
		DestroyAssets(creditsMenu);
		enabled = false;
	}
	
	  
	
}
