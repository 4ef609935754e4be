using UnityEngine;

/// <summary>
/// 一度だけ出すパーティクルなど: 指定の時間が過ぎたら自分を消す。
/// </summary>
public class OneShot : MonoBehaviour
{
	public void SetOneShot(float lifeTime)
	{
		Destroy(gameObject, lifeTime);
	}
}
