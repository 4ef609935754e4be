/*
 * Shows a newly found friend's island. Awake hides the object and builds one island icon under
 * discoveryIslandParent. Open fills that icon and the name label, then plays the OpenDiscovery
 * clip forward. Close plays the same clip backward. The caller's callbacks sit in two hooks,
 * _StartOpenAnimation and _FinishOpenAnimation: Open arms only the finish hook and Close arms only
 * the start hook, so a callback left over from the other direction cannot fire.
 */
using System;
using UnityEngine;

public class Discovery : MonoBehaviour
{
    [SerializeField]
    private GameObject islandIconPrefab;

    [SerializeField]
    private Transform discoveryIslandParent;

    [SerializeField]
    private TextMeshHelper name;

    private FriendIslandIcon islandIcon;

    private Action onFinishOpenAnimation;

    private Action onStartOpenAnimation;

    private void Awake()
    {
        // Hidden from the start; only Open makes it visible.
        gameObject.SetActive(false);

        GameObject islandIconObject
            = (GameObject)Instantiate(islandIconPrefab);
        Transform islandIconTransform = islandIconObject.transform;
        islandIconTransform.parent = discoveryIslandParent;
        islandIconTransform.localPosition = Vector3.zero;
        islandIconTransform.localScale = Vector3.one;
        islandIcon = islandIconObject.GetComponent<FriendIslandIcon>();
    }

    private void _PlayOpenAnimation()
    {
        _PlayAnimation(false);
    }

    private void _PlayCloseAnimation()
    {
        _PlayAnimation(true);
    }

    private void _PlayAnimation(bool reverse)
    {
        // Reverse starts at normalizedTime 1 and runs at -1.5, so closing plays the clip from its
        // end back to its start at one and a half times the opening speed.
        AnimationState anim = animation["OpenDiscovery"];

        if (reverse == false)
        {
            anim.normalizedTime = 0.0f;
            anim.speed = 1.0f;
        }
        else
        {
            anim.normalizedTime = 1.0f;
            anim.speed = -1.5f;
        }

        animation.Play(anim.name);
        // Sample applies the pose at the new normalizedTime at once, so the first frame does not
        // show the pose left by the previous play.
        animation.Sample();
    }

    public void Open(FriendListInfoModel info, Action onFinishOpenAnimation)
    {
        int friendUserId = info.friendDetail.userId;
        int friendShopLv = info.friendDetail.shopLv;

        islandIcon.SetupIconOnly(info, false);

        gameObject.SetActive(true);
        name.text = info.friendDetail.name;

        // Clearing the start hook drops any close callback from an earlier Close, so only the
        // finish callback passed here stays armed.
        onStartOpenAnimation = null;
        this.onFinishOpenAnimation = onFinishOpenAnimation;
        EL_Singleton<SoundManager>.GetInstance()
                .Play(SoundManager.SE.MakeFriend, -1);
        _PlayOpenAnimation();
    }

    public void Close(Action onFinishCloseAnimation)
    {
        _PlayCloseAnimation();

        onFinishOpenAnimation = null;
        onStartOpenAnimation = onFinishCloseAnimation;
    }

    private void _StartOpenAnimation()
    {
        if (onStartOpenAnimation != null)
            onStartOpenAnimation();
    }

    private void _FinishOpenAnimation()
    {
        if (onFinishOpenAnimation != null)
            onFinishOpenAnimation();
    }
}
