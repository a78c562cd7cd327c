using UnityEngine;

/// <summary>
/// The first screen: the studio logo on the background for a short while, then the main menu.
/// Like the other menus its assets are built on Enable and destroyed on Disable.
/// </summary>
public class SplashMenu : Menu
{
	/// <summary>
	/// Seconds the splash stays before the transition to the main menu starts.
	/// </summary>
	private const float SPLASH_TIME = 2f;
	
	private GameObject splashMenu;
	private GUIQuad logo;
	private float time;
	private bool leaving;
	
	public override void Init(MenuManager _manager)
	{
		manager = _manager;
		InitPrefabs();
	}
	
	public void InitAssets()
	{
		splashMenu = new GameObject();
		splashMenu.name = "splashMenu";
		splashMenu.transform.parent = manager.MenuHolder.transform;
		
		UpdateScreen();
		
		GUIQuads.Add(logo = ((GameObject)Instantiate(quadPrefab)).transform.GetComponent<GUIQuad>());
		logo.Init(splashMenu.transform, "Splash", (Texture2D)Resources.Load("Textures/Misc/splash"),
					SetPositionMiddle(0.5f, 0.5f, 16f, 8f, logo));
		
		InitBackground(splashMenu.transform, backgroundTex);
	}
	
	public override void Update()
	{
		time += Time.deltaTime;
		if (!leaving && time >= SPLASH_TIME && !manager.IsTransitioning)
		{
			leaving = true;
			ToMenu(manager.gameObject.GetComponent<MainMenu>());
		}
	}
	
	public override void Enable()
	{
		InitAssets();
		time = 0f;
		leaving = false;
		enabled = true;
	}
	
	public override void Disable()
	{
		DestroyAssets(splashMenu);
		enabled = false;
	}
}
