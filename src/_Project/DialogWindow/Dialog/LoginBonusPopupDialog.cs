/*
 * Shows a small popup for one login-bonus day. LoginBonusDialog sets m_LoginBonusModel and
 * m_IconSpriteIndex before opening it, StartOpen draws that atlas index, and releasing the
 * ColliderBox button closes it.
 */
using UnityEngine;

public class LoginBonusPopupDialog : DialogBase
{
		public exSprite			m_ItemIcon;
		public TextMesh			m_ItemName;
		public TextMesh			m_ItemCount;
		public LoginBonusModel	m_LoginBonusModel;
		public int				m_IconSpriteIndex;

		public exAtlas			m_MainAtlas;

		protected override void StartOpen()
		{
				SetIconSprite((LoginBonusDialog.ItemType)this.m_IconSpriteIndex);
		}

		protected override void Open()
		{
		}

		protected override void FinishOpen()
		{
		}

		protected override void Opened()
		{
				CheckTouch();
		}

		protected override void StartClose()
		{
		}

		protected override void Close()
		{
		}

		protected override void FinishClose()
		{
				this.gameObject.SetActive(false);
		}

		public void ButtonPressed (ButtonManager iButton)
		{
		}

		public override void ButtonReleased (ButtonManager iButton)
		{
				Debug.Log("RELEASED BUTTON : " + iButton.name);
				switch (iButton.name) {
				case "ColliderBox":
						UIController.CloseDialog(gameObject.name);
						break;
				}
		}

		private void SetIconSprite(LoginBonusDialog.ItemType itemType)
		{
				// m_IconSpriteIndex is read as an ItemType here, so only an index equal to CATID's
				// value skips the icon.
				if (itemType == LoginBonusDialog.ItemType.CATID) {
						// 猫の時は表示しない
				} else {
					m_ItemIcon.SetSprite(m_MainAtlas, m_IconSpriteIndex, false);
				}
		}

		private void BackButtonLogic()
		{
		}

		public override bool IsMoneyEnable ()
		{
				return false;
		}
}
