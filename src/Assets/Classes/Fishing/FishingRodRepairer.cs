using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class  FishingRodRepairer : MonoBehaviour
{
	private float m_AccumulatedTime = 0.0f;
	private float CHECK_INTERVAL_TIME_SEC = 1.0f;
	
	/// <summary>
	/// 修理中の銛です。修理中でなければ ItemList.NONE です。
	/// </summary>
	private ItemList m_RepairingRod = ItemList.NONE;
	
	void Update()
	{
		m_AccumulatedTime += Time.deltaTime;
		
		if( m_RepairingRod != ItemList.NONE && m_AccumulatedTime > CHECK_INTERVAL_TIME_SEC )
		{
			m_AccumulatedTime = 0.0f;
			
			CheckRepairingRod( m_RepairingRod );
		}
	}
	
	/// <summary>
	/// アプリの起動時に呼んで下さい。
	/// </summary>
	public void ResumeRepair()
	{
		foreach( var rod in GetRodInfos() )
		{
			if( rod.Value.time != string.Empty )
			{
#if UNITY_EDITOR
					Debug.Log( "  " + rod.Key + " is repairing" );
#endif
				m_RepairingRod = GameController.GetItemNameByName( rod.Key );
					
				break;
			}
		}
	}
	
	/// <summary>
	/// 銛の修理を開始します。
	/// </summary>
	public void StartRepair( ItemList rodItem )
	{
		FishingModel.RodInfo rodInfo = GetRodInfo( rodItem );
		ItemListParam.InnerClass row = GameController.sInstance.m_ItemList.Param.FirstOrDefault( c => c.ObjectName == rodItem );
		
		// ゲームサーバー時刻から現在時刻を取得します。
		rodInfo.time = GameController.GetAfterTime( (long)row.WaitTime ).ToString();
		
		m_RepairingRod = rodItem;
		
#if UNITY_EDITOR
		Debug.Log( "FishingRodRepairer.StartRepair() : "  + rodItem );
#endif
	}

	/// <summary>
	/// 指定された銛の修理完了時刻を取得します。
	/// </summary>
	public string GetRepairFinishTime( ItemList rodItem )
	{
		return GetRodInfo( rodItem ).time;
	}
	
	/// <summary>
	/// 指定された銛が修理中か取得します。
	/// </summary>
	public bool IsRepairering( ItemList rodItem )
	{
		FishingModel.RodInfo rodInfo = GetRodInfo( rodItem );
		
		var result = ( rodInfo.time != string.Empty );
		
#if UNITY_EDITOR
		Debug.Log( "FishingRodRepairer.IsRepairering : " + rodItem + " = " + result );
#endif
		
		return result;
	}
	
	/// <summary>
	/// 銛を修理中か取得します。
	/// </summary>
	public bool IsExistRepairingRod()
	{
		return m_RepairingRod != ItemList.NONE;
	}
	
	public bool IsRodBroken( ItemList rodItem )
	{
		FishingModel.RodInfo rodInfo = GetRodInfo( rodItem );
		
		return rodInfo.count <= 0;
	}
	
	/// <summary>
	/// 修理中の銛を取得します。（修理中の銛がなければ ItemList.NONE。）
	/// </summary>
	public ItemList GetRepairingRod()
	{
		return m_RepairingRod;
	}

	public void FinishRepairRod( ItemList rodItem )
	{
		FishingRodParam.Param row = FishingController.GetRodParam( rodItem );
		
		GetRodInfo( rodItem ).time = string.Empty;
		GetRodInfo( rodItem ).count = row.MaxCount;
		
		m_RepairingRod = ItemList.NONE;
	}
	
	private void CheckRepairingRod( ItemList rodItem )
	{
		FishingModel.RodInfo rodInfo = GetRodInfo( rodItem );
		long diffMilliSec = GameController.GetDiffTime( long.Parse( rodInfo.time ) );
		
		if( diffMilliSec >= 0 )
		{
			FinishRepairRod( rodItem );
			
			FishingController.sInstance.OnFinishRepairingRod( rodItem );
		}
	}
	
	private SortedDictionary<string, FishingModel.RodInfo> GetRodInfos()
	{
		return FishingController.sInstance.m_RodList;
	}
	
	private FishingModel.RodInfo GetRodInfo( ItemList rod )
	{
		var rodInfos = FishingController.sInstance.m_RodList;
		if( rodInfos.ContainsKey( rod.ToString() ) )
		{
			return rodInfos[ rod.ToString() ];
		}
		else
		{
			return null;
		}
	}
}
