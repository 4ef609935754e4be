/*
 * Models one gondola of the wheel held by its parent. It tracks riders, seat occupancy as a
 * bitmask over the wheel's seat list, its own angle, and whether riders may get off. A lap is
 * counted each time the gondola enters the wheel's get-off window, and getting off is allowed once
 * the laps counted since the last boarding reach the target set by the wheel.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class DeptFerrisGondola : MonoBehaviour {

	private DeptFerris deptFerris;

	[SerializeField]
	private float angle;

	/// <summary>
	/// Bit i is set while seat i is taken; the &amp; 0x1f masks keep shifts within 0 to 31.
	/// </summary>
	private int useSeat;

	public class Seat{
		public Vector3 offset;
		public int index;
		public bool front;
		public bool left;
	}

	private List<CharacterState_Decoparts_DeptFerris> charas = new List<CharacterState_Decoparts_DeptFerris>();

	public bool OnChara
	{
		get
		{
			return charas.Count > 0;
		}
	}

	void Awake()
	{
		deptFerris = transform.parent.GetComponent<DeptFerris>();
	}
	
	public void SetSpriteScale(Vector2 scale)
	{
		foreach(var sprite in GetComponentsInChildren<exSprite>(true))
		{
			sprite.scale = scale;
		}
	}

	public float Angle {
		get{
			return angle;
		}set{
			// C# % keeps the sign, so -370 becomes -10 and 725 becomes 5.
			angle = value % 360f;
		}
	}

	/// <summary>
	/// Picks a random free seat, or returns null when all are taken; with three seats and useSeat
	/// 0b010, seat 0 or 2 is chosen.
	/// </summary>
	public Seat AcquireSeat()
	{
		var seats = deptFerris.pointsOnGondora;
		int[] usableSeatIndexes = new int[seats.Length];
		
		int usableCount = 0;
		
		for(int i = 0; i < seats.Length; i++)
		{
			if((useSeat & (1 << i)) == 0){
				usableSeatIndexes[usableCount++] = i;
			}
		}
		
		if(usableCount <= 0) return null;
		
		
		int index = usableSeatIndexes[Random.Range(0, usableCount)];
		
		useSeat |= (1 << (index & 0x1f));

		// The left-facing flag is flipped when the wheel is turned.
		return new Seat{
			offset = deptFerris.RevisionTurn(seats[index]),
			index = index,
			front = Character.IsFront(deptFerris.sitDirection[index]),
			left = Character.IsLeft(deptFerris.sitDirection[index]) ^ deptFerris.IsTurned(),
		};
	}

	public void ReleaseSeat(Seat seat)
	{
		useSeat &= ~(1 << (seat.index & 0x1f));
	}

	public bool ExistGladChara {
		get;
		private set;
	}

	public void GetOn(CharacterState_Decoparts_DeptFerris chara)
	{
		// Lap counting restarts with each boarding.
		laps = 0; //ラップ数をリセット
		charas.Add(chara);
	}

	public void GetOff(CharacterState_Decoparts_DeptFerris chara, Seat seat)
	{
		// The seat is freed only if the character was actually on board.
		if(charas.Remove(chara)){
			if(seat != null) ReleaseSeat(seat);
		}
	}


	[SerializeField]
	private int getOffLaps = 1;

	private int laps;
	private bool beforeGetOff;

	void Update ()
	{
		bool _getOffEnable = deptFerris.EnabledGetOff(this);
		// Counts a lap on each entry into the window; with a target of 2, the first pass gives 1
		// and getting off becomes possible during the second pass.
		if(_getOffEnable && !beforeGetOff){
			laps++;
		}
		beforeGetOff = _getOffEnable;
		enableGetOff = _getOffEnable && laps >= getOffLaps;
		
		
		// 喜び取ると表情を変えるもの
		bool glad = false;
		foreach(var c in charas){
			glad |= c.IsGlad;
			if(glad) break;
		}
		ExistGladChara = glad;
	}

	private bool enableGetOff;
	public bool EnabledGetOff()
	{
		return enableGetOff;
	}

	public void SetGetOffLaps(int getOfflaps)
	{
		// At least one lap is always required.
		getOffLaps = Mathf.Max(1, getOfflaps);
	}

	public bool IsEmpty()
	{
		return charas.Count == 0;
	}
}
