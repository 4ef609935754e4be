/*
 * Empty MonoBehaviour; its Start and Update methods do nothing.
 */
using UnityEngine;

public class CatHouse : MonoBehaviour {

	void Start () {
	}
	
	void Update () {
	
	}
}
