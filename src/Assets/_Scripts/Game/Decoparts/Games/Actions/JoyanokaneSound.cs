/*
 * Plays the serialized sound effect through the SoundManager singleton at volume 0.99, and skips
 * it when no instance exists.
 */
using UnityEngine;

/// <summary>
/// 除夜の鐘を別インスタンスで鳴らすクラス
/// </summary>
public class JoyanokaneSound : MonoBehaviour 
{
	[SerializeField]
	public SoundManager.SE se;

	void Start () 
	{
	}
	
	void Update () 
	{
	
	}

	public void PlaySound()
	{
		float volume = 0.99f;
		if (EL_Singleton<SoundManager>.GetInstance() != null)
		{
			EL_Singleton<SoundManager>.GetInstance().Play(se, volume, -1);
		}
	}
}
