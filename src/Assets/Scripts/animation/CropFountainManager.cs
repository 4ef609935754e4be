/*
 * A particle fountain runs, and experience stars are then released in turn. While
 * m_FountainAnimFlag is false, Animate emits and advances the timer. Past 1 it applies a downward
 * force and switches to AfterAnimTimer. That phase activates stars 0 to 2 after 0.5, 1 and 1.5,
 * and stars 3 and 4 only if m_RandomStarCount exceeds 3 and 4. It stops emission after 3, and
 * after 8 it clears the force and deactivates the object.
 */
using UnityEngine;

public class CropFountainManager : MonoBehaviour
{
	private void Start()
	{
	}

	private void Update()
	{
		if (!this.m_FountainAnimFlag)
		{
			this.Animate();
		}
		else
		{
			this.AfterAnimTimer();
		}
	}

	public void Animate()
	{
		this.m_Emitter.emit = true;
		// A fixed 0.1 is added per frame, not Time.deltaTime, so the timings count frames: about
		// ten frames per unit, whatever the frame rate.
		this.m_DeltaTime += this.m_AddTime;
		if (this.m_DeltaTime > 1f)
		{
			base.GetComponent<ParticleAnimator>().force = new Vector3(0f, -30f, 0f);
			// The star count is forced to 5, which lets stars 3 and 4 pass their checks. Fresh
			// flags let each star activate once per run.
			this.m_RandomStarCount = 5;
			this.m_FountainAnimFlag = true;
			this.m_StarAnimatedFlag = new bool[5];
			this.m_DeltaTime = 0f;
		}
	}

	public void AfterAnimTimer()
	{
		this.m_DeltaTime += this.m_AddTime;
		if (this.m_DeltaTime > 0.5f && !this.m_StarAnimatedFlag[0])
		{
			this.m_StarAnimatedFlag[0] = true;
			this.m_StarList[0].SetActive(true);
			// m_StarList must hold at least five stars, and each must have an ExperienceStar
			// component.
			this.m_StarList[0].GetComponent<ExperienceStar>().m_GrowItem = (ItemListProperty)this.m_GrowItem;
		}
		if (this.m_DeltaTime > 1f && !this.m_StarAnimatedFlag[1])
		{
			this.m_StarAnimatedFlag[1] = true;
			this.m_StarList[1].SetActive(true);
			this.m_StarList[1].GetComponent<ExperienceStar>().m_GrowItem = (ItemListProperty)this.m_GrowItem;
		}
		if (this.m_DeltaTime > 1.5f && !this.m_StarAnimatedFlag[2])
		{
			this.m_StarAnimatedFlag[2] = true;
			this.m_StarList[2].SetActive(true);
			this.m_StarList[2].GetComponent<ExperienceStar>().m_GrowItem = (ItemListProperty)this.m_GrowItem;
		}
		if (this.m_DeltaTime > 2f && !this.m_StarAnimatedFlag[3])
		{
			if (this.m_RandomStarCount > 3)
			{
				this.m_StarAnimatedFlag[3] = true;
				this.m_StarList[3].SetActive(true);
				this.m_StarList[3].GetComponent<ExperienceStar>().m_GrowItem = (ItemListProperty)this.m_GrowItem;
			}
			else
			{
				this.m_Emitter.emit = false;
			}
		}
		if (this.m_DeltaTime > 2.5f && !this.m_StarAnimatedFlag[4])
		{
			if (this.m_RandomStarCount > 4)
			{
				this.m_StarAnimatedFlag[4] = true;
				this.m_StarList[4].SetActive(true);
				this.m_StarList[4].GetComponent<ExperienceStar>().m_GrowItem = (ItemListProperty)this.m_GrowItem;
			}
			else
			{
				this.m_Emitter.emit = false;
			}
		}
		if (this.m_DeltaTime > 3f)
		{
			this.m_Emitter.emit = false;
		}
		if (this.m_DeltaTime > 8f)
		{
			base.GetComponent<ParticleAnimator>().force = Vector3.zero;
			this.m_DeltaTime = 0f;
			this.m_FountainAnimFlag = false;
			// Deactivating the object stops Update. On reactivation the flag is false and the
			// timer is 0, so the fountain phase starts again.
			base.gameObject.SetActive(false);
		}
	}

	private float m_DeltaTime;

	public ParticleEmitter m_Emitter;

	private float m_AddTime = 0.1f;

	private bool m_FountainAnimFlag;

	private bool[] m_StarAnimatedFlag = new bool[5];

	public GameObject[] m_StarList;

	public ItemList m_GrowItem;

	public int m_RandomStarCount;
}
