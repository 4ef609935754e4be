/*
 * Alternative board view that uses baked poses instead of computed geometry. SetBoardAngle picks
 * the rotateDefs entry nearest the angle, applies its board offset, rotation and shear, then swaps
 * every part to that entry's frame sprites. Grips and seats are found under the board transform,
 * so they follow its position and rotation. Awake must resolve them and the sprite indices before
 * SetBoardAngle is called.
 */
using System;
using UnityEngine;

public class SeesawView : MonoBehaviour
{
	[Serializable]
	public class RotateDef
	{
		public float angle;
		public int frameIndex;
		public Vector3 boardOffset;
		public float boardRotate;
		public Vector2 boardShear;
	}

	[Serializable]
	public class FrameDef
	{
		public string boardSpriteName;
		public string gripSpriteName;
		public string seat1SpriteName;
		public string seat2SpriteName;
		public string baseSpriteName;
		public Vector3 grep2Offset;
		[System.NonSerialized]
		public int boardSpriteIndex;
		[System.NonSerialized]
		public int gripSpriteIndex;
		[System.NonSerialized]
		public int seat1SpriteIndex;
		[System.NonSerialized]
		public int seat2SpriteIndex;
		[System.NonSerialized]
		public int baseSpriteIndex;
	}

	Quaternion eyeRotate;
	public RotateDef[] rotateDefs;
	public FrameDef[] frames;

	public exSprite board;
	public exSprite grip1;
	public exSprite grip2;
	public exSprite seat1;
	public exSprite seat2;
	public exSprite baseSprite;

	float boardZ;
	float grip1Z;
	float grip2Z;
	float seat1Z;
	float seat2Z;

	public void SetBoardAngle(float angle)
	{
		var index = 0;
		// Same nearest-angle lookup as SeesawBoard.SetAngle: rotateDefs must be ascending and
		// non-empty.
		if (angle <= rotateDefs[0].angle)
		{
			index = 0;
		}
		else if (rotateDefs[rotateDefs.Length-1].angle <= angle)
		{
			index = rotateDefs.Length-1;
		}
		else
		{
			for (var i = 1; i < rotateDefs.Length; ++i)
			{
				var prev = rotateDefs[i - 1].angle;
				var next = rotateDefs[i].angle;
				if (angle < prev || next < angle)
				{
					continue;
				}
				index = (prev + next < angle + angle) ? i : (i - 1);
				break;
			}
		}

		var d = rotateDefs[index];
		var pos = d.boardOffset;
		var rot = d.boardRotate;
		var shear = d.boardShear;

		var tr = board.transform;
		// The depth captured in _Initalize replaces boardOffset's z.
		pos.z = boardZ;
		tr.localPosition = pos;
		tr.localRotation = Quaternion.Euler(0, 0, rot);

		// One shear is applied to the board and its child parts so they skew together.
		board.shear = shear;
		grip1.shear = shear;
		grip2.shear = shear;
		seat1.shear = shear;
		seat2.shear = shear;

		_SetFrame(frames[d.frameIndex]);
	}

	void _Initalize()
	{
		var tr = transform;
		board = tr.FindChild("board").GetComponent<exSprite>();
		baseSprite = tr.FindChild("base").GetComponent<exSprite>();
		var btr = board.transform;
		grip1 = btr.FindChild("grip1").GetComponent<exSprite>();
		grip2 = btr.FindChild("grip2").GetComponent<exSprite>();
		seat1 = btr.FindChild("seat1").GetComponent<exSprite>();
		seat2 = btr.FindChild("seat2").GetComponent<exSprite>();

		boardZ = board.transform.localPosition.z;
		grip1Z = grip1.transform.localPosition.z;
		grip2Z = grip2.transform.localPosition.z;
		seat1Z = seat1.transform.localPosition.z;
		seat2Z = seat2.transform.localPosition.z;

		// All names are resolved against the board's atlas.
		var at = board.atlas;
		foreach (var he in frames)
		{
			he.boardSpriteIndex = at.GetIndexByName(he.boardSpriteName);
			he.gripSpriteIndex = at.GetIndexByName(he.gripSpriteName);
			he.seat1SpriteIndex = at.GetIndexByName(he.seat1SpriteName);
			he.seat2SpriteIndex = at.GetIndexByName(he.seat2SpriteName);
			he.baseSpriteIndex = at.GetIndexByName(he.baseSpriteName);
		}
	}

	void _SetFrame(FrameDef frame)
	{
		var at = board.atlas;
		board.SetSprite(at, frame.boardSpriteIndex);
		grip1.SetSprite(at, frame.gripSpriteIndex);
		grip2.SetSprite(at, frame.gripSpriteIndex);
		seat1.SetSprite(at, frame.seat1SpriteIndex);
		seat2.SetSprite(at, frame.seat2SpriteIndex);
		baseSprite.SetSprite(at, frame.baseSpriteIndex);
		// Sets grip2's whole local position from the frame, z included.
		grip2.transform.localPosition = frame.grep2Offset;
	}

	void Awake()
	{
		_Initalize();
	}
}
