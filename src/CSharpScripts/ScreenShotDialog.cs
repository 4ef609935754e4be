/*
 * Shows a captured screenshot for sharing and handles the share and its reward. SetUp must run
 * first: it looks up and caches child objects by path, puts the texture on both the small and the
 * enlarged photo, sizes them to the screen aspect and selects the tweet view. Tapping the frame
 * tweens an enlarged copy into place, and tapping that copy resets it. ButtonTweet sends an
 * Android share intent and then asks the server for the reward, which picks the success or
 * already-deposited view.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ex2D;

public class ScreenShotDialog : DialogBase
{
	const float SCREEN_SHOT_BASE_HEIGHT = 380;
	/// <summary>
	/// Padding added to the photo size, in the frame's unscaled units, when sizing both frame
	/// borders.
	/// </summary>
	const float FRAME_WIDE = 25;




	[SerializeField]
	GameObject frame;
	[SerializeField]
	GameObject enlargedFrame;
	[SerializeField]
	Vector3 enlargedPhotoPoint;
	[SerializeField]
	Vector3 currentEnlargedPhotoPosition;

	public override void ButtonReleased(ButtonManager iButton)
	{
		switch (iButton.name)
		{
		case "ButtonBack":
		case "CloseButton":
			UIController.CloseDialogNonAnimation(name);
			break;
		case "ButtonTweet":
			// m_PressTweetButton blocks repeat shares until Open or FinishClose clears it.
			if(!m_PressTweetButton)
			{
				m_PressTweetButton = true;
				Tweet();
			}
			break;
		case "Frame":
			// The coroutine is started by its method name as a string, so renaming
			// ScreenShotScaling means changing this string too.
			StartCoroutine("ScreenShotScaling");
			break;
		case "EnlargedFrame":
			ResetScaling();
			break;
		}
	}


	protected override void Open()
	{
		m_PressTweetButton = false;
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
		// Every close, whatever view is showing, requests the present list from the server.
		WebRequest.sInstance.GetPresentList();
	}
	
	protected override void Close()
	{
		
	}
	
	protected override void FinishClose()
	{
		m_PressTweetButton = false;
		gameObject.SetActive(false);
	}


	public override bool IsMoneyEnable()
	{
		return false;
	}

	public enum ScreenShotDialogType
	{
		TweetView,
		SuccessView,
		FailedView,
		AlreadyDepositView,
	}
	
	private MeshRenderer m_ScreenShot;
	private MeshRenderer m_enlargedScreenShot;
	private exSpriteBorder m_ScreenShotFrame;
	private exSpriteBorder m_enlargedScreenShotFrame;
	private TextMeshHelper m_TweetTopText;
	private GameObject m_TweetView;
	private GameObject m_SuccessView;
	private GameObject m_FailedView;
	private GameObject m_AleradyDepositView;

	//Success
	private ItemIconSprite m_ItemSprite;
	private exSpriteBorder m_ItemCounterBorder;
	private TextMeshHelper m_ItemCounterText;
	private TextMeshHelper m_ItemBottomText;
	
	float ITEM_COUNTER_BASE_WIDTH = 90;
	float ITEM_COUNTER_WIDTH_RATE = 20;
	
	private bool m_PressTweetButton;

	public void SetUp(Texture2D texture)
	{
		if(m_ScreenShotFrame == null)
		{
			m_ScreenShotFrame = transform.FindChild("anchor/View_Tweet/Frame").GetComponent<exSpriteBorder>();
		}

		if(m_ScreenShot == null)
		{
			m_ScreenShot = m_ScreenShotFrame.transform.FindChild("ScreenShot").GetComponent<MeshRenderer>();
		}

		if(m_enlargedScreenShotFrame == null)
		{
			m_enlargedScreenShotFrame = transform.FindChild("anchor/View_Tweet/EnlargedFrame").GetComponent<exSpriteBorder>();
		}
		
		if(m_enlargedScreenShot == null)
		{
			m_enlargedScreenShot = m_enlargedScreenShotFrame.transform.FindChild("ScreenShot").GetComponent<MeshRenderer>();
		}
		
		if(m_TweetTopText == null)
		{
			m_TweetTopText = transform.FindChild("anchor/View_Tweet/Text").GetComponent<TextMeshHelper>();
		}

		m_ScreenShot.material.mainTexture = texture;
		// The enlarged photo is given the same material object, so both show the texture set just
		// above.
		m_enlargedScreenShot.material = m_ScreenShot.material;

		float height = SCREEN_SHOT_BASE_HEIGHT;
		// Keeps the screen's aspect ratio at a fixed height of 380: on a 1920x1080 screen,
		// 1920/1080*380 ≈ 675.6.
		float width = ((float)Screen.width / (float)Screen.height) * SCREEN_SHOT_BASE_HEIGHT;

		m_ScreenShot.transform.localScale = new Vector3(width, height, 1);
		m_enlargedScreenShot.transform.localScale = new Vector3(width, height, 1);

		// Sizes are divided by the small frame's x scale so the border, drawn at that scale, wraps
		// the photo plus FRAME_WIDE; for example, width 675.6 at scale 2 gives 337.8 + 25 = 362.8.
		// The enlarged frame uses the same scale.
		float scale = m_ScreenShotFrame.scale.x;

		m_ScreenShotFrame.width = (width / scale) + FRAME_WIDE;
		m_ScreenShotFrame.height = (height / scale) + FRAME_WIDE;

		m_enlargedScreenShotFrame.width = (width / scale) + FRAME_WIDE;
		m_enlargedScreenShotFrame.height = (height / scale) + FRAME_WIDE;

		m_TweetTopText.SetTextByKeyString("TWITTER_CONFIRM_TOP_TEXT");

		SetView(ScreenShotDialogType.TweetView);
	}



	public IEnumerator ScreenShotScaling()
	{
		// Waits for the end of a frame before and after swapping the frames, then tweens the
		// enlarged frame over 0.5 s to enlargedPhotoPoint in local x/y and to scale 2 on x and y.
		yield return new WaitForEndOfFrame();
		
		float enlargedPhotoWidth = 2;
		float enlargedPhotoHeight = 2;
		
		enlargedFrame.SetActive (true);
		frame.SetActive(false);
		
		yield return new WaitForEndOfFrame();
		iTween.MoveTo (enlargedFrame, iTween.Hash ("x", enlargedPhotoPoint.x, "y", enlargedPhotoPoint.y, "time", 0.5f, "islocal", true));
		iTween.ScaleTo (enlargedFrame, iTween.Hash ("x", enlargedPhotoWidth, "y", enlargedPhotoHeight, "time", 0.5f));
	}
	
	public void ResetScaling()
	{
		frame.SetActive(true);
		// Destroying every iTween on the enlarged frame stops any move or scale still running, so
		// the reset position and unit scale below are not overwritten.
		if (enlargedFrame.transform.GetComponent<iTween>() != null) {
			iTween[] _iTweens = enlargedFrame.transform.GetComponents<iTween>();
			foreach (iTween it in _iTweens) {
				Destroy (it);
			}
		}
		enlargedFrame.transform.localPosition = currentEnlargedPhotoPosition;
		enlargedFrame.transform.localScale = new Vector3 (1f, 1f, 1f);
		enlargedFrame.SetActive (false);
	}

	public void Tweet()
	{
		try
		 {
			// Builds an Android SEND intent: the JPEG path under the app's files directory is
			// parsed into a Uri for the stream extra, and the generated text goes in the text
			// extra. The Java references are disposed after startActivity.
			AndroidJavaClass jcPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			AndroidJavaObject currentActivity = jcPlayer.GetStatic<AndroidJavaObject>("currentActivity");
			
			AndroidJavaObject m_filesDir = currentActivity.Call<AndroidJavaObject>("getFilesDir");
			string path = m_filesDir.Call<string>("getCanonicalPath");
			string filePath = path +"/"+ "nyanko_ss.jpg";
			
			string tweetTextDaily = SetTweetText();
			
			AndroidJavaClass jcUri = new AndroidJavaClass("android.net.Uri");
			AndroidJavaObject objectUri = jcUri.CallStatic<AndroidJavaObject>("parse",new object[] {filePath});
			AndroidJavaObject intent   = new AndroidJavaObject("android.content.Intent");
			intent.Call<AndroidJavaObject>("setAction","android.intent.action.SEND");
			intent.Call<AndroidJavaObject>("setType", "image/jpeg");
			intent.Call<AndroidJavaObject>("putExtra","android.intent.extra.TEXT", tweetTextDaily);
			intent.Call<AndroidJavaObject>("putExtra","android.intent.extra.STREAM",objectUri);
			currentActivity.Call("startActivity", intent);

			intent.Dispose();
			objectUri.Dispose();
			jcUri.Dispose();
			m_filesDir.Dispose();
			currentActivity.Dispose();
			jcPlayer.Dispose();
			
			// The deposit request is sent right after the share activity is launched, without
			// waiting for the share to finish.
			EndTweet();
		}
		catch (AndroidJavaException)
		{
		}
	}

	private void EndTweet()
	{
		// The first callback fills and shows the success view from the returned item type and
		// count. The second shows the already-deposited view. The third opens the no-connection
		// notice labeled Twitter and closes this dialog without animation.
		WebRequest.sInstance.TwitterDeposit(
			(TwitterDepositModel result) => 
			{
				SetSuccessView(result.GetItemType(), result.count);
				SetView(ScreenShotDialogType.SuccessView);
			},
			() => 
			{
				SetView(ScreenShotDialogType.AlreadyDepositView);
			},
			() =>
			{
				UIController.OpenNetworkNoConnection("Twitter");
				UIController.CloseDialogNonAnimation(name);
			});
	}

	private void SetView(ScreenShotDialogType type)
	{
		// Each view is found by path once and then cached; if a child path is renamed, FindChild
		// returns null and the .gameObject access throws.
		if(m_TweetView == null)
		{
			m_TweetView = transform.FindChild("anchor/View_Tweet").gameObject;
		}

		if(m_SuccessView == null)
		{
			m_SuccessView = transform.FindChild("anchor/View_Success").gameObject;
		}

		if(m_FailedView == null)
		{
			m_FailedView = transform.FindChild("anchor/View_Failed").gameObject;
		}

		if(m_AleradyDepositView == null)
		{
			m_AleradyDepositView = transform.FindChild("anchor/View_AlreadyDeposit").gameObject;
		}
		
		// After this call, only the view matching type is active.
		m_TweetView.SetActive(type == ScreenShotDialogType.TweetView);
		m_SuccessView.SetActive(type == ScreenShotDialogType.SuccessView);
		m_FailedView.SetActive(type == ScreenShotDialogType.FailedView);
		m_AleradyDepositView.SetActive(type == ScreenShotDialogType.AlreadyDepositView);
	}

	private void SetSuccessView(ItemList item, int count)
	{
		if(m_ItemSprite == null)
		{
			m_ItemSprite = transform.FindChild("anchor/View_Success/AchieveAccept/presentbox/Item").GetComponent<ItemIconSprite>();
		}

		if(m_ItemCounterBorder == null)
		{
			m_ItemCounterBorder = transform.FindChild("anchor/View_Success/AchieveAccept/presentbox/CounterBorder").GetComponent<exSpriteBorder>();
		}

		if(m_ItemCounterText == null)
		{
			m_ItemCounterText = transform.FindChild("anchor/View_Success/AchieveAccept/presentbox/CounterBorder/CounterText").GetComponent<TextMeshHelper>();
		}

		if(m_ItemBottomText == null)
		{
			m_ItemBottomText = transform.FindChild("anchor/View_Success/BottomText").GetComponent<TextMeshHelper>();
		}

		// Coins and rubies get a smaller icon box, 100 against 150 for other items.
		if(item == ItemList.RUBY || item == ItemList.COIN)
		{
			m_ItemSprite.SetSprite(item, new Vector2(100, 100));
		}
		else
		{
			m_ItemSprite.SetSprite(item, new Vector2(150, 150));
		}

		m_ItemCounterText.SetText(count.ToString());
		// Width is 90 plus 20 for each digit beyond the first: a count of 12 gives 110 and 250
		// gives 130. A count of 1 or less hides the badge.
		m_ItemCounterBorder.width = ITEM_COUNTER_BASE_WIDTH + (ITEM_COUNTER_WIDTH_RATE * (count.ToString().Length - 1));
		m_ItemCounterBorder.gameObject.SetActive(count > 1);

		// The item's localized name, looked up with the ItemList member name as its key, is
		// formatted into the success template.
		m_ItemBottomText.SetText(string.Format(GameString.GetString("TWITTER_SUCCESS_BOTTOM_TEXT", false, true), GameString.GetString(item.ToString(), false, true)));
	}
	
	#region for SetRuleName
	private string SetTweetText()
	{
		// Integer Random.Range excludes its upper bound, so one of TWITTERDAIRY_TEXT1 to
		// TWITTERDAIRY_TEXT4 is picked and inserted into the TEXT0 template.
		return string.Format(GameString.GetString("TWITTERDAIRY_TEXT0", false, true), GameString.GetString("TWITTERDAIRY_TEXT" + UnityEngine.Random.Range(1,5), false, true));
	}
	#endregion for SetRuleName
}
