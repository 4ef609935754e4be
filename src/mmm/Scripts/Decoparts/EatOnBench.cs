/*
 * Runs a bench where characters sit and eat dango, and drives the dango visuals for each seat.
 * Seat occupancy is an int bitmask, with bit i standing for seat i. IsUsable reserves the first
 * free seat whose entry point is near the character and hands a RoutineParam to the
 * Decoparts_EatOnBench state. Finish releases seats by mask. While a character eats, PlayAnime,
 * AppearDango and VanishDangoAll swap between a static sample object and an animated one for that
 * seat, and a delayed coroutine hides single dango pieces.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EatOnBench : DecopartsManager {
    [Serializable]
    public class DangoObject {
        public GameObject   dangoSample;
        public Animation    dangoAnime;
        public GameObject[] Dangos;
    }

    [SerializeField] private Vector3[]      entryPoints;
    [SerializeField] private Vector3[]      sitPoints;
    [SerializeField] private DangoObject[]  m_DangoObjects;
    [SerializeField] private int    m_EatModePercent = 50;  //!< ベンチでお団子食べるモードの確率

    /// <summary>
    /// Bit i is set while seat i is reserved. It is set in IsUsable and cleared by Finish with the
    /// same mask.
    /// </summary>
    private int sits = 0;

    [SerializeField] private float sitTime = 0.8f;
    [SerializeField] private float sitStartTimiing = 0.7f;
    [SerializeField] private float minSittingTime = 10f;    //!< 最小滞在時間
    [SerializeField] private float maxSittingTime = 20f;    //!< 最大滞在時間

    public override Vector3[] GetEntryPoints() {
        return RevisionTurn(this.entryPoints);
    }

    public override bool IsBusy() {
        return this.sits != 0;
    }

    public override bool IsAllBusy() {
        // Example: with 3 sit points the mask is 0b111 (7), so the bench counts as full only when
        // bits 0 to 2 are all set. With no sit points the mask is 0, so the check is true.
        int mask = (1 << this.sitPoints.Length) - 1;
        return (this.sits & mask) == mask;
    }
    
    public override bool IsBusyByEntryPoint(int entryPointIndex) {
        return (this.sits & (1 << entryPointIndex)) != 0;
    }

    public override bool IsPlayingAnimation() {
        return IsAllBusy();
    }

    protected override void Awake() {
        base.Awake();
        this.sits = 0;
    }
    /// <summary>
    /// useMask is the RoutineParam.useMask handed out by IsUsable. Clearing only those bits leaves
    /// the other seats reserved.
    /// </summary>
    public void Finish(int useMask) {
        this.sits &= ~useMask;
    }

    protected override Param IsUsable(Character chara) {
        // The character's offset from the bench, in the same local space as the turn-corrected
        // entry points compared below.
        Vector3 charaPosition = chara.transform.localPosition - transform.localPosition;
        
        // Entry points and sit points share index i, so sitPoints needs at least as many entries
        // as entryPoints. The first free, close seat wins, and null comes back when none
        // qualifies.
        for(int i = 0; i < this.entryPoints.Length; ++i) {
            Vector3 entryPoint = RevisionTurn(this.entryPoints[i]);
            int testSitValue = 1 << i;
            
            if((this.sits & testSitValue) != 0)                                 continue;
            // The squared distance is compared with the squared limit, so no square root is taken.
            if((entryPoint - charaPosition).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)    continue;
            
            // ルーチンに必要な情報を RoutineParam に格納する
            RoutineParam rp = new RoutineParam();
            rp.entryPoint       = entryPoint;
            rp.sitStartTiming   = this.sitStartTimiing;
            rp.sitTime          = this.sitTime;
            rp.sitPoint         = RevisionTurn(this.sitPoints[i]);
            rp.useMask          = testSitValue;
            rp.minSittingTime   = this.minSittingTime;
            rp.maxSittingTime   = this.maxSittingTime;
            rp.index            = i;
            rp.isEatMode        = true;
            
            // The seat is reserved before the state starts, so a second character checked in the
            // same frame cannot take it.
            this.sits |= rp.useMask;
            return CreateParam(CharacterState.Decoparts_EatOnBench, rp);
        }
        
        return null;
    }

    public class RoutineParam {
        public int      useMask;
        public int      index;
        public Vector3  entryPoint, sitPoint;
        public float    sitTime, sitStartTiming;
        public bool     isEatMode;
        public float minSittingTime;
        public float maxSittingTime;
    }

    /// <summary>
    /// index selects the seat's dango set and dangoIndex the piece to hide. The animated object
    /// replaces the static sample on every call. TurnFlag picks the mirrored "_r" clip.
    /// </summary>
    public void PlayAnime(int index, int dangoIndex, CharaAnime anime) {
        m_DangoObjects[index].dangoSample.gameObject.SetActive (false);
        m_DangoObjects[index].dangoAnime.gameObject.SetActive (true);

        switch (anime) {
        case CharaAnime.EatBegin:
            if (objManager.TurnFlag) {
                m_DangoObjects [index].dangoAnime.Play ("DangoBegin_r");
            } else {
                m_DangoObjects [index].dangoAnime.Play ("DangoBegin");
            }
            // Begin and Middle each remove one dango piece a quarter second into the clip. End and
            // Wait remove nothing.
            StartCoroutine (_VanishDango (index, dangoIndex, 0.25f));
            break;
        case CharaAnime.EatMiddle:
            if (objManager.TurnFlag) {
                m_DangoObjects [index].dangoAnime.Play ("DangoMiddle_r");
            } else {
                m_DangoObjects [index].dangoAnime.Play ("DangoMiddle");
            }
            StartCoroutine (_VanishDango (index, dangoIndex, 0.25f));
            break;
        case CharaAnime.EatEnd:
            if (objManager.TurnFlag) {
                m_DangoObjects [index].dangoAnime.Play ("DangoEnd_r");
            } else {
                m_DangoObjects [index].dangoAnime.Play ("DangoEnd");
            }
            break;
        case CharaAnime.EatWait:
            if (objManager.TurnFlag) {
                m_DangoObjects [index].dangoAnime.Play ("DangoWait_r");
            } else {
                m_DangoObjects [index].dangoAnime.Play ("DangoWait");
            }
            break;
        }
    }

    /// <summary>
    /// Resets a seat to its starting look: stops the animation, shows the sample again and
    /// re-enables every piece.
    /// </summary>
    public void AppearDango(int index) {
        // This stops every coroutine on this component, so pending _VanishDango hides for all
        // seats are cancelled, not just this seat's. Without it, a delayed hide could remove a
        // piece restored below.
        StopAllCoroutines ();
        m_DangoObjects[index].dangoAnime.Stop();
        m_DangoObjects [index].dangoSample.gameObject.SetActive (true);
        m_DangoObjects[index].dangoAnime.gameObject.SetActive (false);

        foreach (GameObject obj in m_DangoObjects[index].Dangos) {
            obj.SetActive (true);
        }
    }

    /// <summary>
    /// Hides both the sample and the animated object. Individual pieces keep their current active
    /// state until AppearDango.
    /// </summary>
    public void VanishDangoAll(int index) {
        m_DangoObjects[index].dangoAnime.gameObject.SetActive (false);
        m_DangoObjects [index].dangoSample.gameObject.SetActive (false);
    }

    /// <summary>
    /// Hides one piece after sec seconds. AppearDango can cancel it before then.
    /// </summary>
    IEnumerator _VanishDango(int index, int dangoIndex, float sec) {
        yield return new WaitForSeconds (sec);
        m_DangoObjects [index].Dangos [dangoIndex].SetActive (false);
    }
}
