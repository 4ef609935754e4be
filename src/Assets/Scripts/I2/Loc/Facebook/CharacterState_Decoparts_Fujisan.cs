/** 富士山と猫のステート */
public class CharacterState_Decoparts_Fujisan : CharacterState_DecopartsBase {
	/// <summary>
	/// The character walks back here at the end of the routine.
	/// </summary>
	private UnityEngine.Vector3 m_EntryPosition;
	private UnityEngine.Vector3 m_ActionPosition;
	private UnityEngine.Vector3 m_MiddlePosition;
	private Fujisan m_Decoparts = null;
	private Fujisan.RoutineParam m_Param = null;

	public CharacterState_Decoparts_Fujisan( Character chara, CharacterAnimeManager anime ) : base( chara, anime, CharacterState.Decoparts_Fujisan )
	{
	}

	public override void OnFinished()
	{
		// The shadow is restored first, and then the decoration is finished with the param's
		// useFlag.
		RestoreShadow();
		base.OnFinished();
		if(m_Decoparts != null){
			m_Decoparts.Finish(m_Param.useFlag);
		}
	}

	/** デコパーツ移動中 */
	protected override System.Collections.IEnumerator OnDecopartsMoving()
	{
		RestoreShadow();
		if( m_Decoparts != null ){
			m_Decoparts.transform.localScale = UnityEngine.Vector3.one;
			m_Decoparts.transform.localRotation = UnityEngine.Quaternion.Euler(UnityEngine.Vector3.zero);
			m_Decoparts.OnDecopartsMoving();
		}
		RunAsyncAndBlockedResume(base.OnDecopartsMoving());
		yield return null;
	}

	/** デコパーツ演出 */
	protected override System.Collections.IEnumerator DecopartsRoutine( object param_, bool resumed )
	{
		// The decoration is found with GetComponent instead of a cast, so m_Decoparts is null if
		// no Fujisan component is attached.
		m_Decoparts = decoparts.GetComponent<Fujisan>();
		m_Param = (Fujisan.RoutineParam)param_;
		m_EntryPosition = m_Param.entryPoint;
		m_ActionPosition = m_Param.actionPoint;
		playing = true;

		// action位置に向かっていく.
		GotoWalkLinerNoNormalize(m_ActionPosition);
		yield return null;
		// Places the character exactly on the action point after the walk.
		SetPosition(m_ActionPosition);
		
		// Random.Range(0,3)==0 gives a one-in-three chance of the drumming variant; otherwise the
		// character waits with its back turned.
		bool isAmanoIwato = UnityEngine.Random.Range(0,3) == 0;
		if(isAmanoIwato){
			character.SetFront();
			float now = 0.0f;
			PlayLoop(CharaAnime.DrumNoTool);
			while(m_Decoparts.HasSunAppeared() == false){
				now += UnityEngine.Time.deltaTime;
				// The side follows whole elapsed seconds: at 0.5 s it still faces front, at 1.3 s
				// it faces right, and at 2.1 s it faces left.
				if((int)now % 2 == 1){
					character.SetRight();
				}else if((int)now % 2 == 0 && (int)now != 0){
					character.SetLeft();
				}
				// Once waitAppearTime has passed, the sun is requested every frame until
				// HasSunAppeared reports true.
				if(m_Param.waitAppearTime < now){
					m_Decoparts.RequestAppearSunlize();
				}
				yield return null;
			}
		}else {
			SetLookDirection(decoparts.transform.localPosition);
			character.SetBack();
			float now = 0.0f;
			PlayLoop(CharaAnime.Wait);
			while(m_Decoparts.HasSunAppeared() == false){
				now += UnityEngine.Time.deltaTime;
				if(m_Param.waitAppearTime < now){
					m_Decoparts.RequestAppearSunlize();
				}
				yield return null;
			}
		}

		{
			character.SetFront();
			SetLookDirection(decoparts.transform.localPosition);
			PlayLoop(CharaAnime.Glad);
			yield return null;
			float now = 0.0f;
			float limit = m_Param.waitHideTime;
			// The glad pose holds until the sun hides on its own or waitHideTime passes. The hide
			// is then requested anyway, and the next loop waits until the sun is gone.
			while(m_Decoparts.HasSunAppeared() == true){
				now += UnityEngine.Time.deltaTime;
				if(limit < now){
					break;
				}
				yield return null;
			}
			m_Decoparts.RequestHideSunlize();
			while(m_Decoparts.HasSunAppeared() == true){
				yield return null;
			}
		}

		PlayAnimeAsync(CharaAnime.GladMute);
		yield return null;
		// A 50% chance of an extra FarmCare animation before walking back.
		if(UnityEngine.Random.Range(0,2) == 0){
			PlayAnimeAsync(CharaAnime.FarmCare);
		}

		// entry位置で終わる
		GotoWalkLinerNoNormalize(m_EntryPosition);
		yield return null;
	}
}
