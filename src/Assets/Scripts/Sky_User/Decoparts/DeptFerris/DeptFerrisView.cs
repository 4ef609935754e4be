/*
 * Places a ferris wheel's ring and gondolas for a given rotation angle whenever SetRotate is
 * called. Awake collects a DeptFerrisGondola from each gondola object and gives it the configured
 * sprite scale. SetRotate then reads the facing from the DeptFerris on the same object and tilts
 * the ring by a fixed view rotation plus the spin angle. It puts each gondola on a circle of
 * gondolaRotateRadius and picks the gondola's depth from its current angle. Because of
 * ExecuteInEditMode, Awake and this setup also run in the editor.
 */
using UnityEngine;

[ExecuteInEditMode]
public class DeptFerrisView : MonoBehaviour {
    [SerializeField]
    private exAtlas     ringSpriteAtlas;
    /// <summary>
    /// 円盤スプライトの名前
    /// </summary>
    [SerializeField]
    private string      ringSpriteName;
    /// <summary>
    /// 半径
    /// </summary>
    [SerializeField]
    private float       ringRadius = 5f;
    /// <summary>
    /// 蓮華ポリゴン数
    /// </summary>
    [SerializeField]
    private int         ringParition = 12;
    [SerializeField]
    private GameObject  ringMeshObject;

    [SerializeField]
    private GameObject[]    gondolas;
    /// <summary>
    /// ゴンドラ制御
    /// </summary>
    private DeptFerrisGondola[]  deptFerrisGondola;

    [SerializeField]
    private float       gondolaRotateRadius = 4.5f;
    [SerializeField]
    private float[]     gondolaPositionAngle;
    [SerializeField]
    private float       firstGondolaZ = -0.5f;
    [SerializeField]
    private float       secondGondolaZ = -0.45f;
    [SerializeField]
    private float       thirdGondolaZ = -0.4f;
    [SerializeField]
    private float       fourthGondolaZ = -0.4f;
    [SerializeField]
    private float       defaultGondolaZ = -0.3f;
    [SerializeField]
    private Vector2     gondolaScale = new Vector2(0.033f, 0.033f);
    /// <summary>
    /// ゴンドラのオフセット
    /// </summary>
    [SerializeField]
    private Vector3     gondolaOffset;

    private Quaternion  eyeRotate;
    /// <summary>
    /// Returns the array built in _Initialize, so it is null until Awake has run.
    /// </summary>
    public DeptFerrisGondola[] GetGondolas() {
        return deptFerrisGondola;
    }
    private DeptFerris  deptFerris;
    /// <summary>
    /// gondolas and deptFerrisGondola share indices, and every gondola object must carry a
    /// DeptFerrisGondola, or the SetSpriteScale call fails on null.
    /// </summary>
    void _Initialize() {
        deptFerris = GetComponent<DeptFerris>();

        deptFerrisGondola = new DeptFerrisGondola[gondolas.Length];
        for (int i = 0; i < gondolas.Length; i++) {
            deptFerrisGondola[i] = gondolas[i].GetComponent<DeptFerrisGondola>();
            deptFerrisGondola[i].SetSpriteScale( gondolaScale);
        }
    }

    public void SetRotate(float angle)
    {
        // The facing decides the side of the view tilt (+45 or -45 degrees about Y), the spin axis
        // and the sign of each gondola's X offset.
        bool isTurn = deptFerris.IsTurned();
        // 視点の傾きを計算
        eyeRotate = Quaternion.Euler(30f, 0f, 0f)
                  * (isTurn ? Quaternion.Euler(0f, 45f, 0f) : Quaternion.Euler(0f, -45f, 0f));
        // The wheel spins about Z first and is then tilted by the view. A turned wheel spins about
        // -Z, so the mirrored wheel turns the other way round its own axis.
        Quaternion modelRotate = eyeRotate * Quaternion.AngleAxis(angle, isTurn ? new Vector3(0, 0, -1) : new Vector3(0, 0, 1));
        // 円盤を回転させる
        ringMeshObject.transform.localRotation = modelRotate;

        // 移動オフセットを視点の傾きに合わせて
        Vector3 rotOffset = deptFerris.RevisionTurn(gondolaOffset) + ringMeshObject.transform.localPosition;
        // ゴンドラを円盤の回転に合わせて移動させる
        int len = gondolaPositionAngle.Length;
        // The loop count comes from gondolaPositionAngle, so that array must be no longer than
        // gondolas.
        for (int i = 0; i < len; i++) {
            // The angle is not wrapped. For example, a wheel angle of 300 plus a slot angle of 90
            // gives 390, which falls to defaultGondolaZ below.
            deptFerrisGondola[i].Angle = angle + gondolaPositionAngle[i];

            // Only the slot angle is used here, because modelRotate already carries the spin.
            // Example: a slot of 90 and a radius of 4.5 give (0, 4.5, 0) before rotation, and a
            // slot of 0 on a turned wheel gives (-4.5, 0, 0).
            float radian = gondolaPositionAngle[i] * Mathf.Deg2Rad;
            float xpos = Mathf.Cos(radian) * (isTurn ? -gondolaRotateRadius : gondolaRotateRadius);
            float ypos = Mathf.Sin(radian) * gondolaRotateRadius;
            Vector3 gondola = modelRotate * new Vector3(xpos, ypos, 0f) + rotOffset;
            // 向きに合わせてZ座標を可変
            if (deptFerrisGondola[i].Angle >= 0f && deptFerrisGondola[i].Angle < 150f) {
                gondola.z = firstGondolaZ;
            }
            else if (deptFerrisGondola[i].Angle >= 150f && deptFerrisGondola[i].Angle < 170f) {
                gondola.z = secondGondolaZ;
            }
            else if (deptFerrisGondola[i].Angle >= 170f && deptFerrisGondola[i].Angle < 340f) {
                gondola.z = thirdGondolaZ;
            }
            else if (deptFerrisGondola[i].Angle >= 340f && deptFerrisGondola[i].Angle < 360f) {
                gondola.z = fourthGondolaZ;
            }
            else {
                gondola.z = defaultGondolaZ;
            }
                
            gondolas[i].transform.localPosition = gondola;
        }
    }
    void Awake()
    {
        _Initialize();
    }
}
