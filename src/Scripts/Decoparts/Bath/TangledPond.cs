/*
 * Runs a pond decoration that holds one character at a time, or one per entry point when
 * simultaneousUse is set, and plays its boat animations and ripple effects. IsUsable picks the
 * first free entry point within reach of the character, sets that entry's bit in the used mask and
 * passes a RoutineParam of turn-corrected route points to CreateParam. The routine that receives
 * it later passes useFlag back to Finish to clear that bit. All busy queries read the same mask,
 * so bit i always stands for entry point i.
 */
using UnityEngine;
using System.Collections.Generic;

public class TangledPond : DecopartsManager{
	/* 誰か使っている時に入る隙間を設けるかどうか */
	[SerializeField]
	private bool simultaneousUse;
	/* 出入口配列 */
	[SerializeField]
	private Vector3[] entryPoint;
	/* ジャンプ出力地点配列 */
	[SerializeField]
	private Vector3[] jumpStartPoint;
	/* ジャンプ中継地点配列 */
	[SerializeField]
	private Vector3[] jumpPoint;
	/* ジャンプ入力地点配列 */
	[SerializeField]
	private Vector3[] jumpFinishPoint;
	/* 退出地点配列 */
	[SerializeField]
	private Vector3[] exitPoint;
	/* 上陸地点 */
	[SerializeField]
	private Vector3 landingPoint;
	/* 座りモーション位置 */
	[SerializeField]
	private Vector3 sitPoint;
	/* 座る最低時間 */
	[SerializeField]
	private float minSitTime = 5;
	/* 座る最高時間 */
	[SerializeField]
	private float maxSitTime = 10;
	/* 座っているかどうか配列 */
	private List<bool> entry = new List<bool>();
	/* 鯉のアニメーションコンポーネント */
	[SerializeField]
	private Animation boat;
	/* 波紋 */
	[SerializeField]
	private GameObject ripple;
	/* 波紋位置 */
	[SerializeField]
	private Vector3[] ripplePosition;
	/* 使用フラグ */
	private int used;
	/* 変化させたいステート */
	[SerializeField]
	private CharacterState changeState = CharacterState.Decoparts_TangledPond;

	/*パラメータ郡*/
	public class RoutineParam{
		/// <summary>
		/// Route points for one visit, already passed through RevisionTurn by IsUsable; useFlag is
		/// the single bit that Finish must later clear.
		/// </summary>
		public Vector3 entryPoint;
		public Vector3 jumpStartPoint;
		public Vector3[] jumpPoint = new Vector3[3];
		public Vector3 jumpFinishPoint; 
		public Vector3 exitPoint;
		public Vector3 sitPoint;
		public Vector3 landingPoint;
		public float minSitTime;
		public float maxSitTime;
		public int sitPro;
		public int useFlag;
		public bool isSit;
	}	
	/* 出入口位置配列 */
	public override Vector3[] GetEntryPoints(){
		return RevisionTurn(entryPoint);
	}
	/* 使用可能か */
	public override bool IsBusy(){
		return (used != 0 ? true : false);
	}
	/* 全部が使用不可能か */
	public override bool IsAllBusy(){
	    // Without simultaneous use, any set bit fills the pond; with it, every entry bit must be
	    // set, e.g. two entry points need used == 0b11 == 3.
	    return ((simultaneousUse == false && used != 0) || (simultaneousUse && used == (1 << entryPoint.Length) - 1));
	}
	/* 指定した入り口の状態 */
	public override bool IsBusyByEntryPoint(int entryPointIndex){
		if(simultaneousUse == true){
			// The shift binds tighter than &, so this tests only this entry's bit, e.g. index 1
			// checks 0b10.
			return ((1 << entryPointIndex & used) != 0);
		}else {
			return (used != 0);
		}
	}
	/*何かのアニメーション中かを返す（暗転時などに警告を返すために利用、とりあえずillchanだけ)*/
	public override bool IsPlayingAnimation(){
        return IsAllBusy();
	}
	/* 終わったときに呼ばれる */
	public void Finish(int useFlag){
		// Clears only the bits in useFlag, so the bits of other occupants stay set; a flag of 0
		// changes nothing.
		used &= ~useFlag;
	}
	protected override void Awake(){
		base.Awake();
		used = 0;
	}
		
	protected override Param IsUsable(Character chara){
		// In single-use mode, any occupant turns new visitors away before the distance checks run.
		if (simultaneousUse == false && used != 0) {
			return null;
		}
		// The character's offset from this part, in the same space as the turn-corrected entry
		// points it is compared against.
		Vector3 chara2Local = chara.transform.localPosition - transform.localPosition;
		for (int i = 0; i < entryPoint.Length; i++) {
			Vector3 target = GetEntryPoints()[i];
			Vector3 start = RevisionTurn(jumpStartPoint[i]);
			Vector3 landing = RevisionTurn(jumpFinishPoint[i]);
			Vector3 exit = RevisionTurn(exitPoint[i]);
			int flag = 1 << i;
			if ((used & flag) != 0) {
				continue;
			}
			if ((target - chara2Local).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR) {
				continue;
			}
			// The bit is claimed before the param is built, so the entry stays reserved until
			// Finish clears it.
			used |= flag;
			RoutineParam param = new RoutineParam ();
			param.entryPoint = target;
			param.jumpStartPoint = start;
			for(int p = 0; p < jumpPoint.Length; p++){
				param.jumpPoint[p] = RevisionTurn(jumpPoint[p]);
			}
			param.jumpFinishPoint = landing;
			param.exitPoint = exit;
			param.sitPoint = RevisionTurn(sitPoint);
			param.landingPoint = RevisionTurn(landingPoint);
			param.minSitTime = minSitTime;
			param.maxSitTime = maxSitTime;
			// Entry 0 gets isSit false and every other entry gets true.
			if(i == 0){
				param.isSit = false;
			}else {
				param.isSit = true;
			}
			param.useFlag = flag;
			return CreateParam(changeState, param);
		}
		// No free entry point lies within ENTRY_DISTANCE_LIMIT_SQR of the character.
		return null;
	}

	/* アニメーション中か */
	public bool IsAnimating(){
		// Reads this object's own Animation component, not the boat's.
		return animation.isPlaying;
	}
	/* 上陸アニメーション再生 */
	public void LandingAnimation(){
		boat.Play("Boat_Landing");
	}
	/* 滞在アニメーション再生 */ 
	public void StayAnimation(){
		boat.Play("Boat_Staying");
	}
	public void BoatAnimationStop(){
		boat.Stop();
		// After stopping, the boat is moved back to a fixed local offset rather than left where
		// the clip stopped it.
		boat.transform.localPosition = new Vector3 (0, 0, -0.01f);
	}
	/* 波紋再生 */
	public void PlayRipple(){
		// Without a ripple prefab, neither the ripples nor the sound play.
		if (ripple == null) {
			return;
		}
		for (int i = 0; i < ripplePosition.Length; ++i) {
			// One ripple is spawned per configured position and parented to this part, so its
			// turn-corrected position is relative to the part.
			GameObject _ripple = (GameObject)Instantiate(ripple);
			_ripple.transform.parent = transform;
			_ripple.transform.localPosition = RevisionTurn(ripplePosition[i]);
		}
		SoundManager sound = EL_Singleton<SoundManager>.GetInstance();
		sound.Play (SoundManager.SE.Ripple, -1);
	}
}
