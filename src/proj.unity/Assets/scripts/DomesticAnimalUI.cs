using UnityEngine;

/// <summary>
/// Start and Update are empty, so attaching this component does nothing yet.
/// </summary>
public class DomesticAnimalUI: MonoBehaviour {

#region Public

#endregion Public

#region Mono

	// Use this for initialization
	void Start() {
	}

	// Update is called once per frame
	void Update() {
	}

#endregion Mono

#region Private

#endregion Private

}
