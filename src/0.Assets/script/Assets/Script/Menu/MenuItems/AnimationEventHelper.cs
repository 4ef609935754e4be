/*
 * Small actions for an object's animation: showing, hiding or destroying it, queuing clips,
 * toggling particle emission, playing sounds, and spawning a child or a cloned particle. The
 * private ones are reachable through Unity's name-based calls, such as animation events. Start
 * optionally pauses the default clip for a random time up to InitialWait.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AnimationEventHelper : MonoBehaviour
{
	[SerializeField]
	private float InitialWait;

	[SerializeField]
	private GameObject childInstance;

	// Use this for initialization
	void Start()
	{
		if (0 < InitialWait)
		{
			RandomWait(InitialWait);
		}
	}

	// Update is called once per frame
	void Update()
	{

	}

	private void SetActive()
	{
		gameObject.SetActive(true);
	}

	private void SetUnActive()
	{
		gameObject.SetActive(false);
	}

	private void SetDestroy()
	{
		Destroy(gameObject);
	}

	/// <summary>
	/// Queues the state at position index in the Animation's enumeration order, which defaults to
	/// 1, the second state. An index past the end queues nothing.
	/// </summary>
	private void PlayNextAnimation(int index = 1)
	{
		// ( 複数を再生、または、番号を指定して再生する)
		int i = 0;
		foreach (AnimationState anim in animation)
		{
			if (i == index)
			{
				animation.PlayQueued(anim.name);
				break;
			}
			i++;
		}
	}

	private void PlayDefaultAnimation()
	{
		// ( cip で指定したアニメーションを再生)
		animation.PlayQueued(animation.clip.name);
	}

	private void StartParticleEmit()
	{
		var particleEmitter = GetComponent<ParticleEmitter>();
		if (particleEmitter != null)
		{
			particleEmitter.emit = true;
		}
	}

	private void StopParticleEmit()
	{
		var particleEmitter = GetComponent<ParticleEmitter>();
		if (particleEmitter != null)
		{
			particleEmitter.emit = false;
		}
	}

	// 建物のアニメーションが一緒にならないように、遅延を入れる
	private void RandomWait(float maxWait = 1.0f)
	{
		StartCoroutine(wait(Random.Range(0f,maxWait)));
	}

	/// <summary>
	/// Keeps the default clip's current time across the pause: stop, wait, restore the time, then
	/// play.
	/// </summary>
	private IEnumerator wait(float waitTimer)
	{
		var time = animation[animation.clip.name].time;
		animation.Stop();
		yield return new WaitForSeconds(waitTimer);
		animation[animation.clip.name].time = time;
		animation.Play();
	}

	// SEを再生する
	private void PlaySound(SoundManager.SE se)
	{
		EL_Singleton<SoundManager>.GetInstance().Play( se );
	}

	// 設置されたオブジェクトに追加設定
	private void CreateChildInstance()
	{
		var obj = (GameObject)Instantiate(childInstance);
		obj.SetParent(transform);
		obj.SetlocalPosition(new Vector3(0, 0, -1));
		obj.SetlocalOneScale();
		obj.SetActive(true);
	}

	/// <summary>
	/// Removes the copies made by CreateCloneParticle, found by their fixed name. Destroy takes
	/// effect after the frame, so children can be removed inside this loop.
	/// </summary>
	private void RemoveCloneParticle()
	{
		foreach (Transform child in transform)
		{
			var particleEmitter = child.GetComponent<ParticleEmitter>();
			if (particleEmitter != null && child.name == "CloneParticle")
			{
				Destroy(child.gameObject);
			}
		}
	}

	/// <summary>
	/// Clones only the first child with this name and a ParticleEmitter, at the same local
	/// position. The copy is named CloneParticle so RemoveCloneParticle can find it. With no match,
	/// nothing is created.
	/// </summary>
	private void CreateCloneParticle(string baseObjectName)
	{
		var objs = new List<GameObject>();

		foreach (Transform child in transform)
		{
			var particleEmitter = child.GetComponent<ParticleEmitter>();
			if (particleEmitter != null && child.name == baseObjectName)
			{
				objs.Add(child.gameObject);
				break;
			}
		}

		foreach (GameObject obj in objs)
		{
			var createObj = (GameObject)Instantiate(obj);
			createObj.name = "CloneParticle";
			createObj.SetParent(transform);
			createObj.SetlocalPosition(obj.transform.localPosition);
			createObj.SetlocalOneScale();
			createObj.SetActive(true);
			break;
		}
	}
}
