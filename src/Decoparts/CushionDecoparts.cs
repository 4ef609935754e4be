/*
 * The shared part of cushion decorations, with seat bookkeeping inherited from SeatDecoparts.
 * FillParam fills a RoutineParam, or a subclass of it, for seat i and picks dive or sit timings by
 * its dive flag. EmmitDustParticle plays the assigned dust effect.
 */
using UnityEngine;

/// <summary>
/// クッション類の共通部（座る・ダイブして寝転ぶ。座席ごとに一匹）
/// </summary>
public abstract class CushionDecoparts : SeatDecoparts
{
	public class RoutineParam
	{
		public	Vector3		entryPoint;
		public	Vector3		actionPoint;
		public	float		actionTime;
		public	float		situpTime;			// 起き上がり時間
		public	float		actionStartTiming;	// 動作開始のタイミング
		public	float		action2StartTiming;	// 次の動作開始のタイミング
		public	float		diveJumpHeight;
		public	Vector3		diveLandingOffset;
		public	int			useFlag;
		public	float		minSitTime;
		public	float		maxSitTime;
	}

	[SerializeField] protected Vector3[]	sitPoints;
	[SerializeField] protected float		diveParsent = 0.3f;
	[SerializeField] float		sitTime = 0.8f;
	[SerializeField] float		situpTime = 0.8f;
	[SerializeField] float		sitStartTiming = 0.7f;
	[SerializeField] float		minSitTime = 5.0f;
	[SerializeField] float		maxSitTime = 10.0f;
	[SerializeField] float		diveTime = 0.8f;
	[SerializeField] float		diveStartTiming = 0.5f;
	[SerializeField] float		diveJumpHeight = 1.0f;
	[SerializeField] float		diveAnimeSwitchTiming = 0.5f;
	[SerializeField] Vector3	diveLandingOffset;
	[SerializeField] ParticleSystem dustParticle;

	public void EmmitDustParticle()
	{
		dustParticle.Play();
	}

	/// <summary>
	/// 座席 i のパラメータを埋める
	/// </summary>
	protected T FillParam<T>(T param, int i, bool dive) where T : RoutineParam
	{
		// Points are only mirrored, not offset by the decoration's position, so they stay relative
		// to it.
		param.entryPoint			= RevisionTurn(entryPoints[i]);
		param.actionPoint			= RevisionTurn(sitPoints[i]);
		// dive picks diveTime and diveStartTiming, otherwise sitTime and sitStartTiming; the dive
		// jump height, landing offset and switch timing are filled in either case.
		param.actionTime			= dive ? diveTime : sitTime;
		param.situpTime				= situpTime;
		param.actionStartTiming		= dive ? diveStartTiming : sitStartTiming;
		param.action2StartTiming	= diveAnimeSwitchTiming;
		param.diveJumpHeight		= diveJumpHeight;
		param.diveLandingOffset		= RevisionTurn(diveLandingOffset);
		// This is the same bit TakeSeat sets for seat i, so Finish(useFlag) frees exactly this
		// seat.
		param.useFlag				= 1 << i;
		param.minSitTime			= minSitTime;
		param.maxSitTime			= maxSitTime;
		return param;
	}
}
