/*
 * Runs a castle deco that characters can enter, counting them through Assign and Release against a
 * capacity. IsUsable admits a character standing within entry range of the transformed entry point
 * while there is room, and hands that point to the castle character state. Door visuals are
 * reference counted, so they open on the first OpenDoor and close on the last CloseDoor, and they
 * are reset every frame while the object is not fixed. While fixed, Update plays a random idle
 * animation on a gimik object at random intervals, and PlayGimik plays the matching astonish clip.
 * Tapping spawns particle prefabs chosen by name, depending on whether the castle is turned.
 */
using UnityEngine;
using System.Collections;

/*
 * 城デコっちゅっちゅ
 * ・城に出入りした時の挙動を作るため、独立した処理に。
 * ・複数あるルートのどれに行くかで、手前側に居るのか奥側に居るのかが重要だったので、
 * 　外部からここに問い合わせが出来るようにした。
 */

public class Castle : DecopartsManager
{

	/// <summary>
	/// Bounds in seconds for the random wait between idle gimik animations; _UpdateGimik draws a
	/// new wait from this range each time the countdown runs out.
	/// </summary>
	[SerializeField] private float minAutoGimikAnimeInterval = 3.0f;
	[SerializeField] private float maxAutoGimikAnimeInterval = 8.0f;
	/// <summary>
	/// Largest number of characters counted by Assign before IsAllBusy reports true and IsUsable
	/// refuses new entries.
	/// </summary>
	[SerializeField] private int   capacity                  = 4;

	// 転置後のエントリーポイント
	[SerializeField]	public Vector3 entryPoint;

	// 転置後の合流ポイント
	[SerializeField]	public Vector3 relayPoint;

	// 合流ポイントの可否
	[SerializeField]	public int relayRouteMask;

	// デフォルトを 1/5 に
	[SerializeField]	public int exitParsent = 20;

	/// <summary>
	/// The values are distinct bit flags (1, 2, 4 up to 4096), so they can be combined into masks,
	/// but an Action's type field holds a single value.
	/// </summary>
	public enum ActionType
	{
		// 歩いて移動します（目的地まで）
		Walk         = 1 <<  0,

		// 走って移動します（目的地まで）
		Run          = 1 <<  1,

		// 跳んで移動します（目的地まで）
		Jump         = 1 <<  2,

		// なんか気が向いたらキョロキョロします
		LookAround   = 1 <<  3,

		// まっすぐ前とか見ます
		LookAt       = 1 <<  4,

		// ドアを開けます（なんか気の利いたアニメに置き換えます）
		OpenDoor     = 1 <<  5,

		// ドアを閉めます（同上）
		CloseDoor    = 1 <<  6,

		// なんか気が向いたらボーっとします（10〜20秒）
		Wait         = 1 <<  7,

		// 猫が逃げちゃいます
		Escape       = 1 <<  8,

		// 眠ったりします
		Sleep        = 1 <<  9,

		// 座ったり
		Sit          = 1 << 10,

		// しょぼしょぼのポーズ（寄っかかるのかな？）
		Pose		 = 1 << 11,

		// スライドな
		Slide		 = 1 << 12,
	}

	/// <summary>
	/// PlayGimik reads array slot value minus one, so Cat uses index 0 and Pumpkin index 1 of
	/// gimikObject and astonishAnime.
	/// </summary>
	public enum GimikType
	{
		None,
		Cat,
		Pumpkin,
	};

	[System.Serializable]
	public class Route
	{
		// ", " で区切って複数記述可能です
		public string routeName;

		// 行動パターン
		public Action[] actions;

		// “行きに来るとき”は、ここで指定したルートが次に処理されます。
		// 戻りのルート側で指定することも出来ます。
		public int nextRoutes;

		/// <summary>
		/// Marked NonSerialized, so it is not saved with the route and starts at zero on each load.
		/// </summary>
		[System.NonSerialized] public long lastUseTime;

		public bool returnRoute;

		public bool disableHistory;

		public bool usableSingle;

		/// <summary>
		/// ResetUsingFlag clears this on every route.
		/// </summary>
		public bool isUsing;

		public int relationalRoute;

		public float charaRotate;
	}

	[System.Serializable]
	public class Action
	{
		// とりあえず座標系はローカル固定
		public Vector3 point;
		public ActionType type;
		public Vector3 paramPoint;
		public float randomPosition;
		public float paramFloat1;
		public float paramFloat2;
		public GimikType gimik;
	}

	/// <summary>
	/// Carries the transformed entry point into the castle character state through CreateParam.
	/// </summary>
	public class RoutineParam
	{
		public Vector3 entryPoint;
	}

	//out side get
	[SerializeField] public GameObject[] TapParticle;
	[SerializeField] public Transform[] TapParticlePosition;
	[SerializeField]	public Vector3 sitdownOffset;

	public Route[]	routes;

	[SerializeField] private GameObject[] openDoorObjects;

	[SerializeField] private GameObject[] openDoorParticle;

	[SerializeField] private GameObject[] closeDoorObjects;
	/// <summary>
	/// Number of OpenDoor calls not yet matched by CloseDoor; the open door objects show while it
	/// is above zero.
	/// </summary>
	private int doorCount;

	[SerializeField] private GameObject[] gimikObject;
	[SerializeField] private AnimationClip[] astonishAnime;
	[SerializeField] private AnimationClip[] defaultAnime;
	/// <summary>
	/// Seconds left until the next idle gimik animation. It starts at zero, so the first fixed
	/// Update plays one at once.
	/// </summary>
	private float autoGimikAnimeInterval;

	public override Vector3[] GetEntryPoints()
	{
		// Returns a single point, passed through RevisionTurn so it follows the castle's turned
		// orientation.
		return new Vector3[] { RevisionTurn(entryPoint) };
	}

	public override bool IsBusy()
	{
		// Busy as soon as one character is assigned, while IsAllBusy waits until capacity is
		// reached.
		return (catCount != 0);
	}

	public override bool IsAllBusy()
	{
		return capacity <= catCount;
	}

	public override bool IsPlayingAnimation()
	{
		return false;
	}

	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		return false;
	}

	public override bool IsAnimationEnable()
	{
		// Animations are enabled only while no character is assigned.
		return catCount == 0;
	}

	protected override DecopartsManager.Param IsUsable(Character chara)
	{
		// Refuses early when full; with capacity 4 and catCount 4, no param is created.
		if (IsAllBusy()) return null;

		Vector3 charaLPos = chara.transform.localPosition;

		// The local variable hides the serialized field of the same name, so the field has to be
		// read as this.entryPoint.
		Vector3 entryPoint = TransformPoint(this.entryPoint);
		// 転置して仕様に合わせる

		if ((entryPoint - charaLPos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR) return null;
		// 使用するには遠すぎる

		RoutineParam param = new RoutineParam();
		param.entryPoint = entryPoint;
		// catCount is not changed here; it only moves through Assign and Release.
		return CreateParam(CharacterState.Decoparts_Castle, param);
	}

	void Start()
	{
		_ResetDoorState();
	}

	protected override void Update()
	{
		base.Update();

		// While the part is not fixed, the door count and visuals are reset every frame and idle
		// gimik animations are paused.
		if (!objManager.IsFixed())
		{
			_ResetDoorState();
		}
		else
		{
			_UpdateGimik();
		}
	}

	/// <summary>
	/// OverRide用
	/// </summary>
	public override void TapAction()
	{
		EffectStart();
	}

	/// <summary>
	/// タップした時のエフェクト
	/// </summary>
	public void EffectStart()
	{
		if (TapParticle.Length <= 0)
		{
			return;
		}
		
		// Prefabs are matched by exact name: the outside view uses the plain L and R names and the
		// turned view the ___turn variants. L is placed at local z +1 and R at z -1, both 3.5 up.
		for (int i = 0; i < TapParticle.Length; i++)
		{

			GameObject effect = TapParticle[i];

			if (effect != null)
            {
				//OutSideの場合 
				if (IsTurned() == false)
                {
                    if (effect.name == "TapParticle2_L")
                        {
                            GameObject particleL = (GameObject)Instantiate(effect);
                            // Parenting to the castle makes the following localPosition relative
                            // to the castle.
                            particleL.transform.parent = transform;
                            particleL.transform.localPosition = new Vector3(0.0f, 3.5f, 1.0f);
                        }
                        else if (effect.name == "TapParticle2_R")
                        {
                            GameObject particleR = (GameObject)Instantiate(effect);
                            particleR.transform.parent = transform;
                            particleR.transform.localPosition = new Vector3(0.0f, 3.5f, -1.0f);
                        }
                //Insideの場合
                }
				else
                {
                    if (effect.name == "TapParticle2_L___turn")
                        {
                            GameObject particleL = (GameObject)Instantiate(effect);
                            particleL.transform.parent = transform;
                            particleL.transform.localPosition = new Vector3(0.0f, 3.5f, 1.0f);
                        }
                        else if (effect.name == "TapParticle2_R___turn")
                        {
                            GameObject particleR = (GameObject)Instantiate(effect);
                            particleR.transform.parent = transform;
                            particleR.transform.localPosition = new Vector3(0.0f, 3.5f, -1.0f);
                        }
                }
	        
            }
		}

		// Coroutine用のパーティクル起動
		foreach (GameObject effect in TapParticle)
		{
			if (effect == null) continue;
			// The emitter is looked up on the prefab entry itself, not on the spawned copies. It
			// is switched on, and ParticleWait switches it off three seconds later.
			ParticleEmitter particle = effect.GetComponent<ParticleEmitter>();
			if (particle != null)
			{
				particle.emit = true;
				StartCoroutine(ParticleWait(particle));
			}
		}
	}

	// パーティクル停止
	private IEnumerator ParticleWait(ParticleEmitter particle)
	{
		yield return new WaitForSeconds(3f);
		particle.emit = false;
	}

	/// <summary>
	/// Passing true shows every openDoorObjects entry and hides every closeDoorObjects entry;
	/// passing false does the opposite.
	/// </summary>
	private void _SetDoorObjects(bool open)
	{
		foreach (GameObject door in openDoorObjects)
		{
			door.SetActive(open);
		}
		foreach (GameObject door in closeDoorObjects)
		{
			door.SetActive(!open);
		}
	}

	private void _ResetDoorState()
	{
		doorCount = 0;
		_SetDoorObjects(false);
	}

	public void OpenDoor()
	{
		// Post-increment: only the call that takes the count from 0 to 1 opens the doors and
		// spawns particles. Overlapping opens only add to the count.
		if (doorCount++ == 0)
		{
            // ドアを開ける
			_SetDoorObjects(true);
			if (openDoorParticle.Length > 0)
			{
				foreach (GameObject effect in openDoorParticle)
				{
					if (effect != null)
					{
						if (IsTurned() == false)
						{
							// The outside view spawns OpenDoorParticle at local x -3, and the
							// turned view spawns the ___turn variant mirrored at x +3.
							if (effect.name == "OpenDoorParticle")
							{
								GameObject particle = (GameObject)Instantiate(effect);
                                particle.SetParent(transform);
								particle.transform.localPosition = new Vector3(-3.0f, 3.5f, -0.1f);
							}
						}
                        else if (effect.name == "OpenDoorParticle___turn")
						{
							GameObject particle = (GameObject)Instantiate(effect);
							particle.SetParent(transform);
							particle.transform.localPosition = new Vector3(3.0f, 3.5f, -0.1f);
						}
					}
				}
			}
		}
	}

	public void CloseDoor()
	{
		// Pre-decrement: the doors close only when the last opener closes, so two OpenDoor calls
		// need two CloseDoor calls.
		if (--doorCount == 0)
		{
			_SetDoorObjects(false);
		}
	}

	public void PlayGimik(GimikType type)
	{
		int i = (int)type - 1;
		gimikObject[i].animation.Play(astonishAnime[i].name);
	}

	private void _UpdateGimik()
	{
		autoGimikAnimeInterval -= Time.deltaTime;
		if (autoGimikAnimeInterval > 0.0f) return;
		// A new wait is drawn only after the countdown expires. With bounds of 3 and 8, the next
		// idle animation comes 3 to 8 seconds later.
		autoGimikAnimeInterval = Random.Range(minAutoGimikAnimeInterval, maxAutoGimikAnimeInterval);

		if (gimikObject.Length > 0)
		{
			// The int overload of Random.Range excludes its upper bound, so ind is always a valid
			// gimikObject index. defaultAnime needs a clip at the same index.
			int ind = Random.Range(0, gimikObject.Length);
			Animation anime = gimikObject[ind].animation;
			// An animation that is already playing, such as an astonish clip from PlayGimik, is
			// not interrupted, and that wait is spent anyway.
			if (anime != null && !anime.isPlaying)
			{
				anime.Play(defaultAnime[ind].name);
			}
		}
	}

	/// <summary>
	/// Number of characters currently counted as inside; compared against capacity.
	/// </summary>
	private int catCount;

	public void Assign()
	{
		++catCount;
	}

	public void Release()
	{
		--catCount;
	}

	public void ResetUsingFlag()
	{
		foreach (Route route in routes)
		{
			route.isUsing = false;
		}
	}

}
