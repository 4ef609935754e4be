/*
 * Lets characters pass through a wedding arch, one per side at a time: entry indices 0 and 2 are
 * the left side and 1 and 3 the right. IsUsable claims a bit in m_UseMask and sets the side flag,
 * and Finish clears both using the RoutineParam's index and mask. Bell and heart animations
 * restart on request, and Update hides the hearts.
 */
using System.Collections.Generic;
using UnityEngine;

public class WeddingArch : DecopartsManager
{
	[SerializeField]
	private GameObject m_Bell;
	[SerializeField]
	private exSpriteAnimation m_BellAnim;
	[SerializeField]
	private Animation m_LeftHeart;
	[SerializeField]
	private Animation m_RightHeart;

	[SerializeField]
	private List<Vector3> m_EntryPoints;
	[SerializeField]
	private List<Vector3> m_ThresholdPoints;
	[SerializeField]
	private List<Vector3> m_ExitPoints;

	private const int MAX_ENTRY_COUNT = 2;
	private int m_UseMask;
	private bool m_IsEnteringLeft;
	private bool m_IsEnteringRight;

	private const int BELL_SOUND_COUNT = 2;

	public class RoutineParam
	{
		public int index;
		public int useMask;

		public Vector3 entryPoint;
		public Vector3 thresholdPoint;
		public Vector3 exitPoint;
		
		public bool isLeft;
	}

	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(m_EntryPoints.ToArray());
	}

	public override bool IsBusy()
	{
		return m_UseMask != 0;
	}

	public override bool IsAllBusy()
	{
		// With four entry points the mask is 15, so every entry must be in use.
		int mask = (1 << m_EntryPoints.Count) - 1;
		return (m_UseMask & mask) == mask;
	}

	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		return (m_UseMask & 1 << entryPointIndex) != 0;
	}

	public override bool IsPlayingAnimation()
	{
		return IsAllBusy();
	}
	
	public override bool IsAnimationEnable()
	{
		return !IsBusy();
	}

	public void Finish(int index,int useMask)
	{
		m_UseMask &= ~useMask;
		// Indices 0 and 2 share the left flag and 1 and 3 the right, matching IsUsable; any other
		// index clears no flag.
		if(index == 0 || index == 2)
		{
			m_IsEnteringLeft = false;
		}
		else if(index == 1 || index == 3)
		{
			m_IsEnteringRight = false;
		}
	}

	public void StartBellAction()
	{
		// A running bell clip is stopped first so the swing restarts from its beginning; the sound
		// effect plays in either branch.
		if (m_BellAnim.IsPlaying("WeddingArchBell")) {
			m_BellAnim.Stop();
			m_BellAnim.Play("WeddingArchBell");
			SoundManager.GetInstance().Play(SoundManager.SE.WEDDINGARCH,-1);
		}else {
			m_BellAnim.Play("WeddingArchBell");
			SoundManager.GetInstance().Play(SoundManager.SE.WEDDINGARCH,-1);
		}
	}
	
	public void ForceStopBellAction(){
		m_BellAnim.Stop();
	}

	public void RequestLeftHeartAnimation()
	{
		if(m_LeftHeart.isPlaying)
		{
			m_LeftHeart.Stop();
		}
		m_LeftHeart.gameObject.SetActive(true);
		m_LeftHeart.Play();
	}
	
	public void RequestRightHeartAnimation()
	{
		if(m_RightHeart.isPlaying)
		{
			m_RightHeart.Stop();
		}
		m_RightHeart.gameObject.SetActive(true);
		m_RightHeart.Play();
	}
	
	protected override void Awake()
	{
		base.Awake();
		m_UseMask = 0;
		m_IsEnteringLeft = false;
		m_IsEnteringRight = false;
	}

	protected override void Update()
	{
		base.Update();
		if (objManager.IsFixed()) {
			// When the object is fixed, a heart stays visible only while its clip plays;
			// RequestLeftHeartAnimation and RequestRightHeartAnimation reactivate it.
			if (m_RightHeart.gameObject.activeSelf && !m_RightHeart.isPlaying) {
				m_RightHeart.gameObject.SetActive(false);
			}
			if(m_LeftHeart.gameObject.activeSelf && !m_LeftHeart.isPlaying)
			{
				m_LeftHeart.gameObject.SetActive(false);
			}
		} else {
			m_RightHeart.gameObject.SetActive(false);
			if (m_RightHeart.isPlaying) {
				m_RightHeart.Stop();
			}
			m_LeftHeart.gameObject.SetActive(false);
			if (m_LeftHeart.isPlaying) {
				m_LeftHeart.Stop();
			}
		}
	}

	protected override Param IsUsable(Character chara)
	{
		if (IsAllBusy())
		{
			return null;
		}
		
		Vector3 target = chara.transform.localPosition - transform.localPosition;

		for (int i = 0; i < m_EntryPoints.Count; i++)
		{
			if(IsBusyByEntryPoint(i))
			{
				continue;
			}
			// A side already entered blocks both of its entries even when the other bit is free;
			// for example, while index 0 is in use, index 2 is skipped.
			if(i == 0 || i == 2)
			{
				if(m_IsEnteringLeft)
				{
					continue;
				}
			}
			else if(i == 1 || i == 3)
			{
				if(m_IsEnteringRight)
				{
					continue;
				}
			}
			var enrey = RevisionTurn(m_EntryPoints[i]);
			if ((enrey-target).sqrMagnitude >ENTRY_DISTANCE_LIMIT_SQR)
			{
				continue;
			}
			RoutineParam p = new RoutineParam();
			p.index = i;
			p.useMask = 1 << i;
			// Stored points go through TransformPoint, while the distance test uses RevisionTurn
			// against the unturned relative position.
			p.entryPoint = TransformPoint(m_EntryPoints[i]);
			// m_ThresholdPoints and m_ExitPoints are read by the same index, so they need as many
			// entries as m_EntryPoints.
			p.thresholdPoint = TransformPoint(m_ThresholdPoints[i]);
			p.exitPoint = TransformPoint(m_ExitPoints[i]);
			m_UseMask |= p.useMask;
			if(i == 0 || i == 2)
			{
				m_IsEnteringLeft = true;
				p.isLeft = true;
			}
			else if (i == 1 || i == 3)
			{
				m_IsEnteringRight = true;
				p.isLeft = false;
			}
			return CreateParam(CharacterState.Decoparts_WeddingArch,p);
		}
		return null;
	}
}
