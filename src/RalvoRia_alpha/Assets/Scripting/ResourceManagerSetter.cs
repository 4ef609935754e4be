/*
 * Bridges ResourceManagerHandler to ResourceManager: Awake installs RequestLoad and SetPriority as
 * the handler's delegates, and each one refuses priorities above CREATIVE_TIME before forwarding.
 */
using UnityEngine;
using DynamicAtlas;
public class ResourceManagerSetter : MonoBehaviour {
    //ResourceManagerから呼ばれる
    public bool RequestLoad(string path, int version, ResourceLoader.PRIORITY priority, System.Action<ResourceHolder> oncomplete, System.Action<bool> onfailed)
    {
        // Wrapping the callbacks lets null ones be passed on as no-ops.
        System.Action<ResourceHolder> oncompleteEx = (holder) => { if (null != oncomplete) oncomplete(holder); };
        System.Action<bool> onfailedEx = (b) => { if (null != onfailed) onfailed(b); };

        // Enum values compare by their underlying numbers, so any priority with a larger value
        // than CREATIVE_TIME is refused with false.
        if (ResourceLoader.PRIORITY.CREATIVE_TIME < priority)
        {
            return false;
        }
        bool ret = Singleton<ResourceManager>.GetInstance().RequestLoad(path, oncompleteEx, onfailedEx, version, priority);
        return ret;
    }
    //ResourceManagerから呼ばれる
    public bool SetPriority(string key, ResourceLoader.PRIORITY priority)
    {
        if (ResourceLoader.PRIORITY.CREATIVE_TIME < priority)
        {
            Debug.LogError("Invalid priority. " + key);

            return false;
        }
        bool ret = Singleton<ResourceManager>.GetInstance().SetPriority(key, priority);
        return ret;
    }
    void Awake () {
        ResourceManagerHandler.GetInstance().m_RequestLoad = RequestLoad;
        ResourceManagerHandler.GetInstance().m_SetPriority = SetPriority;
    }
}
