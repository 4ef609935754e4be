// Stands in for the iTween path editor plug-in: named paths of nodes that register themselves when enabled.
using System.Collections.Generic;
using UnityEngine;

public class iTweenPath : MonoBehaviour
{
	static Dictionary<string, iTweenPath> s_Paths = new Dictionary<string, iTweenPath>();

	public string pathName = "";
	public List<Vector3> nodes = new List<Vector3>();

	void OnEnable() { s_Paths[pathName.ToLower()] = this; }

	public static Vector3[] GetPath(string requestedName)
	{
		iTweenPath path;
		return s_Paths.TryGetValue(requestedName.ToLower(), out path) ? path.nodes.ToArray() : null;
	}
}
