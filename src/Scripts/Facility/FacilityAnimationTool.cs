/*
 * Stores inspector-assigned facility managers, animation clips and a constant marker string, and
 * defines no behavior of its own.
 */
using System.Collections.Generic;
using UnityEngine;

public class FacilityAnimationTool : MonoBehaviour
{
	public const string sign = "___turn";

	[SerializeField]
	ProcessingFacilityManager[] facilities;

	[SerializeField]
	List<AnimationClip> targetAnimationClip;
}
