/*
 * One answer choice: SetParam shows the item's icon and name and stores whether picking it is
 * correct, which QuizPanel reads when it is tapped.
 */
using UnityEngine;

public class QuizSelectButton : MonoBehaviour {
    [SerializeField] private ItemIconSprite icon;
    [SerializeField] private TextMeshHelper name;

    public QuizController.Answer Answer;

    public void SetParam (QuizController.Answer answer, ItemList item) {
        this.icon.SetSprite(item);
        this.name.SetTextByKeyString(item.ToString());
        this.Answer = answer;
    }
}
