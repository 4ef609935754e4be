/*
 * Shows the coin reward for a completed shop order. AddMoneyCounter credits the reward once,
 * picking a campaign, bonus-event, special-guest or normal amount, and shakes the coin icon.
 * IncreamentBonusCoin counts the displayed number up from the normal to the boosted amount. When
 * that count finishes, it swaps to the campaign face, shows the billing object, plays a sound,
 * bursts particles and vibrates the coins. ResetAnimation restores that visual state so the object
 * can show the next reward.
 */
using System.Collections;
using UnityEngine;

public class OrderAddMoney : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so it refers to the last instance that woke.
    /// </summary>
    public static OrderAddMoney sInstance;
    public GameObject m_MoneyFrontNormal;
    public TextMeshHelper m_MoneyCount;
    public GameObject m_MoneyFrontCampaign;
    public TextMeshHelper m_MoneyCountCampaign;
    [SerializeField] public GameObject[] m_Coins;
    [SerializeField] public GameObject[] m_Billings;
    public GameObject m_Billing;
    [SerializeField] public GameObject[] m_BillingParticles;
    [SerializeField] public GameObject[] m_OneShotParticles;
    [SerializeField] public GameObject m_Spark;
    /// <summary>
    /// Blocks AddMoneyCounter from crediting twice; this class never sets it back to false.
    /// </summary>
    public bool m_AlreadyAddMoneyFlag = false;

    void Awake()
    {
        sInstance = this;
    }

    /// <summary>
    /// Moves the money UI only when the shop order dialog is the front panel.
    /// </summary>
    private void ViewMoneyCounterPos()
    {
        if (Singleton<DialogManager>.I.ForefrontPanel.name == "DialogShopOrder")
        {
            Singleton<DialogManager>.I.RepositionMoneyUI(true);
        }
    }

    public void ResetMoneyCounterPos()
    {
    }

    /// <summary>
    /// Returns false and adds nothing when already credited. Amount priority is the coin campaign
    /// first, then a bonus event covering the selected order, then the special guest character,
    /// otherwise the normal order money. The sum goes through AddDummyMoney, and the coin icon
    /// plays its shake clip.
    /// </summary>
    public bool AddMoneyCounter()
    {
        if (m_AlreadyAddMoneyFlag)
            return false;

        m_AlreadyAddMoneyFlag = true;
        int money = 0;
        if (EventController.IS_COIN_INCREASE_CAMPAIGN)//コイン増加キャンペーンのフラグONなら
        {
            money = ShopOrderManager.sInstance.GetCampaignOrderMoney();
        }
        else
        {
            if (EventController.IS_ORDER_REWARD_BONUS_EVENT && EventController.IsOrderRewardBonusEvent(ShopOrderManager.sInstance.m_SelectOrderId))
            {
                money = ShopOrderManager.sInstance.GetCampaignOrderMoney();
            }
            else
            {
                if (ShopOrderDialog.sInstance.IsOrderCharaFunassyi())
                {
                    money = ShopOrderManager.sInstance.GetSpecialGuestOrderMoney();
                }
                else
                {
                    money = ShopOrderManager.sInstance.GetOrderMoney();
                }
            }
        }
        PlayerController.AddDummyMoney(money);

        Transform coin = UIController.sInstance.m_CoinIcon.transform;
        coin.animation.Play("CoinShake");

        return true;
    }

    /// <summary>
    /// For the special guest character, the count target is the guest amount instead of the
    /// campaign amount. Both text meshes count from the normal to the target amount. Only the main
    /// counter gets the completion callback and the one-shot particle callback; the campaign
    /// counter has none.
    /// </summary>
    public void IncreamentBonusCoin()
    {
        int moneyNormal = ShopOrderManager.sInstance.GetOrderMoney();
        int moneyCampaign = ShopOrderManager.sInstance.GetCampaignOrderMoney();

        if (ShopOrderDialog.sInstance.IsOrderCharaFunassyi())
        {
            moneyCampaign = ShopOrderManager.sInstance.GetSpecialGuestOrderMoney();
        }

        System.Action OnCompletedMoneyCounter = () =>
        {
            // Copies the final count into the campaign text before switching faces, so the shown
            // number stays the same.
            m_MoneyCountCampaign.text = m_MoneyCount.text;
            m_MoneyFrontNormal.SetActive(false);
            m_MoneyFrontCampaign.SetActive(true);
            m_Billing.SetActive(true);
            SoundManager.GetInstance()._Play(SoundManager.SE.CoinUp, false, -1, 0.8f);
            Debug.Log("Parent is " + transform.parent.gameObject.activeSelf);

            // Particles start only if this object is active; EnableParticleAnimation also checks
            // the parent.
            if (gameObject.activeSelf)
            {
                EnableParticleAnimation();
            }
            // Hides this object's own mesh once the campaign face is shown.
            GetComponent<MeshRenderer>().enabled = false;
            PlayCoinVibrate();
            return;
        };

        m_MoneyCountCampaign.GetComponent<TextMesh>().characterSize = moneyCampaign > 99999 ? 16 : moneyCampaign > 9999 ? 16 : moneyCampaign > 999 ? 16 : 16;
        m_MoneyCount.GetComponent<TextMesh>().characterSize = moneyCampaign > 99999 ? 16 : moneyCampaign > 9999 ? 16 : moneyCampaign > 999 ? 16 : 16;



        UIController.SetCountText(m_MoneyCountCampaign, 10f, moneyNormal, moneyCampaign, null);
        UIController.SetCountText(m_MoneyCount, 10f, moneyNormal, moneyCampaign, OnCompletedMoneyCounter, EmitOneShotParticle, 5f);

    }

    /// <summary>
    /// Stops the billing rotation and coin vibration, restores the normal face and the mesh, zeroes
    /// rotations and turns off every emitter. m_Spark is optional and skipped when unset.
    /// </summary>
    public void ResetAnimation()
    {
        m_Billing.animation.Stop("Billing_rotation");
        m_Billing.SetActive(false);
        foreach (GameObject coin in m_Coins)
        {
            coin.animation.Stop(coin.name + "_Vibrate");
        }
        m_MoneyFrontNormal.SetActive(true);
        m_MoneyFrontCampaign.SetActive(false);
        foreach (GameObject billing in m_Billings)
        {
            billing.transform.localRotation = Quaternion.Euler(Vector3.zero);
        }
        transform.rotation = Quaternion.Euler(Vector3.zero);
        GetComponent<MeshRenderer>().enabled = true;
        foreach (GameObject billingPaticle in m_BillingParticles)
        {
            ParticleEmitter p = billingPaticle.GetComponent<ParticleEmitter>();
            p.emit = false;
        }
        foreach (GameObject oneshotPaticle in m_OneShotParticles)
        {
            ParticleEmitter p = oneshotPaticle.GetComponent<ParticleEmitter>();
            p.emit = false;
        }
        if (m_Spark != null)
        {
            ParticleEmitter p = m_Spark.GetComponent<ParticleEmitter>();
            p.emit = false;
        }
    }

    /// <summary>
    /// Does nothing while the parent is inactive. Otherwise it bursts the billing particles and
    /// stops their emission after 1.2 s.
    /// </summary>
    public void EnableParticleAnimation()
    {
        if (!transform.parent.gameObject.activeSelf)
            return;
        foreach (GameObject billingPaticle in m_BillingParticles)
        {
            ParticleEmitter p = billingPaticle.GetComponent<ParticleEmitter>();
            p.emit = true;
            p.Emit();
        }
        StartCoroutine(DelayStopParticleAnimation(1.2f, m_BillingParticles));
    }

    /// <summary>
    /// Adds frame time until DelayTime has passed, then turns off emission on every given object.
    /// </summary>
    public IEnumerator DelayStopParticleAnimation(float DelayTime, GameObject[] particles)
    {
        float time = 0.0f;
        while (time < DelayTime)
        {
            yield return null;
            time += Time.deltaTime;
        }
        foreach (GameObject billingPaticle in particles)
        {
            ParticleEmitter p = billingPaticle.GetComponent<ParticleEmitter>();
            p.emit = false;
        }
    }

    /// <summary>
    /// Same as EnableParticleAnimation but for the one-shot set, stopped after 1.0 s. It is passed
    /// to the counter as a callback.
    /// </summary>
    public void EmitOneShotParticle()
    {
        if (!transform.parent.gameObject.activeSelf)
            return;
        foreach (GameObject oneshotPaticle in m_OneShotParticles)
        {
            ParticleEmitter p = oneshotPaticle.GetComponent<ParticleEmitter>();
            p.emit = true;
            p.Emit();
        }
        StartCoroutine(DelayStopParticleAnimation(1.0f, m_OneShotParticles));
    }

    public void PlayBillingRotate()
    {
        m_Billing.animation.Play("Billing_rotation");
    }

    public void PlayCoinVibrate()
    {
        foreach (GameObject coin in m_Coins)
        {
            // Each clip is named after its coin plus "_Vibrate", so coin objects and clips must be
            // named to match.
            coin.animation.Play(coin.name + "_Vibrate");
        }
    }

    public void PlaySE()
    {
        SoundManager.GetInstance()._Play(SoundManager.SE.CoinUp, false, -1, 0.8f);
    }
}
