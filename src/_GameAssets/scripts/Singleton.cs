/*
 * Base for one-instance components. GetInstance returns the registered instance, else adopts one
 * found in the scene, else creates a GameObject that survives scene loads. Awake registers a
 * component that starts first. Register alone calls Initialize, once for whichever instance
 * becomes the singleton.
 */
using UnityEngine;

/// <summary>
/// 一つだけのコンポーネントの基底。I / GetInstance() で取得し、シーンに無ければ作る。Initialize() は一度だけ呼ぶ。
/// </summary>
public abstract class Singleton<T> : MonoBehaviour where T : Singleton<T>
{
	private static T sInstance;

	public static T I
	{
		get { return GetInstance(); }
	}

	public static T GetInstance()
	{
		if (sInstance == null) {
			T instance = (T)FindObjectOfType(typeof(T));
			if (instance == null) {
				GameObject obj = new GameObject(typeof(T).Name);
				DontDestroyOnLoad(obj);
				instance = obj.AddComponent<T>();
			}
			// AddComponent runs Awake, which may already have registered the new instance; this
			// check stops Initialize running twice.
			if (sInstance == null) {
				Register(instance);
			}
		}
		return sInstance;
	}

	protected void Awake()
	{
		if (sInstance == null) {
			Register((T)this);
		}
	}

	private static void Register(T instance)
	{
		sInstance = instance;
		instance.Initialize();
	}

	protected abstract void Initialize();
}
