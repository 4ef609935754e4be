/*
 * Lets cats use a pond from numbered entrances, tracked as bits in used. With simultaneousUse off,
 * one cat takes the whole pond; with it on, each entrance is held separately. IsUsable reserves
 * the first free entrance near the cat and builds its path points, flipped for a turned pond, and
 * Finish gives the bit back. Entrance 0 gets the figure-eight jump; the others sit.
 */
using UnityEngine;

public class BigPond : DecopartsManager{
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
	/* 着地のアニメーションコンポーネント */
	[SerializeField]
	private Animation landing;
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
	private CharacterState changeState = CharacterState.Decoparts_BigPond;

	/*パラメータ郡*/
	public class RoutineParam{
		public Vector3 entryPoint;
		public Vector3 jumpStartPoint;
		public Vector3[] jumpPoint = new Vector3[3];
		public Vector3 jumpFinishPoint;
		public Vector3 exitPoint;
		public Vector3 sitPoint;
		public Vector3 landingPoint;
		public float minSitTime;
		public float maxSitTime;
		public int useFlag;
		public bool isSit;
	}
	/* 出入口位置配列 */
	public override Vector3[] GetEntryPoints(){
		return RevisionTurn(entryPoint);
	}
	/* 使用可能か */
	public override bool IsBusy(){
		return used != 0;
	}
	/* 全部が使用不可能か */
	public override bool IsAllBusy(){
		// With simultaneousUse on and three entrances, the pond is all busy only when used equals
		// 7.
		return (simultaneousUse == false && used != 0) || (simultaneousUse && used == (1 << entryPoint.Length) - 1);
	}
	/* 指定した入り口の状態 */
	public override bool IsBusyByEntryPoint(int entryPointIndex){
		// Without simultaneous use, every entrance counts as busy once any one is.
		return simultaneousUse ? ((1 << entryPointIndex & used) != 0) : (used != 0);
	}
	public override bool IsPlayingAnimation(){
		return IsAllBusy();
	}
	/* 終わったときに呼ばれる */
	public void Finish(int useFlag){
		used &= ~useFlag;
	}
	protected override void Awake(){
		base.Awake();
		used = 0;
	}

	protected override Param IsUsable(Character chara){
		if (simultaneousUse == false && used != 0) {
			return null;
		}
		// The cat's position relative to the pond, compared against each flipped entrance.
		Vector3 chara2Local = chara.transform.localPosition - transform.localPosition;
		for (int i = 0; i < entryPoint.Length; i++) {
			int flag = 1 << i;
			if ((used & flag) != 0) {
				continue;
			}
			Vector3 target = RevisionTurn(entryPoint[i]);
			if ((target - chara2Local).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR) {
				continue;
			}
			// Reserved before returning, so the next call skips this entrance.
			used |= flag;
			RoutineParam param = new RoutineParam();
			param.entryPoint = target;
			param.jumpStartPoint = RevisionTurn(jumpStartPoint[i]);
			// Every entrance shares the same jump waypoints.
			for (int p = 0; p < jumpPoint.Length; p++) {
				param.jumpPoint[p] = RevisionTurn(jumpPoint[p]);
			}
			param.jumpFinishPoint = RevisionTurn(jumpFinishPoint[i]);
			param.exitPoint = RevisionTurn(exitPoint[i]);
			param.sitPoint = RevisionTurn(sitPoint);
			param.landingPoint = RevisionTurn(landingPoint);
			param.minSitTime = minSitTime;
			param.maxSitTime = maxSitTime;
			/* 最初の入口からは８の字ジャンプ、それ以外は座る */
			param.isSit = i != 0;
			param.useFlag = flag;
			return CreateParam(changeState, param);
		}
		return null;
	}

	/* 着地アニメーション再生 */
	public void LandingAnimation(){
		landing.Play();
	}
	/* 波紋 */
	public void PlayRipple(){
		if (ripple == null) {
			return;
		}
		// Creates one ripple per configured position, parented to the pond and flipped with it.
		for (int i = 0; i < ripplePosition.Length; ++i) {
			GameObject _ripple = (GameObject)Instantiate(ripple);
			_ripple.transform.parent = transform;
			_ripple.transform.localPosition = RevisionTurn(ripplePosition[i]);
		}
		EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Ripple, -1);
	}
}
