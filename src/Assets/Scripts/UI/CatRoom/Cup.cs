/*
 * Runs one cup of a coffee cup ride that belongs to a CoffeeCup two levels up the hierarchy. Seats
 * are bits in sitBits: Assign picks a random free seat and its angle offset, Release frees it, and
 * ResetSitParam rerolls seat count, spacing and speed. Update turns cupAngle each frame, and
 * UpdateTransform places the cup on its circle and swaps sprites from the CoffeeCup image table by
 * angle. GetCharaInfo and GetSitPoint place a seated character from cupAngle plus its seat offset.
 * Enter and Leave count the characters present and flatten or restore the depth of the decoration
 * children.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
public class Cup : MonoBehaviour {
	public float firstAngle;

	public exSprite[] sprites;

	Vector3 offset;

	Transform[] slideObjects;

	Vector3[] slideObjectPositions;

	/// <summary>
	/// Bit i is set while seat i is taken; allSitBits holds the lowest Limits bits.
	/// </summary>
	int sitBits;

	int allSitBits;

	float sitAngleOffset;

	float sitAngleInc;

	[SerializeField]
	public float velocity = 60;

	Vector2[] defaultScales;

	CoffeeCup coffeecup;

	CoffeeCup.ImageDef beforeDef;
	float cupAngle;

	public int Limits {
		get;
		private set;
	}

	// HashSetで人型の管理をする
	HashSet<CoffeeCup.RoutineParam> counter = new HashSet<CoffeeCup.RoutineParam>();

	/// <summary>
	/// A scratch list of free seat indices, shared by all cups and cleared at the start of each
	/// Assign.
	/// </summary>
	static List<int> tmp = new List<int>();

	public bool Assign( CoffeeCup.RoutineParam param )
	{
		if (Full) return false;

		param.cup = this;
		tmp.Clear();

		for (int i = 0; i < Limits; ++i)
		{
			if ((sitBits & (1 << i)) != 0) continue;

			tmp.Add(i);
		}

		// The list is not empty because Full was checked first.
		int index = tmp.RandomElement();

		// The mask keeps the shift amount within 0 to 31.
		sitBits |= (1 << (index & 0x1f));

		param.sitIndex = index;
		// With offset 100, step 120 and index 2, the seat sits at (100 + 240) % 360 = 340 degrees.
		param.sitAngleOffset = (sitAngleOffset + sitAngleInc * index) % 360f;

		return true;
	}

	public void Release( CoffeeCup.RoutineParam param )
	{
		sitBits &= ~(1 << (param.sitIndex & 0x1f));
	}

	Quaternion rotate = Quaternion.identity;

	public bool Full
	{
		get
		{
			return sitBits == allSitBits;
		}
	}

	public bool Empty
	{
		get
		{
			return sitBits == 0;
		}
	}

	public bool HandshakeEnable
	{
		get;
		private set;
	}

	public void ResetSitParam()
	{
		// The integer Range excludes its maximum, so a cup has 1 to 4 seats.
		Limits = UnityEngine.Random.Range(1, 5);
		sitBits = 0;
		allSitBits = (1 << Limits) -  1;
		sitAngleOffset = UnityEngine.Random.Range(0, 360);
		// A speed is taken from CupVelocity and given a random direction.
		velocity = coffeecup.CupVelocity.RandomElement() * (new int[] { 1, -1 }).RandomElement();


		// Handshake is allowed only for slow cups, and then only with the configured chance.
		HandshakeEnable = Mathf.Abs(velocity) <= 30 && Util.Percent(coffeecup.handShakePersent1);

		// コーナーに立たせない様にする。
		if (Util.Percent(50))
		{
			// Min caps spacing at 90 degrees: 2 seats get 90 apart instead of 180, and 3 seats get
			// 90 instead of 120.
			sitAngleInc = Mathf.Min(90, 360 / Limits);
		}
		else
		{
			sitAngleInc = 360 / Limits;
		}
	}

	void Awake()
	{
		this.defaultScales = sprites.Select( sprite => sprite.scale).ToArray();
		this.coffeecup = this.transform.parent.parent.GetComponent<CoffeeCup>();
		this.offset = Quaternion.AngleAxis( firstAngle, Vector3.up) * new Vector3(this.coffeecup.cupMoveRadius , 0 , 0 );
		{
			var objs = new List<Transform>();
			objs.Add( this.transform.FindChild("back") );
			objs.Add( this.transform.FindChild("back2") );
			objs.Add( this.transform.FindChild("front") );
			objs.Add( this.transform.FindChild("front2") );
			objs.Add( this.transform.FindChild("star") );
			objs.Add( this.transform.FindChild("stand") );

			this.slideObjects = objs.ToArray();
			this.slideObjectPositions = this.slideObjects.Select( trans => trans.localPosition ).ToArray();
		}
	}

	void _Slide( bool enable )
	{
		// Enabling scales the children's z positions to 0.2 of their recorded values; disabling
		// restores them.
		var scale = enable ? new Vector3(1f , 1f , 0.2f ) : Vector3.one;

		for (int i = 0; i < this.slideObjects.Length; ++i)
		{
			this.slideObjects[i].localPosition = Vector3.Scale(this.slideObjectPositions[i] , scale ) ;
		}
	}

	public void StartWork()
	{
		this._Slide(false);

		// 誰も座ってない時に出発する。
		if (this.sitBits == 0)
		{
			// An empty cup sets off at a fixed speed of 30.
			this.velocity = 30;
		}
	}

	public void StopWork()
	{
		if (this.counter.Count == 0)
		{
			this._Slide(true);
		}
	}

	public void Enter( CoffeeCup.RoutineParam param )
	{
		// HashSet.Add rejects a repeated Enter, and depth is restored only for the first character
		// to arrive.
		if (!this.counter.Add(param)) return;

		if (this.counter.Count == 1)
		{
			this._Slide(false);
		}
	}
	public void Leave( CoffeeCup.RoutineParam param )
	{
		if (!this.counter.Remove(param)) return;

		if (this.counter.Count == 0)
		{
			this._Slide(true);
		}

	}

	void Start()
	{
		this._SetImage(0);
		this._Slide(true);
	}
	
	CoffeeCup.ImageDef _GetImageDef( float angle )
	{
		int index = 0;
		var defs = this.coffeecup.defs;

		// Angles outside the table clamp to the first or last entry. Otherwise the nearer of the
		// two bracketing entries wins, so defs must be sorted by ascending angle. With 0 and 90,
		// angle 50 picks 90, and a tie at 45 picks 0.
		if ( angle < defs[0].angle)
		{
			index = 0;
		}
		else if ( defs[defs.Length-1].angle < angle )
		{
			index = defs.Length-1;
		}
		else
		{
			for (int k = 1 ; k < defs.Length ; ++k )
			{
				var before = defs[k-1].angle;
				var current = defs[k].angle;
				if ( angle < before || current < angle ) continue;

				// 距離によってどちらに当てはまるかを決める
				if ( before+current < angle+angle )
				{
					index = k;
				}
				else
				{
					index = k-1;
				}
				break;
			}
		}
		return defs[index];
	}

	public Vector3 GetCupCenter()
	{
		return this.transform.localPosition + this.coffeecup.cupCenterOffset + this.coffeecup.transform.localPosition;
	}

	public class CharaInfo
	{
		public Vector3 position;
		public CharaAnime anime;
	}

	public CharaInfo GetCharaInfo( CoffeeCup.RoutineParam param )
	{
		var result = new CharaInfo();

		// The sum is wrapped into 0 to 360 before the image lookup.
		var angle = (this.cupAngle + param.sitAngleOffset) % 360;

		var def = this._GetImageDef(angle);

		var eye = this.coffeecup.eyeRotate * Quaternion.AngleAxis( angle , Vector3.up );
		var position =
		  eye * this.coffeecup.charaSitOffset;

		position.Scale( this.coffeecup.charaPositionScale );
		position += this.transform.localPosition + this.coffeecup.charaPositonOffset + this.coffeecup.transform.localPosition;

		position += def.charaOffset;
		result.anime = def.charaAnime;
		result.position = position;
		return result;
	}

	public Vector3 GetSitPoint( CoffeeCup.RoutineParam param )
	{
		var pos = this.rotate * this.offset;

		var eye = this.coffeecup.eyeRotate * Quaternion.AngleAxis( (this.cupAngle + param.sitAngleOffset) % 360 , Vector3.up );
		var position =
		  eye * this.coffeecup.charaSitOffset +
		  pos  ;

		position.Scale( this.coffeecup.cupPositionScale );

		return	position + this.coffeecup.rotateCenter ;

	}

	public void UpdateTransform( float angle )
	{
		this.rotate = this.coffeecup.eyeRotate * Quaternion.AngleAxis(angle, Vector3.up);
		this.transform.localPosition = Vector3.Scale( this.rotate * this.offset , this.coffeecup.cupPositionScale ) + this.coffeecup.rotateCenter + this.coffeecup.cupOffset;
		// The sprite choice follows cupAngle, which Update advances, while the position follows
		// the angle passed in.
		this._SetImage(this.cupAngle);
	}

	void Update()
	{
		// VelocityPersent scales the speed.
		this.cupAngle += Time.deltaTime * this.velocity * this.coffeecup.VelocityPersent;
		// Adding 360 before the modulo keeps the angle in [0, 360) when velocity is negative, as
		// long as one frame's step is under 360.
		this.cupAngle = (this.cupAngle + 360 ) % 360;
	}

	// 猫のカップ専用画像設定関数
	void _SetImage( float angle )
	{
		var def = this._GetImageDef(angle);

		// If the entry has not changed, sprites are not reloaded.
		if (this.beforeDef == def) return;

		this.beforeDef = def;

		// ターンしている場合は 奥行きのスケールが反対になるので左右別々にする
		var value = def.turned ? new Vector2( -1 , 1 ) : new Vector2(1 , 1);
		// 現在は3枚だが、4枚・5枚な事もあり得る
		for (int i = 0; i < sprites.Length; ++i)
		{
			var image = sprites[i];

			// An empty name hides that sprite; imageName and position need an entry for each
			// sprite.
			if ( string.IsNullOrEmpty(def.imageName[i]) )
			{
				// deactive
				image.renderer.enabled = false;
			}
			else
			{
				image.renderer.enabled = true;
				image.scale = Vector2.Scale( value , this.defaultScales[i]);

				image.transform.localPosition = def.position[i];

				// Any pending load is cancelled before the sprite name is changed and loaded
				// again.
				image.CancelLoad();
				SpriteUtility.SetSpriteFromName( image , def.imageName[i] , ItemMaterialType.Default);
				image.LoadDynamicSprite(DynamicAtlas.ResourceLoader.PRIORITY.Default);
				DynamicAtlas.DynamicSpriteManager.NotifyBlitComplete(image);
			}
		}
	}


}
