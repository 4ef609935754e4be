/*
 * Dialog that shows one quiz. SetQuiz stores the tapped window and fills the choice buttons and
 * question text, and StartOpen shows the question page. A choice button reports the answer to the
 * window, plays a sound and switches the page, which Opened then applies. Closing hides the
 * window's balloon through FinishClose, so SetQuiz must run before each open.
 */
using System;
using UnityEngine;

public class QuizPanel : DialogBase {
    public static QuizPanel sInstance;

    // インスペクタに設定するもの
    [SerializeField] private ItemIconSprite QuestionItem;
    [SerializeField] private TextMeshHelper QuestionText;

    [SerializeField] private QuizSelectButton[] SelectButton4;
    [SerializeField] private TextMeshHelper CorrectText;
    [SerializeField] private TextMeshHelper IncentiveItemText;

    [SerializeField] private GameObject questionPage;
    [SerializeField] private GameObject correctPage;
    [SerializeField] private GameObject incorrectPage;
    [SerializeField] private GameObject incentivePage;
    [SerializeField] private GameObject nextButton;


    private enum Page {
        None,
        Question,
        Correct,
        Incorrect,
        Incentive
    }

    /// <summary>
    /// currentPage is the page wanted next; beforePage records the page last shown, so Opened
    /// rebuilds the page objects only after a change.
    /// </summary>
    private Page currentPage = Page.Question;

    private Page beforePage = Page.None;


    // 実行時に変わるもの
    private QuizWindow window;      

    [SerializeField] private ItemList incentiveItem;
    [SerializeField] private int incentiveParam;

    private void Awake() {
        sInstance = this;
    }

    protected override void StartOpen() {
        this.currentPage = Page.Question;
        this._SetPageUI(Page.Question);
    }

    protected override void FinishClose() {
        this.window.CloseBalloon();
        this.window = null;
    }

    /// <summary>
    /// One page object is active for each page value. The Next button shows only on the incorrect
    /// and incentive pages, and None hides everything.
    /// </summary>
    private void _SetPageUI(Page page) {
        bool isOpenQuestion = false;
        bool isOpenCorrect = false;
        bool isOpenInCorrect = false;
        bool isOpenIncentive = false;

        bool isOpenNextButton = false;
        
        switch (page) {
            case Page.Question:
                isOpenQuestion = true;
                break;
            case Page.Correct:
                isOpenCorrect = true;
                break;
            case Page.Incorrect:
                isOpenInCorrect = true;
                isOpenNextButton = true;
                break;
            case Page.Incentive:
                this.IncentiveItemText.SetTextByKeyString(this.incentiveItem.ToString());
                isOpenIncentive = true;
                isOpenNextButton = true;
                break;
        }

        questionPage.SetActive(isOpenQuestion);
        correctPage.SetActive(isOpenCorrect);
        incorrectPage.SetActive(isOpenInCorrect);
        incentivePage.SetActive(isOpenIncentive);
        nextButton.SetActive(isOpenNextButton);
    }

    protected override void Opened () {
        if (currentPage != beforePage)
        {
            _SetPageUI(currentPage);
            beforePage = currentPage;
        }

        this.CheckTouch();
    }

    public static void SetQuiz (QuizWindow window, QuizList.Quiz quiz, ItemList incentiveItem, int incentiveParam) {
        if (QuizPanel.sInstance != null) {
            QuizPanel.sInstance._SetQuiz(window, quiz, incentiveItem, incentiveParam);
        }
    }

    private void _SetQuiz(QuizWindow window, QuizList.Quiz quiz, ItemList incentiveItem, int incentiveParam) {
        this.window = window;
        this.incentiveItem = incentiveItem;
        this.incentiveParam = incentiveParam;

        // Slot 0 holds the correct answer and the other slots are filled from Mistakes before
        // shuffling; the array size follows the number of buttons.
        var items = new ItemList[this.SelectButton4.Length];
        items[0] = quiz.Answer;

        // 重複排除をする場合は、アイテム数分回ってればいつか終了する
        for (int i = 1; i < items.Length; ++i) {
            ItemList other;

            // Draws until it finds a mistake not already in items, which also rejects a mistake
            // equal to the answer. The loop ends only if Mistakes holds at least Length - 1 such
            // distinct values, for example three for four buttons.
            for (;;) {
                other = quiz.Mistakes[UnityEngine.Random.Range(0, quiz.Mistakes.Length)];
                bool ifOverlap = false;

                // 二重にならないように比較
                for (int j = 0; j < i; ++j) {
                    if (items[j] == other) {
                        ifOverlap = true;
                        break;
                    }
                }

                if (!ifOverlap)
                    break;
            }

            items[i] = other;
        }

        // 適当に混ぜる
        for (int i = 0; i < items.Length-1; ++i) {
            // Swaps each slot with a random slot at or after it, since Range excludes the upper
            // bound. With four items, slot 0 swaps with 0–3, slot 1 with 1–3 and slot 2 with 2–3.
            int rnd = UnityEngine.Random.Range(i, items.Length);
            var swap = items[i];
            items[i] = items[rnd];
            items[rnd] = swap;
        }

        // 配置
        for (int i = 0; i < this.SelectButton4.Length; ++i) {
            // Each button is marked correct by comparing its item with quiz.Answer, so the flag
            // stays right after the shuffle.
            this.SelectButton4[i].SetParam((items[i]==quiz.Answer ? QuizController.Answer.Correct : QuizController.Answer.Incorrect), items[i]);
        }

        // 問題のアイテム
        this.QuestionItem.SetSprite(quiz.Question);
        this.QuestionText.text = _CreateQuestionText(quiz);
    }

    private string _CreateQuestionText (QuizList.Quiz quiz) {
        // The string key is "QUIZ" followed by the integer value of the quiz type.
        var quizType = (int)quiz.Type - 1 + 1;
        var stringKey = "QUIZ" + quizType;

        // The question item's enum name with "_r" appended is the key for the name inserted into
        // the format string.
        var usageQuestionName = quiz.Question.ToString() + "_r";

        return String.Format(GameString.GetString(stringKey),
            GameString.GetStringInSentence(usageQuestionName));
    }

    private void _Select(QuizSelectButton button) {
        // The window hands the result to QuizController before the page changes, so the question
        // is rescheduled even if the dialog closes right away.
        this.window.Answer(button.Answer);

        if (button.Answer == QuizController.Answer.Correct) {
            SoundManager.SE answer_type = SoundManager.SE.QuizCorrect;

            EL_Singleton<SoundManager>.GetInstance().Play(answer_type, -1);
            currentPage = Page.Correct;
        }
        else {
            SoundManager.SE answer_type = SoundManager.SE.QuizUncorrect;

            EL_Singleton<SoundManager>.GetInstance().Play(answer_type, -1);
            currentPage = Page.Incorrect;
        }
    }

    public override void ButtonReleased (ButtonManager iButton) {
        // Any button whose name begins with "Select" is treated as a choice and must carry a
        // QuizSelectButton.
        if (iButton.name.IndexOf("Select") == 0) {
            this._Select(iButton.GetComponent<QuizSelectButton>());
            return;
        }

        switch (iButton.name) {
            case "Bg": {
                // Tapping the background closes the dialog only after an answer has been given.
                if (currentPage != Page.Question)
                    UIController.CloseDialog("QuizPanel");
            }
            break;

            case "Next": {
            }
            break;

            case "CloseButton": { // 閉じる
                UIController.CloseDialog("QuizPanel");
            }
            break;
        }
    }

    public override bool IsMoneyEnable() {
        return false;
    }
}
