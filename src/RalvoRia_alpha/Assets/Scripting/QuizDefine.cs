/*
 * Per-difficulty quiz settings: the level window, the answer interval and the incentive ratios,
 * plus UnlockQuestionCount, which QuizController fills in at runtime.
 */
using UnityEngine;

public class QuizDefine : DataClassBase {
    [System.Serializable]
    public class Param {
        public string Difficulty;
        public int StartLevel;
        public int StopLevel;
        public int Freq;
        public int TotalRatio;
        public int[] Ratio;
        public ItemList[] SpecificItems;

        public int UnlockQuestionCount;
    }

    [SerializeField] Param[] m_Param;

    public Param[] Params { get { return m_Param; } }
}
