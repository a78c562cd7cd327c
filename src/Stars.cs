using UnityEngine;

/// <summary>
/// A row of rating stars, made by GUIItem.InitStars as children of a quad: star i is lit ("StarFull")
/// when i + 1 is at most the rounded rating, else unlit ("StarEmpty"). The row scales with the
/// quad, one tile per star at scale 1. Tapping a star (MouseTouch) rates that many stars.
/// </summary>
public class Stars : MonoBehaviour
{
	private GameObject[] stars;
	private Texture2D full;
	private Texture2D empty;
	private bool showEmpty;
	private int startRating;
	private float rating;
	
	/// <summary>
	/// Centres and half sizes of the stars in world units, taken by UpdateBounds.
	/// </summary>
	private Vector3[] centres;
	private Vector2 halfSize;
	
	public float Rating
	{
		get { return rating; }
		set
		{
			rating = value;
			UpdateStars();
		}
	}
	
	/// <summary>
	/// World z of the stars.
	/// </summary>
	public float Depth
	{
		set
		{
			for (int i = 0; i < stars.Length; i++)
			{
				stars[i].transform.position = new Vector3(stars[i].transform.position.x, stars[i].transform.position.y, value);
			}
		}
	}
	
	public void Init(GameObject prefab, Texture2D _full, Texture2D _empty, int _rating, bool _showEmpty)
	{
		full = _full;
		empty = _empty;
		showEmpty = _showEmpty;
		startRating = _rating;
		
		stars = new GameObject[GlobalData.NUM_STARS];
		for (int i = 0; i < stars.Length; i++)
		{
			stars[i] = (GameObject)Instantiate(prefab);
			stars[i].transform.parent = transform;
			stars[i].transform.localPosition = new Vector3((i - (stars.Length - 1) * 0.5f) * GlobalData.INGAME_TILE_SIZE.x, 0f, 0f);
			stars[i].transform.localScale = Vector3.one;
		}
		Rating = startRating;
	}
	
	private void UpdateStars()
	{
		int lit = Mathf.RoundToInt(rating);
		for (int i = 0; i < stars.Length; i++)
		{
			stars[i].name = i < lit ? "StarFull" : "StarEmpty";
			stars[i].renderer.material.mainTexture = i < lit ? full : empty;
			stars[i].renderer.enabled = i < lit || showEmpty;
		}
	}
	
	/// <summary>
	/// Takes the stars' current places as their hit areas; call it after moving the row.
	/// </summary>
	public void UpdateBounds()
	{
		centres = new Vector3[stars.Length];
		for (int i = 0; i < stars.Length; i++)
		{
			centres[i] = stars[i].transform.position;
		}
		Vector3 scale = stars[0].transform.lossyScale;
		halfSize = new Vector2(Mathf.Abs(scale.x) * GlobalData.INGAME_TILE_SIZE.x * 0.5f, Mathf.Abs(scale.y) * GlobalData.INGAME_TILE_SIZE.y * 0.5f);
	}
	
	/// <summary>
	/// A tap on star i sets the rating to i + 1.
	/// </summary>
	public void MouseTouch(Vector3 position)
	{
		if (!gameObject.activeInHierarchy)
		{
			return;
		}
		if (centres == null)
		{
			UpdateBounds();
		}
		for (int i = 0; i < centres.Length; i++)
		{
			if (Mathf.Abs(position.x - centres[i].x) <= halfSize.x && Mathf.Abs(position.y - centres[i].y) <= halfSize.y)
			{
				Rating = i + 1;
				return;
			}
		}
	}
	
	/// <summary>
	/// Back to the rating it was made with.
	/// </summary>
	public void Reset()
	{
		Rating = startRating;
	}
}
