/*
 * Fades a hierarchy as one unit. Initialize records every exSprite and exSpriteBorder under a root
 * with each one's starting alpha. SetAlpha multiplies those stored alphas by a factor, so 0.5
 * turns a sprite that began at 0.8 into 0.4. Initialize must run before SetAlpha.
 */
using UnityEngine;
using System;

public class AlphaSetter
{
	private exSprite[] sprites;
	private exSpriteBorder[] border;

	private float[] spritesBeginAlpha;
	private float[] borderBeginAlphas;

	public void Initialize(GameObject rootObject)
	{
		this.sprites = rootObject.GetComponentsInChildren<exSprite>();
		this.border = rootObject.GetComponentsInChildren<exSpriteBorder>();

		this.spritesBeginAlpha =
			Array.ConvertAll(this.sprites, new Converter<exSprite, float>(s => s.color.a));
		this.borderBeginAlphas = 
			Array.ConvertAll(this.border, new Converter<exSpriteBorder, float>(b => b.color.a));
	}

	public void SetAlpha(float a)
	{
		for (int i = 0; i < this.sprites.Length; i++)
		{
			exSprite sprite = this.sprites[i];
			// Components destroyed since Initialize compare equal to null and are skipped.
			if (sprite == null)
				continue;
			Color color = sprite.color;
			color.a = this.spritesBeginAlpha[i] * a;
			sprite.color = color;
		}

		for (int i = 0; i < this.border.Length; i++)
		{
			exSpriteBorder border = this.border[i];
			if (border == null)
				continue;
			Color color = border.color;
			color.a = this.borderBeginAlphas[i] * a;
			border.color = color;
		}
	}
}
