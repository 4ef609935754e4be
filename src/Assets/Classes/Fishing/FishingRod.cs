/*
 * Bends a rod sprite every frame after the owning character's routine. Setup parents the rod under
 * the character's "FishingRod" child, records the offset of the rod tip, and adds Sync to
 * chara.OnAfterExecuteRoutine; OnDestroy removes it. Sync chooses the bend according to Mode, and
 * Start loads param by the object's name.
 */
using System;
using UnityEngine;

public class FishingRod : MonoBehaviour {

	public FishingRodParam.Param param;

	public enum MODE
	{
		SyncTransform, Fixed, SyncLineLength, SyncObjectAnimation
	}

	[SerializeField]
	private Vector3 offset = new Vector3( 0f, -0.7f, 0f );
	[SerializeField]
	private float param1 = 1f;

	private RodAnimeSprite rodAnimeSprite;
	private Vector3 topPointOffset;
	private Character chara;
	public FishingLine Line;
	private float beforePositionX;


	public MODE Mode;
	public float FixedBend;
	[SerializeField]
	public float BaseBendSyncLineLength;
	[SerializeField]
	public float MaxBendSyncLineLength;
	[SerializeField]
	public float MinLineLength;
	[SerializeField]
	public float MaxLineLength;

	public void Start()
	{
		ItemList id = GameController.GetItemNameByName( this.name );
		param = FishingController.GetRodParam( id );
	}
	public Transform GetTopPointTransform()
	{
		return this.rodAnimeSprite.GetTopPointTransform();
	}
	public void Setup( Character chara )
	{
		this.chara = chara;
		this.transform.parent = chara.transform.FindChild( "FishingRod" );
		this.transform.localRotation = Quaternion.identity;
		this.transform.localPosition = this.offset;
		this.rodAnimeSprite = base.GetComponent<RodAnimeSprite>();
		// World-space offset from the rod to its tip, captured at setup; Sync passes it through
		// the parent's TransformPoint to track the tip's x.
		this.topPointOffset = this.rodAnimeSprite.GetTopPointTransform().position - this.transform.position;
		chara.OnAfterExecuteRoutine = (Action)Delegate.Combine( chara.OnAfterExecuteRoutine, new Action( this.Sync ) );
	}

	public float GetBend()
	{
		return this.rodAnimeSprite.GetBend();
	}
	
	private void OnDestroy()
	{
		if( this.chara != null )
		{
			// A new delegate for the same instance and method compares equal, so Delegate.Remove
			// removes the one added in Setup.
			chara.OnAfterExecuteRoutine = (Action)Delegate.Remove( chara.OnAfterExecuteRoutine, new Action( this.Sync ) );
		}
	}
	
	private void Sync()
	{
		float positionX = this.transform.parent.TransformPoint( this.topPointOffset ).x;
		switch( this.Mode )
		{
		
		case FishingRod.MODE.Fixed:
			this.rodAnimeSprite.SetBend( this.FixedBend );
			break;
		case FishingRod.MODE.SyncTransform:
			if( this.beforePositionX != positionX )
			{
				// The bend follows horizontal tip motion since the last Sync. Moving 0.2 with
				// param1 1 gives a bend of 0.2; with no movement the bend is left unchanged.
				this.rodAnimeSprite.SetBend( ( positionX - this.beforePositionX ) * this.param1 );
			}
			break;
		case FishingRod.MODE.SyncLineLength:
			if( this.Line != null )
			{
				float lineLength = this.Line.GetLength2D();
				lineLength = Mathf.Clamp( lineLength, this.MinLineLength, this.MaxLineLength );
				// Maps the clamped length onto 0 to MaxBend and adds the base. Min 1, max 5,
				// length 3, MaxBend 10 and base 2 give 0.5×10+2=7.
				this.rodAnimeSprite.SetBend( Mathf.Lerp( 0, this.MaxBendSyncLineLength, ( lineLength - this.MinLineLength ) / ( this.MaxLineLength- this.MinLineLength ) )
				                            + this.BaseBendSyncLineLength );
			}
			break;
		case FishingRod.MODE.SyncObjectAnimation:
			ObjectAnimation animation = this.transform.parent.GetComponent<ObjectAnimation>();
			if( animation != null )
			{
				this.rodAnimeSprite.SetBend( animation.value );
			}
			break;
		
		}
		// Updated in every mode, so switching to SyncTransform measures from the previous Sync.
		this.beforePositionX = positionX;
	}
}
