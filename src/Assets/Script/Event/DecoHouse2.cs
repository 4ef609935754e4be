/*
 * Extends the walk-in house with two seats. Each entry also takes the first free seat, preferring
 * seat 0, and passes that seat's turned points and sit-time range to the character; when both
 * seats are taken, sitIndex stays -1 and the character only enters. Finish(sitIndex) releases both
 * the place and the seat. Windows light up only while there are more occupants than seated
 * characters, and the random decoration animation is switched off.
 */
using UnityEngine;
using System.Collections.Generic;

public class DecoHouse2: DecoHouse{

	[System.Serializable]
	public class SitParams{
		public Vector3 landPoint;
		public Vector3 rotatePoint;
		public Vector3 point;
		public float minTime;
		public float maxTime;
	}
	
	[SerializeField]
	SitParams[] m_SitParams;
	

	[SerializeField]
	int m_MaxSitCount = 5;

	/// <summary>
	/// Seat-taken flags; index 0 and 1 correspond to m_SitParams[0] and m_SitParams[1], which must
	/// exist for each index that is read.
	/// </summary>
	List<bool> m_IsSitting = new List<bool>(){false, false};

	/// <summary>
	/// Hides the base RoutineParam and adds seat data; isStayMode is true only when a seat was
	/// assigned.
	/// </summary>
	public class RoutineParam:DecoHouse.RoutineParam{

		public bool isStayMode;
		
		public int sitIndex;

		public Vector3 sitPoint;

		public Vector3 sitRotatePoint;

		public Vector3 sitLandPoint;

		public float minSitTime;

		public float maxSitTime;
	}

	public void Finish(int sitIndex)
	{
		Finish ();
		// An index of -1 means the character never got a seat, so only the place is released.
		if(sitIndex != -1)
			m_IsSitting[sitIndex] = false;
	}



	

	protected override DecopartsManager.Param IsUsable (Character chara)
	{
		if(IsAllBusy()){
			return null;
		}
		
		// 座標が近い？
		Vector3 charaPoint = chara.transform.localPosition - transform.localPosition;

		Vector3 entryPoint = RevisionTurn(m_EntryPoint);
		
		for (int i = 0; i < m_MaxEnteringCount; i++) {
			if ((entryPoint - charaPoint).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR) {
				return null;
			}
			// 決定
			m_EnteringCount ++;
			
			DecoHouse2.RoutineParam param = new DecoHouse2.RoutineParam();
			
			param.entryPoint = entryPoint;
			param.thresholdPoint = RevisionTurn(m_ThresholdPoint);
			param.stayPoint = RevisionTurn(m_StayPoint);
			param.thresholdPointReachTime = m_ThresholdPointReachTime;
			param.stayPointReachTime = m_StayPointReachTime;
			param.stayAnimTime = m_StayAnimTime;
			param.minStayCount = m_MinStayCount;
			param.maxStayCount = m_MaxStayCount;
			
			// With both seats taken, isStayMode stays false and sitIndex stays -1.
			param.sitIndex = -1;
			// Seat 0 wins when both are free; seat 1 is used only when seat 0 is already taken.
			if(!m_IsSitting[0])
			{
				int i0=0;
				param.isStayMode = true;
				param.sitIndex = i0;
				param.sitPoint = RevisionTurn(m_SitParams[i0].point);
				param.sitRotatePoint = RevisionTurn(m_SitParams[i0].rotatePoint);
				param.sitLandPoint = RevisionTurn(m_SitParams[i0].landPoint);
				param.minSitTime = m_SitParams[i0].minTime;
				param.maxSitTime = m_SitParams[i0].maxTime;
				m_IsSitting[i0] = true;
			}
			else if(!m_IsSitting[1])
			{
				int i2 = 1;
				param.isStayMode = true;
				param.sitIndex = i2;
				param.sitPoint = RevisionTurn(m_SitParams[i2].point);
				param.sitRotatePoint = RevisionTurn(m_SitParams[i2].rotatePoint);
				param.sitLandPoint = RevisionTurn(m_SitParams[i2].landPoint);
				param.minSitTime = m_SitParams[i2].minTime;
				param.maxSitTime = m_SitParams[i2].maxTime;
				m_IsSitting[i2] = true;
			}

			// Uses the fixed running state, not the configurable changeState.
			return CreateParam (CharacterState.Decoparts_DecoHouseRunning, param);
		}
		return null;
	}

	/// <summary>
	/// Empty override, so no random decoration animation plays.
	/// </summary>
	public override void PlayAnimation(){}

	public override void ToggleLightUp()
	{
		int sitCount = 0;
		
		if(m_IsSitting[0])
			sitCount ++;
		
		if(m_IsSitting[1])
			sitCount ++;
		
		// Seated characters do not count toward the light; for example, three entered with two
		// seated gives 1, so the window lights up.
		if(m_EnteringCount - sitCount > 0){
			//出入りする
			m_LightUpWindow.SetActive(true);
			m_LightDownWindow.SetActive(false);
		}else{
			//誰もいないとき
			m_LightUpWindow.SetActive(false);
			m_LightDownWindow.SetActive(true);
		}
	}
}
