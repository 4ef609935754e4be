/*
 * Turns the object about z to face the way it moved since the last update, measured against
 * baseDirection, and can cap the turn per second. SetLookDirection snaps the rotation and resets
 * the stored position, and Update then compares positions each frame and eases toward the movement
 * direction.
 */
using UnityEngine;

public class LookToFront : UnityEngine.MonoBehaviour {

	[UnityEngine.SerializeField]
	//移動方向判定のベクトル
	UnityEngine.Vector2 baseDirection;
	[UnityEngine.SerializeField]
	private FishShadow shadow = null; //影の角度も変更する場合に代入

	//前回の座標
	private UnityEngine.Vector3 beforePosition = Vector3.zero;

	//フレームごとに回転した角度
	public float AngleGap;
	[UnityEngine.SerializeField]
	private float param;
	[UnityEngine.SerializeField]
	public bool limitRotate = true; //回転量規制を行うか 尾ひれなどに入れる

	[UnityEngine.SerializeField]
	public float maxRotateDegree = 30.0f;//一秒間に向ける角度の最大

	//向く方向を指定する。
	public void SetLookDirection(Vector2 direction){
		transform.localRotation = this._GetRotate(direction);
		beforePosition = transform.position;
	}

	//向く方向を指定し回転量制限を再指定する。
	public void SetLookDirectionWithLimit(Vector2 direction, float limit){
		transform.localRotation = UnityEngine.Quaternion.RotateTowards(transform.localRotation, this._GetRotate(direction), limit);
	}

	//directionの方向を向くための回転量をgetする。
	private UnityEngine.Quaternion _GetRotate(Vector2 direction){
		direction.Normalize();

		// A direction whose dot product with baseDirection exceeds 0.99 counts as already aligned
		// and gives no rotation.
		return UnityEngine.Vector2.Dot(direction, baseDirection) > 0.99f ? UnityEngine.Quaternion.identity : UnityEngine.Quaternion.FromToRotation(baseDirection, direction);
	}
	
	// Update is called once per frame
	void Update () {

		//更新時に座標を比較して移動方向を向くようにする
		var position = this.transform.position;
		Vector2 direction = position - beforePosition;
		var q = _GetRotate(direction);
		if(beforePosition != position && this.transform.localRotation != q){
			var fromRot = this.transform.localRotation;
			var toRot = _GetRotate(direction);

			var fz = fromRot.eulerAngles.z;
			var tz = toRot.eulerAngles.z;
			//0 ~ 180 + 0 ~ -180の問題
			if(UnityEngine.Mathf.Abs(tz - fz) > 180.0f){
				// Unwraps the target so the turn takes the short way: fz 350 and tz 10 give tz
				// 370, a +20 turn instead of -340.
				tz = Mathf.Sign(tz - fz) * -360.0f + tz;
			}

			float rotate = 0;
			if(limitRotate){
				// This is the per-frame cap: 30 degrees per second at a deltaTime of 0.02 allows
				// 0.6 degrees.
				float lt = maxRotateDegree * Time.deltaTime;
				rotate = Mathf.Clamp(tz, fz - lt, fz + lt);
			}else{
				rotate = tz;
			}

			AngleGap = tz - rotate;

			this.transform.localRotation = UnityEngine.Quaternion.Euler(0, 0, rotate);
			beforePosition = position;
		}else{
			AngleGap = 0.0f;
		}
	}
}
