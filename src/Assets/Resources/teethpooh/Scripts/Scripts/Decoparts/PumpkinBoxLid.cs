using UnityEngine;

public class PumpkinBoxLid : MonoBehaviour {

    void Start () {
    }
	
    // Update is called once per frame
    void Update () {
	}

    /// <summary>
    /// Both arguments are ignored, so calling this has no effect.
    /// </summary>
    public void TransformMove(Vector3 pos1, Vector3 pos2)
    {
    }


}
