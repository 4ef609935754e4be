/*
 * Drives one placed animal's on-map motion and sprite animation each frame from the AnimalManager
 * state on the same object. Update maps m_State to Hungry (NONE or FINISH) or Walk (GROWING). When
 * that changes, it runs the old state's end handler and the new state's start handler, then the
 * current state's per-frame step. A running jump takes over Update until it ends. Walking takes
 * move points from the parent's DomesticAnimalManager, lerps toward each one and pauses at random
 * intervals to play wait animations.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 他の関係なく動物単体で動く制御処理を行う。
/// Actionのような形で動く場合はUnityのUpdate中で動かす
/// </summary>
public class AnimalAction : MonoBehaviour
{
	/// <summary>
	/// None has no handlers, so it works both as the starting value of beforeState and as the
	/// result for unmapped AnimalManager states.
	/// </summary>
	private enum State
	{
		None = 0,
		Hungry = 1, // お腹すいた動作
		Walk,       // 動く処理
	}
	protected exSprite 				sprite = null;
	protected exSpriteAnimation 	spriteAnimation = null;
	protected AnimalManager 		animalManager = null;
	protected string 				lowerName;
	protected DomesticAnimalManager domesticAnimalManage = null;
	
	private State beforeState = State.None;
	
	// 動くデータ
	private Vector3 fromPosition;
	private Vector3 toPosition;
	private float moveTime = 0;     // 移動にかかる時間(sec)
	private float moveTimeCount = 0;// 動いている時間(sec)
	
	// Param
	[SerializeField]
	private float walkSpeed = 2.0f;   // Walking speed
	[SerializeField]
	private float waitActionFreq = 2.0f; // Frequency 平均休む中央値
	[SerializeField]
	private float JumpTime = 1.0f / 3.0f;
	/// <summary>
	/// Negative means no jump is running; Update checks this before anything else.
	/// </summary>
	private float jumpTimeCount = -1.0f;
	private Vector3 jumpStartPosition = Vector3.zero;
	private Vector3 jumpTopPosition = Vector3.zero;
	
	/// <summary>
	/// Index returned by GetMovePoint and passed back on the next request; -1 before the first one.
	/// </summary>
	private int movePointIndex = -1;
	/// <summary>
	/// Seconds until the next pause for wait animations; MaxValue keeps pauses off until StartWalk
	/// sets a real value.
	/// </summary>
	private float waitTimeCountdown = float.MaxValue;
	/// <summary>
	/// Wait clips left in the current pause; -1 means no pause is under way, and 0 means the pause
	/// has just finished.
	/// </summary>
	private int waitCount = -1;
	
	/// <summary>
	/// Needs exSprite, exSpriteAnimation and AnimalManager on this object, and
	/// AnimalManager.m_Parent must carry the DomesticAnimalManager that supplies move points.
	/// </summary>
	protected virtual void Awake()
	{
		sprite = GetComponent<exSprite>();
		spriteAnimation = GetComponent<exSpriteAnimation>();
		animalManager = GetComponent<AnimalManager>();
		lowerName = transform.name.ToLower();
		domesticAnimalManage = animalManager.m_Parent.GetComponent<DomesticAnimalManager>();
		transform.localPosition = NormalizePosition(transform.localPosition);
	}
	
	private static State ConvertState(AnimalManager.AnimalState state)
	{
		switch(state)
		{
		case AnimalManager.AnimalState.NONE:
		case AnimalManager.AnimalState.FINISH:
			return State.Hungry;
		case AnimalManager.AnimalState.GROWING:
			return State.Walk;
		default:
			return State.None;
		}
	}
	
	/// <summary>
	/// Starts a hop: the walk clip plays while UpdateJump carries the object to jumpTopPosition and
	/// back over JumpTime seconds.
	/// </summary>
	public void Jump()
	{
		Vector3 jumpPosition = new Vector3(0, 1, -0.57735056f);
		
		if(spriteAnimation != null)
		{
			spriteAnimation.Play(lowerName + "_walk");
		}
		
		jumpTimeCount = 0;
		jumpStartPosition = transform.localPosition;
		// 少なくともGrid 1ぶんくらいはZ移動しないと、Mapのオブジェクトがうえに表示されてしまう
		jumpTopPosition = jumpStartPosition + jumpPosition;
	}
	
	private void UpdateJump()
	{
		jumpTimeCount += Time.deltaTime;
		
		// The first half of the time rises and the second half falls. With JumpTime 1/3 s, 0.1 s
		// gives t 0.3, doubled to 0.6 of the way up; 0.25 s gives 0.75, remapped to 0.5 of the way
		// back down.
		float t = Mathf.Clamp01(jumpTimeCount / JumpTime);
		if(t < 0.5f)
		{
			t = t + t;
			transform.localPosition = Vector3.Lerp(jumpStartPosition, jumpTopPosition, t);
		}
		else
		{
			t = t + t - 1;
			transform.localPosition = Vector3.Lerp(jumpTopPosition, jumpStartPosition, t);
		}
		
		// Snapping to the start leaves no leftover offset, and the -1 hands Update back to the
		// state machine.
		if(jumpTimeCount >= JumpTime)
		{
			transform.localPosition = jumpStartPosition;
			jumpTimeCount = -1;
		}
	}
	
	private void _Start(State state)
	{
		switch(state)
		{
		case State.Hungry:  StartHungry();  break;
		case State.Walk:    StartWalk();    break;
		}
	}
	
	private void _Update(State state)
	{
		switch(state)
		{
		case State.Hungry:  UpdateHungry(); break;
		case State.Walk:    UpdateWalk();   break;
		}
	}
	
	private void _End(State state)
	{
		switch(state)
		{
		case State.Hungry:  EndHungry();    break;
		case State.Walk:    EndWalk();      break;
		}
	}
	
	/// <summary>
	/// State changes are not observed during a jump; they are picked up on the first frame after it
	/// ends.
	/// </summary>
	private void Update()
	{
		if(jumpTimeCount >= 0)
		{
			UpdateJump();
			return;
		}
		
		State state = ConvertState(animalManager.m_State);
		
		// 状態変化したかどうか
		if(beforeState != state)
		{
			// Coming from the initial None, only the start handler has any effect, because None
			// has no end handler.
			_End(beforeState);      // 前の状態の終了処理
			_Start(state);          // 新しい状態の開始処理
			beforeState = state;
		}
		
		_Update(state);
	}
	
	//Animalを置いたときに呼び出し
	public void SetStart()
	{
		// beforeState is not updated here, so the first Update still sees a change from None and
		// runs _Start for the current state again.
		State state = ConvertState(animalManager.m_State);
		_Start(state);
	}
	
	protected virtual void StartHungry()
	{
		// Play hungry
		if(spriteAnimation != null)
		{
			spriteAnimation.Play(lowerName + "_hungry");
		}
	}
	
	protected virtual void EndHungry()
	{
	}
	
	protected virtual void UpdateHungry()
	{
		if(spriteAnimation == null)
		{
			return;
		}
		
		// 空腹動作が終わったら空腹動作を再生する
		string hungryName = lowerName + "_hungry";
		if(!spriteAnimation.IsPlaying(hungryName))
		{
			spriteAnimation.Play(hungryName);
		}
	}
	
	protected virtual void StartWalk()
	{
		// The first pause comes after a uniform 0..waitActionFreq seconds; later pauses use 0.8 to
		// 1.2 times waitActionFreq.
		waitTimeCountdown = UnityEngine.Random.value * waitActionFreq;
		waitCount = -1;
		
		_SetNextMovePoint();
	}
	
	protected virtual void EndWalk()
	{
		// Returns the held move point index to the manager when walking stops.
		domesticAnimalManage.ResetMovePoint(movePointIndex);
	}
	
	// Internal
	protected void _SetNextMovePoint()
	{
		// Play move animation
		string walkSpriteName = lowerName + "_walk";
		if(!spriteAnimation.IsPlaying(walkSpriteName))
		{
			spriteAnimation.Play(walkSpriteName);
		}
		
		// Set next point
		KeyValuePair<Vector3, int> 	pointKeyValue = domesticAnimalManage.GetMovePoint(movePointIndex);
		
		// Both ends are normalised, so z follows y throughout the lerp.
		fromPosition = NormalizePosition(transform.localPosition);
		toPosition = NormalizePosition(pointKeyValue.Key);
		movePointIndex = pointKeyValue.Value;
		
		// Duration is distance divided by a speed jittered by ±10%; a 3-unit leg at walkSpeed 2
		// with factor 1.0 takes 1.5 s.
		moveTime = (toPosition-fromPosition).magnitude / (UnityEngine.Random.Range(0.9f, 1.1f) * walkSpeed);
		moveTimeCount = 0;
	}
	
	protected virtual void UpdateWalk()
	{
		float deltaTime = Time.deltaTime;
		waitTimeCountdown -= deltaTime;
		
		if(waitTimeCountdown <= 0)
		{
			// Wait action
			if(waitCount < 0)
			{
				// The integer Random.Range excludes its upper bound, so a pause plays 2, 3 or 4
				// wait clips.
				waitCount = UnityEngine.Random.Range(2, 5);
			}
			
			// Movement is frozen while wait clips play, because each return skips the lerp below.
			if(waitCount > 0)
			{
				string waitName = lowerName + "_wait";
				if(spriteAnimation.IsPlaying(waitName))
				{
					return;
				}
				
				--waitCount;
				spriteAnimation.Play(waitName);
				return;
			}
			
			// Restart
			waitTimeCountdown = UnityEngine.Random.Range(0.8f, 1.2f) * waitActionFreq;
			--waitCount;
			spriteAnimation.Play(lowerName + "_walk");
		}
		
		moveTimeCount += deltaTime;
		float t = Mathf.Clamp01(moveTimeCount / moveTime);
		transform.localPosition = Vector3.Lerp(fromPosition, toPosition, t);
		
		// 横反転する
		_SetSpriteDirection(fromPosition.x < toPosition.x);
		if(moveTimeCount >= moveTime)
		{
			waitTimeCountdown -= 2.0f; // すぐに次の移動
			_SetNextMovePoint();
		}
	}
	
	private void _SetSpriteDirection(bool left)
	{
		Vector2 scale = sprite.scale;
		// True gives a positive x scale and false a negative one, which mirrors the sprite while
		// keeping its size.
		scale.x = left ? Mathf.Abs(scale.x) : -Mathf.Abs(scale.x);
		sprite.scale = scale;
	}
	
	private static Vector3 NormalizePosition(Vector3 p)
	{
		// Depth follows height: y 375 gives z 0.5, so objects higher on screen sit further back.
		p.z = p.y / 750.0f;
		return p;
	}
}
