/*
 * Quiz data per difficulty: the Difficulty names, sorted for binary search, run parallel to
 * QuizSetEachDifficulty, and each set's quizzes must be ordered by UnlockLevel for the unlock
 * count.
 */
using UnityEngine;

public class QuizList : DataClassBase {
    [System.Serializable]
    public class Quiz {
        public int UnlockLevel;
        public QuizType Type;
        public ItemList Question;
        public ItemList Answer;
        public ItemList[] Mistakes;
    }

    [System.Serializable]
    public class QuizSet {
        public Quiz[] Quizzes;
    }

    [SerializeField] public QuizSet[] QuizSetEachDifficulty;
    [SerializeField] public string[] Difficulty;
}
