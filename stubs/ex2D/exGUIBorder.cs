// Stands in for the ex2D sprite plug-in: the nine-slice border asset of an exSpriteBorder.
public class exGUIBorder : UnityEngine.Object
{
}
