// Stands in for the ex2D sprite plug-in: a clipping rect holding the planes it clips.
using System.Collections.Generic;

public class exClipping : exPlane
{
	public List<exPlane> planes = new List<exPlane>();

	public void AddPlane(exPlane plane) { if (!planes.Contains(plane)) planes.Add(plane); }
}
