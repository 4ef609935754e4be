/*
 * Shows a used item as a sprite that rises to m_lastPositionY, shrinks and fades, then destroys
 * itself after about 1.25 seconds. Instantiate sets the item before Start runs. Start loads the
 * sprite asynchronously with its renderer hidden, and Update reveals it once loading completes
 * while driving the animation each frame. Child particle emitters are stopped at once under easy
 * draw and otherwise partway through.
 */
using UnityEngine;

/// <summary>
/// アイテムが使用中に可視化するアニメーション設定
/// </summary>
public class UseItemAnimation : MonoBehaviour
{
	private ItemList m_Item;
	private float m_DeltaTime = 0.0f;
	private exSprite m_Sprite;
	private Vector3 m_FirstPos;
	private Vector3 m_LastPos;
	private bool emitterOffFlag = false;

	[HideInInspector]
	public float m_lastPositionY = 1f;

	public static UseItemAnimation Instantiate(UseItemAnimation prefab, ItemList item, Vector3 pos)
	{
		// This call resolves to Unity's Object.Instantiate overload. m_Item is assigned here so
		// that Start, which runs later, can pick the item's sprite.
		UseItemAnimation ret = Instantiate(prefab, pos, Quaternion.identity) as UseItemAnimation;
		ret.m_Item = item;
		return ret;
	}

	private void Start()
	{
		m_Sprite = GetComponent<exSprite>();

		// 動的アトラスでロードさせるとき
		m_Sprite.loadAsync = true;             // 非同期処理ロード。ロード完了は IsLoadComplete で判定できます。
		m_Sprite.dynamicAtlasAutoLoad = false; // 自動ロードをさせない
		m_Sprite.renderer.enabled = false;

		// スプライトのセット
		SpriteUtility.SetItemSprite(m_Sprite, m_Item, ItemMaterialType.Default);

		// カメラの表示に合わせて大きさを変える
		var size = TouchController.sInstance.m_GameCamera.orthographicSize;
		// Scales with the camera's orthographic size: size 5 gives 0.015 and size 20 gives 0.045.
		var param = (size - 5) / 15 * 0.03f;
		m_Sprite.scale = new Vector2(0.015f + param, 0.015f + param);

		//音を出す
		EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Seeding);

		// アニメーションの設定
		m_FirstPos = transform.localPosition;
		m_LastPos = new Vector3(m_FirstPos.x, m_lastPositionY, m_FirstPos.z);

		foreach (Transform child in transform)
		{
			var particleEmitter = child.GetComponent<ParticleEmitter>();
			if (PrefsAccessor.GetEasyDraw() && particleEmitter != null)
			{ // 簡易描画の場合、放出を止める。
				particleEmitter.emit = false;
			}
		}
	}

	private void Update()
	{
		// 動的アトラス なので、ロードを開始しないとスプライトが移らないので、
		// ロードされるまで、タイミング監視して、NotifyBlitCompleteを入れて通知する。
		if (m_Sprite != null && m_Sprite.IsLoadComplete())
		{
			// Runs on every frame in which loading reports complete, notifying the atlas manager
			// and showing the renderer.
			DynamicAtlas.DynamicSpriteManager.NotifyBlitComplete(m_Sprite, m_Sprite.textureName);
			m_Sprite.renderer.enabled = true;
		}
		Animate();
	}

	// アニメーション処理
	private void Animate()
	{
		// Grows by 0.8 per second, so the run lasts 1.25 s. Scale reaches its minimum at 0.5
		// because Lerp clamps, alpha fades over 0.7–1.0, and emitters are stopped once the value
		// is past 0.3.
		m_DeltaTime += Time.deltaTime * 0.8f;
		m_Sprite.scale = Vector2.Lerp(new Vector2(0.021f, 0.021f), new Vector2(0.01f, 0.01f), m_DeltaTime * 2);

		if (m_DeltaTime > 0.7f)
		{
			m_Sprite.color = Color.Lerp(Color.white, new Color(1, 1, 1, 0), (m_DeltaTime - 0.7f) / 0.3f);
		}
		else if (m_DeltaTime > 0.3f)
		{
			this.UnActiveEmitter();
		}

		transform.localPosition = Vector3.Lerp(m_FirstPos, m_LastPos, m_DeltaTime);

		if (m_DeltaTime > 1.0f)
		{
			Destroy(gameObject);
		}
	}

	private void UnActiveEmitter()
	{
		if (PrefsAccessor.GetEasyDraw())
		{
			return;
		}

		if (!this.emitterOffFlag)
		{
			this.emitterOffFlag = true;
			foreach (Transform child in transform)
			{
				var particleEmitter = child.GetComponent<ParticleEmitter>();
				if (particleEmitter != null)
				{
					particleEmitter.emit = false;
				}
			}
		}
	}
}
