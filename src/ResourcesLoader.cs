using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Loads assets from Resources, and images from StreamingAssets through WWW in a coroutine. It
/// lives on a DontDestroyOnLoad object, so a load survives a scene change.
/// </summary>
public class ResourcesLoader : MonoBehaviour
{
    private static ResourcesLoader m_instance;

    public static ResourcesLoader Instance
    {
        get
        {
            if (m_instance == null)
            {
                GameObject go = new GameObject("ResourcesLoader");
                DontDestroyOnLoad(go);
                m_instance = go.AddComponent<ResourcesLoader>();
            }
            return m_instance;
        }
    }

    public static UnityEngine.Object loadResources(string path)
    {
        return Resources.Load(path);
    }

    /// <summary>
    /// The callback gets a Sprite when T is Sprite, else the texture, or null when the file
    /// can't be read.
    /// </summary>
    public void loadStreamingAssets<T>(string path, Action<UnityEngine.Object> callBack) where T : UnityEngine.Object
    {
        StartCoroutine(LoadStreamingAsset(path, typeof(T) == typeof(Sprite), callBack));
    }

    IEnumerator LoadStreamingAsset(string path, bool asSprite, Action<UnityEngine.Object> callBack)
    {
        string url = Application.streamingAssetsPath + "/" + path;
        // Android's path is already a jar: URL; elsewhere WWW needs the file scheme.
        if (!url.Contains("://"))
            url = "file://" + url;
        WWW www = new WWW(url);
        yield return www;
        UnityEngine.Object result = null;
        if (string.IsNullOrEmpty(www.error))
        {
            Texture2D tex = www.textureNonReadable;
            if (tex != null && asSprite)
                result = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
            else
                result = tex;
        }
        www.Dispose();
        if (callBack != null)
            callBack(result);
    }
}
