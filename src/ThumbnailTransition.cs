using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The page change of the level select menu: the old page's thumbnails slide out to one side, the
/// new page's slide in from the other, and the menu's own UpdateLevelQuads then shows the new page
/// (its menu's currentPage is already the new page by then). menu.TransitionActive is true
/// meanwhile, so the menu ignores clicks.
/// </summary>
public class ThumbnailTransition : MonoBehaviour
{
	/// <summary>
	/// Seconds for each half and the distance slid, in world units.
	/// </summary>
	private const float HALF_TIME = 0.15f;
	private const float DISTANCE = 1.5f;
	
	private Menu menu;
	
	public void InitTransition(Menu _menu, int fromPage, int toPage, List<GUIQuad> quads, int numHorizontal, int numVertical)
	{
		StopAllCoroutines();
		menu = _menu;
		menu.TransitionActive = true;
		StartCoroutine(Transition(fromPage, toPage, quads, numHorizontal * numVertical));
	}
	
	private IEnumerator Transition(int fromPage, int toPage, List<GUIQuad> quads, int factor)
	{
		// Going to a later page moves everything left.
		Vector3 direction = new Vector3(toPage > fromPage ? -DISTANCE : DISTANCE, 0f, 0f);
		List<GUIQuad> from = Page(quads, fromPage, factor);
		List<GUIQuad> to = Page(quads, toPage, factor);
		
		yield return StartCoroutine(Slide(from, Vector3.zero, direction));
		for (int i = 0; i < from.Count; i++)
		{
			from[i].Disable();
		}
		
		for (int i = 0; i < to.Count; i++)
		{
			to[i].Enable();
		}
		yield return StartCoroutine(Slide(to, -direction, Vector3.zero));
		
		menu.UpdateLevelQuads();
		menu.TransitionActive = false;
	}
	
	private List<GUIQuad> Page(List<GUIQuad> quads, int page, int factor)
	{
		List<GUIQuad> result = new List<GUIQuad>();
		for (int i = page * factor; i < (page + 1) * factor && i < quads.Count; i++)
		{
			result.Add(quads[i]);
		}
		return result;
	}
	
	/// <summary>
	/// Moves the quads from their places plus start to their places plus end, then puts them back
	/// in their places (slid out quads are hidden by then, slid in ones end there).
	/// </summary>
	private IEnumerator Slide(List<GUIQuad> quads, Vector3 start, Vector3 end)
	{
		Vector3[] places = new Vector3[quads.Count];
		for (int i = 0; i < quads.Count; i++)
		{
			places[i] = quads[i].transform.position;
		}
		
		float time = 0f;
		while (time < HALF_TIME)
		{
			time += Time.deltaTime;
			Vector3 offset = Vector3.Lerp(start, end, Mathf.Clamp01(time / HALF_TIME));
			for (int i = 0; i < quads.Count; i++)
			{
				quads[i].transform.position = places[i] + offset;
			}
			yield return null;
		}
		
		for (int i = 0; i < quads.Count; i++)
		{
			quads[i].transform.position = places[i];
		}
	}
	
	/// <summary>
	/// The menu is rebuilt without this component, so it must not stay blocked.
	/// </summary>
	private void OnDestroy()
	{
		if (menu != null && menu.TransitionActive)
		{
			menu.TransitionActive = false;
		}
	}
}
