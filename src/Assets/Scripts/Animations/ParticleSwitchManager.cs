/*
 * Switches two lists of emitters between front and back, so that one list emits while the other
 * stops; UnActive stops both lists and destroys the object three seconds later.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ParticleSwitchManager : MonoBehaviour
{
	//最背面で見せたいエフェクトはBackListにつっこんでくだされ
	public List<ParticleEmitter> m_FrontEmitterList;
	public List<ParticleEmitter> m_BackEmitterList;
	
	void Start()
	{
	
	}
	
	void Update()
	{
	
	}
	
	void SwitchFront() {
		//最前面
		foreach (var obj in m_FrontEmitterList)
		{
			obj.emit = true;
		}
		//最背面
		foreach (var obj in m_BackEmitterList)
		{
			obj.emit = false;
		}
	}

	void SwitchBack() {
		//最前面
		foreach (var obj in m_FrontEmitterList)
		{
			obj.emit = false;
		}
		//最背面
		foreach (var obj in m_BackEmitterList)
		{
			obj.emit = true;
		}
	}
	
	void UnActive() {
		//最前面
		foreach (var obj in m_FrontEmitterList)
		{
			obj.emit = false;
		}
		//最背面
		foreach (var obj in m_BackEmitterList)
		{
			obj.emit = false;
		}
		StartCoroutine(DestroyThis());
	}
	
	/// <summary>
	/// The delay gives particles already emitted time to fade before the object and its emitters
	/// are removed.
	/// </summary>
	IEnumerator DestroyThis()
	{
		yield return new WaitForSeconds(3.0f);
		Destroy(gameObject);
	}
}
