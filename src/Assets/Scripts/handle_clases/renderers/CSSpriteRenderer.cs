/*
 * Static helpers that set a SpriteRenderer's color; the alpha setters keep the red, green and blue
 * channels and replace only alpha, with 1 for opaque and 0 for transparent.
 */
using UnityEngine;

public static class CSSpriteRenderer
{
	public static void setColor(SpriteRenderer sr, Color color)
	{
		sr.color = color;
	}

	public static void setColor(SpriteRenderer sr, float r, float g, float b, float a)
	{
		sr.color = new Color(r, g, b, a);
	}

	public static void setAlpha(SpriteRenderer sr, float alpha)
	{
		Color c = sr.color;
		sr.color = new Color(c.r, c.g, c.b, alpha);
	}

	public static void setOpaque(SpriteRenderer sr)
	{
		setAlpha(sr, 1f);
	}

	public static void setTransparent(SpriteRenderer sr)
	{
		setAlpha(sr, 0f);
	}
}
