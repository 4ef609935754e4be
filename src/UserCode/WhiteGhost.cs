/*
 * Makes a decoration fade out and back in at intervals while it is fixed on the map, and accepts
 * characters only while it is visible or fading. Start caches each sprite's base color and scale
 * together with a faded target (alpha multiplied by disappearAlpha, scale multiplied by 1.25) and
 * picks the first visible duration. Update counts time down, blends the sprites between base and
 * target over disappearTime seconds, then flips between Visiable and Invisiable with a fresh
 * random duration. While the object is not fixed, the base look is restored. IsUsable refuses
 * characters while hidden and cuts the remaining hidden time to at most one second.
 */
using System;
using UnityEngine;

public class WhiteGhost : DecopartsManager {
    private enum VisiableState {
        Visiable,
        Invisiable,
    };

    /// <summary>
    /// 玄関ポイントに入場が可能なポイント.
    /// </summary>
    [SerializeField]
    private Vector3 entryPoint;

    /// <summary>
    /// Character state requested for any character that IsUsable accepts.
    /// </summary>
    [SerializeField]
    private CharacterState changeState = CharacterState.Decoparts_WhiteGhost;

    /// <summary>
    /// 透明度が変わるまでに使用する時間.
    /// </summary>
    [SerializeField]
    private float disappearTime = 1;

    /// <summary>
    /// 消えている時の透明度.
    /// </summary>
    [SerializeField]
    private float disappearAlpha = 0.15f;

    /// <summary>
    /// 見えない時間.
    /// </summary>
    [SerializeField]
    private float minInvisiableTime = 2;

    /// <summary>
    /// 見えない時間.
    /// </summary>
    [SerializeField]
    private float maxInvisiableTime = 5;

    /// <summary>
    /// 見える時間.
    /// </summary>
    [SerializeField]
    private float minVisiableTime = 10;

    /// <summary>
    /// 見える時間.
    /// </summary>
    [SerializeField]
    private float maxVisiableTime = 15;

    /// <summary>
    /// 出し入れが可能か.
    /// </summary>
    [SerializeField]
    private bool EnableInvisiable = false;

    /// <summary>
    /// 透明度制御対象のスプライト.
    /// </summary>
    [SerializeField]
    private exSprite[] invisiableSprites;

    /// <summary>
    /// 進行状況時間.
    /// </summary>
    public float time;

    /// <summary>
    /// 可視状態.
    /// </summary>
    private VisiableState state;

    /// <summary>
    /// デフォルトスケール.
    /// </summary>
    private Vector2[] defaultScale;
    /// <summary>
    /// Faded-out scale for each sprite, 1.25 times its default.
    /// </summary>
    private Vector2[] targetScale;

    /// <summary>
    /// デフォルトカラー.
    /// </summary>
    private Color[] defaultColor;
    /// <summary>
    /// Faded-out color for each sprite: the default color with its alpha multiplied by
    /// disappearAlpha.
    /// </summary>
    private Color[] targetColor;

    /// <summary>
    /// ルーチン用パラメータ.
    /// </summary>
    public class RoutineParam {
        public Vector3 entryPoint;
    };

    /// <summary>
    /// エントリーポイントの取得.
    /// </summary>
    /// <returns>エントリーポイント一覧</returns>
    public override Vector3[] GetEntryPoints() {
        return RevisionTurn(new Vector3[] { entryPoint });
    }

    private void Start() {
        // The first visible period is chosen here, so the first fade begins after minVisiableTime
        // to maxVisiableTime seconds of the object being fixed.
        time = UnityEngine.Random.Range(minVisiableTime, maxVisiableTime);
        defaultColor = new Color[invisiableSprites.Length];
        targetColor = new Color[invisiableSprites.Length];
        defaultScale = new Vector2[invisiableSprites.Length];
        targetScale = new Vector2[invisiableSprites.Length];
        for (int i = 0; i < invisiableSprites.Length; ++i) {
            exSprite sp = invisiableSprites[i];
            var scale = (Vector2)RevisionTurn((Vector3)sp.scale);
            defaultScale[i] = scale;
            targetScale[i] = scale * 1.25f;
            Color color = sp.color;
            defaultColor[i] = color;
            color.a *= disappearAlpha;
            targetColor[i] = color;
        }
    }

    protected override void Update() {
        base.Update();
        // 見えない設定がされていないか、透明参照用のスプライトがなければ処理をしない.
        if (!EnableInvisiable || invisiableSprites.Length == 0) {
            return;
        }

        // 固定されていない場合は通常色に戻して、カウントダウンしない.
        if (!objManager.IsFixed()) {
            // While the object is not fixed, the sprites are held at the base look and the visible
            // countdown restarts every frame, so fading only runs while the object stays fixed.
            _SetDefaultColor();
            state = VisiableState.Visiable;
            time = UnityEngine.Random.Range(minVisiableTime, maxVisiableTime);
            return;
        }

        // time goes negative once the period runs out, and how far below zero it has gone measures
        // the progress of the fade.
        time -= Time.deltaTime;
        if (time > 0) {
            return;
        }

        float a = 0;
        if (state == VisiableState.Visiable) {
            // Fading out: a runs from 1 to 0 as time goes from 0 to -disappearTime. With
            // disappearTime 1 and time -0.25, a = 0.75, which is still mostly the default look.
            a = (disappearTime + time) / disappearTime;
        }
        else {
            // Fading in: a runs from 0 back to 1 over the same span.
            a = -time / disappearTime;
        }
        // Clamped so that the frame which overshoots the span still lands exactly on the end look:
        // the target when fading out, the default when fading in.
        a = Mathf.Clamp01(a);
        _SetColor(a);

        // Fade complete: switch state and start a new random period. While that period counts
        // down, the sprites keep the look the fade ended on.
        if (-time > disappearTime) {
            if (state == VisiableState.Visiable) {
                state = VisiableState.Invisiable;
                time = UnityEngine.Random.Range(minInvisiableTime, maxInvisiableTime);
            }
            else {
                state = VisiableState.Visiable;
                time = UnityEngine.Random.Range(minVisiableTime, maxVisiableTime);
            }
        }
    }

    /// <summary>
    /// 色を通常色に戻す.
    /// </summary>
    private void _SetDefaultColor() {
        for (int i = 0; i < invisiableSprites.Length; ++i) {
            exSprite sp = invisiableSprites[i];
            sp.color = defaultColor[i];
            sp.scale = (Vector2)RevisionTurn((Vector3)defaultScale[i]);
        }
    }

    /// <summary>
    /// 状態に応じて色を変える.
    /// </summary>
    /// <param name="a">補完値</param>
    private void _SetColor(float a) {
        for (int i = 0; i < invisiableSprites.Length; ++i) {
            exSprite sp = invisiableSprites[i];
            // a = 0 gives the faded target and a = 1 the default.
            sp.color = Color.Lerp(targetColor[i], defaultColor[i], a);
            Vector2 scale = Vector2.Lerp(targetScale[i], defaultScale[i], a);
            sp.scale = (Vector2)RevisionTurn((Vector3)scale);
        }
    }

    /// <summary>
    /// 開始できるか.
    /// </summary>
    /// <param name="chara">調査キャラ</param>
    /// <returns>開始パラメータ</returns>
    protected override Param IsUsable(Character chara) {
        // 隠れている場合.
        if (state == VisiableState.Invisiable && time > 0) {
            // A character asking while the ghost is hidden cuts the remaining hidden time to at
            // most 1 second, so the ghost starts reappearing soon.
            time = Mathf.Min(time, 1);
            return null;
        }

        var scale = chara.transform.localPosition - this.transform.localPosition;
        Vector3 entryPoint = RevisionTurn(this.entryPoint);
        RoutineParam routineParam = new RoutineParam();
        // The entry point is sent already passed through RevisionTurn. No distance check is made,
        // so any character asking while the ghost is visible or fading in is accepted.
        routineParam.entryPoint = entryPoint;
        return CreateParam(changeState, routineParam);
    }
}
