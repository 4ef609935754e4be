/*
 * Scores a fishing fight using a trigger circle that records Fish colliders entering it. TapUI
 * locks onto the entered fish nearest the circle and hands it to the pier. CheckFightResult turns
 * that fish's distance into 0 to 3 points, shifts a weight and tweens the parent between the
 * losing and winning points. The static sInstance points to the most recently awakened circle.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FishingCircle : MonoBehaviour {

	public static FishingCircle sInstance;

	/// <summary>
	/// Per-difficulty radius sets; SetFishDifficult swaps the chosen array into radius, which
	/// GetPointByFishDistance searches.
	/// </summary>
	[SerializeField]
	FishDifficult[] difficults;
	[System.Serializable]
	class FishDifficult
	{
		public float[] Radius = new float[]{0.5f,1f,2f};
	}

	public List<GameObject> m_EnterList;
	
	/// <summary>
	/// Scales the y offset before measuring, so the scoring area is an ellipse rather than a
	/// circle.
	/// </summary>
	[SerializeField]
	float radiusAspect = 0.5f;
	float[] radius = new float[]{0.5f,1f,2f};
	public bool m_IsFighting;
	public Vector3 m_WinningPoint;
	public Vector3 m_LosingPoint;
	public Vector3 m_LosingPointNext;
	public Vector3 m_LosingBasePoint_A;
	public Vector3 m_LosingBasePoint_B;

	public float m_PointSwitchTimer;
	public float m_StartWeight = 0.5f;
	public float m_LatestWeight;
	public float m_NextWeight;
	public bool m_PlayingResultEffect = false;
	public GameObject m_TargetFish = null;

	public Pier pier;

	void Awake()
	{
		sInstance = this;
	}

	// Use this for initialization
	void Start () {
		m_IsFighting = false;
		// The parent's position encodes fight progress: weight 0 is the losing point and 1 is the
		// winning point; 0.5 starts it midway.
		transform.parent.position = Vector3.Lerp(m_LosingPoint, m_WinningPoint, m_StartWeight);
		m_NextWeight = m_StartWeight;
	}
	
	// Update is called once per frame
	void Update () {

	}

	void OnTriggerEnter(Collider hitObj)
	{
		if(hitObj.GetComponent<Fish>() != null){
			m_EnterList.Add(hitObj.gameObject);
		}
	}
		
	void OnTriggerExit(Collider hitObj)
	{
		if(hitObj.GetComponent<Fish>() != null && sInstance.m_EnterList.Contains(hitObj.gameObject)){
			m_EnterList.Remove(hitObj.gameObject);
		}

		// Purges entries whose fish objects have been destroyed, since those are never reported by
		// a trigger exit.
		m_EnterList.RemoveAll((GameObject fish)=>{return fish == null;});
	}

	public bool TapUI()
	{
		// A target is picked only once; later taps keep it until m_TargetFish is cleared
		// elsewhere.
		if(m_TargetFish == null){
			m_EnterList.RemoveAll((GameObject fish)=>{return fish == null;});
			if(m_EnterList.Count > 0){ 
				m_TargetFish = m_EnterList[0];

				Vector3 fishBoxPosition = pier.transform.Find("FishBox").position;
				// Fish positions are measured as the FishBox world position plus the fish's local
				// position.
				float closestDistance = GetDistanceToFish(fishBoxPosition + m_TargetFish.transform.localPosition);
				foreach(GameObject f in m_EnterList){
					float distance = GetDistanceToFish(fishBoxPosition + f.transform.localPosition);
					if(closestDistance > distance){
						m_TargetFish = f;
						closestDistance = distance;
					}
				}

				pier.SetTargetFish(m_TargetFish);
			}
		}


		return m_TargetFish != null;
	}

	public void SwitchLosePoint()
	{
		// Each call moves the losing point a growing fraction toward m_LosingPointNext, so it
		// eases in over repeated frames.
		m_PointSwitchTimer += Time.deltaTime/10f;
		m_LosingPoint = Vector3.Lerp(m_LosingPoint , m_LosingPointNext , m_PointSwitchTimer);
	}

	IEnumerator SwitchLosePointCoroutine()
	{
		while(m_TargetFish != null){
			yield return new WaitForSeconds(Random.Range(0.5f,3f));
			
			// Picks a new losing point in the first half of the A–B segment (Random.value / 2 lies
			// in 0..0.5), every 0.5 to 3 seconds while a target exists.
			m_LosingPointNext = Vector3.Lerp(m_LosingBasePoint_A, m_LosingBasePoint_B, Random.value/2f);
			m_PointSwitchTimer = 0;
		}
	}
	
	public void CheckFightResult()
	{
		// Blocks reentry while a result is being applied.
		if(m_PlayingResultEffect){
			return;
		}

		m_PlayingResultEffect = true;

		Vector3 fishBoxPosition = pier.transform.Find("FishBox").position;

		float distance = GetDistanceToFish(m_TargetFish.transform.localPosition + fishBoxPosition);
		int point = GetPointByFishDistance(distance);
		float moveSpeed = 0.1f;
		Debug.Log("point:" + point);
		// Zero points pulls the weight back by 0.2; otherwise it gains 0.1 per point, e.g. 3
		// points move it from 0.5 to 0.8. The weight itself is not clamped, but Vector3.Lerp
		// clamps it, so anything above 1 lands on the winning point.
		if(point == 0){
			moveSpeed = -0.2f;
		}
		else {
			moveSpeed *= point;
		}


		m_NextWeight += moveSpeed;

		HitResult(point);
	}

	public void SetFishDifficult( int difficult )
	{
		FishDifficult difficulty = difficults[ difficult];
		radius = difficulty.Radius;
	}

	public float GetDistanceToFish(Vector3 fishPosition)
	{
		Vector2 range = (Vector2)(fishPosition - transform.position);
		Vector2 size = (Vector2)collider.bounds.size;
		range.y *= radiusAspect;

		return range.magnitude;
	}

	public int GetPointByFishDistance(float distance)
	{
		// With three radii, a LowerBound index of 0 gives 3 points and an index of 3 gives 0.
		return radius.Length - ArrayBoundUtility.LowerBound(
			radius,
			distance,
			Comparer<float>.Default );
	}

	void HitResult(int point)
	{
		// Point 0 shows "Bad..." in blue, 1 "Good" in red, 2 "Great!" in yellow, and any higher
		// value "Excellent!!!" in magenta.
		TouchController.sInstance.CreateFieldCaution(transform.parent, 
		                                             (point==0)?"Bad..." : 
		                                             (point == 1)? "Good" :
		                                             (point == 2)? "Great!" : "Excellent!!!", 
		                                             (point==0)?Color.blue : 
		                                             (point == 1)? Color.red :
		                                             (point == 2)? Color.yellow : Color.magenta, 
		                                             -1, 
		                                             transform.parent.position + new Vector3(0, 3, 0));

		GameObject effect = null;

		foreach(Transform t in transform.parent)
		{
			switch(t.name)
			{
				case "Point":
					// Places the "Point" marker on the fish, one unit closer to the camera on z,
					// and colors it like the caption.
					t.position = m_TargetFish.transform.position + new Vector3(0, 0, -1);
					t.gameObject.SetActive(true);
					t.GetComponent<exSprite>().color = (point==0)?Color.blue : 
														(point == 1)? Color.red :
														(point == 2)? Color.yellow : Color.magenta;
				break;
			}
		}

		// ClearCheck is sent to this object when the one-second tween ends; the reentry flag is
		// cleared right away, not when the tween ends.
		iTween.MoveTo(transform.parent.gameObject, iTween.Hash("position", Vector3.Lerp(m_LosingPoint, m_WinningPoint, m_NextWeight), "time", 1.0f, "easetype", "easeOutCubic", "oncomplete", "ClearCheck", "oncompletetarget", gameObject));
		m_PlayingResultEffect = false;
	}

	IEnumerator FishingCircleAnimation(GameObject effect)
	{
		// Waits for the effect's animation to stop (or for the effect to be gone) before starting
		// the same tween that HitResult uses.
		while(effect != null && effect.animation.isPlaying){
			yield return null;
		}

		iTween.MoveTo(transform.parent.gameObject, iTween.Hash("position", Vector3.Lerp(m_LosingPoint, m_WinningPoint, m_NextWeight), "time", 1.0f, "easetype", "easeOutCubic", "oncomplete", "ClearCheck", "oncompletetarget", gameObject));

		m_PlayingResultEffect = false;
	}

	void Reset()
	{
		m_IsFighting = false;
		// Restores the start position and weight, and hides the three result effect children.
		transform.parent.position = Vector3.Lerp(m_LosingPoint, m_WinningPoint, m_StartWeight);
		m_NextWeight = m_StartWeight;

		foreach(Transform t in transform.parent)
		{
			switch(t.name)
			{
				case "Effect_Excellent":
				case "Effect_Great":
				case "Effect_Good":
					t.gameObject.SetActive(false);
				break;
			}
		}
	}
}
