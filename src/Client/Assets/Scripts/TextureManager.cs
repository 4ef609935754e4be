using UnityEngine;
using System.Collections.Generic;

// 同一テクスチャを使用するUIを1つにまとめるためのテクスチャ管理クラス

public class TextureManager : MonoBehaviour
{
    [SerializeField]
    private MappingInfo_[] mappingInfo;

    private static Dictionary<Material, MappingInfo> material2info =
        new Dictionary<Material, MappingInfo>();

    public static void Retains(Material[] materials)
    {
        foreach (var material in materials)
        {
            Retain(material);
        }
    }

    public static void Retain(Material material)
    {
        MappingInfo info;

        if (!material2info.TryGetValue(material, out info))
        {
            return;
        }

        if (info.refcnt <= 0)
        {
            var tex = Resources.Load<Texture2D>(info.texturePath);

            if (tex != null)
            {
                info.material.mainTexture = tex;
                info.refcnt = 1;
            }
            else
            {
                Debug.Log("テクスチャがありません " + info.texturePath);
            }
        }
        else
        {
            info.refcnt++;
        }
    }

    public static void Releases(Material[] materials)
    {
        foreach (var material in materials)
        {
            Release(material);
        }
    }

    public static void Release(Material material)
    {
        MappingInfo info;

        if (!material2info.TryGetValue(material, out info))
        {
            return;
        }

        if (--info.refcnt > 0)
        {
            return;
        }

        if (info.refcnt < 0)
        {
            Debug.LogError("テクスチャ " + info.texturePath + " のReleaseがRetainより多いです");
            return;
        }

        var tex = info.material.mainTexture;
        info.material.mainTexture = null;

        Resources.UnloadAsset(tex);
    }

    void Awake()
    {
        foreach (var mapping in mappingInfo)
        {
            var info = new MappingInfo();

            info.material = mapping.material;
            info.texturePath = mapping.texturePath;
            info.refcnt = 0;

            if (!material2info.ContainsKey(info.material))
            {
                material2info.Add(info.material, info);
            }
        }

        Destroy(gameObject);
    }

    [System.Serializable]
    public class MappingInfo_ {
        public Material material;
        public string texturePath;
    }

    public class MappingInfo {
        public Material material;
        public string texturePath;
        public int refcnt;
    }
}
