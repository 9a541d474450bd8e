// Stand-in for NGUI's UIRect, UIWidget, UIBasicSprite, UISprite, UITexture and UILabel: widgets
// that keep what is set (colour, size, fill, sprite name, texture, text) and draw nothing. The
// values live in [SerializeField] fields, so Instantiate copies them.
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
	public abstract float alpha { get; set; }
}

/// <summary>A rectangle of width x height centred on its transform, with a colour.</summary>
public class UIWidget : UIRect
{
	[SerializeField] Color m_Color = Color.white;
	[SerializeField] int m_Width = 100;
	[SerializeField] int m_Height = 100;

	public Color color
	{
		get { return m_Color; }
		set { m_Color = value; }
	}

	public override float alpha
	{
		get { return m_Color.a; }
		set { m_Color.a = value; }
	}

	public int width
	{
		get { return m_Width; }
		set { m_Width = value; }
	}

	public int height
	{
		get { return m_Height; }
		set { m_Height = value; }
	}

	/// <summary>The size in the widget's own space.</summary>
	public Vector2 localSize
	{
		get { return new Vector2(m_Width, m_Height); }
	}
}

public class UIBasicSprite : UIWidget
{
	[SerializeField] float m_FillAmount = 1f;

	/// <summary>How much of the sprite is shown, 0 to 1.</summary>
	public float fillAmount
	{
		get { return m_FillAmount; }
		set { m_FillAmount = Mathf.Clamp01(value); }
	}
}

public class UISprite : UIBasicSprite
{
	[SerializeField] string m_SpriteName;

	public string spriteName
	{
		get { return m_SpriteName; }
		set { m_SpriteName = value; }
	}
}

public class UITexture : UIBasicSprite
{
	[SerializeField] Texture m_Texture;

	public Texture mainTexture
	{
		get { return m_Texture; }
		set { m_Texture = value; }
	}
}

public class UILabel : UIWidget
{
	[SerializeField] string m_Text = string.Empty;

	public string text
	{
		get { return m_Text; }
		set { m_Text = value; }
	}
}
