/*
 * Places one horse on the merry-go-round and picks its picture from the ride's angle. Awake finds
 * the parent MerryGoround and stores the horse's unrotated offset. UpdateTransform moves the horse
 * and, when the angle falls in a different RotateDef, flips and swaps the sprite.
 * GetCharaTransform and GetCharaAnime read that def, so they reflect the last UpdateTransform.
 */
using UnityEngine;

/// <summary>
/// メリーゴーランドの馬（回転角度に合わせて位置と絵を変え、乗っているキャラの姿勢を返す）
/// </summary>
public class MerryGoroundHorse : MonoBehaviour
{
	[SerializeField] float		firstAngle;		// 回転 0°の時の馬の角度
	[SerializeField] float		radius = 2f;	// 回転の半径
	[SerializeField] exSprite	sprite;

	MerryGoround merryGoround;
	MerryGoround.RotateDef def;
	Vector2 defaultScale;

	/// <summary>
	/// 回転前の中心からの位置
	/// </summary>
	public Vector3 PositionOffset { get; private set; }

	void Awake()
	{
		// The horse must be a direct child of the MerryGoround.
		merryGoround = transform.parent.GetComponent<MerryGoround>();
		// E.g. firstAngle 90 with radius 2 turns (2, 0, 0) about the up axis to about (0, 0, −2).
		PositionOffset = Quaternion.AngleAxis(firstAngle, Vector3.up) * new Vector3(radius, 0, 0);
		defaultScale = sprite.scale;
	}

	/// <summary>
	/// メリーゴーランドの角度に合わせる
	/// </summary>
	public void UpdateTransform()
	{
		transform.localPosition = merryGoround.GetHorsePosition(this);
		// Adding 360 before the modulo keeps a small negative sum in range, e.g. −30 becomes 330.
		var newDef = merryGoround.GetRotateDef((merryGoround.Angle + firstAngle + 360f) % 360f);
		// Nothing more changes while the angle stays in the same def.
		if (newDef == def)
			return;
		def = newDef;
		// Mirrored from the scale saved in Awake, so flips never compound.
		sprite.scale = Vector2.Scale(def.turn ? new Vector2(-1, 1) : Vector2.one, defaultScale);
		sprite.SetSprite(sprite.atlas, def.spriteIndex, false);
	}

	public CharaTransform GetCharaTransform()
	{
		Vector3 position = merryGoround.transform.localPosition + transform.localPosition + merryGoround.RevisionTurn(def.charaOffset);
		return new CharaTransform(position, def.charaDirection);
	}

	public CharaAnime GetCharaAnime()
	{
		return def.charaAnime;
	}
}
