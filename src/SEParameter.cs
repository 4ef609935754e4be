/*
 * Loads sound effect clips from Resources under RESOURCE_BASE_PATH, which subclasses may override;
 * the override also changes ROOT_PATH. GetClip joins the base path with a relative path and
 * returns null with a log on an empty path or a missing clip. _Cache loads by the exact path and
 * stores the clip in SoundManager.ClipDict.
 */
using UnityEngine;

public class SEParameter : ScriptableObject
{
    public virtual string ROOT_PATH
    {
        get
        {
            return "Assets/Brarovik/Resources/" + this.RESOURCE_BASE_PATH;
        }
    }

    public virtual string RESOURCE_BASE_PATH
    {
        get
        {
            return "SE";
        }
    }

    protected void _Cache(string path)
    {
        // The direct cast throws if the asset is not an AudioClip, whereas the as in GetClip
        // yields null.
        AudioClip clip = (AudioClip) Resources.Load(path);
        SoundManager.ClipDict.Add(path, clip);
    }

    public virtual AudioClip GetClip(string path)
    {
        if (string.IsNullOrEmpty(path))
        {
            Debug.LogWarning("AudioClip path is null");
            return null;
        }
        string str = AssetPathUtils.CombinePaths(new string[] { this.RESOURCE_BASE_PATH, path });
        AudioClip clip = Resources.Load(str) as AudioClip;
        if (clip == null)
        {
            Debug.LogError("Audioclip is not found. path : " + str);
            return null;
        }
        return clip;
    }
}
