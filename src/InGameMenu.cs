/*
 * Builds and runs the in-game overlay. Enable shows a banner when ads are on and calls InitAssets,
 * which makes a holder object with retry and pause buttons plus either a trophy with a taps-left
 * label (when coming from "LevelSelectMenu") or a bracketed server level code. Update reacts to
 * releases on the two buttons by resetting the level or opening the pause popup. UpdateClickCount
 * sets the trophy texture and label from a tap count. Disable clears the level, returns the state
 * to MENU and destroys the holder, so assets are rebuilt on every Enable.
 */
using UnityEngine;

public class InGameMenu : Menu {

    GUIQuad retry, pause;
    /// <summary>
    /// Index 0 is bronze, 1 silver, 2 gold; UpdateClickCount maps trophy values 1, 2, 3 onto these.
    /// </summary>
    Texture2D[] trophies = new Texture2D[3];
    GameObject inGameMenu;
    GUIQuad trophy;
    GUITextQuad tapCount;
    int count;

    /// <summary>
    /// Only stores the manager and prefabs; no visible objects exist until Enable calls InitAssets.
    /// </summary>
    public override void Init(MenuManager _manager) {
        manager = _manager;
        InitPrefabs();
    }

    public void InitAssets() {
        inGameMenu = new GameObject();
        inGameMenu.name = "inGameMenu";
        // Everything created below is parented under this holder, which Disable hands to
        // DestroyAssets.
        inGameMenu.transform.parent = manager.MenuHolder.transform;
        UpdateScreen();

        GUIQuads.Add(retry = ((GameObject)Instantiate(quadPrefab)).transform.GetComponent<GUIQuad>());
        GUIQuads.Add(pause = ((GameObject)Instantiate(quadPrefab)).transform.GetComponent<GUIQuad>());

        trophies[0] = (Texture2D)Resources.Load("Textures/Menu/score_cup_bronze");
        trophies[1] = (Texture2D)Resources.Load("Textures/Menu/score_cup_silver");
        trophies[2] = (Texture2D)Resources.Load("Textures/Menu/score_cup_gold");
        retry.Init(inGameMenu.transform, "retry", (Texture2D)Resources.Load("Textures/InGame/retry"), SetPositionTopRight(0.965f, 0.21f, 2.0f, 2.0f, retry));
        pause.Init(inGameMenu.transform, "pause", (Texture2D)Resources.Load("Textures/InGame/pause"), SetPositionTopRight(0.965f, 0.05f, 2.0f, 2.0f, pause));
        retry.AddChild(childQuadPrefab, (Texture2D)Resources.Load("Textures/LevelEditor/round_button"), 4.0f);
        pause.AddChild(childQuadPrefab, (Texture2D)Resources.Load("Textures/LevelEditor/round_button"), 4.0f);
        retry.SetBoundsScale(new Vector3(4.0f, 4.0f, 1));
        pause.SetBoundsScale(new Vector3(4.0f, 4.0f, 1));

        // Trophy and tapCount are assigned only in this branch, and UpdateClickCount uses both
        // without checks, so callers must test the same menu name first, as Update does.
        if (manager.PreviousMenuName == "LevelSelectMenu") {
            GUIQuads.Add(trophy = ((GameObject)Instantiate(quadPrefab)).transform.GetComponent<GUIQuad>());
            // Starts on gold; the UpdateClickCount(0) call below then picks the texture for zero
            // taps.
            trophy.Init(inGameMenu.transform, "trophy", trophies[2], SetPositionTopLeft(0.01f, 0.01f, 4.0f, 4.0f, trophy));

            AddText(trophy.transform.position + new Vector3(0.03f, -0.65f, 0), "TAPS_LEFT", string.Empty, GlobalData.Scale(56), GUIItem.NormalTextColor, inGameMenu.transform);
            // AddText appends, so the last entry is the label just created.
            tapCount = textQuads[textQuads.Count - 1];
            UpdateClickCount(0);
        } else { 
            // Only a server level gets a code label; otherwise the top-left stays empty.
            if (LevelData.CurrentServerLevel != null) {
                AddText(SetPositionTopLeft(0.0f, 0.035f, 1.0f, 1.0f, null), "LEVEL_CODE", "[" + LevelData.CurrentServerLevel.LevelID + "]", 44, GUIItem.NormalTextColor, inGameMenu.transform);
                UpdateText("LEVEL_CODE", TextAlignment.Left);
                UpdateText("LEVEL_CODE", TextAnchor.MiddleLeft);
            }
        }
    }

    public bool OptionTouched() {
        if (pause.MouseTouch(GetPositionFromMouse(Input.mousePosition, menuItemDepth)) || retry.MouseTouch(GetPositionFromMouse(Input.mousePosition, menuItemDepth))) {
            return true;
        }
        return false;
    }

    public override void Update() {
        retry.CheckPressed(GetPositionFromMouse(Input.mousePosition, menuItemDepth));
        pause.CheckPressed(GetPositionFromMouse(Input.mousePosition, menuItemDepth));

        // Acts on left-button release only while the popup timer isn't started and no popup is
        // current, so a release over an open popup doesn't trigger these buttons.
        if (Input.GetMouseButtonUp(0) && !GameManager.Instance.PopupTimer.GetStart() && MenuManager.Instance.CurrentPopup == null) {
            if (retry.MouseTouch(GetPositionFromMouse(Input.mousePosition, menuItemDepth))) {
                AudioManager.Instance.PlaySound("ButtonPress");
                GameManager.Instance.LevelSystem.ResetLevel();
                if (manager.PreviousMenuName == "LevelSelectMenu") {
                    UpdateClickCount(0);
                }
            }
            if (pause.MouseTouch(GetPositionFromMouse(Input.mousePosition, menuItemDepth))) {
                AudioManager.Instance.PlaySound("ButtonPress");
                // Once set, CurrentPopup is non-null, which keeps the check above from firing
                // these buttons on later frames.
                manager.CurrentPopup = manager.gameObject.GetComponent<PausePopup>();
                manager.CurrentPopup.Enable();
                GameManager.Instance.CurrentGameState = GameManager.GameState.PAUSE;
            }
        }
    }

    public void UpdateClickCount(int _count) {
        count = _count;

        // Values other than 1, 2 or 3 leave texture and label unchanged. For case 2 with a limit
        // of 10 at index 1 and a count of 7, the label reads "3"; case 3 subtracts from the limit
        // at index 0 instead, and case 1 hides the label.
        switch (TrophyData.GetTrophy(LevelData.CurrentLevel, count)) {
            case 1:
                trophy.SetTexture(trophies[0]);
                tapCount.Disable();
                break;
            case 2:
                trophy.SetTexture(trophies[1]);
                UpdateText("TAPS_LEFT", (TrophyData.GetTrophyLimit(LevelData.CurrentLevel, 1) - count).ToString());
                UpdateText("TAPS_LEFT", GUIItem.LETTER_B);
                tapCount.Enable();
                break;
            case 3:
                trophy.SetTexture(trophies[2]);
                UpdateText("TAPS_LEFT", (TrophyData.GetTrophyLimit(LevelData.CurrentLevel, 0) - count).ToString());
                UpdateText("TAPS_LEFT", GUIItem.LETTER_A);
                tapCount.Enable();
                break;
        }
    }

    public void DisableOptions() {
        base.Disable();
    }

    public void EnableOptions() {
        base.Enable();
    }

    /// <summary>
    /// With ads on, the holder moves down by CAMERA_LITE_OFFSET on y.
    /// </summary>
    public void ResetPosition() {
        if (GlobalData.AdsEnabled) {
            inGameMenu.transform.position = new Vector3(0.0f, -GlobalData.CAMERA_LITE_OFFSET);
        } else {
            inGameMenu.transform.position = Vector3.zero;
        }
    }

    public override void Enable() {
        if (GlobalData.AdsEnabled) {
            GameManager.Instance.AdvertSystem.ShowBanner();
        }
        InitAssets();
        enabled = true;
    }

    public override void Disable() {
        // The level is cleared before the state returns to MENU and the overlay is destroyed.
        GameManager.Instance.LevelSystem.ClearLevel();
        if (GlobalData.AdsEnabled) {
            GameManager.Instance.AdvertSystem.HideBanner();
        }
        GameManager.Instance.CurrentGameState = GameManager.GameState.MENU;
        DestroyAssets(inGameMenu);
        enabled = false;
    }
}
