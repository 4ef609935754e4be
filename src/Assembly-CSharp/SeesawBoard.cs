/*
 * Draws a seesaw board as a 3D box projected onto 2D sprites. _Initialize builds the box corners
 * once; SetAngle then rotates them by the board angle and a fixed view tilt, fits each visible
 * face onto a sheared border sprite, and places grips, seats and cushions from the nearest
 * rotateDefs pose. It also records where riders and the center character sit, for the parent
 * Seesaw to read. _Initialize must run first, since SetAngle relies on the corners, child sprites
 * and parent Seesaw it finds.
 */
using System;
using UnityEngine;

[ExecuteInEditMode]
public class SeesawBoard : MonoBehaviour
{
	[Serializable]
	public class FrameDef
	{
		public string gripSpriteName;
		public string seat1SpriteName;
		public string seat2SpriteName;
		[System.NonSerialized]
		public int gripSpriteIndex;
		[System.NonSerialized]
		public int seat1SpriteIndex;
		[System.NonSerialized]
		public int seat2SpriteIndex;
	}

	[Serializable]
	public class RotateDef
	{
		public float angle;
		public int frameIndex;
		public Vector3 gripOffset;
		public Vector3 seatOffset;
		public Vector3 cushionOffset;
	}

	public class CharaTransform
	{
		public Vector3 position;
		public float rotate;
	}

	[SerializeField]
	exSpriteBorder mainBoard;
	[SerializeField]
	exSpriteBorder frontBoard;
	[SerializeField]
	exSpriteBorder sideBoard;

	Quaternion eyeRotate;

	Seesaw seesaw;
	[SerializeField]
	Vector3 boardSize;
	Vector3 p0;
	Vector3 p1;
	Vector3 p2;
	Vector3 p3;
	Vector3 p4;
	Vector3 p5;
	Vector3 p6;
	Vector3 p7;
	Vector3 p8;
	Vector3 p9;
	Vector3 p10;
	Vector3 p11;
	[SerializeField]
	Vector3 seat1Anchor;
	[SerializeField]
	Vector3 seat2Anchor;
	[SerializeField]
	Vector3 grip1Anchor;
	[SerializeField]
	Vector3 grip2Anchor;
	[SerializeField]
	Vector3 cushion1Anchor;
	[SerializeField]
	Vector3 cushion2Anchor;
	[SerializeField]
	Vector3 center1Anchor;
	[SerializeField]
	Vector3 center2Anchor;
	[SerializeField]
	Vector3 centerCharaOffset;
	Vector3 center1Point;
	Vector3 center2Point;
	[SerializeField]
	Vector3[] charaAnchor;
	[SerializeField]
	float[] charaPositionZ;
	[SerializeField]
	Vector3 mainRevision = Vector3.one;
	[SerializeField]
	Vector3 sideRevision = Vector3.one;
	[SerializeField]
	Vector3 frontRevision = Vector3.one;
	CharaTransform[] charaTransforms;
	[SerializeField]
	public Vector3[] standOffset;	// 乗り込み時のオフセット
	[SerializeField]
	public Vector3[] sitOffset;		// 乗り終わった状態でのオフセット
		
	[SerializeField]
	float charaRotateCofficient;

	public exSprite grip1;
	public exSprite grip2;
	public exSprite seat1;
	public exSprite seat2;
	public exSprite cushion1;
	public exSprite cushion2;

	public FrameDef[] frames;
	public RotateDef[] rotateDefs;


	void _Initialize()
	{
		// Applies -45° about Y, then 30° about X.
		eyeRotate = Quaternion.Euler(30, 0, 0) * Quaternion.Euler(0, -45, 0);

		// boardSize holds half extents: the corners sit at ±w, ±h, ±t.
		var w = boardSize.x;
		var h = boardSize.y;
		var t = boardSize.z;
		var center = new Vector3(0, h, 0);
		var center2 = new Vector3(-w, -h, t);
		var center3 = new Vector3(w, -h, -t);
		// Top face corners are scaled around the top center by mainRevision; the front (z = t) and
		// side (x = w) faces below are scaled around corner points by frontRevision and
		// sideRevision.
		p0 = _Revision(new Vector3(w, h, t), center, mainRevision);
		p1 = _Revision(new Vector3(-w, h, t), center, mainRevision);
		p2 = _Revision(new Vector3(w, h, -t), center, mainRevision);
		p3 = _Revision(new Vector3(-w, h, -t), center, mainRevision);
		p4 = _Revision(new Vector3(w, -h, t), center2, frontRevision);
		p5 = _Revision(new Vector3(-w, -h, t), center2, frontRevision);
		p6 = _Revision(new Vector3(w, h, t), center2, frontRevision);
		p7 = _Revision(new Vector3(-w, h, t), center2, frontRevision);
		p8 = _Revision(new Vector3(w, -h, -t), center3, sideRevision);
		p9 = _Revision(new Vector3(w, h, t), center3, sideRevision);
		p10 = _Revision(new Vector3(w, h, -t), center3, sideRevision);
		p11 = _Revision(new Vector3(w, -h, t), center3, sideRevision);

		var tr = transform;
		grip1 = tr.FindChild("grip1").GetComponent<exSprite>();
		grip2 = tr.FindChild("grip2").GetComponent<exSprite>();
		seat1 = tr.FindChild("seat1").GetComponent<exSprite>();
		seat2 = tr.FindChild("seat2").GetComponent<exSprite>();
		cushion1 = tr.FindChild("cushion1").GetComponent<exSprite>();
		cushion2 = tr.FindChild("cushion2").GetComponent<exSprite>();

		var atlas = grip1.atlas;
		// Sprite names are resolved to indices once, all against grip1's atlas, so every frame
		// sprite must be in that atlas.
		foreach (var f in frames) {
			f.gripSpriteIndex = atlas.GetIndexByName(f.gripSpriteName);
			f.seat1SpriteIndex = atlas.GetIndexByName(f.seat1SpriteName);
			f.seat2SpriteIndex = atlas.GetIndexByName(f.seat2SpriteName);
		}
		// Seesaw must be on the direct parent; SetAngle and the turn helpers call it.
		seesaw = transform.parent.GetComponent<Seesaw>();

		charaTransforms = new CharaTransform[charaAnchor.Length];
		for (var i = 0; i < charaAnchor.Length; ++i) {
			charaTransforms[i] = new CharaTransform();
		}
	}

	void Awake()
	{
		_Initialize();
	}


	public Vector3 GetCenterCharaPosition( float t )
	{
		// t moves the center character between the two center points that SetAngle last computed;
		// charaPositionZ[2] supplies its depth.
		var chara = Vector3.Lerp(center1Point, center2Point, t);
		chara.z = seesaw.transform.localPosition.z + charaPositionZ[2];

		return chara;
	}

	/// <summary>
	/// Scales p's offset from root on each axis: p (2,1,1), root (0,1,0) and revision (1,1,0.5)
	/// give (2,1,0.5).
	/// </summary>
	static Vector3 _Revision(Vector3 p, Vector3 root, Vector3 revision)
	{
		return (Vector3.Scale(p - root, revision) + root);
	}

	Vector3 _RevisionTurn(Vector3 p)
	{
		return seesaw.RevisionTurn(p);
	}

	public CharaTransform GetCharaTransform(int index)
	{
		return charaTransforms[index];
	}

	public void SetAngle(float angle)
	{
		// The board tilt about -X is applied before the view rotation, so every corner and anchor
		// shares one transform.
		var eye = eyeRotate * Quaternion.AngleAxis(angle, Vector3.left);
		_SetBoard(mainBoard, eye * p0, eye * p1, eye * p2, eye * p3);
		// Corner order matters to _SetBoard: the first and third span the width edge, and the
		// second sets height and shear.
		_SetBoard(frontBoard, eye * p6, eye * p4, eye * p7, eye * p5);
		_SetBoard(sideBoard, eye * p10, eye * p8, eye * p9, eye * p11);

		var p = transform.localPosition;
		var z = seesaw.transform.localPosition.z;
		for (var i = 0; i < charaAnchor.Length; ++i) {
			// Each anchor is turned with the board, converted by the seesaw and offset by this
			// board's local position; z is then replaced with a per-rider depth.
			var pos = seesaw.TransformPoint(eye * charaAnchor[i]) + p;
			pos.z = z + charaPositionZ[i];
			charaTransforms[i].position = pos;
			// Rider tilt follows the board, with the sign flipped when the seesaw is turned.
			charaTransforms[i].rotate = (seesaw.IsTurned() ? angle : -angle) * charaRotateCofficient;
		}

		center1Point = seesaw.TransformPoint(eye * center1Anchor) + p;
		center2Point = seesaw.TransformPoint(eye * center2Anchor) + p;

		var index = 0;
		// Picks the rotateDefs entry nearest the angle, assuming ascending angles; angles out of
		// range clamp to the ends. With angles -16, 0, 16, an angle of 9 gives index 2 and 8 gives
		// index 1, since a tie goes to the lower entry.
		if (angle <= rotateDefs[0].angle)
		{
			index = 0;
		}
		else if (rotateDefs[rotateDefs.Length - 1].angle <= angle)
		{
			index = rotateDefs.Length - 1;
		}
		else
		{
			for (var i = 1; i < rotateDefs.Length; ++i )
			{
				var prev = rotateDefs[i-1].angle;
				var next = rotateDefs[i].angle;
				if ( angle < prev || next < angle )
				{
					continue;
				}
				index = ( prev + next < angle + angle ) ? i : (i-1);
				break;
			}
		}


		var d = rotateDefs[index];
		var go = d.gripOffset;
		var so = d.seatOffset;
		var co = d.cushionOffset;

		_SetFrame(frames[d.frameIndex]);
		// Only X and Y are set, so each part keeps its own depth.
		seat1.transform.SetLocalXY(_RevisionTurn(eye* seat1Anchor + so));
		seat2.transform.SetLocalXY(_RevisionTurn(eye* seat2Anchor + so));
		grip1.transform.SetLocalXY(_RevisionTurn(eye* grip1Anchor + go));
		grip2.transform.SetLocalXY(_RevisionTurn(eye* grip2Anchor + go));
		cushion1.transform.SetLocalXY(_RevisionTurn(eye* cushion1Anchor + co));
		cushion2.transform.SetLocalXY(_RevisionTurn(eye* cushion2Anchor + co));
	}

	void _SetBoard(exSpriteBorder sprite, Vector2 p0, Vector2 p1, Vector2 p2, Vector2 p3)
	{
		p0 = _RevisionTurn(p0);
		p1 = _RevisionTurn(p1);
		p2 = _RevisionTurn(p2);
		p3 = _RevisionTurn(p3);

		// p0 to p2 gives the sprite's width direction and length. p1's projection on that line
		// (d0) and its distance from it (dist2) give the height, and d1/dist2 gives the horizontal
		// shear. p0 must differ from p2, and p1 must lie off that line, or the code divides by
		// zero.
		var diagonal = p0 - p2;
		var dist = diagonal.magnitude;
		var dir = diagonal / dist;
		var v0 = p1 - p2;
		var d0 = Vector2.Dot(dir, v0);
		var d1 = dist - d0;
		var dist2 = (dir * d0 - v0).magnitude;

		var edge = p2 - p0;
		var edgeLen = edge.magnitude;

		var shearValue = d1 / dist2;

		var pos = sprite.transform.localPosition;
		var posz = pos.z;
		// Placed at the midpoint of p1 and p2, keeping the sprite's depth.
		pos = (p1 + p2) * 0.5f;
		pos.z = posz;

		if (seesaw.IsTurned())
		{
			shearValue = -shearValue;
		}

		sprite.transform.localPosition = pos;
		sprite.transform.localRotation = Quaternion.Euler(0, 0, Mathf.Atan2(diagonal.y, diagonal.x) * Mathf.Rad2Deg);
		// Sizes are divided by the sprite's scale so the drawn size matches the projected lengths.
		sprite.width = edgeLen / sprite.scale.x;
		sprite.height = dist2 / sprite.scale.y;
		sprite.shear = new Vector2(shearValue, 0);
	}

	void _SetFrame(FrameDef frame)
	{
		// Both grips share one sprite; the cushions keep whatever sprite they have.
		var at = grip1.atlas;
		grip1.SetSprite(at, frame.gripSpriteIndex);
		grip2.SetSprite(at, frame.gripSpriteIndex);
		seat1.SetSprite(at, frame.seat1SpriteIndex);
		seat2.SetSprite(at, frame.seat2SpriteIndex);
	}
}
