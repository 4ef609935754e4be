/*
 * Runs the same grow, wait, tap and shrink state machine as the pear mole, but pays out flower
 * seeds, and only after the "SearchSeed" tutorial is finished. A tapped big mole turns its tap
 * count into seed draws; a tapped small mole gets one draw with probability NORMAL_MOLE_SEED_RATE.
 * WaitDestroy records the tap achievements, and m_SeedRoutines keeps the object alive until the
 * seed-spawning coroutines have finished.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MoleAnimationManager : MonoBehaviour {
	public int m_MapId;
	public exSprite m_MoleSprite;
	public bool m_IsBigAnimal;
	public ParticleEmitter m_Particle;
	public FlowerSeed m_FlowerSeedPrefab;
	float m_DeltaTime = 0;
	float m_MoleScale = 0.02f;
	float m_MoleReturnTime = 1.0f;
	/// <summary>
	/// The field's default is zero, so a mole begins in START; NONE is not assigned in this class.
	/// </summary>
	public enum AnimState {
		NONE = -1,
		START = 0,
		TOUCH = 1,
		WAIT = 2,
		END = 3,
		WAIT_DESTROY = 4,
	}
	AnimState m_AnimState;
	float m_RandomWait;
	bool m_IsTouched;
	float m_BigMoleTimer = 0;
	/// <summary>
	/// Length in seconds of a big mole's tap window, counted from its first tap by m_BigMoleTimer.
	/// </summary>
	float m_BigMoleLimit = 5;
	public TextMeshHelper m_Counter;
	int m_TouchCount = 0;
	/// <summary>
	/// Number of seed coroutines still running. WaitDestroy holds off Destroy until this reaches
	/// zero, because destroying this object would stop those coroutines mid-spawn.
	/// </summary>
	int m_SeedRoutines = 0;
	
	void Start()
	{
		m_RandomWait = Random.Range(30f, 120f);
		m_MoleScale = m_IsBigAnimal ? 0.03f : 0.01f;
		m_MoleReturnTime = m_IsBigAnimal ? 0.2f : 1.0f;
		m_BigMoleTimer = 0;
		m_TouchCount = 0;
		if(m_Counter != null)
			m_Counter.gameObject.SetActive(false);
	}

	void Update ()
	{
		// Excluding END and WAIT_DESTROY keeps a finished mole from re-entering EndAnimation,
		// which would release the map id and drop seeds again.
		if (m_IsBigAnimal && m_IsTouched && m_AnimState != AnimState.END && m_AnimState != AnimState.WAIT_DESTROY)
		{
			m_BigMoleTimer += Time.deltaTime;
			if (m_BigMoleTimer > m_BigMoleLimit)
			{
				m_AnimState = AnimState.END;
			}
		}
		switch (m_AnimState)
		{
		case AnimState.START:
			StartAnimation ();
			break;
		case AnimState.WAIT:
			WaitAnimation ();
			break;
		case AnimState.TOUCH:
			TouchAnimation ();
			break;
		case AnimState.END:
			EndAnimation ();
			break;
		case AnimState.WAIT_DESTROY:
			break;
		}
	}

	void StartAnimation ()
	{
		// A fixed 0.2 per frame, so the grow-in always takes five frames.
		m_DeltaTime += 0.2f;
		//スケール変更
		m_MoleSprite.scale = Vector2.Lerp (new Vector2 (m_MoleScale, 0), new Vector2 (m_MoleScale, m_MoleScale), m_DeltaTime);
		
		if (m_DeltaTime >= 1.0f)
		{
			m_DeltaTime = 0;
			m_AnimState = AnimState.WAIT;
		}
	}
	
	void WaitAnimation ()
	{
		m_DeltaTime += Time.deltaTime;
		
		if (m_DeltaTime >= m_RandomWait)
		{
			m_DeltaTime = 0;
			m_AnimState = AnimState.END;
		}
	}
	
	void TouchAnimation ()
	{
		m_DeltaTime += Time.deltaTime;
		//叩かれてからプレハブを動かすまで2秒あるよ
		if (m_DeltaTime >= 2f)
		{
			m_DeltaTime = 0;
			m_MoleSprite.transform.localEulerAngles = Vector3.zero;
			// A big mole still inside its tap window returns to WAIT with its random wait
			// restarted; every other mole leaves.
			m_AnimState = (m_IsBigAnimal && m_BigMoleTimer <= m_BigMoleLimit) ? AnimState.WAIT : AnimState.END;
		}
		else if (m_DeltaTime >= m_MoleReturnTime)
		{
			m_MoleSprite.scale = Vector2.Lerp(new Vector2(m_MoleScale, m_MoleScale), new Vector2(m_MoleScale, m_MoleScale), m_DeltaTime - m_MoleReturnTime);
		}
		else
		{
			m_MoleSprite.scale = Vector2.Lerp(new Vector2(m_MoleScale, m_MoleScale), new Vector2(m_MoleScale, m_MoleScale / 2), m_DeltaTime * 10f);
		}
	}
	
	void EndAnimation ()
	{
		// Runs at triple speed: the height hits zero at about 0.33 s and the payout comes at about
		// 0.67 s.
		m_DeltaTime += Time.deltaTime * 3f;
		m_MoleSprite.scale = Vector2.Lerp (new Vector2 (m_MoleScale, m_MoleScale), new Vector2 (m_MoleScale, 0), m_DeltaTime);
		
		if(m_DeltaTime >= 2f)
		{
			//destroy待ち
			if(m_IsBigAnimal)
			{
				AnimalController.sInstance.DecrementMoleCount();
				// A big mole that was never tapped, or that leaves before the tutorial step, still
				// releases its count and map id but drops nothing.
				if(m_IsTouched && TutorialController.IsTutorialEnd("SearchSeed")) {
					//大モグラの種個数計算
					var num = Mathf.Clamp(m_TouchCount / FlowerBedSettings.BIG_MOLE_SEED_RATIO, 0, FlowerBedSettings.BIG_MOLE_MAX_COUNT);
					var drop = new List<Pair<ItemList, int>>(); 
					// One draw per unit of the tap count divided by BIG_MOLE_SEED_RATIO, clamped
					// to 0..BIG_MOLE_MAX_COUNT.
					for(var i = 0; i < num; i++)
						drop.Add(FlowerBedSettingsUtil.I.LotBigMole());
					
					StartCoroutine(_AnySeeds(drop));
				}
			}
			else
			{
				// All three conditions must hold; with a rate of 0.3, about three in ten tapped
				// small moles drop a seed.
				if (m_IsTouched && TutorialController.IsTutorialEnd("SearchSeed") && Random.value < FlowerBedSettings.NORMAL_MOLE_SEED_RATE)
				{
					// Mole用
					var drop = FlowerBedSettingsUtil.I.LotNormalMole();
					StartCoroutine(_AutoGetSeedAnimation(drop));
				}
			}

			//現在のマップを削除
			AnimalController.sInstance.DeleteMoleMapId(m_MapId);
			StartCoroutine (WaitDestroy ());
			m_AnimState = AnimState.WAIT_DESTROY;
		}
	}
	
	public void TouchAnimal ()
	{
		if(m_IsBigAnimal)
		{
			if(m_BigMoleTimer > m_BigMoleLimit)
			{
				return;
			}
			
			if (m_Particle != null)
			{
				m_TouchCount++;
				if(m_TouchCount > 0) {
					// The counter steps up: size 0.2 and white below 10 taps, 0.3 and yellow from
					// 10, 0.4 and red from 20.
					m_Counter.GetComponent<TextMesh>().characterSize = m_TouchCount >= 20 ? 0.4f : m_TouchCount >= 10 ? 0.3f : 0.2f;
					m_Counter.Color = m_TouchCount >= 20 ? new Color(0.976f, 0.275f, 0.435f) : m_TouchCount >= 10 ? Color.yellow : Color.white;
					m_Counter.SetText(m_TouchCount.ToString());
					m_Counter.animation.Play("Counter");
					m_Counter.gameObject.SetActive(true);					
				}
				StartCoroutine(OneShotParticle());
			}
		}
		else
		{
			// A small mole counts only its first tap, and the live mole count drops at that
			// moment.
			if (m_IsTouched)
				return;
			m_MoleSprite.GetComponent<exSpriteAnimation>().Stop();
			//カウント取っとく
			AnimalController.sInstance.DecrementMoleCount();
		}
		m_IsTouched = true;
		GameController.CreateExpStar (gameObject, ItemList.WHEAT);
		EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.BarnEnter2, -1);
		m_DeltaTime = 0;
		m_AnimState = AnimState.TOUCH;
	}

	IEnumerator OneShotParticle()
	{
		m_Particle.emit = true;
		yield return new WaitForSeconds(0.3f);
		m_Particle.emit = false;
	}

	IEnumerator WaitDestroy()
	{
		var elapsedTime = 0f;
		// Achievements are recorded once, before any waiting: a big mole overwrites
		// MAX_TAP_BIG_MOLE with its tap count, and a tapped small mole adds one to DESTROY_MOLE.
		if (m_IsTouched)
		{
			if (m_IsBigAnimal)
			{
				AchievementController.sInstance.Overwrite("MAX_TAP_BIG_MOLE", m_TouchCount);
			}
			else
			{
				AchievementController.sInstance.CountUp("DESTROY_MOLE", 1);
			}
		}
		int count;
		do
		{
			count = 0;
			elapsedTime += Time.deltaTime;
			
			if(elapsedTime < 5.0f) {
				//獲得した種が残っている場合は消さない
				foreach(Transform trans in transform)
				{
					if(trans.name == "ExpStar(Clone)")
					{
						count++;
						yield return null;
					}
				}
			}
		} while(count != 0);
		// The star wait gives up after about five seconds, but the seed coroutines are waited on
		// with no time limit.
		while(m_SeedRoutines > 0)
			yield return null;
		Destroy(gameObject);
	}
	
	IEnumerator _AnySeeds(List<Pair<ItemList, int>> seeds)
	{
		// The increment happens before the first yield, so the counter is already above zero when
		// EndAnimation starts WaitDestroy in the same frame.
		m_SeedRoutines++;
		foreach(var seed in seeds)
		{
			StartCoroutine(_AutoGetSeedAnimation(seed));
			yield return new WaitForSeconds(0.3f);
		}
		m_SeedRoutines--;
	}
	
	IEnumerator _AutoGetSeedAnimation(Pair<ItemList, int> seed)
	{
		m_SeedRoutines++;
		for(var i = 0; i < seed.Value; i++)
		{
			FlowerSeed p = (FlowerSeed)Instantiate(m_FlowerSeedPrefab);
			p.transform.parent = GameController.sInstance.m_FlowerSeedBox.transform;
			p.transform.position = transform.position;
			p.transform.localScale = Vector3.one;
			p.gameObject.SetActive(true);
			// Each spawned seed carries an amount of 1, so a pair with Value 3 becomes three
			// separate one-seed objects, 0.2 s apart.
			p.SetItem(seed.Key, 1);
			p.StartToShutterAnimation(seed);
			
			yield return new WaitForSeconds(0.2f);
		}
		m_SeedRoutines--;
	}
}
