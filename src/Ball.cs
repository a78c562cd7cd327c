/*
 * Moves a ball in one of four grid directions and resolves its collisions with the level edges,
 * drawn lines and level objects. Each in-game frame, Update picks speed and visuals from the game
 * state, then runs line drawing, movement, line collision, edge collision and object collision in
 * that order. Most bounces go through Reverse, which sets justCollided; that flag skips edge and
 * object checks until collisionTimer runs past its limit. previousPosition is the revert point for
 * every bounce and is only refreshed while collidingWithWall is zero. The GameManager singleton
 * holds the shared ball and line lists and the level grid.
 */
using UnityEngine;
using System.Collections.Generic;

public class Ball : MonoBehaviour
{
	//Objects
	Entity entityComponent;
	/// <summary>
	/// Two trail children: the first emits while no line is being drawn and the second while one
	/// is.
	/// </summary>
	GameObject particleObject, particleObject2;
	Material localMaterial;

	//Variables
	Vector2 previousPosition;
	/// <summary>
	/// Half-extent of the ball used to widen every overlap test; read once from the Entity in
	/// Awake.
	/// </summary>
	float size;
	float speed;
	bool justCollided;
	/// <summary>
	/// Non-zero freezes previousPosition in HandleMovement; only HandleEntityCollision sets it back
	/// to zero.
	/// </summary>
	int collidingWithWall = 0;
	/// <summary>
	/// Rebuilt on each object check from the ball's grid row and column.
	/// </summary>
	List<GameObject> objectsInLineForCollision = new List<GameObject>();
	GameObject previousCollision;
	Entity tempEntity;
	UpDown tempUpDown;
	/// <summary>
	/// Ball created by a splitter this frame; added to the level's object list at the end of
	/// HandleEntityCollision.
	/// </summary>
	GameObject newBall;
	GameObject newParticle;

	//Accesors
	public GameObject PreviousCollision
	{
		set { previousCollision = value; }
	}

	/// <summary>
	/// HandleLineCollision reads currentLine.gameObject with no null check, so a ball needs a
	/// current line before it plays.
	/// </summary>
	public Line CurrentLine { get { return currentLine; } set { currentLine = value; } }
	public Line PreviousLine { get { return previousLine; } set { previousLine = value; } }

	/// <summary>
	/// True when the ball overlaps a raised triangle, rotator or teleport on the last object check.
	/// </summary>
	public bool LineDrawingBlocked { get { return lineDrawingBlocked; } }
	public bool DrawingLine { get { return drawingLine; } set { drawingLine = value; } }

	//Collisions
	GameObject lineObject;
	int lineIter;
	int objIter;
	GameObject levelObject;
	int xIter, yIter;
	Line currentLine, previousLine;
	bool lineDrawingBlocked;
	bool drawingLine;

	//Visuals
	bool materialIsGrey;

	/// <summary>
	/// Runs only while justCollided is set; once past its limit it clears the flag and stops.
	/// </summary>
	Timer collisionTimer; 

	/// <summary>
	/// Caches components and the material instance, stops the collision timer, then registers with
	/// GameManager: it attaches a free line and joins BallObjects, which OnDestroy leaves again.
	/// </summary>
	void Awake()
	{
		entityComponent = GetComponent<Entity>();
		particleObject = transform.FindChild("trail").gameObject;
		particleObject2 = transform.FindChild("trail2").gameObject;
		// renderer.material gives this ball its own material, so texture swaps below don't change
		// other balls.
		localMaterial = renderer.material;

		speed = GlobalData.BALL_DEFAULT_SPEED;
		size = entityComponent.CollisionSize;
		justCollided = false;
		collidingWithWall = 0;

		objectsInLineForCollision = new List<GameObject>();

		collisionTimer = new Timer(0.005f);
		collisionTimer.Initialize();
		collisionTimer.SetStart(false);

		//Line
		drawingLine = false;
		lineDrawingBlocked = false;
		materialIsGrey = false;

		GameManager.Instance.FindFreeLineAndAttach(this.gameObject);

		GameManager.Instance.BallObjects.Add(this.gameObject);
	}

	/// <summary>
	/// Outside INGAME, or before the level starts, the ball stands still with the editor texture;
	/// once started it moves and its collisions run.
	/// </summary>
	void Update()
	{
		//Handle menu cases. Let the game manager handle game states.
		if(GameManager.Instance.CurrentGameState != GameManager.GameState.INGAME)
		{
			//Make sure when we're done it doesn't move.
			speed = 0;

			StopParticleEmitter();       

			if(GameManager.Instance.CurrentGameState == GameManager.GameState.EDITOR)
			{
				// Material 16 and scale 4.2 form the editor look; rotation is 90 degrees per
				// direction step, so the sprite shows where the ball will head.
				if(renderer && localMaterial.mainTexture != LevelData.Materials[16].mainTexture)
				{
					localMaterial.mainTexture = LevelData.Materials[16].mainTexture;

					transform.localScale = new Vector3(4.2f, 4.2f, 1);
					transform.eulerAngles = new Vector3(0, 180, 90f * (int)entityComponent.CurrentDirection);
				}
			}
		}
		else
		{
			//ingame stuff
			if(GameManager.Instance.LevelStarted)
			{
                //Slow
                if (GameManager.Instance.Deaths > GlobalData.MAX_DEATHS_BEFORE_SLOWDOWN)
                {
                    speed = GlobalData.BALL_SLOW_SPEED;
                }
                else
                {
                    speed = GlobalData.BALL_DEFAULT_SPEED;
                }
				EnableParticleEmitter();
				
				// ResetMaterial only acts when materialIsGrey is true, so setting the flag first
				// forces the swap back to texture 14 and scale 0.6.
				if(renderer && localMaterial.mainTexture != LevelData.Materials[14].mainTexture)
				{
					materialIsGrey = true;
					ResetMaterial();
				}
				// Spins the sprite to a random angle each frame; this only affects looks, as
				// movement uses the Entity direction.
				transform.eulerAngles = new Vector3(0,180,Random.Range(0f,360f));
			}
			else
			{
				speed = 0f;
				DisableParticleEmitter();
				if(renderer && localMaterial.mainTexture != LevelData.Materials[16].mainTexture)
                {
                    localMaterial.mainTexture = LevelData.Materials[16].mainTexture;

					transform.localScale = new Vector3(4.2f, 4.2f, 1);
					transform.eulerAngles = new Vector3(0, 180, 90f * (int)entityComponent.CurrentDirection);
				}
			}

			// Line collision runs before the justCollided checks, so lines are tested even in
			// frames right after a bounce.
			HandleLineDrawing();
			
			//Handle Collisions
			HandleMovement();
			HandleLineCollision();
			// A bounce from line collision sets justCollided through Reverse, which skips the edge
			// check in the same frame.
			if(!justCollided)
			{
				HandleWallCollision();
			}
			if(!justCollided)
			{
				HandleEntityCollision();
			}

			//wait until we've finished collisions
			if(justCollided)
			{
				collisionTimer.SetStart(true);
				// Once the limit passes, edge and object checks resume and the ball's own line is
				// tested again.
				if(collisionTimer.ExceedsLimit(true))
				{
					justCollided = false;
					collisionTimer.SetStart(false);
				} 
			}
		}
	}

	/// <summary>
	/// Takes this ball out of BallObjects so ball counts stop including it.
	/// </summary>
	void OnDestroy()
	{
		collisionTimer.Remove();

		if(GameManager.Instance.BallObjects.Contains(this.gameObject))
		{
			GameManager.Instance.BallObjects.Remove (this.gameObject);
		}
	}

	/// <summary>
	/// While a line is drawn the texture goes to 15 once, tracked by materialIsGrey, and the second
	/// trail takes over; otherwise ResetMaterial restores texture 14 and the first trail emits.
	/// </summary>
	void HandleLineDrawing()
	{
		if(drawingLine)
		{
			if(!materialIsGrey)
			{
				if (renderer)
				{
					localMaterial.mainTexture = LevelData.Materials[15].mainTexture;
				}
				materialIsGrey = true;
			}

			if(particleObject.GetComponent<ParticleEmitter>())
			{
				particleObject.GetComponent<ParticleEmitter>().emit = false;
			}
			if(particleObject2.GetComponent<ParticleEmitter>())
			{
				particleObject2.GetComponent<ParticleEmitter>().emit = true;
			}
		}
		else
		{
			ResetMaterial();
			
			if(particleObject.GetComponent<ParticleEmitter>())
			{
				particleObject.GetComponent<ParticleEmitter>().emit = true;
			}
			if(particleObject2.GetComponent<ParticleEmitter>())
			{
				particleObject2.GetComponent<ParticleEmitter>().emit = false;
			}
		}
	}

	/// <summary>
	/// previousPosition is only updated while collidingWithWall is zero, so after a wall hit the
	/// next frame can still revert to the spot before that hit.
	/// </summary>
	void HandleMovement()
	{
		//store this before we move so we can revert
		if(collidingWithWall == 0)
		{
			previousPosition = transform.position;
		}

		Move(speed * Time.deltaTime);

		// Fixes depth at -3 after each move and drags both trails along to the new position.
		transform.position = new Vector3(transform.position.x, transform.position.y, -3f);
		particleObject.transform.position = transform.position;
		particleObject2.transform.position = transform.position;
	}

	/// <summary>
	/// Shifts the ball by distance along its current direction; a negative distance moves it
	/// backwards.
	/// </summary>
	void Move(float distance)
	{ 
		switch(entityComponent.CurrentDirection)
		{
		case Entity.Direction.NORTH:
			transform.position += new Vector3(0, distance, 0);
			break;
			
		case Entity.Direction.EAST:
			transform.position += new Vector3(distance, 0, 0);
			break;
			
		case Entity.Direction.SOUTH:
			transform.position += new Vector3(0, -distance, 0);
			break;
			
		case Entity.Direction.WEST:
			transform.position += new Vector3(-distance, 0, 0);
			break;
		} 
	}

	//Collisions
	void HandleWallCollision()
	{
		if(transform.position.x < -0.15f + size)
		{
			if(MovingTowards(new Vector2(-1f, transform.position.y)))
			{
				collidingWithWall++;
				Reverse();
				transform.position = previousPosition;
				// Clearing previousCollision lets the object that was last hit react again after
				// an edge bounce.
				previousCollision = null;
			}
		}
		if(transform.position.x > 5.15f - size)
		{ 
			if(MovingTowards(new Vector2(6f, transform.position.y)))
			{
				collidingWithWall++;
				Reverse();
				transform.position = previousPosition;
				previousCollision = null;
			}
		}
		
		if(transform.position.y < -3.95f + size)
		{ 
			if(MovingTowards(new Vector2(transform.position.x, -4f)))
			{
				collidingWithWall++;
				Reverse();
				transform.position = previousPosition;
				previousCollision = null;
			}
		}
		if(transform.position.y > 0.15f - size)
		{
			if(MovingTowards(new Vector2(transform.position.x, 1f)))
			{
				collidingWithWall++;
				Reverse();
				transform.position = previousPosition;
				previousCollision = null;
			}
		}
	}


	/// <summary>
	/// Tests every live line in GameManager.LineObjects against the line renderer's bounds widened
	/// by the ball size. A hit always makes the line fade, but the ball only bounces when it
	/// crosses the line.
	/// </summary>
	void HandleLineCollision()
	{
		for(lineIter = 0; lineIter < GameManager.Instance.LineObjects.Count; lineIter++)
		{
			lineObject = GameManager.Instance.LineObjects[lineIter];
			if (lineObject != null)
			{
				//don't bother reacting to dying lines
				if(lineObject.GetComponent<Line>().IsFading)
				{
					continue;
				}

				//skip our own line while it is being drawn or right after a collision
				if(lineObject == currentLine.gameObject && (drawingLine || justCollided))
				{
					continue;
				}
				
				Bounds lineBounds = lineObject.GetComponent<LineRenderer>().bounds;
				
				if(transform.position.x >= lineBounds.min.x - size && transform.position.x <= lineBounds.max.x + size)
				{
					if(transform.position.y >= lineBounds.min.y - size && transform.position.y <= lineBounds.max.y + size)
					{
						if(MovingTowards(lineBounds.center))
						{
							// A line facing EAST or WEST lies horizontally, so only a ball moving
							// NORTH or SOUTH crosses it; the else branch handles vertical lines
							// and horizontal travel.
							if(lineObject.GetComponent<Entity>().CurrentDirection == Entity.Direction.EAST || lineObject.GetComponent<Entity>().CurrentDirection == Entity.Direction.WEST)
							{
								if(entityComponent.CurrentDirection == Entity.Direction.NORTH || entityComponent.CurrentDirection == Entity.Direction.SOUTH)
								{
									Reverse();
									transform.position = previousPosition;
									previousCollision = null;
								}
							}

							else if(entityComponent.CurrentDirection == Entity.Direction.EAST || entityComponent.CurrentDirection == Entity.Direction.WEST)
							{
								Reverse();
								transform.position = previousPosition;
								previousCollision = null;
							}
							// Called for any hit where the ball heads toward the line's center,
							// including a parallel approach that causes no bounce.
							lineObject.GetComponent<Line>().KillDrawingAndFade();
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Collects non-null objects in the grid row and column holding the ball, then checks each
	/// active one: walls count toward collidingWithWall, raised blockers set lineDrawingBlocked,
	/// and anything not hit last runs EntityCollisionCheck.
	/// </summary>
	void HandleEntityCollision()
	{
		//Loop through array elements and fetch triangle components
		collidingWithWall = 0;

		lineDrawingBlocked = false;
		Vector2 arrayPosition = GetArrayPosition();

		GameObject cellObject = null;

		objectsInLineForCollision.Clear();

		// Reads grid cells as (row, column); the row comes from the y part of GetArrayPosition.
		for(xIter = 0; xIter < GlobalData.COLUMNS; xIter++)
		{
			cellObject = GameManager.Instance.LevelSystem.LevelGameObjects.GetObject((int)arrayPosition.y, xIter);
			if(cellObject != null)
			{
				objectsInLineForCollision.Add(cellObject);
			}
		}

		for(yIter = 0; yIter < GlobalData.ROWS; yIter++)
		{
			cellObject = GameManager.Instance.LevelSystem.LevelGameObjects.GetObject(yIter, (int)arrayPosition.x);
			if(cellObject != null)
			{
				objectsInLineForCollision.Add(cellObject);
			}
		}

		for(objIter = 0; objIter < objectsInLineForCollision.Count; objIter++)
		{
			levelObject = objectsInLineForCollision[objIter];
			if(levelObject != null && levelObject.activeInHierarchy)
			{
				tempEntity = levelObject.GetComponent<Entity>();
				tempUpDown = levelObject.GetComponent<UpDown>();

				if(tempEntity != null)
				{
					if(tempEntity.Type == Entity.EntityType.WALL)
					{
						if(CheckBoxCollision(levelObject, tempEntity.CollisionSize))
						{
							// Either the current position or previousPosition heading toward the
							// wall counts, so the hit still counts after a revert.
							if(MovingTowards(levelObject) 
							   || MovingTowards(previousPosition, levelObject.transform.position))
							{
								collidingWithWall++;
							}
						}
					}

					if(tempEntity.Type == Entity.EntityType.TRIANGLE || tempEntity.Type == Entity.EntityType.ROTATOR ||
					   tempEntity.Type == Entity.EntityType.TELEPORT1 || tempEntity.Type == Entity.EntityType.TELEPORT2 || 
					   tempEntity.Type == Entity.EntityType.TELEPORT3)
					{
						if(CheckBoxCollision(levelObject, tempEntity.CollisionSize))
						{
							// An object with UpDown only blocks line drawing while Up; an object
							// without one always blocks.
							if(tempUpDown)
							{
								if(tempUpDown.Up)
								{
									lineDrawingBlocked = true;
								}
							}
							else
							{
								lineDrawingBlocked = true;
							}
						}
					}

					// Skipping previousCollision stops the ball from reacting twice to an object
					// it just hit, turned on, or arrived at.
					if(levelObject != previousCollision)
					{
						if(tempUpDown)
						{
							if(tempUpDown.Up)
							{
								// A raised UpDown object that is not Cooled reacts only when the
								// ball heads toward it, and Cool is called first.
								if(tempUpDown.Cooled)
								{
									EntityCollisionCheck(levelObject, tempEntity);
								}
								else if(MovingTowards(levelObject))
								{
									tempUpDown.Cool();
									EntityCollisionCheck(levelObject, tempEntity);
								}
							}
						}
						else
						{
							EntityCollisionCheck(levelObject, tempEntity);
						}
					}
				}
				tempEntity = null;
				tempUpDown = null;
			}
			levelObject = null;
		}

		// Adds the ball split off this frame; its Awake already ran inside Instantiate and put it
		// in BallObjects.
		if(newBall != null)
		{
			GameManager.Instance.LevelSystem.LevelObjects.Add(newBall);
			newBall = null;
		}
	}

	/// <summary>
	/// Runs the effect of one object the ball touched. Most types first need CheckChannelCollision
	/// ahead of the ball, plus previousPosition heading toward the object, so the ball reacts only
	/// while entering.
	/// </summary>
	void EntityCollisionCheck(GameObject obj, Entity entity)
	{
		switch(entity.Type)
		{
			case Entity.EntityType.WALL:
			if(CheckChannelCollision(obj, entity.CollisionSize, false))
			{
				if(MovingTowards(previousPosition, obj.transform.position))
				{
					transform.position = previousPosition;
					Reverse();
					previousCollision = obj;
				}
			}
			break;

			//Triangle - Remember this is backwards.
			case Entity.EntityType.ROTATOR:
			case Entity.EntityType.TRIANGLE:
				if(CheckChannelCollision(obj, entity.CollisionSize, false))
				{
					if(drawingLine && MovingTowards(previousPosition, obj.transform.position))
					{
						currentLine.BreakDrawing();
					}
				}
				switch((int)entity.CurrentDirection - (int)entityComponent.CurrentDirection)
				{
					case -1: //reverse
					case 3:
					case 0:
					if(CheckChannelCollision(obj, entity.CollisionSize, false) && MovingTowards(previousPosition, obj.transform.position))
					{
						transform.position = previousPosition;
						Reverse();
						previousCollision = obj;
					}
					break;

					case -2: //left
					case 2:
					// Turns need the ball to pass the object's center (checkFromMiddle) and then
					// snap onto it, so the new heading starts from the middle of the cell.
					if(CheckChannelCollision(obj, entity.CollisionSize, true) && MovingTowards(previousPosition, obj.transform.position))
					{
						transform.position = obj.transform.position;
						TurnLeft();
						ResetMovementVars();
						previousCollision = obj;
					}
					break;

					case -3: //right
					case 1:
					if(CheckChannelCollision(obj, entity.CollisionSize, true) && MovingTowards(previousPosition, obj.transform.position))
					{
						transform.position = obj.transform.position;
						TurnRight();
						ResetMovementVars();
						previousCollision = obj;
					}
					break;
				}
				break;

			//Ring
			case Entity.EntityType.RING:
				// The ball snaps onto the ring's center and keeps its direction; previousCollision
				// is not set here.
				if(CheckChannelCollision(obj, entity.CollisionSize, false))
				{
					if(MovingTowards(previousPosition, obj.transform.position))
					{
						GameManager.Instance.ParticlePoolSystem.RequestParticle(ParticlePoolSystem.ParticleType.RING_COLLECT, obj.transform.position, obj.transform.eulerAngles);

						transform.position = obj.transform.position;
						GameManager.Instance.LevelSystem.DisableAtNextOpportunity(obj);
						AudioManager.Instance.PlayRandomSound(new string[]{"Ring1", "Ring2", "Ring3"});
					}
				}
				break;

			//Spike
			case Entity.EntityType.SPIKES:
				if(CheckBoxCollision(obj, entity.CollisionSize))
				{
					Death();
					previousCollision = obj;
				}
				break;

			//Breakable
			case Entity.EntityType.BREAKABLE_BLOCK:
				if(CheckChannelCollision(obj, entity.CollisionSize, false))
				{
					if(MovingTowards(previousPosition, obj.transform.position))
					{
						// The smudge child is moved under DynamicObjects before the block is taken
						// out, so it no longer belongs to the block.
						if(obj.transform.FindChild("smudge") != null)
						{
							obj.transform.FindChild("smudge").parent = GameManager.Instance.LevelSystem.DynamicObjects.transform;
						}

						GameManager.Instance.ParticlePoolSystem.RequestParticle(ParticlePoolSystem.ParticleType.BLOCK_EXPLOSION, obj.transform.position, obj.transform.eulerAngles);

						transform.position = previousPosition;
						Reverse();
						// Unlike a wall bounce, this clears previousCollision, because the block
						// itself is going away.
						previousCollision = null;
						GameManager.Instance.LevelSystem.DisableAtNextOpportunity(obj);
						
						AudioManager.Instance.PlaySound("BreakableBreak");
					}
				}
				break;

			//Splitter
			case Entity.EntityType.SPLITTER:
				if(CheckChannelCollision(obj, entity.CollisionSize, false))
				{
					if(MovingTowards(previousPosition, obj.transform.position))
					{
						// Only a difference of -1 or 3 splits the ball; every other relative
						// direction bounces off as from a wall.
						switch((int)entity.CurrentDirection - (int)entityComponent.CurrentDirection)
						{
							case -1:
							case 3:
								//Decide if we should reverse the existing ball over a ball splitter, then make a clone

								if(drawingLine)
								{
									currentLine.BreakDrawing();
								}
								else
								{
									currentLine.ResetLinePositions();
								}
								
								// At the MAX_ACTIVE_BALLS cap no clone is made and the ball
								// bounces back.
								if(GameManager.Instance.BallObjects.Count < GlobalData.MAX_ACTIVE_BALLS)
								{
									// The clone copies this ball's direction, starts at the
									// splitter, turns left and steps 0.15 away; this ball turns
									// right and steps the same way, so the two leave in opposite
									// directions.
									newBall = (GameObject)Instantiate(LevelData.LevelPrefabs[(int)Entity.EntityType.BALL]);
									newBall.GetComponent<Entity>().CurrentDirection = entityComponent.CurrentDirection;
									newBall.transform.position = obj.transform.position;
									newBall.GetComponent<Ball>().DisableParticleEmitter();
									newBall.GetComponent<Ball>().TurnLeft();
									newBall.GetComponent<Ball>().Move(0.15f);
									// Marking the splitter as the clone's last hit stops it from
									// splitting again on its first check.
									newBall.GetComponent<Ball>().PreviousCollision = obj;
									if(newBall.transform.parent == null)
									{
										newBall.transform.parent = GameManager.Instance.LevelSystem.DynamicObjects.transform;
									}
									// newBall is cleared here if the level already lists it, so
									// the add at the end of HandleEntityCollision happens only
									// once.
									if(GameManager.Instance.LevelSystem.LevelObjects.Contains(newBall))
									{
										newBall = null;
									}
									DisableParticleEmitter();
									transform.position = obj.transform.position;
									TurnRight();
									Move(0.15f);
									previousCollision = obj;

									AudioManager.Instance.PlaySound ("BallSplit");
								}	
								else
								{
									transform.position = previousPosition;
									Reverse();
									previousCollision = obj;
									AudioManager.Instance.PlaySound ("BallBounce");

								}
							break;
							
							default: //handle like a wall //Just use the normal wall
							transform.position = previousPosition;
							Reverse();
							previousCollision = obj;
								AudioManager.Instance.PlaySound ("BallBounce");

							break;
						}
					}
				}
				break;

			//Teleport
			case Entity.EntityType.TELEPORT1:
			case Entity.EntityType.TELEPORT2:	
			case Entity.EntityType.TELEPORT3:
				if(CheckChannelCollision(obj, entity.CollisionSize, false))
				{
					if(MovingTowards(previousPosition, obj.transform.position))
					{
						if(drawingLine)
						{
							currentLine.BreakDrawing();
						}

						DisableParticleEmitter();
						// Moves to the twin and steps 0.15 along the current direction; the twin
						// becomes previousCollision and the landing spot becomes previousPosition,
						// so a later revert does not pull the ball back through the teleport.
						transform.position = obj.GetComponent<Teleport>().Twin.transform.position;
						Move (0.15f);
						previousCollision = obj.GetComponent<Teleport>().Twin;
						previousPosition = transform.position;
						if(currentLine != null)
						{
							currentLine.ResetLinePositions();
						}	
						AudioManager.Instance.PlayRandomSound(new string[]{"Teleport1", "Teleport3", "Teleport4"});
					}
				}
			break;
			
			//Button
			case Entity.EntityType.BUTTON:
				// Buttons use a circle test along the path of this frame and fire only once, while
				// Used is false.
				if(CheckCircleCollision(obj, entity.CollisionSize))
				{
					//Check if we've already used it.
					if(!obj.GetComponent<Button>().Used)
					{
						obj.GetComponent<Button>().SignalPress();
						previousCollision = obj;
						AudioManager.Instance.PlaySound ("ObjectButton");
					}
				}
			break;
		}
	}

	//Checking if we ourselves were hit by the incoming object
	//ex if we are hit head on.
	bool CheckBoxCollision(GameObject obj, float objectSize)
	{
		if(transform.position.y >= obj.transform.position.y - (objectSize + size))
		{
			if(transform.position.y <= obj.transform.position.y + (objectSize + size))
			{
				if(transform.position.x >= obj.transform.position.x - (objectSize + size))
				{
					if(transform.position.x <= obj.transform.position.x + (objectSize + size))
					{
						return true;
					}
				}
			}
		}
		
		return false;
	}

	//Checking collisions on the same line the ball would be travelling on
	bool CheckChannelCollision(GameObject obj, float objectSize, bool checkFromMiddle)
	{
		switch(entityComponent.CurrentDirection)
		{
			case Entity.Direction.NORTH:
				return CheckNorthCollision(obj, objectSize, checkFromMiddle);
			
			case Entity.Direction.EAST:
				return CheckEastCollision(obj, objectSize, checkFromMiddle);
			
			case Entity.Direction.SOUTH:
				return CheckSouthCollision(obj, objectSize, checkFromMiddle);
			
			case Entity.Direction.WEST:
				return CheckWestCollision(obj, objectSize, checkFromMiddle);
			
			//Should not happen.
			default:
				return false;
		}
	}

	bool CheckNorthCollision(GameObject obj, float objectSize, bool checkFromMiddle)
	{
		// Only a lower bound on y is set; MovingTowards on previousPosition is what stops an
		// object already passed from matching.
		if(transform.position.y >= obj.transform.position.y + (checkFromMiddle? 0 : -(objectSize + size))) 
		{
			if(transform.position.x >= obj.transform.position.x - (objectSize + size))
			{
				if(transform.position.x <= obj.transform.position.x + (objectSize + size))
				{
					return true;
				}
			}
		}
		
		return false;
	}
	
	bool CheckSouthCollision(GameObject obj, float objectSize, bool checkFromMiddle)
	{
		if(transform.position.y <= obj.transform.position.y + (checkFromMiddle? 0 : (objectSize + size)))
		{
			if(transform.position.x >= obj.transform.position.x - (objectSize + size))
			{
				if(transform.position.x <= obj.transform.position.x + (objectSize + size))
				{
					return true;
				}
			}
		}
		
		return false;
	}
	
	bool CheckEastCollision(GameObject obj, float objectSize, bool checkFromMiddle)
	{
		if(transform.position.y >= obj.transform.position.y - (objectSize + size))
		{
			if(transform.position.y <= obj.transform.position.y + (objectSize + size))
			{
				if(transform.position.x >= obj.transform.position.x + (checkFromMiddle? 0 : -(objectSize + size)))
				{
					return true;
				}
			}
		}

		return false;
	}
	
	bool CheckWestCollision(GameObject obj, float objectSize, bool checkFromMiddle)
	{
		if(transform.position.y >= obj.transform.position.y - (objectSize + size))
		{
			if(transform.position.y <= obj.transform.position.y + (objectSize + size))
			{
				if(transform.position.x <= obj.transform.position.x + (checkFromMiddle? 0 : (objectSize + size)))
				{
					return true;
				}
			}
		}

		return false;
	}

	/// <summary>
	/// Checks previousPosition, the midpoint of the step and the current position against the
	/// radius, so a fast step that jumps across a small button still hits it.
	/// </summary>
	bool CheckCircleCollision(GameObject obj, float objectRadius)
	{
		if(Vector2.Distance(obj.transform.position, previousPosition) <= objectRadius)
		{
			return true;
		}

		if(Vector2.Distance(obj.transform.position , (previousPosition + (Vector2)transform.position)/2f) <= objectRadius)
		{
			return true;
		}
		
		if(Vector2.Distance(obj.transform.position, transform.position) <= objectRadius)
		{
			return true;
		}
		
		return false;
	}

	bool MovingTowards(GameObject obj)
	{
		return MovingTowards(obj.transform.position);
	}

	/// <summary>
	/// True when the target is level with or ahead of the ball on its axis of travel; the other
	/// axis is ignored.
	/// </summary>
	bool MovingTowards(Vector2 position)
	{
		switch(entityComponent.CurrentDirection)
		{
			case Entity.Direction.NORTH:
				if(transform.position.y <= position.y)
				{
					return true;
				}
				break;
				
			case Entity.Direction.SOUTH:
				if(transform.position.y >= position.y)
				{
					return true;
				}
				break;
				
			case Entity.Direction.EAST:
				if(transform.position.x <= position.x)
				{
					return true;
				}
				break;
				
			case Entity.Direction.WEST:
				if(transform.position.x >= position.x)
				{
					return true;
				}
				break;
		}
		
		return false;
	}

	/// <summary>
	/// Same test as above, but from a given point, mostly previousPosition, to ask whether the ball
	/// was still heading toward an object before this move.
	/// </summary>
	bool MovingTowards(Vector2 myPosition, Vector2 targetPosition)
	{
		switch(entityComponent.CurrentDirection)
		{
			case Entity.Direction.NORTH:
			if(myPosition.y <= targetPosition.y)
			{
				return true;
			}
			break;
			
			case Entity.Direction.SOUTH:
			if(myPosition.y >= targetPosition.y)
			{
				return true;
			}
			break;
			
			case Entity.Direction.EAST:
			if(myPosition.x <= targetPosition.x)
			{
				return true;
			}
			break;
			
			case Entity.Direction.WEST:
			if(myPosition.x >= targetPosition.x)
			{
				return true;
			}
			break;
		}
		
		return false;
	}

	/// <summary>
	/// Adding 2 and wrapping above 3 turns the direction half around, so 3 becomes 5 and then 1. It
	/// also calls ResetMovementVars, which sets justCollided.
	/// </summary>
	public void Reverse()
	{
		//increase by 2
		entityComponent.CurrentDirection += 2;

		//keep to four Directions by modulo
		if((int)entityComponent.CurrentDirection > 3)
		{
			entityComponent.CurrentDirection -= 4; 
		}
		
		ResetMovementVars();
		
		AudioManager.Instance.PlaySound ("BallBounce");
	}
	
	/// <summary>
	/// Steps the direction down by one and wraps below zero to WEST; unlike Reverse it doesn't set
	/// justCollided, so callers run ResetMovementVars themselves.
	/// </summary>
	public void TurnLeft()
	{
		//decrease by 1
		entityComponent.CurrentDirection -= 1;
		
		//keep to four Directions by moduling
		if((int)entityComponent.CurrentDirection < 0)
		{
			entityComponent.CurrentDirection = Entity.Direction.WEST;
		}
		
		AudioManager.Instance.PlaySound ("BallBounce");
	}

	/// <summary>
	/// Steps the direction up by one and wraps above 3 to NORTH.
	/// </summary>
	public void TurnRight()
	{
		//increase by 1
		entityComponent.CurrentDirection += 1;
		
		//keep to four Directions by moduling
		if((int)entityComponent.CurrentDirection > 3)
		{
			entityComponent.CurrentDirection = Entity.Direction.NORTH;
		}
		
		AudioManager.Instance.PlaySound ("BallBounce");
	}

	/// <summary>
	/// Ends any line in progress and moves the current line back to the ball, then sets
	/// justCollided to start the pause on edge and object checks.
	/// </summary>
	void ResetMovementVars()
	{
		if(drawingLine)
		{
			currentLine.BreakDrawing();
		}
		//Resets the line we are drawing to be in the right place anyway
		currentLine.ResetLinePositions();
		
		justCollided = true;
	}

	//Util
	//For PLAYING state
	public void Reset()
	{
		drawingLine = false;

		if(previousLine != null)
		{
			previousLine.StopFading();
			previousLine.KillDrawing();
		}
		if(currentLine != null)
		{
			currentLine.StopFading();
			currentLine.KillDrawing();
		}

		ResetMaterial();
		ClearParticles();
		DisableParticleEmitter();
		
		transform.renderer.enabled = true;
	}

	/// <summary>
	/// Hides the ball and plays effects. With more than one active ball it ends its line and hands
	/// its object to the level system to disable; with only one left the game moves to GAMEOVER.
	/// Every call adds one to Deaths.
	/// </summary>
	void Death()
	{
		GameManager.Instance.ParticlePoolSystem.RequestParticle(ParticlePoolSystem.ParticleType.PLAYER_DEATH, transform.position, transform.eulerAngles);

		transform.renderer.enabled = false;
		StopParticleEmitter();

		AudioManager.Instance.PlayRandomSound(new string[]{"BallDeath1", "BallDeath2"});

		if(GameManager.Instance.ActiveBallObjects > 1)
		{
			if(drawingLine)
			{
				currentLine.BreakDrawing();
			}
			else
			{
				currentLine.ResetLinePositions();
			}

			GameManager.Instance.LevelSystem.DisableAtNextOpportunity(this.gameObject);
		}
		else
		{
			GameManager.Instance.CurrentGameState = GameManager.GameState.GAMEOVER;
		}

		GameManager.Instance.Deaths++;
	}

	//Util
	//Set our material back to white.
	void ResetMaterial()
	{
		if(materialIsGrey)
		{
			if (renderer)
			{
				localMaterial.mainTexture = LevelData.Materials[14].mainTexture;

				transform.localScale = new Vector3(0.6f, 0.6f, 1);
			}
			materialIsGrey = false;
		}
	}

	/// <summary>
	/// Stops emission but leaves the emitters enabled, which DisableParticleEmitter also switches
	/// off.
	/// </summary>
	void StopParticleEmitter()
	{
		ParticleEmitter tempParticleEmitter = particleObject.GetComponent<ParticleEmitter>();
		if (tempParticleEmitter)
		{
			tempParticleEmitter.emit = false;
		}
		
		tempParticleEmitter = particleObject2.GetComponent<ParticleEmitter>();
		if(tempParticleEmitter)
		{
			tempParticleEmitter.emit = false;
		}
	}
	
	void DisableParticleEmitter()
	{
		ParticleEmitter tempParticleEmitter = particleObject.GetComponent<ParticleEmitter>();
		if (tempParticleEmitter)
		{
			tempParticleEmitter.emit = false;
			tempParticleEmitter.enabled = false;
		}
		
		tempParticleEmitter = particleObject2.GetComponent<ParticleEmitter>();
		if(tempParticleEmitter)
		{
			tempParticleEmitter.emit = false;
			tempParticleEmitter.enabled = false;
		}
	}

	void ClearParticles()
	{
		ParticleEmitter tempParticleEmitter = particleObject.GetComponent<ParticleEmitter>();
		if (tempParticleEmitter)
		{
			tempParticleEmitter.ClearParticles();
		}
		tempParticleEmitter = particleObject2.GetComponent<ParticleEmitter>();
		if(tempParticleEmitter)
		{
			tempParticleEmitter.ClearParticles();
		}
	}
	
	/// <summary>
	/// Turns both trails on together; HandleLineDrawing then chooses which one keeps emitting.
	/// </summary>
	void EnableParticleEmitter()
	{	
		ParticleEmitter tempParticleEmitter = particleObject.GetComponent<ParticleEmitter>();
		if (tempParticleEmitter)
		{
			tempParticleEmitter.emit = true;
			tempParticleEmitter.enabled = true;
		}
		
		tempParticleEmitter = particleObject2.GetComponent<ParticleEmitter>();
		if(tempParticleEmitter)
		{
			tempParticleEmitter.emit = true;
			tempParticleEmitter.enabled = true;
		}
	}

	/// <summary>
	/// Maps the world position to grid cell (column, row); y is negated because the level runs
	/// downward from y 0. For example, with WIDTH 5 and COLUMNS 10, x 2.3 gives 4.6, cut down to
	/// column 4.
	/// </summary>
	Vector2 GetArrayPosition()
	{
		return new Vector2((int)(transform.position.x / GlobalData.WIDTH * GlobalData.COLUMNS), 
		                   (int)(-(transform.position.y/GlobalData.HEIGHT) * GlobalData.ROWS));
	}
}
