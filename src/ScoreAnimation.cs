using UnityEngine;

/// <summary>
/// Counts a score text up from HandleData.PreviousScore to HandleData.Score. It sits on the text's
/// GameObject; while it counts, AnimationQuad shows the points still to come ("+3"). Once done,
/// PreviousScore catches up with Score, so the same points are not counted twice.
/// </summary>
public class ScoreAnimation : MonoBehaviour
{
	/// <summary>
	/// Seconds between counted points.
	/// </summary>
	private const float STEP_TIME = 0.08f;
	
	private GUITextQuad textQuad;
	private GUITextQuad animationQuad;
	private bool counting;
	private int shown;
	private float stepTime;
	
	public GUITextQuad TextQuad
	{
		set { textQuad = value; }
	}
	public GUITextQuad AnimationQuad
	{
		set { animationQuad = value; }
	}
	
	/// <summary>
	/// Starts counting from the previous score when the score has grown since.
	/// </summary>
	public void UpdateScore()
	{
		shown = HandleData.PreviousScore;
		textQuad.UpdateText(shown.ToString());
		stepTime = 0f;
		counting = HandleData.Score > shown;
		UpdateAnimationText();
	}
	
	/// <summary>
	/// Shows the final score at once.
	/// </summary>
	public void StopCounting()
	{
		counting = false;
		shown = HandleData.Score;
		HandleData.PreviousScore = shown;
		if (textQuad != null)
		{
			textQuad.UpdateText(shown.ToString());
		}
		UpdateAnimationText();
	}
	
	private void Update()
	{
		if (!counting)
		{
			return;
		}
		
		stepTime += Time.deltaTime;
		while (stepTime >= STEP_TIME && shown < HandleData.Score)
		{
			stepTime -= STEP_TIME;
			shown++;
		}
		textQuad.UpdateText(shown.ToString());
		
		if (shown >= HandleData.Score)
		{
			StopCounting();
		}
		else
		{
			UpdateAnimationText();
		}
	}
	
	private void UpdateAnimationText()
	{
		if (animationQuad != null)
		{
			animationQuad.UpdateText(counting ? "+" + (HandleData.Score - shown) : string.Empty);
		}
	}
}
