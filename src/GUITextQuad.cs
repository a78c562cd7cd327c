using UnityEngine;

/// <summary>
/// A text on screen: a GameObject made from the text prefab (a TextMesh), named after its id.
/// Menus keep these in their textQuads list and find them again by ID.
/// </summary>
public class GUITextQuad
{
	private string id;
	private GameObject textQuad;
	private TextMesh textComponent;
	
	public string ID
	{
		get { return id; }
	}
	public GameObject TextQuad
	{
		get { return textQuad; }
	}
	public TextMesh TextComponent
	{
		get { return textComponent; }
	}
	public Color Color
	{
		set { textComponent.color = value; }
	}
	
	/// <summary>
	/// The text is centred on position; size is the font size.
	/// </summary>
	public GUITextQuad(string _id, string text, Vector3 position, int size, GameObject prefab, Color color)
	{
		id = _id;
		textQuad = (GameObject)Object.Instantiate(prefab);
		textQuad.name = id;
		textQuad.transform.position = position;
		
		textComponent = textQuad.GetComponent<TextMesh>();
		textComponent.text = text;
		textComponent.fontSize = size;
		textComponent.color = color;
	}
	
	public void Enable()
	{
		textQuad.SetActive(true);
	}
	
	public void Disable()
	{
		textQuad.SetActive(false);
	}
	
	public float GetAlpha()
	{
		return textComponent.color.a;
	}
	
	/// <summary>
	/// Clamped to 0..1, so stepping by 0.1 ends exactly on 0 or 1.
	/// </summary>
	public void SetAlpha(float alpha)
	{
		Color color = textComponent.color;
		color.a = Mathf.Clamp01(alpha);
		textComponent.color = color;
	}
	
	public void SetRotation(Vector3 eulerAngles)
	{
		textQuad.transform.eulerAngles = eulerAngles;
	}
	
	public void UpdateText(string text)
	{
		textComponent.text = text;
	}
	
	public void UpdateText(Vector3 position)
	{
		textQuad.transform.position = position;
	}
	
	public void UpdateText(string text, Vector3 position)
	{
		UpdateText(text);
		UpdateText(position);
	}
}
