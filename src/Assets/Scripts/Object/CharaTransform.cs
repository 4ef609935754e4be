/*
 * Plain data holder for a character's position, rotation angle and optional facing. The
 * constructors fill any combination, leaving rotate at 0 and direction null when not given.
 */
using UnityEngine;

/// <summary>
/// キャラクタのトランスフォーム（座標・角度・向き）情報
/// </summary>
public class CharaTransform
{
	/// <summary>
	/// 座標
	/// </summary>
	public Vector3 position = Vector3.zero;

	/// <summary>
	/// 角度（-180.0f～180.0f）
	/// </summary>
	public float rotate = 0.0f;

	/// <summary>
	/// 向き
	/// </summary>
	public Character.DIRECTION? direction = null;

	public CharaTransform()
	{
	
	}

	public CharaTransform(Vector3 p)
	{
		position = p;
	}

	public CharaTransform(Vector3 p, float r)
	{
		position = p;
		rotate = r;
	}

	public CharaTransform(Vector3 p, float r, Character.DIRECTION d)
	{
		position = p;
		rotate = r;
		direction = d;
	}

	public CharaTransform(Vector3 p, Character.DIRECTION d)
	{
		position = p;
		direction = d;
	}
}
