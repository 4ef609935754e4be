/*
 * Rocks the reindeer's body back and forth while any seat is taken. Once the last rider leaves, it
 * keeps swinging until the motion settles. Each frame it also works out, for each seat, where a
 * rider sits and at what tilt; riders read this through GetCharaTransform.
 */
using UnityEngine;

/// <summary>
/// 揺れるトナカイの本体（乗っている間、前後に揺れてキャラも一緒に揺らす）
/// </summary>
public class RockingReindeerManager : MonoBehaviour
{
	public class CharaTransform
	{
		public Vector3	position;
		public float	rotate;
	}

	[SerializeField] Transform	body;				// 揺れる部分
	[SerializeField] Vector3[]	charaAnchor;		// 座る位置（揺れの中心からの相対位置）
	[SerializeField] float		maxAngle = 10f;		// 揺れの最大角度
	[SerializeField] float		rockSpeed = 180f;	// 揺れの速さ（°/秒）

	RockingReindeer reindeer;
	CharaTransform[] charaTransforms;
	int riders;
	float phase;

	void Awake()
	{
		reindeer = transform.parent.GetComponent<RockingReindeer>();
		charaTransforms = new CharaTransform[charaAnchor.Length];
		for (int i = 0; i < charaAnchor.Length; ++i)
			charaTransforms[i] = new CharaTransform();
	}

	public void SetRider(int index, bool on)
	{
		if (on)
			riders |= 1 << index;
		else
			riders &= ~(1 << index);
	}

	public CharaTransform GetCharaTransform(int index)
	{
		return charaTransforms[index];
	}

	/// <summary>
	/// With no riders, the phase keeps advancing until the swing is within 0.5 degrees, then snaps
	/// back to 0.
	/// </summary>
	void Update()
	{
		// 乗っていなければ揺れがおさまるまで揺らす
		if (riders != 0 || Mathf.Abs(Mathf.Sin(phase * Mathf.Deg2Rad) * maxAngle) > 0.5f)
			phase = (phase + rockSpeed * Time.deltaTime) % 360f;
		else
			phase = 0f;

		// The angle runs from -maxAngle to maxAngle. For example, phase 90 with maxAngle 10 gives
		// 10, and a turned reindeer gives -10 instead.
		float angle = Mathf.Sin(phase * Mathf.Deg2Rad) * maxAngle;
		if (reindeer.IsTurned())
			angle = -angle;
		Quaternion rotate = Quaternion.AngleAxis(angle, Vector3.forward);
		body.localRotation = rotate;
		for (int i = 0; i < charaAnchor.Length; ++i) {
			// Each seat anchor is rotated with the body, offset by this object's local position,
			// then mapped through the reindeer's TransformPoint.
			charaTransforms[i].position = reindeer.TransformPoint(transform.localPosition + rotate * charaAnchor[i]);
			charaTransforms[i].rotate = angle;
		}
	}
}
