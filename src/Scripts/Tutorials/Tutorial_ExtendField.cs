/*
 * After a speech, the camera moves to map ID MAPID and an arrow, offset from that map's position,
 * waits for the extend tap. IsAbort ends the run once ExtendFieldManager.IsExtendNum(0) holds.
 */
using UnityEngine;
using static Tutorial;

public class Tutorial_ExtendField : TutorialBase2<Tutorial_ExtendField>
{
	private const int MAPID = 189;

	enum StateList
	{
		DELAY,
		MSG1,
		MOVECAMERA,
		ARROW,
	}

	public void DELAY() { NextTutorial(); }
	public void MSG1()
	{
		SaveProgress();
		Speech(SpeechCatType.AKINDO, 11);
	}

	public void MOVECAMERA()
	{
		MoveCameraOnField(MAPID, NEAR_CAMERA_SIZE);
		NextTutorial();
	}
	
	public void ARROW()
	{
		SaveProgress();
		ActiveGameArrow(TutorialUtility.GetPositionByMapID(MAPID) + new Vector3(-1.75f, 4, -6));
		WaitTapExtend(0);
	}

	public void MSG2()
	{
		SaveProgress();
		Speech(SpeechCatType.AKINDO, 15);
	}

	//チュートリアルを中止するか？
	public override bool IsAbort()
	{
		return ExtendFieldManager.IsExtendNum(0);
	}
}
