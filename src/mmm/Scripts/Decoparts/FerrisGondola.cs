/*
 * Holds one gondola's state: its angle, which seats are taken, who rides, and how many laps have
 * passed. Each frame Update asks the parent Ferris whether the angle is in the alighting window.
 * It counts each entry into that window as a lap and allows alighting only after getOffLaps laps.
 * Riders get seats through AcquireSeat and ReleaseSeat, and join and leave through GetOn and
 * GetOff.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class FerrisGondola : MonoBehaviour {
	Ferris ferris;
	[SerializeField] float angle;
	/// <summary>
	/// Bit i is set while seat i, from Ferris.pointsOnGondora, is taken.
	/// </summary>
	int useSeat;
	bool enableGetOff;
    int laps;
    [SerializeField] int getOffLaps = 1;
	/// <summary>
	/// Whether the previous frame was inside the window, so only the moment of entering counts as a
	/// lap.
	/// </summary>
	bool beforeGetOff;
	
	public class Seat {
		public Vector3 offset;
		public int index;
		public bool front;
		public bool left;
	}

	List<CharacterState_Decoparts_Ferris> charas = new List<CharacterState_Decoparts_Ferris>();
    public bool OnChara {
        get {
            return charas.Count > 0;
        }
    }

	void Awake () {
		this.ferris = transform.parent.GetComponent<Ferris>();
	}
	public void SetSpriteScale(Vector2 scale) {
		foreach(exSprite sprite in GetComponentsInChildren<exSprite>(true)) {
			sprite.scale = scale;
		}
	}
	public float Angle {
		set {
			// % keeps the sign of the value, so a negative input stays negative.
			angle = value % 360;
		}
		get { return angle; }
	}
	/// <summary>
	/// Picks a random free seat. Example: 3 points with useSeat 0b010 leave seats 0 and 2 as
	/// candidates. Returns null when all are taken. Left is flipped with XOR when the wheel is
	/// turned.
	/// </summary>
	public Seat AcquireSeat() {
		Vector3[] points = this.ferris.pointsOnGondora;
		int[] seatIndices = new int[points.Length];
		int seatCounter = 0;
		for (int i = 0; i < points.Length; i++) {
			if ((this.useSeat & (1 << i)) == 0) {
				seatIndices [seatCounter] = i;
				seatCounter++;
				continue;
			}
		}
		if (seatCounter <= 0) {
			return null;
		}
		int index = seatIndices [UnityEngine.Random.Range (0, seatCounter)];
		this.useSeat |= 1 << (index & 31);
		return new Seat{
			offset = this.ferris.RevisionTurn (points [index]),
			index = index,
			front = Character.IsFront (this.ferris.sitDirection [index]),
			left = Character.IsLeft (this.ferris.sitDirection [index]) ^ this.ferris.IsTurned(),
		};
	}
	public void ReleaseSeat(Seat seat) {
		this.useSeat &= ~(1 << (seat.index & 31));
	}
	/// <summary>
	/// Laps restart at 0 on each boarding.
	/// </summary>
	public void GetOn(CharacterState_Decoparts_Ferris chara) {
		this.laps = 0;
		this.charas.Add (chara);
	}
	public void GetOff(CharacterState_Decoparts_Ferris chara, Seat seat) {
		// The seat is released only if the character was actually riding, so a repeated GetOff
		// does not free a seat someone else now holds.
		if (this.charas.Remove (chara) && seat != null) {
			ReleaseSeat (seat);
		}
	}

	void Update() {
		bool enableGetOff = this.ferris.EnabledGetOff(this);
		if (enableGetOff && !this.beforeGetOff) {
			this.laps++;
		}
		this.beforeGetOff = enableGetOff;
		// Example: with getOffLaps 2, the first pass through the window makes laps 1 and alighting
		// stays off. The next pass makes laps 2, and alighting is on while inside the window.
		this.enableGetOff = enableGetOff && !(this.laps < this.getOffLaps);
		bool existGladChara = false;
		foreach (var chara in this.charas) {
			existGladChara |= chara.IsGlad;
			if(existGladChara) {
				break;
			}
		}
		ExistGladChara = existGladChara;
	}

	public bool EnabledGetOff () {
		return this.enableGetOff;
	} 

    public void SetGetOffLaps(int getOfflaps)
    {
        // Values below 1 become 1.
        this.getOffLaps = Mathf.Max(1, getOfflaps);
    }

	public bool IsEmpty() {
		return this.charas.Count == 0;
	}

	public bool ExistGladChara {
		get;
		private set;
	}
}
