/*
 * Turns key and pointer input into game actions each frame, but only while MenuManager leaves
 * input enabled and no popup is open. In play, a release shorter than INPUT_HOLD_TIME counts as a
 * tap: it rotates Rotator objects, moves unlinked UpDown objects and checks line collisions.
 * Holding past that time makes every unblocked ball attach to a free line and start drawing, and
 * the next release breaks those drawings. R resets the level in play or at game over.
 */
using UnityEngine;
using System;

/// <summary>
/// Input system.
/// Checks key and mouse inputs and does what they are supposed to do accordingly.
/// </summary>
public class InputSystem : MonoBehaviour
{
	private bool drawingLine;
	/// <summary>
	/// Measures how long Space or the mouse button is held; it is reset and started on press, and
	/// stopped on every release.
	/// </summary>
	private Timer inputTimer;
	private GameObject levelObject;
	/// <summary>
	/// objectIter and levelObject are scratch fields shared by every loop here, including
	/// IsBallDrawing, so none of these loops may call another.
	/// </summary>
	private int objectIter;
	private Vector3 lineStartPosition;
	
	private bool optionTouched;
	
	private bool inputEnabled = true;
	public bool InputEnabled { get { return inputEnabled; } set { inputEnabled = value; } }
	
	private void Awake()
	{
		drawingLine = false;
		
		// create input timer
		inputTimer = new Timer(GlobalData.INPUT_HOLD_TIME);
		// HardInitialize takes the TimerSystem on this same GameObject, so that component has to
		// be present.
		inputTimer.HardInitialize(gameObject.GetComponent<TimerSystem>());
		inputTimer.SetStart(false);
	}
	
	// main logic for input system
	private void Update()
	{
		// MenuManager turns input off for the whole of a screen transition.
		if (inputEnabled)
		{
			if (MenuManager.Instance.CurrentPopup == null)
			{
				if (GameManager.Instance.CurrentGameState == GameManager.GameState.GAMEOVER ||
					GameManager.Instance.CurrentGameState == GameManager.GameState.INGAME)
				{
					// reset level
					if (Input.GetKeyDown(KeyCode.R))
					{
						GameManager.Instance.LevelSystem.ResetLevel();
						// As the retry button does, the trophy's tap count goes back to zero.
						if (MenuManager.Instance.PreviousMenuName == "LevelSelectMenu" && MenuManager.Instance.CurrentMenuName == "InGameMenu")
						{
							((InGameMenu) (MenuManager.Instance.CurrentMenu)).UpdateClickCount(0);
						}
					}
				}
				
				if (GameManager.Instance.CurrentGameState == GameManager.GameState.INGAME)
				{
					// CHECK IF OPTION BUTTONS TOUCHED
					optionTouched = false;
					
					if (!GameManager.Instance.LevelSystem.EditorMode) // normally
					{
						// Outside the editor the current menu must be InGameMenu for this cast; a
						// touch on its option buttons suppresses the tap and hold handling below.
						optionTouched = ((InGameMenu) (MenuManager.Instance.CurrentMenu)).OptionTouched();
					}
					
					if (!optionTouched)
					{	
						// check for release of mouse button
						if (Input.GetKeyUp(KeyCode.Space) || Input.GetMouseButtonUp(0))
						{
							// The first release after a level loads only starts it and does not
							// count as a tap.
							if (!GameManager.Instance.LevelStarted)
							{
								GameManager.Instance.LevelStarted = true;
							}
							else
							{
								// click action
								if (!inputTimer.ExceedsLimit(false))
								{
									// rotate object
									LevelData.ClickCount++;
									
									// MenuManager records LevelSelectMenu as previous when an
									// in-game level is replayed, so the click display updates then
									// too.
									if (MenuManager.Instance.PreviousMenuName == "LevelSelectMenu" && MenuManager.Instance.CurrentMenuName == "InGameMenu")
									{
										((InGameMenu) (MenuManager.Instance.CurrentMenu)).UpdateClickCount(LevelData.ClickCount);
									}
									
									HandleData.TotalTaps++;
									
									// rotator objects
									objectIter = 0;
									while (objectIter < GameManager.Instance.LevelSystem.RotatorObjects.Count)
									{
										levelObject = GameManager.Instance.LevelSystem.RotatorObjects[objectIter];
										if (levelObject != null && levelObject.GetComponent<Rotator>())
										{
											levelObject.GetComponent<Rotator>().SignalRotate();
											
											// Stopping first makes each object's sound restart
											// from the beginning on rapid taps.
											if (AudioManager.Instance.SoundIsPlaying("ObjectRotate")) 
											{
												AudioManager.Instance.StopSound("ObjectRotate");
											}
											AudioManager.Instance.PlaySound("ObjectRotate");
										}
										objectIter++;
									}
									
									// up down objects
									objectIter = 0;
									while (objectIter < GameManager.Instance.LevelSystem.UpDownObjects.Count)
									{
										levelObject = GameManager.Instance.LevelSystem.UpDownObjects[objectIter];
										// Linked UpDown objects are skipped here.
										if (levelObject != null && levelObject.GetComponent<UpDown>() && !levelObject.GetComponent<UpDown>().Linked)
										{
											levelObject.GetComponent<UpDown>().SignalUpDown();
											
											if (AudioManager.Instance.SoundIsPlaying("ObjectUpDown")) 
											{
												AudioManager.Instance.StopSound("ObjectUpDown");
											}
											AudioManager.Instance.PlaySound("ObjectUpDown");
										}
										objectIter++;
									}
									
									GameManager.Instance.CheckLineCollisions();
								}
								
								inputTimer.Reset();
								inputTimer.SetStart(false);
								
								// A release while drawing breaks the line of every ball that is
								// still drawing.
								if (drawingLine)
								{	
									// break line drawing attempt
									objectIter = 0;
									while (objectIter < GameManager.Instance.ActiveBallObjects)
									{
										levelObject = GameManager.Instance.BallObjects[objectIter];
										if (levelObject != null && levelObject.GetComponent<Ball>())
										{
											if (levelObject.GetComponent<Ball>().DrawingLine)
											{
												levelObject.GetComponent<Ball>().CurrentLine.BreakDrawing();
											}
										}
										objectIter++;
									}
									
									AudioManager.Instance.StopSound("BallDrawLine");
									
									drawingLine = false;
								}
							}

						}
						
						// Covers balls that stop drawing on their own, so the sound does not
						// outlast the last drawing ball.
						if (AudioManager.Instance.SoundIsPlaying("BallDrawLine") && !IsBallDrawing())
						{
							AudioManager.Instance.StopSound("BallDrawLine");
						}
						
						if (GameManager.Instance.LevelStarted)
						{
							if (Input.GetKeyDown(KeyCode.Space) || Input.GetMouseButtonDown(0))
							{
								inputTimer.Reset();
								inputTimer.SetStart(true);
							}
							
							if (Input.GetKey(KeyCode.Space) || Input.GetMouseButton(0))
							{
								// drawingLine makes this fire once per hold: all lines reset,
								// then each unblocked ball leaves its line, takes a free one and
								// starts drawing.
								if (inputTimer.ExceedsLimit(false) && !drawingLine)
								{
									// start line drawing attempt
									GameManager.Instance.ResetAllLines(true);
									
									objectIter = 0;
									while (objectIter < GameManager.Instance.ActiveBallObjects)
									{
										levelObject = GameManager.Instance.BallObjects[objectIter];
										if (levelObject != null && levelObject.GetComponent<Ball>() &&
												!levelObject.GetComponent<Ball>().LineDrawingBlocked)
										{
											levelObject.GetComponent<Ball>().CurrentLine.DetachBall();
											GameManager.Instance.FindFreeLineAndAttach(levelObject);
											levelObject.GetComponent<Ball>().CurrentLine.StartDrawing();
										}
										objectIter++;
									}
									
									AudioManager.Instance.PlaySound("BallDrawLine");
									
									drawingLine = true;
								} 
							}
						}
					}
				}
			}
			
			// Game over clears drawing state even while a popup is open, as long as input is
			// enabled.
			if (GameManager.Instance.CurrentGameState == GameManager.GameState.GAMEOVER) 
			{
				drawingLine = false;
				
				if (AudioManager.Instance.SoundIsPlaying("BallDrawLine"))
				{
					AudioManager.Instance.StopSound("BallDrawLine");
				}
			}
		}
	}
	
	/// <summary>
	/// Scans only the first ActiveBallObjects entries of BallObjects and returns true at the first
	/// ball still drawing.
	/// </summary>
	private bool IsBallDrawing()
	{
		objectIter = 0;
		while (objectIter < GameManager.Instance.ActiveBallObjects)
		{
			levelObject = GameManager.Instance.BallObjects[objectIter];
			if (levelObject != null && levelObject.GetComponent<Ball>())
			{
				if (levelObject.GetComponent<Ball>().DrawingLine)
				{
					return true;
				}
			}
			objectIter++;
		}
		
		return false;
	}
}
