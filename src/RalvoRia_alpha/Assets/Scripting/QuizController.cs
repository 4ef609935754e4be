/*
 * Schedules quiz questions onto tappable QuizWindow objects. Each unlocked difficulty has one
 * QuestionDefine: it waits in waitDefs with its due time, or sits in questioningDefs while a
 * window shows it. The _SetQuestion coroutine moves due entries to random free windows, and
 * Release moves them back with a new time. The window sets and the loaded save data are static, so
 * they outlive this controller. Nothing is scheduled until LoadSaveData has supplied data, which
 * _IfInitialize then copies in and filters by player level.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class QuizController : MonoBehaviour {

    public enum Answer {
        Correct,
        Incorrect,
        Cancel
    }

    [SerializeField] private QuizPanel quizPanel;
    [SerializeField] private QuizList quizList;
    [SerializeField] private QuizDefine quizDefine;

    private static QuizController sInstance = null;
    private static HashSet<QuizWindow> activeWindows = new HashSet<QuizWindow>();
    private static HashSet<QuizWindow> questioningWindows = new HashSet<QuizWindow>();
    private bool initialized = false;

    [SerializeField] private int minIntervalSecond = 5;
    [SerializeField] private int maxIntervalSecond = 20;

    private List<QuizModel.QuestionDefine> waitDefs = new List<QuizModel.QuestionDefine>();
    private Dictionary<string, QuizModel.QuestionDefine> questioningDefs = new Dictionary<string, QuizModel.QuestionDefine>();

    /// <summary>
    /// Holds only difficulties active at the current level with at least one unlocked question; a
    /// missing key elsewhere means the difficulty is inactive.
    /// </summary>
    private Dictionary<string, QuizDefine.Param> difficulty2param = new Dictionary<string, QuizDefine.Param>();
    private Dictionary<string, int> unlockQuestionsTable = new Dictionary<string, int>();

    private static QuizModel saveData = null;

	void Awake () {
        sInstance = this;
        QuizPanel.sInstance = quizPanel;
	}

	void Start () {
        StartCoroutine(_SetQuestion());
	}

    // クイズの解禁数をカウント(二分探索)
    private int _CountUnlockQuestion(int level, QuizList.Quiz[] questions) {
        int length = questions.Length;
        int head = 0;
        while (0 < length) {
            int half = (length >> 1);
            int pivot = head + half;
            if (level < questions[pivot].UnlockLevel) {
                length = half;
            }
            else {
                head = pivot + 1;
                length -= (half + 1);
            }
        }

        return head;
    }

    // 指定した難易度のクイズを取得
    private QuizList.Quiz[] _GetAllQuestions (string difficulty) {
        // Array.BinarySearch needs Difficulty sorted and containing the name; the found index
        // picks the matching entry of the parallel QuizSetEachDifficulty array.
        return quizList.QuizSetEachDifficulty[Array.BinarySearch(quizList.Difficulty, difficulty)].Quizzes;
    }

    // 解禁状態を更新
    private void _UpdateQuizDefine() {
        int level = PlayerController.GetLevel();

        difficulty2param.Clear();

        foreach (var param in quizDefine.Params) {
            // A difficulty is active for StartLevel <= level < StopLevel; for example, Start 5 and
            // Stop 10 cover levels 5 through 9.
            if (level < param.StartLevel || param.StopLevel <= level)
                continue;

            var questions = _GetAllQuestions(param.Difficulty);
            var count = _CountUnlockQuestion(level, questions);

            if (count == 0)
                continue;

            // The count is written into the shared Param object, and _GetQuestion uses it as the
            // exclusive upper bound when picking a question.
            param.UnlockQuestionCount = count;

            difficulty2param.Add(param.Difficulty, param);
        }

        // ロードしたデータの中で難易度が無いものを削除
        var difficulitySet = new HashSet<string>();
        for (int i = 0; i < waitDefs.Count(); ) {
            var difficulty = waitDefs[i].Difficulty;

            if (!difficulty2param.ContainsKey(difficulty)) {
                waitDefs.RemoveAt(i);
            }
            else {
                difficulitySet.Add(difficulty);
                ++i;
            }
        }

        // ロードしたデータに無い難易度を追加
        foreach (var spec in difficulty2param) {
            // Skipping difficulties that are already waiting or being asked keeps one entry per
            // difficulty; questioningDefs.Add in _GetQuestion relies on this, since Dictionary.Add
            // throws on a duplicate key.
            if (difficulitySet.Contains(spec.Key) || questioningDefs.ContainsKey(spec.Key))
                continue;

            var def = new QuizModel.QuestionDefine();

            def.Difficulty = spec.Key;
            def.NextQuestionTime = GameController.GetAfterTime(UnityEngine.Random.Range(this.minIntervalSecond, this.maxIntervalSecond));
            waitDefs.Add(def);
        }

        // _GetQuestion only looks at the first entry, so this sort, by QuestionDefine's own
        // comparison, decides which difficulty comes up next.
        waitDefs.Sort();
    }

    private void OnDestroy() {
        sInstance = null;
    }

    public void Release(QuizWindow window, Answer result) {
        var difficulty = window.QuizDifficuly;

        QuizModel.QuestionDefine def;
        // The window returns to the free pool before the lookups, so it can be reused even when no
        // entry matches its difficulty.
        questioningWindows.Remove(window);
        activeWindows.Add(window);

        if (!this.questioningDefs.TryGetValue(difficulty, out def))
            return;

        this.questioningDefs.Remove(difficulty);

        QuizDefine.Param param;
        if (!this.difficulty2param.TryGetValue(difficulty, out param))
            return;

        long nextTime = 0;
        switch (result) {
            case Answer.Correct:
            case Answer.Incorrect:
                // An answered question waits Freq * 60 before its difficulty returns; for example,
                // Freq 3 passes 180 to GetAfterTime. A cancel uses the short random interval
                // instead.
                nextTime = GameController.GetAfterTime(param.Freq * 60L);
                break;
            case Answer.Cancel:
                nextTime = GameController.GetAfterTime(UnityEngine.Random.Range(this.minIntervalSecond, this.maxIntervalSecond));
                break;
        }

        def.NextQuestionTime = nextTime;
        this.waitDefs.Add(def);
        this.waitDefs.Sort();
    }

    public static void RegisterWindow(QuizWindow window) {
        activeWindows.Add(window);
    }

    public static void UnregisterWindow(QuizWindow window) {
        if (!activeWindows.Remove(window)) {
            questioningWindows.Remove(window);
        }
    }

    private IEnumerator _SetQuestion() {
        yield return new WaitForSeconds(0.5f);

        // After a half-second delay this polls once a second; each pass hands out due questions
        // until no window is free or _GetQuestion returns null.
        while(true) {
            while (0 < activeWindows.Count) {
                string difficult;
                var quiz = this._GetQuestion(out difficult);

                if (quiz == null)
                    break;

                var window = activeWindows.ElementAt(UnityEngine.Random.Range(0, activeWindows.Count));
                activeWindows.Remove(window);

                ItemList item;
                int incentiveParam;
                this._SetIncentive(difficult, out item, out incentiveParam);

                window.SetQuestion(this, difficult, quiz, item, incentiveParam);
                questioningWindows.Add(window);
            }

            yield return new WaitForSeconds(1f);
        }
    }

    private void _SetIncentive(string difficuly, out ItemList item, out int incentiveParam) {
        var param = this.difficulty2param[difficuly];

        var randValue = UnityEngine.Random.Range(0, param.TotalRatio);

        var typeIndex = 0;
        for (typeIndex = 0; typeIndex < param.Ratio.Length-1; ++typeIndex) {
            if (randValue < param.Ratio[typeIndex])
                break;
        }

        item = ItemList.WHEAT;
        incentiveParam = 0;
    }

    private QuizList.Quiz _GetQuestion(out string difficuly) {
        difficuly = null;

        // This returns null until LoadSaveData has run, because initialization needs saveData.
        if (!this._IfInitialize())
            return null;

        var nowTime = GameController.GetNowTime();

        if (0 < this.waitDefs.Count) {
            if (this.waitDefs[0].NextQuestionTime <= nowTime) {
                var def = this.waitDefs[0];
                // The entry is removed before the checks below, so if its difficulty is inactive
                // it leaves the schedule until _UpdateQuizDefine adds it again.
                this.waitDefs.RemoveAt(0);

                QuizDefine.Param param;
                if (!this.difficulty2param.TryGetValue(def.Difficulty, out param))
                    return null;

                if (param.UnlockQuestionCount == 0)
                    return null;

                this.questioningDefs.Add(def.Difficulty, def);

                difficuly = def.Difficulty;
                var questions = _GetAllQuestions(def.Difficulty);
                // Picks uniformly among the first UnlockQuestionCount questions, which are the
                // ones already unlocked at the player's level.
                return questions [UnityEngine.Random.Range(0, param.UnlockQuestionCount)];
            }
        }

        return null;
    }

    public static void OnLevelUp () {
        if (sInstance == null)
            return;

        sInstance._UpdateQuizDefine();
    }

    public static QuizModel GetDefaultSaveData() {
        var data = new QuizModel();
        data.DefList = new List<QuizModel.QuestionDefine>();
        return data;
    }

    /// <summary>
    /// With no controller this returns the last loaded data or a fresh empty model. In game it
    /// merges waiting and in-question entries into the loaded saveData object and returns that same
    /// object.
    /// </summary>
    public static QuizModel GetSaveData() {
        if (sInstance == null) {
            if (saveData != null)
                return saveData;

            return GetDefaultSaveData();
        }

        // ゲーム中はリストに集約
        var list = new List<QuizModel.QuestionDefine>();
        list.AddRange(sInstance.waitDefs);
        list.AddRange(sInstance.questioningDefs.Values);

        var data = QuizController.saveData;
        data.DefList = list;
        return data;
    }

    public static void LoadSaveData(QuizModel data) {
        if (data == null)
            data = GetDefaultSaveData();

        // The data is only stored here; the controller picks it up lazily in _IfInitialize on its
        // next poll.
        saveData = data;
    }

    private bool _IfInitialize() {
        if (this.initialized)
            return true;

        if (saveData == null)
            return false;

        // ロードしたデータをゲーム用に再構成
        // 何がどうなるかわからんのでソートしておく
        this.waitDefs = new List<QuizModel.QuestionDefine>(saveData.DefList);
        this.waitDefs.Sort();

        _UpdateQuizDefine();
        this.initialized = true;

        return true;
    }
}
