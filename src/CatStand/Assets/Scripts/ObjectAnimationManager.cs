/*
 * Sync plays the name of the character's current anime on each active ObjectAnimation on this
 * object and its children. Without a CharacterAnimeManager on the same object, it does nothing.
 */
using UnityEngine;

/// <summary>
/// キャラクターが持つ物のアニメーションを、キャラクターのアニメーションに合わせる。
/// </summary>
public class ObjectAnimationManager : MonoBehaviour
{
	private CharacterAnimeManager m_AnimeManager;

	void Awake()
	{
		m_AnimeManager = GetComponent<CharacterAnimeManager>();
	}

	public void Sync()
	{
		if (m_AnimeManager == null) {
			return;
		}
		string animeName = m_AnimeManager.CurrentAnime.ToString();
		foreach (ObjectAnimation obj in GetComponentsInChildren<ObjectAnimation>()) {
			obj.Play(animeName);
		}
	}
}
