/*
 * Draws the Ferris wheel and places its gondolas. It also runs in the editor, because of
 * ExecuteInEditMode. Awake collects each gondola's FerrisGondola and scales its sprites.
 * Ferris.Update calls SetRotate every frame with the wheel angle. That call tilts and spins the
 * ring, moves each gondola around the circle, and writes each gondola's angle, which Ferris then
 * checks against its boarding, alighting and exit ranges.
 */
using UnityEngine;

[ExecuteInEditMode]
public class FerrisView : MonoBehaviour {
	[SerializeField] exAtlas ringSpriteAtlas;
	[SerializeField] string ringSpriteName;

	[SerializeField] float ringRadius = 5f;
	[SerializeField] int ringParition = 12;
	[SerializeField] GameObject ringMeshObject;
	
	[SerializeField] GameObject[] gondolas;
	FerrisGondola[] ferrisGondola;
	[SerializeField] Vector2 gondolaScale = new Vector2(0.033f, 0.033f);
    
	/// <summary>
	/// Base angle of each gondola on the ring. It must not be longer than gondolas, and each of
	/// those gondolas needs a FerrisGondola, since SetRotate writes both by the same index.
	/// </summary>
	[SerializeField] float[] gondolaPositionAngle;
	[SerializeField] Vector3 gondolaOffset;
	[SerializeField] float gondolaZ;

	Quaternion eyeRotate;
    Ferris ferris;

	public FerrisGondola[] GetGondolas() {
		return this.ferrisGondola;
	}
	/// <summary>
	/// 初期化
	/// </summary>
	void _Initialize()
	{
        ferris = GetComponent<Ferris>();
		this.ferrisGondola = new FerrisGondola[this.gondolas.Length];
		for (int i = 0; i < this.gondolas.Length; ++i) {
			this.ferrisGondola[i] = this.gondolas[i].GetComponent<FerrisGondola>();
			if (this.ferrisGondola[i] != null) {
				this.ferrisGondola [i].SetSpriteScale (this.gondolaScale);
			}
		}
		ringMeshObject.transform.localRotation = eyeRotate;
	}
	
	public void SetRotate(float angle)
	{
        bool isTurned = ferris.IsTurned();
        // The view tilt is 30 degrees about X, then 45 degrees about Y, with the sign chosen by
        // whether the wheel is turned.
        eyeRotate = Quaternion.Euler(30, 0, 0) * (isTurned ? Quaternion.Euler(0, 45, 0) : Quaternion.Euler(0, -45, 0));
        // When turned, the spin axis flips, so the wheel visibly turns the other way.
        Quaternion rotate = eyeRotate * Quaternion.AngleAxis(angle, isTurned ? new Vector3(0, 0, -1) : new Vector3(0, 0, 1));
		ringMeshObject.transform.localRotation = rotate;
        Vector3 position = ferris.RevisionTurn(gondolaOffset) + ringMeshObject.transform.localPosition;
		for (int i = 0; i < this.gondolaPositionAngle.Length; i++) {
			// Each gondola's logical angle is the wheel angle plus its base offset.
			this.ferrisGondola[i].Angle = angle + this.gondolaPositionAngle[i];
			float angle2 = this.gondolaPositionAngle [i] * Mathf.Deg2Rad;
			// The base angle is rotated together with the ring by rotate. A turned wheel negates
			// the radius on x to mirror it.
			float x = Mathf.Cos (angle2) * (isTurned ? -ringRadius : ringRadius);
			float y = Mathf.Sin (angle2) * ringRadius;
			Vector3 vec = rotate * new Vector3{ x = x, y = y } + position;
			// Z is forced to a fixed depth regardless of the ring rotation.
			vec.z = gondolaZ;
			gondolas [i].transform.localPosition = vec;
		}
	}

	void Awake()
	{
		_Initialize();
	}
}
