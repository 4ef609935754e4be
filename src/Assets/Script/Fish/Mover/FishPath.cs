/*
 * Turns the local offsets in Points into world positions by adding the transform's position. It
 * caches the array and rebuilds it only when that position has changed since the last GetPath.
 */
using UnityEngine;

public class FishPath : MonoBehaviour {
	[SerializeField]
	public Vector3[] Points = new Vector3[0];
	private Vector3[] path;
	private Vector3 beforePosition = Vector3.zero;

	public Vector3[] GetPath(){
		_ResetPosition();
		return path;
	}

	private void _ResetPosition(){
		Vector3 currentPosition = transform.position;
		if(path == null){
			path = new Vector3[Points.Length];
		}else if(beforePosition == currentPosition){
			return;
		}
		beforePosition = currentPosition;
		for(int i = 0; i < Points.Length; i++){
			path[i] = currentPosition + Points[i];
		}
	}
}
