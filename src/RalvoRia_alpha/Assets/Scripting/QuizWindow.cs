/*
 * Tappable quiz balloon in the scene. It joins QuizController's free pool while enabled and gets a
 * question through SetQuestion, which shows the balloon and enables its collider so taps reach it.
 * On a tap it passes the quiz to QuizPanel, and it reports the answer back through Answer.
 */
using UnityEngine;

public class QuizWindow : MonoBehaviour {
    [SerializeField] private GameObject balloon;
    [SerializeField] private Collider collider;

    private QuizController controller;
    private QuizList.Quiz quiz;
    private ItemList incentiveItem;
    private int incentiveParam;

    public string QuizDifficuly { get; private set; }

    private void Awake() {
        this.balloon.SetActive(false);
        this.collider.enabled = false;
    }

    public static void CheckTap (GameObject obj) {
        var window = obj.GetComponent<QuizWindow>();
        if (window) {
            window._Tap();
        }
    }

    private void _Tap() {
        QuizPanel.SetQuiz(this, this.quiz, this.incentiveItem, this.incentiveParam);
        UIController.OpenDialog("QuizPanel");
    }

    public void SetQuestion (QuizController controller, string difficuly, QuizList.Quiz quiz, ItemList incentive, int incentiveParam) {
        this.quiz = quiz;
        this.controller = controller;
        this.QuizDifficuly = difficuly;
        this.incentiveItem = incentive;
        this.incentiveParam = incentiveParam;
        this._OpenBalloon();
    }

    private void _OpenBalloon() {
        this.collider.enabled = true;
        this.balloon.SetActive(true);
    }

    public void Answer (QuizController.Answer answer) {
        this.controller.Release(this, answer);
        // Clearing quiz marks the question as settled, so OnDisable will not cancel it again.
        this.quiz = null;
    }

    public void CloseBalloon () {
        this.collider.enabled = false;
        this.balloon.SetActive(false);
    }

    private void OnEnable() {
        QuizController.RegisterWindow(this);
    }

    private void OnDisable() {
        if (this.quiz != null) {
            // An open question is cancelled first. Release puts the window back in the free pool
            // and UnregisterWindow then removes it, so this order leaves the window in neither
            // set.
            controller.Release(this, QuizController.Answer.Cancel);
        }
        QuizController.UnregisterWindow(this);
    }
}
