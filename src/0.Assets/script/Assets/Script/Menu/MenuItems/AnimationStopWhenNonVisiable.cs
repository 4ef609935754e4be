/*
 * Pauses animations while none of the judge renderers is visible, and resumes them from the same
 * clip time when any becomes visible again. Start records each default clip's time. Update checks
 * every 30th frame and acts only when visibility changes.
 */
using UnityEngine;

public class AnimationStopWhenNonVisiable : MonoBehaviour
{
	[SerializeField]
	private Animation[] switchAnimations;

	[SerializeField]
	private Renderer[] judgeRenderers;

	private float[] stopTime;

	private bool visiable = true;

	private bool first = true;

	// Use this for initialization
	void Start()
	{
		stopTime = new float[switchAnimations.Length];
		for (var i = 0; i < switchAnimations.Length; i += 1)
		{
			var anim = switchAnimations[i];
			stopTime[i] = anim[anim.clip.name].time;
		}
		first = false;
	}

	// Update is called once per frame
	void Update()
	{
		if (Time.frameCount % 30 != 0)
		{
			return;
		}

		var newVisiable = _IsVisiable();
		if (newVisiable == visiable)
		{
			return;
		}
		if (newVisiable)
		{
			_Start();
		}
		else
		{
			_Stop();
		}
		visiable = newVisiable;
	}

	private void _Stop()
	{
		for (var i = 0; i < switchAnimations.Length; i += 1)
		{
			var one = switchAnimations[i];
			var name = one.clip.name;
			var time = one[name].time;
			one.Stop();
			stopTime[i] = time;
		}
	}

	private void _Start()
	{
		for (var i = 0; i < switchAnimations.Length; i += 1)
		{
			var one = switchAnimations[i];
			var name = one.clip.name;
			// Setting the time after Play makes the clip continue from where _Stop left it.
			one.Play();
			one[name].time = stopTime[i];
		}
	}

	private bool _IsVisiable()
	{
		var ret = false;
		foreach (var render in judgeRenderers)
		{
			ret |= render.isVisible;
		}
		return ret;
	}
}
