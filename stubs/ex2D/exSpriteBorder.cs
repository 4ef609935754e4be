// Stands in for the ex2D sprite plug-in: a nine-sliced sprite drawn from a GUI border of an atlas.
public class exSpriteBorder : exSpriteBase
{
	public exGUIBorder guiBorder;
	public exAtlas atlas;

	public void SetBorder(exGUIBorder guiBorder, exAtlas atlas)
	{
		this.guiBorder = guiBorder;
		this.atlas = atlas;
	}
}
