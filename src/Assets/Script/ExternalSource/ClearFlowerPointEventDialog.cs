/*
 * Shows a dialog whose only handled button, CloseButton, closes it through UIController; once the
 * dialog is open it checks touches, and when closing finishes it deactivates its GameObject.
 */
using UnityEngine;
using System;

public class ClearFlowerPointEventDialog : DialogBase
{
    #region member
    #endregion
    
    public override void ButtonReleased(ButtonManager iButton) {
        switch (iButton.name) {
            case "CloseButton":
                UIController.CloseDialog(name, null as Action);
                break;
        }
    }
    protected override void Open() {
    }
    protected override void FinishOpen() {
    }
    protected override void Opened() {
        CheckTouch();
    }
    protected override void StartClose() {
    }
    protected override void Close() {
    }
    protected override void FinishClose() {
        this.gameObject.SetActive(false);
    }
    public override bool IsMoneyEnable(){
        return false;
    }
}
