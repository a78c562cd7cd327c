using UnityEngine;

/// <summary>
/// A line a ball draws behind itself while the player holds. GameManager keeps a pool of them
/// (LineObjects, made from Prefabs/Level/Line); every ball is attached to one (Ball.CurrentLine).
/// A line is idle (parked off the board, free when no ball holds it), drawing (from where drawing
/// started to the ball), drawn (a straight wall other balls bounce off) or fading (after a hit;
/// balls ignore it). Its Entity direction is the way the ball went, so a line pointing EAST or WEST
/// is horizontal. Ball reads the bounds of its LineRenderer.
/// </summary>
public class Line : MonoBehaviour
{
	const float WIDTH = 0.06f;
	const float FADE_TIME = 0.5f;
	const float Z = -2f;
	/// <summary>
	/// Idle lines sit here, far from every ball.
	/// </summary>
	static readonly Vector3 PARK_POSITION = new Vector3(-100f, 100f, Z);
	
	LineRenderer lineRenderer;
	Entity entity;
	Ball ball;
	
	bool drawing;
	bool drawn;
	bool fading;
	float fadeTime;
	Vector3 startPosition;
	
	public bool IsFading { get { return fading; } }
	/// <summary>
	/// Idle and held by no ball, so FindFreeLineAndAttach may hand it out.
	/// </summary>
	public bool IsFree { get { return ball == null && !drawing && !drawn && !fading; } }
	
	void Awake()
	{
		lineRenderer = GetComponent<LineRenderer>();
		entity = GetComponent<Entity>();
		
		lineRenderer.useWorldSpace = true;
		lineRenderer.SetVertexCount(2);
		lineRenderer.SetWidth(WIDTH, WIDTH);
		Park();
	}
	
	void Update()
	{
		if(drawing)
		{
			// A ball that died or was taken away stops drawing.
			if(ball == null || !ball.gameObject.activeInHierarchy)
			{
				BreakDrawing();
			}
			else
			{
				lineRenderer.SetPosition(1, BallPosition());
			}
		}
		else if(fading)
		{
			fadeTime += Time.deltaTime;
			float alpha = 1f - fadeTime / FADE_TIME;
			lineRenderer.SetColors(new Color(1, 1, 1, alpha), new Color(1, 1, 1, alpha));
			if(fadeTime >= FADE_TIME)
			{
				StopFading();
			}
		}
	}
	
	public void AttachBall(Ball _ball)
	{
		ball = _ball;
	}
	
	public void DetachBall()
	{
		if(drawing)
		{
			BreakDrawing();
		}
		ball = null;
	}
	
	/// <summary>
	/// Starts a line at the attached ball, pointing the way it moves.
	/// </summary>
	public void StartDrawing()
	{
		if(ball == null)
		{
			return;
		}
		drawing = true;
		drawn = false;
		fading = false;
		ball.DrawingLine = true;
		entity.CurrentDirection = ball.GetComponent<Entity>().CurrentDirection;
		
		startPosition = BallPosition();
		lineRenderer.SetPosition(0, startPosition);
		lineRenderer.SetPosition(1, startPosition);
		lineRenderer.SetColors(Color.white, Color.white);
		lineRenderer.enabled = true;
	}
	
	/// <summary>
	/// Ends the drawing where the ball is: the line stays as a wall. A line of no length is
	/// dropped.
	/// </summary>
	public void BreakDrawing()
	{
		if(!drawing)
		{
			return;
		}
		drawing = false;
		if(ball != null)
		{
			ball.DrawingLine = false;
			lineRenderer.SetPosition(1, BallPosition());
			if(Vector2.Distance(startPosition, BallPosition()) > 0.01f)
			{
				drawn = true;
				return;
			}
		}
		Park();
	}
	
	/// <summary>
	/// A line being drawn starts again from the ball; other lines keep their place.
	/// </summary>
	public void ResetLinePositions()
	{
		if(drawing && ball != null)
		{
			startPosition = BallPosition();
			lineRenderer.SetPosition(0, startPosition);
			lineRenderer.SetPosition(1, startPosition);
		}
	}
	
	/// <summary>
	/// Takes the line away at once. The ball stays attached.
	/// </summary>
	public void KillDrawing()
	{
		if(drawing && ball != null)
		{
			ball.DrawingLine = false;
		}
		drawing = false;
		drawn = false;
		fading = false;
		Park();
	}
	
	/// <summary>
	/// The line was hit: it stops drawing and fades out, ignored by every ball.
	/// </summary>
	public void KillDrawingAndFade()
	{
		if(drawing && ball != null)
		{
			ball.DrawingLine = false;
		}
		drawing = false;
		drawn = false;
		fading = true;
		fadeTime = 0;
	}
	
	/// <summary>
	/// Ends a fade at once; the line is gone.
	/// </summary>
	public void StopFading()
	{
		if(fading)
		{
			fading = false;
			Park();
		}
	}
	
	/// <summary>
	/// True while the drawn or drawing line covers the point, widened by margin.
	/// </summary>
	public bool Covers(Vector3 position, float margin)
	{
		if(!drawing && !drawn)
		{
			return false;
		}
		Bounds bounds = lineRenderer.bounds;
		return position.x >= bounds.min.x - margin && position.x <= bounds.max.x + margin &&
			position.y >= bounds.min.y - margin && position.y <= bounds.max.y + margin;
	}
	
	Vector3 BallPosition()
	{
		return new Vector3(ball.transform.position.x, ball.transform.position.y, Z);
	}
	
	void Park()
	{
		lineRenderer.SetPosition(0, PARK_POSITION);
		lineRenderer.SetPosition(1, PARK_POSITION);
		lineRenderer.enabled = false;
	}
}
