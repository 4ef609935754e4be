using UnityEngine;

/// <summary>
/// Fills a rod status panel from a parameter set: attack, defence and speed values go into text
/// meshes and into bars. Child lookups run only while the cached reference is still null, so
/// repeated Init calls reuse what was found. Any child that is missing is skipped.
/// </summary>
public class RodStatus : MonoBehaviour {

    // ステータスに設定する文字ちゃん
    TextMesh m_AttackParamText;
    TextMesh m_DeffenceParamText;
    TextMesh m_SpeedParamText;

    // ステータスバーの幅
    exSpriteBorder m_AttackBorder;
    exSpriteBorder m_DeffenceBorder;
    exSpriteBorder m_SpeedBorder;

    float m_Width;

    // Use this for initialization
    public void Init(FishingRodParam.Param param) {
        // The local is named transform, so the component's own transform is reached through
        // base.transform.
        Transform transform = null;

        // 各パラメータ
        if (m_AttackParamText == null) {
            transform = base.transform.FindChild("Attack/ParamText");
            if (transform != null) {
                m_AttackParamText = transform.GetComponent<TextMesh>();
            }
        }

        if (m_DeffenceParamText == null) {
            transform = base.transform.FindChild("Deffence/ParamText");
            if (transform != null) {
                m_DeffenceParamText = transform.GetComponent<TextMesh>();
            }
        }

        if (m_SpeedParamText == null) {
            transform = base.transform.FindChild("Speed/ParamText");
            if (transform != null) {
                m_SpeedParamText = transform.GetComponent<TextMesh>();
            }
        }

        // ゲージのバー
        if (m_AttackBorder == null) {
            transform = base.transform.FindChild("Attack/Front/Bar/MeterInner");
            if (transform != null) {
                m_AttackBorder = transform.GetComponent<exSpriteBorder>();
            }
        }

        if (m_DeffenceBorder == null) {
            transform = base.transform.FindChild("Deffence/Front/Bar/MeterInner");
            if (transform != null) {
                m_DeffenceBorder = transform.GetComponent<exSpriteBorder>();
            }
        }

        if (m_SpeedBorder == null) {
            transform = base.transform.FindChild("Speed/Front/Bar/MeterInner");
            if (transform != null) {
                m_SpeedBorder = transform.GetComponent<exSpriteBorder>();
            }
            if (m_SpeedBorder != null) {
                // The bar width is taken only when the speed bar is first found.
                m_Width = m_SpeedBorder.width;
            }
        }

        //ステータスを設定
        if (m_AttackParamText != null) {
            m_AttackParamText.text = param.TextAttack.ToString();
        }

        if (m_DeffenceParamText != null) {
            m_DeffenceParamText.text = param.TextDeffence.ToString();
        }

        if (m_SpeedParamText != null) {
            m_SpeedParamText.text = param.TextSpeed.ToString();
        }

        if (m_AttackBorder != null) {
            // A value of 75 scales the bar to 0.75 of its width; values above 100 stretch it past
            // full.
            m_AttackBorder.scale = new Vector2(((float)param.TextAttack / 100.0f), 1.0f);
        }

        if (m_DeffenceBorder != null) {
            m_DeffenceBorder.scale = new Vector2(((float)param.TextDeffence / 100.0f), 1.0f);
        }

        if (m_SpeedBorder != null) {
            m_SpeedBorder.scale = new Vector2(((float)param.TextSpeed / 100.0f), 1.0f);
        }
    }
}
