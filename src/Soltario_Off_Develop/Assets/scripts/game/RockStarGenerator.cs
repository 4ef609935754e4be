/*
 * Counts taps on this object and, once the count reaches m_TapLimitCount without an idle gap of
 * m_ResetLimitTime, runs a timed sequence that places a rock star on an empty map cell. Update
 * drives a small state machine: OnTap moves NONE or TAP into TAP through CountUp, an idle gap
 * resets it, and reaching the limit sets START_GENERATE, which Update turns into GENERATING by
 * starting GenerateRockStar. GenerateRockStar waits for both the opening animation and a web
 * request, checks the placement conditions, and then either shows a caution text or plays
 * StartFinaleAnime. Both branches end in ResetTapMode. The particle emitters, the camera position
 * and TouchController.m_TouchableFlag are shared by all these steps.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

/// <summary>
/// ロックスター発生オブジェクト
/// </summary>
public class RockStarGenerator : MonoBehaviour
{
	/// <summary>
	/// ロックスター発生オブジェクトのステータス
	/// </summary>
	private enum State : int
	{
		#region Constant

		/// <summary>
		/// 無し
		/// </summary>
		NONE = 0,
		/// <summary>
		/// タップされた
		/// </summary>
		TAP,
		/// <summary>
		/// ロックスターの発生を開始する
		/// </summary>
		START_GENERATE,
		/// <summary>
		/// ロックスターの発生中
		/// </summary>
		GENERATING,
		/// <summary>
		/// 失敗した時のダイアログ
		/// </summary>
		SHOW_FAILED_DAILOG,

		#endregion
	}



	#region Serialize
	/// <summary>
	/// タップ回数の上限値
	/// </summary>
	[SerializeField]
	private int m_TapLimitCount = 10;
	/// <summary>
	/// タップをリセットするまでの時間
	/// </summary>
	[SerializeField]
	private float m_ResetLimitTime = 3f;
	/// <summary>
	/// ランク1用のカウント数
	/// </summary>
	[SerializeField]
	private int m_Rank1Count = 3;
	/// <summary>
	/// ランク2用のカウント数
	/// </summary>
	[SerializeField]
	private int m_Rank2Count = 5;
	/// <summary>
	/// ランク3用のカウント数
	/// </summary>
	[SerializeField]
	private int m_Rank3Count = 10;
	/// <summary>
	/// ランク1を示す色
	/// </summary>
	[SerializeField]
	private Color m_Rank1Color;
	/// <summary>
	/// ランク2を示す色
	/// </summary>
	[SerializeField]
	private Color m_Rank2Color;
	/// <summary>
	/// ランク3を示す色
	/// </summary>
	[SerializeField]
	private Color m_Rank3Color;
	/// <summary>
	/// パーティクルの最小サイズ
	/// </summary>
	[SerializeField]
	private float m_GusMinSize = 0.5f;
	/// <summary>
	/// パーティクルの最大サイズ
	/// </summary>
	[SerializeField]
	private float m_GusMaxSize = 5f;
	/// <summary>
	/// Openingのアニメーションにかかる時間
	/// </summary>
	[SerializeField]
	private float m_OpeningAnimeTime = 2f;
	/// <summary>
	/// ジングルを考慮した軸を飛ばすまでの時間
	/// </summary>
	[SerializeField]
	private float m_JingleWaitTime = 1f;
	/// <summary>
	/// ロックスターが出ないと判断してから失敗ダイアログを呼び出すまでの時間
	/// </summary>
	[SerializeField]
	private float m_WaitFailedTime = 2f;
	/// <summary>
	/// ピークの座標
	/// </summary>
	[SerializeField]
	private float m_PeakPos = 20f;
	/// <summary>
	/// カメラのピークの座標
	/// </summary>
	[SerializeField]
	private float m_PeakCameraPos = 10f;
	/// <summary>
	/// ピークまでの時間
	/// </summary>
	[SerializeField]
	private float m_ToPeakTime = 3f;
	/// <summary>
	/// ピークに到達してからの待ち時間
	/// </summary>
	[SerializeField]
	private float m_WaitPeakTime = 0.75f;
	/// <summary>
	/// 降下待ち時間
	/// </summary>
	[SerializeField]
	private float m_WaitMeteoriteTime = 0.25f;
	/// <summary>
	/// 星までの時間
	/// </summary>
	[SerializeField]
	private float m_ToStarTime = 2f;
	/// <summary>
	/// ロックスター設置までの待ち時間
	/// </summary>
	[SerializeField]
	private float m_WaitGenerateRockStar = 1f;
	/// <summary>
	/// ブル、ボォーンの時間
	/// </summary>
	[SerializeField]
	private float m_ReverberationTime = 1f;
	/// <summary>
	/// アニメーションオブジェクト
	/// </summary>
	[SerializeField]
	private GameObject m_AnimateTarget;
	/// <summary>
	/// オブジェクトのヘルパー
	/// </summary>
	[SerializeField]
	private TextMeshHelper m_CounterHelper;
	/// <summary>
	/// カウンターのテキストメッシュ
	/// </summary>
	[SerializeField]
	private TextMesh m_CounterMesh;
	/// <summary>
	/// タップエフェクト
	/// </summary>
	[SerializeField]
	private ParticleEmitter m_TapParticle;
	/// <summary>
	/// 煙パーティクル
	/// </summary>
	[SerializeField]
	private ParticleEmitter m_SmokeParticle;
	/// <summary>
	/// リングパーティクル
	/// </summary>
	[SerializeField]
	private ParticleEmitter m_OuterParticle;
	/// <summary>
	/// 突風パーティクル
	/// </summary>
	[SerializeField]
	private ParticleEmitter m_GusParticle;
	/// <summary>
	/// カメラ
	/// </summary>
	[SerializeField]
	private GameObject m_Camera;
	/// <summary>
	/// フィールドで表示される文章
	/// </summary>
	[SerializeField]
	private GameObject m_FieldCautionText;
	#endregion

	/// <summary>
	/// Set in Awake; its IsFixed, IsReady and TurnFlag decide when taps are reset, when the sprite
	/// is hidden and which side the gust particle starts on.
	/// </summary>
	private ObjectManager m_ObjectManager;
	/// <summary>
	/// ロックスター発生オブジェクトのステータス
	/// </summary>
	private State m_State;
	/// <summary>
	/// 経過時間
	/// </summary>
	private float m_DeltaTime;
	/// <summary>
	/// 現在のカウント数
	/// </summary>
	private int m_TouchCount;
	/// <summary>
	/// Fetched in Start and may be null, which is why Update checks it before disabling it.
	/// </summary>
	private exSprite m_Sprite;

	/// <summary>
	/// Gust particle start position used when TurnFlag is true; the next field mirrors x for when
	/// it is false.
	/// </summary>
	private Vector3 DEFAULT_GUS_PARTICLE_POS = new Vector3(-0.65f, 5, -1.0f);
	private Vector3 DEFAULT_GUS_PARTICLE_POS_R = new Vector3(0.65f, 5, -1.0f);
	//------------------------------------------------------------------------------
	// トランジション
	//------------------------------------------------------------------------------
	void Awake()
	{
		// Taken in Awake so that it is already set when the first Update runs.
		m_ObjectManager = transform.GetComponent<ObjectManager>();
	}
	void Start()
	{
		// Start clears the tap state machine, so every instance begins in NONE with zero taps.
		m_State = State.NONE;
		m_DeltaTime = 0;
		m_TouchCount = 0;
		m_Sprite = GetComponent<exSprite>();
		if (m_CounterHelper == null)
		{
			// Only used when the inspector field is empty: the helper is then taken from a child
			// named "Counter".
			m_CounterHelper = gameObject.transform.FindChild("Counter").GetComponent<TextMeshHelper>();
		}
		// The remaining-tap counter stays hidden until the first tap shows it.
		m_CounterHelper.gameObject.SetActive(false);
	}

	void Update()
	{
		// While the object is not fixed, this runs every frame, so taps made in that time are
		// thrown away again each frame.
		if(!m_ObjectManager.IsFixed())
		{
			ResetTapMode();
		}

		//減衰が終わって後から出現するので、最初はオフにしておく
		if(m_ObjectManager.IsReady() && m_Sprite != null)
		{
			m_Sprite.enabled = false;
		}

		// Only TAP and START_GENERATE act here; the other states do nothing in Update.
		switch (m_State)
		{
			case State.TAP:
				// CountUp zeros m_DeltaTime on each tap, so this measures idle time since the last
				// tap; with the 3 s default, a single tap and then nothing resets the counter once
				// 3 s have passed.
				m_DeltaTime += Time.deltaTime;
				if (m_ResetLimitTime <= m_DeltaTime)
				{
					ResetTapMode();
				}
				break;

			case State.START_GENERATE:
				// The state changes before the coroutine starts, so the next frame does not start
				// a second GenerateRockStar.
				m_State = State.GENERATING;
				StartCoroutine(GenerateRockStar());
				break;
		}
	}

	/***************************************************************************/
	// イベント
	/***************************************************************************/
	/// <summary>
	/// カウント数を増やす
	/// </summary>
	public void OnTap()
	{
		// The tutorial is notified on every tap, including taps that the switch below ignores.
		Tutorial_HowToGoddess.OnTapGoddessStatues();

		// Taps in START_GENERATE or GENERATING fall through and are ignored.
		switch (m_State)
		{
			case State.NONE:
			case State.TAP:
				m_State = State.TAP;
				CountUp();
				break;
		}
	}

	///------------------------------------------------------------------------------
	/// <summary>
	/// 失敗ダイアログを表示
	/// </summary>
	/// <param name="message">メッセージ</param>
	///------------------------------------------------------------------------------
	private IEnumerator ShowFailedDialog(string message)
	{
		// Puts the caution text 2 units above this object's local position, in black, with -1 as
		// the icon count.
		CreateFieldCaution(transform, message, Color.black, -1,  transform.localPosition + (Vector3.up * 2f));
		// A caller that yields on this coroutine resumes only after this one second.
		yield return new WaitForSeconds(1f);
	}

	///------------------------------------------------------------------------------
	/// <summary>
	/// 成功ダイアログを表示
	/// </summary>
	///------------------------------------------------------------------------------
	private IEnumerator ShowSuccessDialog()
	{
		// The dialog's close callback clears this flag, and the loop below checks it once per
		// frame until then.
		bool isShowing = true;
		UIController.OpenOkDialogStartCoroutine(string.Empty, GameString.GetString("SUCCEED_GENERATE_ROCKSTAR"), () =>
		{
			isShowing = false;
		});

		//ダイアログが閉じられるのを待つ
		while(isShowing)
		{
			yield return null;
		}
	}

	//------------------------------------------------------------------------------
	/// <summary>
	/// リセット
	/// </summary>
	//------------------------------------------------------------------------------
	private void ResetTapMode()
	{
		// Called on idle timeout, while the object is not fixed, and at the end of
		// GenerateRockStar; it returns to NONE and undoes the particle and camera changes made by
		// taps and by the finale.
		m_State = State.NONE;
		m_DeltaTime = 0;
		m_TouchCount = 0;
		m_CounterHelper.gameObject.SetActive(false);
		m_OuterParticle.emit = false;
		m_GusParticle.emit = false;
		// Picks the same side-dependent gust position as the first tap in CountUp.
		if (m_ObjectManager.TurnFlag)
		{
			m_GusParticle.transform.localPosition = DEFAULT_GUS_PARTICLE_POS;
		}
		else
		{
			m_GusParticle.transform.localPosition = DEFAULT_GUS_PARTICLE_POS_R;
		}
		
		// Smoke and camera go back to local (0, 2, -1), undoing the moves made in
		// StartFinaleAnime, and then camera tracking stops.
		m_SmokeParticle.transform.localPosition = new Vector3(0, 2, -1.0f);
		m_Camera.transform.localPosition = new Vector3(0, 2, -1.0f);
		GameCamera.StopTracking();
	}

	//------------------------------------------------------------------------------
	/// <summary>
	/// カウントを上げるためのメソッド
	/// </summary>
	//------------------------------------------------------------------------------
	private void CountUp()
	{
		EL_Singleton<SoundManager>.GetInstance ().Play(SoundManager.SE.GoddessTap);

		// The idle timer restarts from the latest tap.
		m_DeltaTime = 0f;
		m_TouchCount++;

		// Gust size grows linearly with the fraction of taps made; with the defaults 0.5, 5 and a
		// limit of 10, the 4th tap gives Lerp(0.5, 5, 0.4) = 2.3, and Mathf.Lerp clamps the
		// fraction at 1.
		float val = Mathf.Lerp(m_GusMinSize, m_GusMaxSize, (float)m_TouchCount / (float)m_TapLimitCount);
		m_GusParticle.minSize = val;
		m_GusParticle.maxSize = val;
		// Only the first tap places the gust particle and turns on the ring and gust emitters;
		// later taps only resize it.
		if (m_TouchCount == 1)
		{
			if (m_ObjectManager.TurnFlag)
			{
				m_GusParticle.transform.localPosition = DEFAULT_GUS_PARTICLE_POS;
			}
			else
			{
				m_GusParticle.transform.localPosition = DEFAULT_GUS_PARTICLE_POS_R;
			}
			m_OuterParticle.emit = true;
			m_GusParticle.emit = true;
		}

		//現在のカウント数によってラインの色を変更
		if (m_TouchCount >= m_Rank3Count)
		{
			m_CounterMesh.characterSize = 0.375f;
			m_CounterHelper.Color = m_Rank3Color;
		}
		else if (m_TouchCount >= m_Rank2Count)
		{
			m_CounterMesh.characterSize = 0.375f;
			m_CounterHelper.Color = m_Rank2Color;
		}
		else if (m_TouchCount >= m_Rank1Count)
		{
			m_CounterMesh.characterSize = 0.2f;
			m_CounterHelper.Color = m_Rank1Color;
		}
		else
		{
			m_CounterMesh.characterSize = 0.2f;
			m_CounterHelper.Color = Color.white;
		}

		//残りのタップ回数を表示する
		m_CounterHelper.SetText((m_TapLimitCount - m_TouchCount).ToString());
		// The "Counter" animation replays on every tap.
		m_CounterHelper.gameObject.animation.Play("Counter");
		m_CounterHelper.gameObject.SetActive(true);

		//タップエフェクトを生成
		StartCoroutine(TapParticle());

		//カウント値が上限値に達したらロックスターを生成
		if (m_TouchCount == m_TapLimitCount)
		{
			m_State = State.START_GENERATE;
		}
	}

	//----------------------------------------------------------------------
	/// <summary>
	/// 注意換気表示欄を指定ポジションに表示するメソッド
	/// </summary>
	/// <param name="hitObj">Hit物体</param>
	/// <param name="text">バナー上のテキスト</param>
	/// <param name="color">テキストの色</param>
	/// <param name="iconCount">アイコンの数</param>
	/// <param name="textPos">文章のポジション</param>
	//----------------------------------------------------------------------
	private void CreateFieldCaution(Transform hitObj, string text, Color color, int iconCount, Vector3 textPos)
	{
		//表示中のメッセージがあったら全部消す　出るのは１つのみ
		foreach (Transform child in GameController.sInstance.m_GameTextBox.transform)
		{
			Destroy(child.gameObject);
		}

		GameObject message = (GameObject)Instantiate(m_FieldCautionText);
		message.transform.parent = GameController.sInstance.m_GameTextBox.transform;
		//当たっているモノの少し座標の上に出す
		message.transform.position = new Vector3(textPos.x, textPos.y, hitObj.position.z + 1.0f);
		//テキストをセット
		message.GetComponent<FieldText>().SetParam(text, color, iconCount, message.transform.position);
	}

	/// <summary>
	/// タップエフェクトの処理
	/// </summary>
	/// <returns>The particle.</returns>
	private IEnumerator TapParticle()
	{
		// Each tap starts its own 0.3 s emission window on the tap emitter.
		m_TapParticle.emit = true;
		yield return new WaitForSeconds(0.3f);
		m_TapParticle.emit = false;
	}

	/// <summary>
	/// 煙エフェクトの処理
	/// </summary>
	/// <returns>The particle.</returns>
	private IEnumerator SmokeParticle()
	{
		m_SmokeParticle.emit = true;
		yield return new WaitForSeconds(0.3f);
		m_SmokeParticle.emit = false;
	}

	//------------------------------------------------------------------------------
	/// <summary>
	/// 空いているマップIDをランダムに1つ取得する
	/// </summary>
	/// <returns>マップIDのリスト</returns>
	//------------------------------------------------------------------------------
	private List<int> ExtraEmptyMapID()
	{
		// Refreshes the list of empty cells and picks one at random; Random.Range with int
		// arguments excludes the upper bound, so the index is in 0..Count-1.
		MapController.SetEmptyMapId();
		List<int> emptyMapID = MapController.GetEmptyMapId();
		return new List<int>()
		{emptyMapID[Random.Range(0, emptyMapID.Count)]};
	}

	/// <summary>
	/// ロックスターを発生させる
	/// </summary>
	private IEnumerator GenerateRockStar()
	{
		// Touch input is off for the whole sequence and is turned back on in both branches below.
		TouchController.m_TouchableFlag = false;
		//表示されるか確認する
		RockstarMasterModel rockstarMasterModel = null;
		string failedMessage = string.Empty;

		//女神のアニメーションを待つ
		bool isOpeningAnimating = true;
		// The opening animation and the web request run at the same time; the loop at 507 waits
		// until both have called back.
		StartCoroutine(StartOpeningAnime(() =>
		{
			//女神の演出が終わってからチェック
			isOpeningAnimating = false;
			m_CounterHelper.gameObject.SetActive(false);
		}));

		//スターロックの情報を取得する
		bool isWebRequesting = true;
		// On success this stores the model and updates the global maximum count and respawn
		// interval; on failure the model stays null and a network message is set.
		WebRequest.sInstance.GetRockstarParam(
			(RockstarMasterModel result) =>
			{
				rockstarMasterModel = result;
				//必要情報だけ更新する
				GameController.sInstance.ROCKSTAR_MAX_COUNT = result.maxStarNum;
				GameController.sInstance.ROCKSTAR_RESPAWN_TIME = result.interval;
				isWebRequesting = false;
			},
			() =>
			{
				failedMessage = GameString.GetString("FAILED_NETWORK_ROCKSTAR");
				isWebRequesting = false;
			}
		);
		while(isOpeningAnimating || isWebRequesting)
		{
			yield return null;
		}

		//◆ 出現条件を満たしているかチェック ◆//
		//フィールド上に生成可能な場所があるか 
		MapController.SetEmptyMapId();
		
		//ロックスターが出現可能な数を満たしているか
		if (GameController.IsStarRockMax())
		{//規定数を満たしている場合
			failedMessage = GameString.GetString("FULL_ROCKSTAR");
			rockstarMasterModel = null;
		}
		else if (GameController.IsFirstStarRockExisting())
		{//すでに1ページ目に出現している
			failedMessage = GameString.GetString("BREAK_FIRST_ROCKSTAR");
			rockstarMasterModel = null;
		}
		else if (MapController.GetEmptyMapId().Count == 0)
		{//生成できる場所が無い場合
			failedMessage = GameString.GetString("FIELD_FULL_ROCKSTAR");
			rockstarMasterModel = null;
		}

		// A null model covers both the network failure and all three placement checks.
		if(rockstarMasterModel == null)
		{
			// Touch input comes back after m_WaitFailedTime and before the caution text appears.
			yield return new WaitForSeconds(m_WaitFailedTime);
			TouchController.m_TouchableFlag = true;
			
			//失敗ダイアログを表示する
			yield return StartCoroutine(ShowFailedDialog(failedMessage));

			m_OuterParticle.emit = false;
			m_GusParticle.emit = false;
			
		}
		else
		{
			bool isFinaleAnimating = true;
			// The finale reports completion through its callback, which this loop polls each
			// frame.
			StartCoroutine(StartFinaleAnime(rockstarMasterModel, () =>
 			{
				isFinaleAnimating = false;
			}));
			while(isFinaleAnimating)
			{
				yield return null;
			}
			TouchController.m_TouchableFlag = true;
		}
			
		// Both branches end here, returning the state to NONE.
		ResetTapMode();
	}

	//------------------------------------------------------------------------------
	/// <summary>
	/// オープニングのアニメーションをスタート
	/// </summary>
	//------------------------------------------------------------------------------
	private IEnumerator StartOpeningAnime(System.Action onFinish)
	{
		// The camera follows m_Camera's transform, which the finale later moves.
		GameCamera.StartTrackingHighSpeed(m_Camera.transform, Vector2.zero);

		EL_Singleton<SoundManager>.GetInstance ().Play(SoundManager.SE.Goddess10Tap);
		m_AnimateTarget.animation.Play("GodDessStatues");
		// Completion is reported after the fixed m_OpeningAnimeTime, not when the animation itself
		// ends.
		yield return new WaitForSeconds(m_OpeningAnimeTime);

		// 完了を通知
		onFinish.Invoke();
	}

	/// <summary>
	/// フィナーレのアニメーションをスタート
	/// </summary>
	private IEnumerator StartFinaleAnime(RockstarMasterModel rockstarMasterModel, System.Action onFinish)
	{
		//ロックスターを置く空きマップIDを取得する
		List<int> rockStarMapIDs = ExtraEmptyMapID();

		//上昇
		{
			float deltaTime = 0f;
			float limitTime = m_ToPeakTime;

			Vector3 fromGusPos = m_GusParticle.transform.localPosition;
			Vector3 fromCameraPos = m_Camera.transform.localPosition;

			// The gust target is m_PeakPos up and 10 units toward −z; the camera target is built
			// from the gust's start position, not the camera's, raised by m_PeakCameraPos.
			Vector3 toGusPos = m_GusParticle.transform.localPosition + (Vector3.up * m_PeakPos) + (Vector3.back * 10f);

			Vector3 toCameraPos = m_GusParticle.transform.localPosition + (Vector3.up * m_PeakCameraPos);

			//指定した時間が来るまでLerpでGusを動かす
			var lerpEaseInCubic = Tween.GetEasingFunctionVector3(iTween.EaseType.easeInCubic);

			// Runs one step per frame for about m_ToPeakTime seconds, using cubic ease-in for both
			// the gust and the camera.
			while (deltaTime < limitTime)
			{
				deltaTime += Time.deltaTime;
				m_GusParticle.transform.localPosition = lerpEaseInCubic(fromGusPos, toGusPos, deltaTime / limitTime);
				m_Camera.transform.localPosition = lerpEaseInCubic(fromCameraPos, toCameraPos, deltaTime / limitTime);
				yield return null;
			}
		}

		//パーティクルを止める
		m_GusParticle.emit = false;
		// Gust emission stops during the pause at the peak.
		yield return new WaitForSeconds(m_WaitPeakTime);

		//降臨の時にカメラを星ロッコの上にずらしとく
		m_Camera.transform.localPosition = MapController.GetPositionByMapID(rockStarMapIDs[0]) - transform.localPosition;
		//ちょっと待ってから降臨
		yield return new WaitForSeconds(m_WaitMeteoriteTime);

		//画面外にGusを配置
		m_GusParticle.transform.localPosition = GameCamera.Get().ViewportToWorldPoint(new Vector3(1, 1));

		//パーティクルを再開
		m_GusParticle.emit = true;

		//下降
		{
			float deltaTime = 0f;
			float limitTime = m_ToStarTime;

			Vector3 fromGusPos = m_GusParticle.transform.localPosition;
			Vector3 starPos = MapController.GetPositionByMapID(rockStarMapIDs[0]);
			Vector3 cachePos = transform.localPosition;

			// x and y are relative to this object, while z is taken from the star's y; for
			// example, a star at (4, 6, 0) with this object at (1, 2, 3) gives (3, 4, 2).
			Vector3 toGusPos = new Vector3(starPos.x - cachePos.x, starPos.y - cachePos.y, (starPos.y - 1f) - cachePos.z);

			//指定した時間が来るまでLerpでGusを動かす
			while (deltaTime < limitTime)
			{
				deltaTime += Time.deltaTime;
				// The descent is linear, unlike the eased ascent; Vector3.Lerp clamps t at 1, so
				// the last frame lands exactly on the target.
				m_GusParticle.transform.localPosition = Vector3.Lerp(fromGusPos, toGusPos, deltaTime / limitTime);
				yield return null;
			}
		}

		//ロックスターが生成された際の煙エフェクト
		EL_Singleton<SoundManager>.GetInstance ().Play(SoundManager.SE.StarDrop);
		// Smoke is placed on the chosen cell, relative to this object, like the camera above.
		m_SmokeParticle.transform.localPosition = MapController.GetPositionByMapID(rockStarMapIDs[0]) - transform.localPosition ;

		StartCoroutine(SmokeParticle());

		//ロックスターを生成する
		yield return new WaitForSeconds(m_WaitGenerateRockStar);

		// Places one rock star at the chosen cell using the fetched model.
		GameController.sInstance.SetUpStarRock(rockStarMapIDs, 1, rockstarMasterModel);

		yield return new WaitForSeconds(m_ReverberationTime);

		// The caller is notified only after the m_ReverberationTime wait.
		onFinish.Invoke();
	}
}
