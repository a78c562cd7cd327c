/*
 * Shows a modal "waiting" popup with a spinning load icon, used while an in-app purchase or a
 * server request is pending. Update closes the popup once the purchase system is no longer
 * waiting, unless DeleteLevel or PublishLevel has set waitingForServer. Because Enable clears that
 * flag, callers must enable the popup first and then call DeleteLevel or PublishLevel.
 */
using UnityEngine;

public class WaitingPopup : Menu
{
	// Data
	private GUIQuad background;

	// Loading screen
	private GameObject waitingPopup;

	private int horizontalBG = 23;
	private int verticalBG = 9;

	private GUIQuad loadIcon;

	private Vector3 loadRotation = new Vector3(0, 0, 30f);
	/// <summary>
	/// The icon turns 30 degrees each time this 0.08-second timer reports its limit, so one full
	/// turn takes 12 steps.
	/// </summary>
	private Timer rotationTimer = new Timer(0.08f);

	private bool waitingForServer;

	public override void Init (MenuManager _manager)
	{
		manager = _manager;

		waitingPopup = new GameObject();
		waitingPopup.name = "waitingPopup";
		waitingPopup.transform.parent = manager.PopupHolder.transform;

		InitPrefabs();
		UpdateScreen();

		InitPopupBackground(waitingPopup.transform, horizontalBG, verticalBG, errorPopupBackgroundDepth);

		GUIQuads.Add(background = GUIItem.AddBackgroundSquare(waitingPopup, 0));
		SetPositionMiddle(0.5f, 0.5f, 100f, 100f, background);
		background.Depth = backgroundDepth;

		
		AddText(popup.transform.position + new Vector3(0, 0.3f, 0), "WAITING", "Waiting", GlobalData.Scale(34), GUIItem.NormalTextColor, popup.transform);

		GUIQuads.Add(loadIcon = ((GameObject)Instantiate(quadPrefab)).transform.GetComponent<GUIQuad>());
		loadIcon.transform.localScale = new Vector3(4.5f, 4.5f, 1f);
		loadIcon.Init(popup.transform, "loadIcon", (Texture2D)Resources.Load("Textures/Menu/loadicon1"), new Vector3(0f, -0.45f, 0f));
		loadIcon.Depth = errorPopupItemDepth;

		rotationTimer.Initialize();
		rotationTimer.SetStart(false);
	}

	public void DeleteLevel()
	{
		waitingForServer = true;
		UpdateText("WAITING", "Removing level from server...");
	}

	public void PublishLevel()
	{
		// As with DeleteLevel, the popup stays open after the store stops waiting.
		waitingForServer = true;
		UpdateText("WAITING", "Uploading level to the server...");
	}

	public override void Update ()
	{
		// While the purchase system is waiting, the icon keeps spinning whatever the server flag
		// says.
		if(!GameManager.Instance.InAppPurchaseSystem.Waiting)
		{	
			if(!waitingForServer)
			{
				rotationTimer.SetStart(false);
				// Clearing the current popup is the only way the shown code closes this popup.
				manager.CurrentPopup = null;
			}
			else
			{
				if(rotationTimer.ExceedsLimit(true))
				{
					loadIcon.transform.Rotate(loadRotation);
				}
			}
		}
		else
		{
			if(rotationTimer.ExceedsLimit(true))
			{
				loadIcon.transform.Rotate(loadRotation);
			}
		}
	}

	public override void Enable ()
	{
		UpdateScreen();

		popup.SetPosition(SetPositionMiddle(0.5f, 0.5f, 1f, 1f, popup));
		popup.Depth = errorPopupBackgroundDepth;
		
		UpdateText("WAITING", popup.transform.position + new Vector3(0, 0.3f, 0));
		
		rotationTimer.Reset();
		rotationTimer.SetStart(true);
		
		UpdateText("WAITING", "Waiting for *mumble* Store\nPlease be patient...");

		// Resets the server flag so a plain purchase wait closes as soon as the store finishes.
		waitingForServer = false;

		base.Enable();
	}
}
