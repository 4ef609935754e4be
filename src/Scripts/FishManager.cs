/*
 * Spawns fish from a prefab over time and tells fish under this object to flee or stop fleeing.
 * Summon looks up bait parameters and starts a coroutine. For the bait's Summon count, the
 * coroutine picks fish parameters: the golden fish in the tutorial golden-fish mode, otherwise a
 * rarity-weighted random draw. It then instantiates the prefab and passes it the spawn point,
 * those parameters, this transform and the FishPath on this object. The escape methods walk this
 * transform's children and call Escape or ResumeEscape on each Fish. The escaping flag makes
 * OtherFishResume do nothing unless OtherFishEscape ran first.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using System.Collections.Generic;

/// <summary>
/// 魚を出現、管理するクラス
/// </summary>
public class FishManager : MonoBehaviour
{
	//出現地点
	[SerializeField]
	private FishingPoint point;

	//出現させる魚のプレハブ
	[SerializeField]
	private GameObject fishPrefab;

	//出現させる魚の生成のインターバル
	[SerializeField]
	private float minCreateFishInterval = 0.5f;

	//出現させる魚の生成のインターバル
	[SerializeField]
	private float maxCreateFishInterval = 1.5f;

	//スーパーレアが出現する確率
	[SerializeField]
	private float SUPER_RARE_FISH_RATE = 0.1f;

	//魚が逃げているか
	private bool escaping = false;

//-------

	/// <summary>
	/// 魚を出現させる
	/// </summary>
	/// <param name="baitName">使用する餌の名前</param>
	public void Summon(string baitName)
	{
		// The returned bait param supplies everything the coroutine uses: the Summon count, the
		// Ratio table with SumRatio, and the bait Name used to filter fish.
		var param = FishingController.GetBaitParam( baitName );
		// Each call starts its own coroutine, so overlapping summons run side by side.
		StartCoroutine( _SummonRoutine( param ) );
	}

	/// <summary>
	/// 出現させる魚を決定する
	/// </summary>
	/// <returns>魚のパラメータ</returns>
	FishListParam.InnerClass _GetRandomFishInfo(FishingBaitParam.Param param)
	{
		// Up to five attempts are made. An attempt fails only when no candidate fish remains for
		// the drawn rarity, and null is returned once all five fail.
		for (int i = 0; i < 5; i++)
		{
			//出現率（相対値）から魚のレアリティを決定
			int ratio = Random.Range(0, param.SumRatio);
			FishRare rare;
			var r = param.Ratio;
			int index = 0;
			// Weighted walk over Ratio. For example, with Ratio {60,30,10} and a draw of 75, index
			// 0 is skipped (75-60=15), and it stops at index 1 since 30>15. SumRatio must not
			// exceed the sum of Ratio, or index would run past the array.
			while (r[index] <= ratio)
			{
				ratio -= r[index++];
			}
			// The Ratio index maps straight onto FishRare's enum order.
			rare = (FishRare)index;

			// Null here means the bait has no fish of this rarity, which counts as a failed
			// attempt.
			var fishArray = FishingController.GetFishParam(rare, param.Name);
			if (fishArray != null)
			{
				//特別な条件下出ない限り、確率でスーパーレアなしの魚を抽選する
				if (!FishingController.sInstance.IsSpawnRareFish() || Random.value > SUPER_RARE_FISH_RATE)
				{
					// Super-rare fish stay in the pool only when the controller allows rare spawns
					// and Random.value is at most SUPER_RARE_FISH_RATE, roughly one draw in ten at
					// 0.1. Filtering can empty the array, which also fails the attempt.
					fishArray = fishArray.Where(fish => !FishListParam.IsSuperRare(fish.Name)).ToArray();
				}
			}
			//そのレアリティの魚がいないorレベルループ続行
			if (fishArray == null || fishArray.Length == 0)
				continue;

			//魚が見つかればランダム抽選して終了
			return fishArray[Random.Range(0, fishArray.Length)];
		}
		//魚が無かった（通常起こらないはずだが...）
		return null;
	}

	/// <summary>
	/// 魚を時間差で出現させるのコルーチン
	/// </summary>
	/// <param name="param">餌の情報</param>
	IEnumerator _SummonRoutine( FishingBaitParam.Param param )
	{
		// The golden-fish tutorial mode skips the rarity draw and spawns the fixed golden fish
		// entry Summon times.
		if( !TutorialController.IsTutorialEnd( "FishingGoldenFish" ) && Tutorial_FishingGoldenFish.IsGoldFishMode() )
		{
			//チュートリアル中の金魚モードでは金魚を湧かせる
			for( int i = 0; i < param.Summon; ++i )
			{
				_CreateFish( FishingController.GetFishParam( ItemList.FISHFISHGOLD1 ) );
				// A fresh random wait is drawn after every fish, including the last one.
				yield return new WaitForSeconds( Random.Range( minCreateFishInterval, maxCreateFishInterval ) );
			}
		}
		else
		{
			for( int i = 0; i < param.Summon; ++i )
			{
				// A null pick is skipped by _CreateFish but still followed by the wait, so fewer
				// than Summon fish may appear.
				_CreateFish( _GetRandomFishInfo(param) );
				yield return new WaitForSeconds( Random.Range( minCreateFishInterval, maxCreateFishInterval ) );
			}
		}
	}

	/// <summary>
	/// 魚を出現させる
	/// </summary>
	/// <param name="info">魚のパラメータ</param>
	void _CreateFish( FishListParam.InnerClass info )
	{
		// Null comes from a failed random draw; nothing is spawned for it.
		if( info == null )
			return;

		//出現させる魚のプレハブからインスタンスを作成
		var fish_obj = (GameObject)Instantiate( fishPrefab );

		//件のFishスクリプト
		var fish = fish_obj.GetComponent<Fish>();

		// Every spawned fish is handed the same FishPath component from this manager's GameObject.
		var fishPath = GetComponent<FishPath>();

		//これ以降 Update()
		fish.Setup( point, info, transform, fishPath );
	}

	/// <summary>
	/// 此處にいる魚を全て逃す
	/// </summary>
	public void AllFishEscape()
	{
		// All fish flee from the manager's own position and are passed destroy as true. The
		// escaping flag is left untouched, so OtherFishResume won't undo this.
		var point = this.transform.position;

		foreach (Transform child in transform)
		{
			var fish = child.GetComponent<Fish>();
			fish.Escape( point, true );
		}
	}

	/// <summary>
	/// 釣られた魚以外の魚を逃がす
	/// </summary>
	/// <param name="targetFish"></param>
	/// <param name="destroy"></param>
	public void OtherFishEscape( Fish targetFish, bool destroy )
	{
		var fishObj = targetFish.gameObject;
		// The other fish flee away from the hooked fish's position.
		var point = targetFish.transform.position;

		foreach( Transform child in transform )
		{
			if(child.gameObject == fishObj)
			{
				continue;
			}

			var fish = child.GetComponent<Fish>();
			fish.Escape( point, destroy );
		}

		// Set so that a later OtherFishResume actually resumes the fish.
		escaping = true;
	}

	/// <summary>
	/// 魚の逃走をやめる
	/// </summary>
	public void OtherFishResume()
	{
		// Only an earlier OtherFishEscape is undone here.
		if( !escaping )
		{
			return;
		}

		foreach( Transform child in transform )
		{
			var fish = child.GetComponent<Fish>();
			fish.ResumeEscape();
		}

		escaping = false;
	}
}
