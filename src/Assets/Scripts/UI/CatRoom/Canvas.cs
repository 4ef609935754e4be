/*
 * Runs a canvas decoration that one character at a time uses to paint pictures. IsUsable claims
 * the part and hands the character mirrored paint points, a paint count and a paint time. Paint
 * fades a chosen picture sprite in by alpha, and Finish releases the part. Moving the part also
 * releases it and fades every picture out over eraseTime before disabling the sprites. Each
 * picture's NonColorChange default colour is written together with its sprite colour.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// キャンバスキャラ用
// 絵を描く
public class Canvas : DecopartsManager
{
	////////////////////////////////////////////////////////////
	// インスペクター用
	////////////////////////////////////////////////////////////
	// キャラが出現する位置
	[SerializeField]
	private Vector3[] entryPoints;

	[SerializeField]
	private Vector3[] m_PaintPoints;	// 絵を描く位置

	// 絵画画像リソース
	[SerializeField]
	private exSprite[] m_PictureSprites;

	/// <summary>
	/// Parallel to m_PictureSprites and filled in Awake, so every picture sprite needs a
	/// NonColorChange component.
	/// </summary>
	private NonColorChange[] m_PicturesColor;

	// キャラが絵を描く行動数
	[SerializeField]
	private int paintCount;

	// キャラが絵を描く時間
	[SerializeField]
	private float paintTime;

	// 絵描き終了後、鑑賞する時間
	[SerializeField]
	private float appreciationTime;

	// 使用中フラグ
	// 1人で使用する
	private int used;

	// 絵画消去時間
	[SerializeField]
	private float eraseTime = 1f;

	// 待機ループ限界時間
	[SerializeField]
	private float limitTime = 10f;

	// エントリーポイントのゲット
	public override Vector3[] GetEntryPoints()
	{
		return this.RevisionTurn( this.entryPoints );
	}

	// 使用中の場合true
	public override bool IsBusy()
	{
		return this.used != 0;
	}

	// 全場所が使用中の場合true
	public override bool IsAllBusy()
	{
		// Only one character uses the part, so busy already means that every spot is busy.
		return this.IsBusy();
	}

	// インタラクションアニメーション中ならtrue
	public override bool IsPlayingAnimation()
	{
		return this.IsAllBusy();
	}

	// 入場地点が使用中の場合true
	public override bool IsBusyByEntryPoint(int i)
	{
		return this.IsAllBusy();
	}

	protected override void Awake()
	{
		base.Awake();
		this.used = 0;

		m_PicturesColor = new NonColorChange[ m_PictureSprites.Length ];
		for( int index = 0; index < m_PictureSprites.Length; ++index )
		{
			m_PicturesColor[ index ] = m_PictureSprites[ index ].gameObject.GetComponent< NonColorChange >();
		}
	}

	public void Finish(int useFlag)
	{
		// Clears the given bits; IsUsable hands out exactly the value held in used.
		this.used &= ~useFlag;
	}
	
	public void OnDecopartsMoving(int useFlag)
	{
		used &= ~useFlag;
		ErasePicture();
	}

	public void ErasePicture()
	{
		StartCoroutine( _ErasePicture() );
	}

	IEnumerator _ErasePicture()
	{
		// The current colours are captured so the fade starts from whatever alpha painting had
		// reached.
		Color[] fromColors = new Color[ m_PictureSprites.Length ];
		for( int index = 0; index < m_PictureSprites.Length; ++index )
		{
			fromColors[ index ] = m_PictureSprites[ index ].color;
		}
		Color toColor = new Color( 1.0f, 1.0f, 1.0f, 0.0f );

		float now = 0.0f;
		float limit = eraseTime;
		while( now < limit )
		{
			// 通常ループ処理
			now += Time.deltaTime;
			for( int index = 0; index < m_PictureSprites.Length; ++index )
			{
				// Color.Lerp clamps t, so now / limit going past 1 on the last frame stops at full
				// transparency. With eraseTime 1 and now 0.5, alpha is halfway.
				Color nowColor = Color.Lerp( fromColors[ index ], toColor, now / limit );
				m_PictureSprites[ index ].color = nowColor;
				m_PicturesColor[ index ].m_DefaultColor = nowColor;
			}
			yield return null;
		}
		for( int index = 0; index < m_PictureSprites.Length; ++index )
		{
			// The sprites are disabled after the fade, which makes IsPainted return false.
			m_PictureSprites[ index ].enabled = false;
		}

		yield return null;
	}

	public class RoutineParam
	{
		// 使用中フラグ
		public int useFlag;

		// 絵を描くモード(false:鑑賞モード)
		public bool isPaintMode;

		// 入場地点
		public Vector3 entryPoint;

		// 場所
		public Vector3[] actionPoints;

		// 描く回数
		public int paintCount;

		// 描く時間
		public float actionTime;
	}

	/// <summary>
	/// キャラが使用してよいか
	/// </summary>
	/// <param name="chara"></param>
	/// <returns></returns>
	protected override Param IsUsable(Character chara)
	{
		// すでに使われているか
		if( used != 0 ) return null;

		var charaPosition = chara.transform.localPosition - this.transform.localPosition;

		// 位置に接しているか
		for (int i = 0; i < this.entryPoints.Length; i++)
		{
			var position = this.RevisionTurn(this.entryPoints[i]);
			// There is one bit per entry point, but the early return on a nonzero used means at
			// most one bit is ever set.
			var useFlag = 1 << i;

			// 重なっている箇所ではないか
			if ( ( useFlag & used ) != 0 ) continue;

			// 距離計測
			var sqrDistance = (position - charaPosition).sqrMagnitude;

			// 距離が離れている
			if ( sqrDistance > ENTRY_DISTANCE_LIMIT_SQR ) continue;


			// 使用する
			used |= useFlag;

			var param = new RoutineParam();

			// The whole used field is passed on, which equals this single bit because used was
			// zero.
			param.useFlag = used;
			param.isPaintMode = true;
			param.entryPoint = position;

			Vector3[] paintPoints = new Vector3[ this.m_PaintPoints.Length ];
			for( int k = 0; k < this.m_PaintPoints.Length; ++k )
			{
				// Paint points are mirrored with RevisionTurn like the entry points, so they match
				// when the part is turned.
				paintPoints[ k ] = this.RevisionTurn( m_PaintPoints[ k ] );
			}

			param.actionPoints = paintPoints;
			param.paintCount = this.paintCount;
			param.actionTime = this.paintTime;

			return this.CreateParam(CharacterState.Decoparts_Canvas , param);
		}
		return null;
	}

	// 絵が描かれているか(消えているか)を確認する
	// true : 描かれている
	// false: 描かれていない
	public bool IsPainted()
	{
		foreach( exSprite sprite in m_PictureSprites )
		{
			if( sprite.enabled ) return true;// 描かれている。
		}
		return false;// 描かれてない
	}

	// 指定した絵画を描く
	public void Paint( int pictureIndex, float percent )
	{
		// 指定した絵を描く
		m_PictureSprites[ pictureIndex ].enabled = true;
		// percent is the alpha of a white tint, from 0 (invisible) to 1 (fully drawn).
		m_PictureSprites[ pictureIndex ].color = new Color( 1.0f, 1.0f, 1.0f, percent );

		// デフォルトカラーを更新する
		m_PicturesColor[ pictureIndex ].m_DefaultColor = new Color( 1.0f, 1.0f, 1.0f, percent );
	}
}
