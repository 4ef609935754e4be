/*
 * Runs the opening: a picture story that slides a box of page sprites sideways under a two-colour
 * background, with a star character that speaks one text per page, shooting stars and twinkling
 * Hoshi stars, followed by a fall. Callers run SetupPictureStory, then PlayPictureStory, and poll
 * IsPictureStoryPlaying; later they run SetupFall, then PlayFall, and poll IsFalling and
 * FallingProgress. Every story visual follows one float passed to _SetPictureStory, from -1 before
 * the first page up to the last page index. Holding a touch or the mouse doubles the speed of
 * timed steps through _SkipTimeScale.
 */
using UnityEngine;
using System.Collections;

public class Opening : MonoBehaviour {
	private exSprite[] storySprites;
	private AsyncOperation loadingAsyncOperation;
	private Vector3 starFirstPosition;
	private bool beforeTouched;
	private int downCount; // 3 < x で倍速
	/// <summary>
	/// Seconds left of the star's talking animation; _StarSay adds to it and _SetStarAnime drains
	/// it.
	/// </summary>
	private float starSayTime;

	[SerializeField] private UnityEngine.Color32 pictureFadeInColor;
	/// <summary>
	/// Holds two colours per page: entries 2k and 2k+1 for page k. With 8 entries there are pages 0
	/// to 3. SetupFall uses the last two entries.
	/// </summary>
	[SerializeField] private UnityEngine.Color32[] colorTable;
	/// <summary>
	/// Only written, by _SetPictureStory, so the inspector shows the latest progress.
	/// </summary>
	[SerializeField] private float pictureStoryProgress = -1.0f;
	[SerializeField] private UnityEngine.Color skyColorUp;
	[SerializeField] private UnityEngine.Color skyColorBottom;
	[SerializeField] private UnityEngine.TextMesh textMesh;
	[SerializeField] private string[] textKeys;
	[SerializeField] private ShootingStarManager shootingStarManager;
	[SerializeField] private float stopEmitShootingStar = 3.5f;
	[SerializeField] private Camera openingCamera;
	[SerializeField] private Transform sky;
	[SerializeField] private MeshFilter bgMeshFilter;
	[SerializeField] private Transform storyBox; // 物語を移すボックス
	[SerializeField] private Transform[] stories; // 表示の中心になる位置
	[SerializeField] private Transform objects; // 星を並べる親
	[SerializeField] private GameObject hoshiPrefab;
	[SerializeField] private Transform star;
	[SerializeField] private exSpriteAnimation starAnime;
	[SerializeField] private float starOutTime = 3f;
	[SerializeField] private float starInTime = 2f;
	[SerializeField] private iTween.EaseType starOutEaseType = iTween.EaseType.linear;
	[SerializeField] private iTween.EaseType starInEaseType = iTween.EaseType.linear;
	[SerializeField] private Transform storyBoxStartPosition;
	[SerializeField] private float changeTime = 0.5f;
	[SerializeField] private int hoshiCount = 50;
	[SerializeField] private float hoshiFreqMin = 1f;
	[SerializeField] private float hoshiFreqMax = 3f;
	[SerializeField] private float hoshiSizeMin = 0.7f;
	[SerializeField] private float hoshiSizeMax = 2.0f;
	[SerializeField] private float hoshiA = 1f;
	[SerializeField] private float textFadeTime = 0.5f;

	private void Awake() {
		_SetHoshi();
		storyBox.gameObject.SetActive(false);
		textMesh.gameObject.SetActive(false);
		starFirstPosition = star.localPosition;
		star.gameObject.SetActive(false);
		_SetTextAlpha(0.0f);
		// Page sprites start at pictureFadeInColor so that each one can fade toward white as its
		// page arrives.
		storySprites = System.Array.ConvertAll<Transform, exSprite>(stories, trans => trans.GetComponent<exSprite>());
		foreach (exSprite es in storySprites) {
			es.color = pictureFadeInColor;
		}
	}

	// ページストーリー初期設定
	public void SetupPictureStory() {
		storyBox.gameObject.SetActive(true);
		textMesh.gameObject.SetActive(true);
		star.gameObject.SetActive(true);
		sky.localPosition = Vector3.zero; // 移動させている可能性があるので
		// Progress -1 puts the box at storyBoxStartPosition and turns shooting stars on while -1
		// is below stopEmitShootingStar.
		_SetPictureStory(-1f);
	}

	// ページストーリーを出している状態で、プレイに戻ったときのリセット
	public void SetupPictureStoryReset() {
		storyBox.gameObject.SetActive(false);
		textMesh.gameObject.SetActive(false);
		star.gameObject.SetActive(false);
		sky.localPosition = Vector3.zero; // 移動させている可能性があるので
		_SetPictureStory(-1f);
	}

	// ストーリー中か
	public bool IsPictureStoryPlaying { get; private set; }

	// ストーリーを流し始める
	public void PlayPictureStory() {
		shootingStarManager.GetComponent<ScreenPlacement>().enabled = false; // 流れ星生成位置調整
		shootingStarManager.emit = true;
		IsPictureStoryPlaying = true;
		// The flag is set before the coroutine starts, so a caller polling right away sees the
		// story as running; PictureStory clears it.
		StartCoroutine(PictureStory());

		// BGMを変更する
		SoundManager.GetInstance().FadeoutBGM(2f, () => { // フェードアウト
			SoundManager.GetInstance().FadeinBGM(2f, BGMClips.BGM_Opening);
		});
	}

	// 落下中か
	public bool IsFalling { get; private set; }

	// 落下中ドライバ(0:開始, 1:終了)
	public float FallingProgress { get; private set; }

	// 地面スタートの開始までに落下の背景色をセットしておく
	public void SetupFall() {
		_SetBgColor(colorTable[colorTable.Length - 2], colorTable[colorTable.Length - 1]);
	}

	// 地面スタートに合わせて落下する
	public void PlayFall(bool first) {
		// Progress is reset before the coroutine runs, so a value of 1 left by an earlier fall is
		// never read as finished.
		FallingProgress = 0f;
		IsFalling = true;
		StartCoroutine(Fall(first));
	}

	// ぷにポイントアニメーション
	private void _SetStarAnime() {

		if (star.gameObject.activeSelf == false) {
			return;
		}

		// タップ で喋る時間が切れた
		if (starSayTime <= 0.0f) {
			// 喋っていないときのプニポイント
			starSayTime = 0.0f;
			// Once the talk time runs out, the sprite animation stops only when it is back on
			// frame 0, which leaves the star on its first frame.
			if (starAnime.IsPlaying(string.Empty) && starAnime.GetCurFrameIndex() == 0) {
				starAnime.Stop();
			}
			return;
		}

		// タップ で喋る時間が残っているのでプニポイント
		starSayTime -= Time.deltaTime * _SkipTimeScale();
		if (starAnime.IsPlaying(string.Empty) == false) {
			starAnime.Play("StarAnime");
			star.animation.Blend("StarWait", 0.5f);
			star.animation.Blend("StarTap", 0.5f);
		}
	}

	private void Update() {
		_SetStarAnime();
		// Copying hoshiA into the static every frame applies its alpha factor to every Hoshi at
		// once.
		Hoshi.ColorA = hoshiA;
	}

	private void _Reset() {
		star.localPosition = starFirstPosition;
		_SetTextAlpha(0.0f);
		textMesh.gameObject.SetActive(true);
		_SetPictureStory(-1f);
	}

	private void _SetTextAlpha(float a) {
		var c = textMesh.color;
		c.a = a;
		textMesh.color = c;
	}

	private void ChangeBGM() {
		SoundManager.GetInstance().FadeoutBGM(3f, () => { // フェードアウト
			SoundManager.GetInstance().FadeinBGM(2f, BGMClips.BGM_Game_DL);
		});
	}

	private void _SetEmitStarParticle(bool enabled) {
		// Expects a child named starDustParticle with a legacy particleEmitter.
		star.Find("starDustParticle").gameObject.particleEmitter.emit = enabled;
	}

	// 演出: Fall, Fall2に応じたアニメーションを再生する. その間、背景をスカイカラーに染める
	private IEnumerator Fall(bool first) {
		string playAnime = (first) ? "Fall" : "Fall2";
		animation.Play(playAnime);
		// One frame passes so the restarted clip can reset before its state is read.
		yield return null; // アニメーションがリセットされるのを待つ

		shootingStarManager.emit = false;
		shootingStarManager.AllStarTap(); // すべて流れ星を消す

		if (star.gameObject.activeSelf) {
			// During the fall the star cannot be tapped, emits dust and follows the StarFall path
			// for starOutTime seconds.
			_SetStarEnabledTap(false);
			_SetEmitStarParticle(true);
			iTween.MoveTo(star.gameObject, iTween.Hash("path", iTweenPath.GetPath("StarFall"), "time", starOutTime, "easetype", starOutEaseType));
		}

		float t = 0f; // 時間
		// Progress is t / len clamped to 0..1; with len 4 and t 1 it is 0.25. The loop ends when
		// the clip stops, not when t reaches len.
		float len = animation[playAnime].length; // アニメ終了したかを判定する
		ChangeBGM();
		while (animation.IsPlaying(playAnime)) {
			t += Time.deltaTime;
			float x = Mathf.Clamp01(t / len); // 0.0f以上1.0f以下の値が入る
			FallingProgress = x;
			_SetBgColor(skyColorUp, skyColorBottom);

			yield return null;
		}
		IsFalling = false;
		// Forced to exactly 1, since the last t / len seen may have been below 1.
		FallingProgress = 1f;
	}

	/// <summary>
	/// Reports a new press: a mouse-down, or touch or mouse held now but not at the previous call.
	/// beforeTouched carries the state between calls.
	/// </summary>
	private bool _Tap() {
		// stage05.unity を参考にしている
		bool nowTouched = Input.touchCount > 0 || Input.GetMouseButton(0);
		bool nowDown = nowTouched && beforeTouched == false;
		beforeTouched = nowTouched;
		return (Input.GetMouseButtonDown(0) || nowDown);
	}

	/// <summary>
	/// Each call adds one while touch or mouse is held and resets to zero on release, so with
	/// several callers in one frame the count can pass 3 within a frame or two.
	/// </summary>
	private bool _Skip() {
		// stage05.unity を参考にしている
		bool nowTouched = Input.touchCount > 0 || Input.GetMouseButton(0);
		if (nowTouched) {
			downCount++;
		} else {
			downCount = 0;
		}
		return (downCount > 3);
	}

	private float _SkipTimeScale() {
		return (_Skip() ? 2.0f : 1.0f);
	}

	private IEnumerator TextFadein() {
		float t = 0.0f;
		// With textFadeTime 0.5 the fade takes 0.5 s, or 0.25 s while skipping; the alpha is set
		// to 1 after the loop because the loop exits before t / textFadeTime reaches 1.
		while (t < textFadeTime) {
			float a = Mathf.Clamp01(t / textFadeTime);
			_SetTextAlpha(a);
			t += Time.deltaTime * _SkipTimeScale();
			yield return null;
		}
		_SetTextAlpha(1f);
	}

	private IEnumerator TextFadeout() {
		float t = 0.0f;
		while (t < textFadeTime) {
			float a = 1f - Mathf.Clamp01(t / textFadeTime);
			_SetTextAlpha(a);
			t += Time.deltaTime * _SkipTimeScale();
			yield return null;
		}
		// Set to exactly 0 for the same reason as in TextFadein.
		_SetTextAlpha(0f);
	}

	/// <summary>
	/// Called by iTween when the StarIn move ends: dust stops and the star becomes tappable.
	/// </summary>
	private void _StartStarParticle() {
		_SetEmitStarParticle(false);
		_SetStarEnabledTap(true);
	}

	private void _SetStarEnabledTap(bool tap) {
		// Needs a Star component on the star or one of its children.
		star.GetComponentInChildren<Star>().EnabledTap = tap;
	}

	// 演出
	private IEnumerator PictureStory() {

		sky.localPosition = Vector3.zero;
		int progress = 0;
		_SetPictureStory(-1f);
		// The story starts with the box at its start position and waits one second.
		yield return new WaitForSeconds(1f);

		if (star.gameObject.activeSelf) {
			iTween.MoveTo(star.gameObject, iTween.Hash("path", iTweenPath.GetPath("StarIn"), "time", starInTime, "easetype", starInEaseType
				, "oncomplete", "_StartStarParticle", "oncompletetarget", gameObject));
			star.animation.Blend("StarWait", 0.5f);
			star.animation.Blend("StarTap", 0.5f);
		}

		{
			float t = 0f;
			// The intro slide runs progress from -1 toward 0 over 1.5 times changeTime; with
			// changeTime 0.5 that is 0.75 s, or half that while skipping.
			float T = changeTime * 1.5f;
			while (t < T) {
				float x = t / T;
				_SetPictureStory(-1f + x);
				t += Time.deltaTime * _SkipTimeScale();
				yield return null;
			}
		}
		yield return null;

		// Snaps to exactly page 0, since the loop stops just short of it, then shows the first
		// text and waits for its fade-in.
		_SetPictureStory(0f);
		yield return StartCoroutine(_StarSay(0));

		while (true) {

			// タップしなければ進まない
			if (_Tap() == false) {
				yield return null;
				continue;
			}

			// 最後の進行のときタップしたら終わり
			var finish = (progress == (stories.Length - 1));
			if (finish) {
				break;
			}

			// テキスト表示切り替え
			StartCoroutine(TextFadeout());

			// シーン進行アニメーションが切りかわるまで
			{
				float t = 0f;
				while (t < changeTime) {
					// Midway from page 1 to page 2 this passes 1.5.
					_SetPictureStory(progress + Mathf.Clamp01(t / changeTime)); // シーン切り替え
					t += Time.deltaTime * _SkipTimeScale();
					yield return null;
				}
			}

			// シーン切り替える
			_SetPictureStory(++progress);

			// Starといっしょにシーンを切り替える
			yield return StartCoroutine(_StarSay(progress)); // テキストをセット
		}
		textMesh.gameObject.SetActive(false);

		// ストーリーを終わらせる
		IsPictureStoryPlaying = false;
	}

	// プッとかトントンとかいう
	private IEnumerator _StarSay(int textIndex) {
		string text = GameString.GetString(textKeys[textIndex], false, true);
		textMesh.text = text;
		// Talk time grows by 0.17 s per character, so a 20-character text adds 3.4 s to any time
		// still left.
		starSayTime += (text.Length * 0.17f);
		yield return StartCoroutine(TextFadein());
	}

	public void StopShootingStar() {
		if (shootingStarManager != null) {
			shootingStarManager.emit = false;
		}
	}

	// 進行状態 0.0f(シーン0開始) ～ 1.0f(シーン1完了)
	private void _SetPictureStory(float progress) { // ローカル関数的
		// Uses the raw value before clamping: with the default 3.5, shooting stars keep coming
		// until halfway from page 3 to page 4.
		shootingStarManager.emit = (progress < stopEmitShootingStar); // 一定まで放出すれば終了なので, 放出終了は拾わない
		pictureStoryProgress = progress;
		int last = (colorTable.Length / 2) - 1;
		// Clamped to -1 through the last page; prog is the page index and amount the fraction
		// toward the next page.
		progress = Mathf.Clamp(progress, -1f, last);
		int prog = Mathf.FloorToInt(progress);
		float amount = progress - prog;
		float amount2 = Tween.linear(0f, 1f, amount);

		// Intro range -1 to 0: prog is -1, the box slides from storyBoxStartPosition toward page
		// 0, and page 0 fades in. The box x is set to the negative of the target x, so the target
		// page lands where the box origin was.
		if (prog < 0) {
			_SetBgColor(colorTable[0], colorTable[1]);
			Vector3 soldp = Tween.easeInOutQuint(storyBoxStartPosition.localPosition, stories[0].localPosition, amount);
			Vector3 wk = storyBox.localPosition;
			wk.x = -soldp.x;
			storyBox.localPosition = wk;
			storySprites[0].color = Color.Lerp(pictureFadeInColor, Color.white, amount2);
		} else if (prog <= 0 && amount <= 0 || last <= prog) {
			_SetBgColor(colorTable[prog + prog], colorTable[prog + prog + 1]);
			Vector3 p = stories[prog].localPosition;
			Vector3 wk = storyBox.localPosition;
			wk.x = -p.x;
			storyBox.localPosition = wk;
			storySprites[prog].color = Color.Lerp(Color.white, pictureFadeInColor, amount2);
		} else {
			// Between pages: at 1.25, prog is 1 and amount is 0.25, so the first colour is 25% of
			// the way from colorTable[2] to colorTable[4], page 1 dims toward pictureFadeInColor
			// and page 2 brightens to white.
			_SetBgColor(
				Color32.Lerp(colorTable[prog + prog], colorTable[prog + prog + 2], amount),
				Color32.Lerp(colorTable[prog + prog + 1], colorTable[prog + prog + 3], amount)
			);
			Vector3 soldp = Tween.easeInOutQuint(stories[prog].localPosition, stories[prog + 1].localPosition, amount);
			Vector3 wk = storyBox.localPosition;
			wk.x = -soldp.x;
			storyBox.localPosition = wk;
			storySprites[prog].color = Color.Lerp(Color.white, pictureFadeInColor, amount2);
			storySprites[prog + 1].color = Color.Lerp(pictureFadeInColor, Color.white, amount2);
		}
	}

	// メッシュの2つ(0, 1)の位置(color1)と、(2, 3)の位置(color2)に共通でその色をセットする
	private void _SetBgColor(Color32 color1, Color32 color2) {
		// Only the first four vertex colours are set, so the mesh needs at least four vertices;
		// vertices 0 and 2 get color1, and vertices 1 and 3 get color2.
		Mesh meshCopy = bgMeshFilter.sharedMesh;
		Color32[] aryColor = new Color32[meshCopy.vertexCount];
		aryColor[0] = color1; // 左上
		aryColor[1] = color2; // 右上
		aryColor[2] = color1; // 左下
		aryColor[3] = color2; // 右下
		meshCopy.colors32 = aryColor;
		bgMeshFilter.sharedMesh = meshCopy; // 参照セット(Unityは参照と値が暗黙的で苦労する...)
	}

	private void _SetHoshi() {
		// With orthographicSize 5, s is 4.9: x spans ±4.9 times the aspect, and y spans from -14.7
		// to 4.9, so stars fill four half-heights downward from the top.
		float orthographicSize = openingCamera.orthographicSize * 0.98f;
		float screenX = orthographicSize * openingCamera.aspect;
		for (int i = 0; i < hoshiCount; i++) {
			GameObject ins = (GameObject)Instantiate(hoshiPrefab);
			var hoshi = ins.GetComponent<Hoshi>();
			hoshi.SetParam(Random.Range(hoshiFreqMin, hoshiFreqMax), Random.Range(hoshiSizeMin, hoshiSizeMax));
			// Each star is drawn with the opening camera.
			hoshi.sprite.renderCamera = openingCamera;
			ins.transform.parent = objects;
			ins.transform.localPosition = new Vector3(Random.Range(-screenX, screenX), Random.Range(-orthographicSize - orthographicSize - orthographicSize, orthographicSize), 0f);
		}
	}
}
