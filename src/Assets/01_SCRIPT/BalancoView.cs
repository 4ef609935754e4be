/*
 * Poses a swinging seat board, its sprites and its four cords for a given swing angle, and reports
 * where a seated character belongs. Start caches atlas indices, builds the view rotation, finds
 * the child named "sit" and poses the board at angle 0. Each later call to SetSitBoardTransform
 * picks the nearest angle key, swings the board, swaps sprites, re-attaches the cords and returns
 * a clamped character angle and offset. Every position is passed through the Balanco mirroring
 * before use.
 */
using System;
using UnityEngine;
using System.Linq;

public class BalancoView : MonoBehaviour
{
    // スプライトリスト
    [SerializeField] private exSprite[] sitPartsSprites;
    // 本体ロジック
    [SerializeField] private Balanco balanco;

    // 視点
    [SerializeField]
    private Vector3 eyeRotate1;
    [SerializeField]
    private Vector3 eyeRotate2;
    Quaternion eyeRotate;

    // 鎖の起点
    public Vector3[] cordBeginPoints;
    [SerializeField]
    private BalancoCord[] cords;

    // 板
    [SerializeField]
    private float cordLength;                    // 鎖の長さ
    [SerializeField]
    private Vector3 cordRotateAxis;              // 鎖を回転させる軸
    private Transform sitTransform;

    public Vector3 cordAnchor;                   // 鎖が接続されてる位置
    private float sitObjectZ;                    // 板のz座標

    [SerializeField]
    private Vector3 boardOffset;                 // 板を動かす

    // キャラ板関連
    [SerializeField]
    private Vector3 charaSwingAxis; // 座った後のオフセット
    [SerializeField]
    private Vector3 charaOffset; // 座った後のオフセット
    [SerializeField]
    private float charaOffsetZ; // 座った後のオフセット
    [SerializeField]
    private float charaAngleMultipier; // キャラクターの角度倍率
    [SerializeField]
    private float minCharaAngle; // キャラクターの対する角度制限
    [SerializeField]
    private float maxCharaAngle; // キャラクターの対する角度制限

    // 回転キーで扱うパーツ情報
    [Serializable]
    public class SitObjectDefine
    {
        public float keyRotateAngle;             // この角度のときのプレハブを作る
        public string[] spriteNames;             // スプライト名
        public Vector2 spriteOffset;             // オフセット
        public Vector2[] sitOptionSpriteOffsets; // オフセットオプション
        public Vector3[] cordAnchorOffsets;      // 鎖の板上の位置情報

        public Vector2 charSitOffset;            // 座っている時のオフセット

        public Vector3 boardCenterOffset;        // 板の重心位置情報

        [HideInInspector]
        public int[] spriteIndices;
    }

    [SerializeField]
    public SitObjectDefine[] sitObjectDefs;                

    // キャラクターポジション
    [Serializable]
    public class CharaPosition
    {
        public float angle;          // 板の角度=キャラの角度
        public Vector3 offset;       // 板の上の位置
    }

    // 座標反転
    private Vector3 _RevisionTurn(Vector3 p)
    {
        return balanco.RevisionTurn(p);
    }

    // スプライトインデックスの作成
    private void _InitializeSpriteIndex()
    {
        exAtlas atlas = sitPartsSprites[0].atlas;
        foreach (var def in sitObjectDefs)
        {
            // Indices are resolved once so each pose change calls SetSprite without a name search;
            // all defs use the first sprite's atlas, the same atlas used when sprites are set.
            def.spriteIndices = def.spriteNames.Select(name => atlas.GetIndexByName(name)).ToArray();
        }
    }

    void Start()
    {
        _InitializeSpriteIndex();

        // 視点の計算
        eyeRotate = Quaternion.Euler(eyeRotate1) * Quaternion.Euler(eyeRotate2);

        // 板の情報
        sitTransform = transform.FindChild("sit");
        sitObjectZ = sitTransform.localPosition.z;

        // Must come after sitTransform, sitObjectZ and eyeRotate are assigned, because the pose
        // reads all three; sitTransform is null until then.
        SetSitBoardTransform(0);
    }

    // 回転キーのインデックス取得
    SitObjectDefine _GetSitObjectDef(float angle)
    {
        // Returns the key nearest to angle, assuming keyRotateAngle ascends. With keys 0, 30, 60:
        // -10 gives key 0, 14 gives key 0 (midpoint 15 is greater), 15 gives key 30, 70 gives key
        // 60. An empty array throws here.
        if (angle <= sitObjectDefs[0].keyRotateAngle)
        {
            return sitObjectDefs[0];
        }
        if (sitObjectDefs[sitObjectDefs.Length - 1].keyRotateAngle <= angle)
        {
            return sitObjectDefs[sitObjectDefs.Length - 1];
        }

        for (int i = 0; i < sitObjectDefs.Length - 1; i++)
        {
            float keyAngle1 = sitObjectDefs[i].keyRotateAngle;
            float keyAngle2 = sitObjectDefs[i + 1].keyRotateAngle;
            if (keyAngle1 <= angle && angle < keyAngle2)
            {
                return (keyAngle1 + keyAngle2) * 0.5f > angle ? sitObjectDefs[i] : sitObjectDefs[i + 1];
            }
        }
        return sitObjectDefs[sitObjectDefs.Length - 1];
    }

    /// <summary> 板のトランスフォームを設定する </summary>
    public CharaPosition SetSitBoardTransform(float angle)
    {
        var keyRotate = _GetSitObjectDef(angle);

        var rotate = eyeRotate * Quaternion.AngleAxis(angle, cordRotateAxis);

        {
            // 板のポジションを変更する
            Vector3 sitPos = rotate * new Vector3(0, -cordLength, 0);
            // The board sits at the cord's lower end: (0, -cordLength, 0) is turned by rotate,
            // then shifted by the anchor minus the key's centre offset. At angle 0 with an
            // identity view, cordLength 2 and center (1,3,0), it lands at (1,1,0) before z is
            // replaced.
            Vector3 center = cordAnchor - keyRotate.boardCenterOffset + boardOffset;
            sitPos += center;
            sitPos.z = sitObjectZ;

            // 反転を反映させる
            sitPos = _RevisionTurn(sitPos);

            sitTransform.localPosition = sitPos;
        }

        exAtlas atlas = sitPartsSprites[0].atlas;
        Vector2 spriteOffset = _RevisionTurn(keyRotate.spriteOffset);
        for (int i = 0; i < sitPartsSprites.Length; ++i)
        {
            exSprite sprite = sitPartsSprites[i];
            // Sprite i reads entry i of the key's spriteIndices and spriteNames, so each key needs
            // at least as many entries as sitPartsSprites.
            sprite.SetSprite(atlas, keyRotate.spriteIndices[i], false);
            DynamicAtlas.DynamicSpriteManager.NotifyBlitComplete(sprite, keyRotate.spriteNames[i]);

            // A null or shorter sitOptionSpriteOffsets array gives zero extra offset to the
            // sprites it does not cover.
            Vector2 sitOptionOffset = (keyRotate.sitOptionSpriteOffsets != null && i < keyRotate.sitOptionSpriteOffsets.Length) ? (Vector2)_RevisionTurn(keyRotate.sitOptionSpriteOffsets[i]) : Vector2.zero;
            sprite.offset = spriteOffset + sitOptionOffset;
        }

        // 鎖の座標
        var pos = _RevisionTurn(cordBeginPoints[0]);
        var leftRightBantPos = _RevisionTurn(cordBeginPoints[1]);
        // Cords 0 and 1 start at the first begin point and cords 2 and 3 at the second, so cords
        // and cordAnchorOffsets need four entries each.
        Vector3[] pos4 = { pos, pos, leftRightBantPos, leftRightBantPos };

        for (int i = 0; i < pos4.Length; ++i)
        {
            // Runs after the board was moved, so the anchors converted from sit space into this
            // object's space follow this call's pose.
            Vector3 worldPos = sitTransform.TransformPoint(_RevisionTurn(keyRotate.cordAnchorOffsets[i]));
            Vector3 localPos = transform.InverseTransformPoint(worldPos);

            cords[i].SetPoint(pos4[i], localPos);
        }

        // キャラクターローカル座標だけを返す
        var rt = new CharaPosition();

        // 高速回転のときはタオル回転の方向に回転させる
        rt.angle = Mathf.Clamp(balanco.IsTurned() ? -angle : angle, minCharaAngle, maxCharaAngle) * charaAngleMultipier;

        // The angle above is negated when turned, clamped, then scaled: 40 with limits ±30 and
        // multiplier 0.5 gives 15, or -15 when turned. The offset swings charaSwingAxis by the
        // board's rotation and adds the fixed and per-key sit offsets.
        rt.offset = rotate * charaSwingAxis + charaOffset + (Vector3)(keyRotate.charSitOffset);
        rt.offset.z = charaOffsetZ;

        // ローカル座標
        rt.offset = balanco.TransformPoint(rt.offset);

        return rt;
    }
}
