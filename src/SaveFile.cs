/*
 * Captures a screen rectangle around a world point by rendering a camera into a full-screen
 * RenderTexture, saves it as a PNG and returns the texture. It also loads such a file back
 * asynchronously through a coroutine and passes the texture to a callback. The component keeps one
 * instance across scenes; a duplicate destroys its own GameObject in Awake, and Instance creates a
 * new one when none exists.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.IO;
using System;

public class SaveFile : MonoBehaviour {
    private static SaveFile m_instance;

    void Awake()
    {
        if (m_instance != null)
        {
            Destroy(this.gameObject);
        }
        else
        {
            m_instance = this;
            DontDestroyOnLoad(this.gameObject);
        }
    }

    public static SaveFile Instance
    {
        get
        {
            if(m_instance == null)
            {
                GameObject go = new GameObject("[SaveFile]");
                // AddComponent runs Awake at once, which registers the new component as the
                // instance.
                return go.AddComponent<SaveFile>();
            }
            return m_instance;
        }
    }

    // ======================================================   
    //   
    // 在某个位置保存一个矩形形状的图片   
    //   
    // 参数： centerPos ： 要保存的图片中心点的世界坐标.   
    // 参数:  imageSize : 要保存的图片在屏幕上的像素大小   
    // 参数:  camera : 截屏要用的camera   
    // 参数:  imageName : 图片存储的名称   
    //   
    // ======================================================   
    public static Texture2D saveImage(Vector3 centerPosInWord, Vector2 imageSize, Camera camera, string imageName)
    {
        // imageSize is given for a 640x960 reference screen and scaled by the smaller of the two
        // axis ratios. Example: on 1080x1920, 1920/960 = 2 and 1080/640 = 1.6875, so the scale is
        // 1.6875 and a 200x200 size becomes 337.5x337.5 pixels.
        float scale = Screen.height / 960f;
        if(Screen.height / 960f > Screen.width / 640f)
        {
            scale = Screen.width / 640f ;
        }
        Vector2 centerPosInScreen = Camera.main.WorldToScreenPoint(centerPosInWord);
        Vector2 convertSize = new Vector2(imageSize.x * scale, imageSize.y * scale);
        // The rectangle is centered on the screen position of the world point.
        Rect screenShootRect = new Rect(centerPosInScreen.x - convertSize.x * 0.5f,
             centerPosInScreen.y - convertSize.y * 0.5f,
             convertSize.x,
             convertSize.y);
        RenderTexture renderTexture = new RenderTexture(Screen.width, Screen.height, 0);
        renderTexture.antiAliasing = 8;
        // The camera is rendered once into the texture, and that texture is made active so
        // ReadPixels copies from it and not from the screen.
        camera.targetTexture = renderTexture;
        camera.Render();

        RenderTexture.active = renderTexture;
        Texture2D screenShot = new Texture2D((int)screenShootRect.width, (int)screenShootRect.height, TextureFormat.ARGB32, false);

        screenShot.ReadPixels(screenShootRect, 0, 0);
        screenShot.Apply();

        // The camera target and the active RenderTexture are reset before the temporary texture is
        // destroyed.
        camera.targetTexture = null;
        RenderTexture.active = null;
        GameObject.Destroy(renderTexture);

        byte[] bytes = screenShot.EncodeToPNG();
        string filename;
        if(Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.WindowsEditor)
        {
            // In the editor, removing the last 6 characters (the folder name "Assets") from
            // dataPath gives the project folder, so files are written next to Assets.
            filename = Application.dataPath.Substring(0, Application.dataPath.Length - 6) + "/" + imageName;
        }
        else
        {
            filename = Application.persistentDataPath + "/" + imageName;
        }
        
        System.IO.File.WriteAllBytes(filename, bytes);
        Debug.Log(string.Format("截屏了一张照片: {0}", filename));
        return screenShot;
    }
    

    /// <summary>
    /// Gets the sprite.
    /// </summary>
    /// <returns>The sprite.</returns>
    /// <param name="imageName">Image name.</param>
    /// <param name="callBack">Call back.</param>
    public void getSprite(string imageName,Action<Texture> callBack){
         StartCoroutine(LoadAssets (imageName, callBack));
    }

    /// <summary>
    /// Loads the assets.
    /// </summary>
    /// <returns>The assets.</returns>
    /// <param name="imageName">Image name.</param>
    /// <param name="callBack">Call back.</param>
    private IEnumerator LoadAssets(string imageName,Action<Texture> callBack){
        string filename;
        if(Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.WindowsEditor)
        {
            filename = "file://" + Application.dataPath.Substring(0, Application.dataPath.Length - 6) + "/" + imageName;
        }
        else
        {
            filename = "file://" + Application.persistentDataPath + "/" + imageName;
        } 
            
        WWW www = new WWW(filename);
        yield return www;
        // The callback receives null when loading fails, so callers must handle a null texture.
        if(string.IsNullOrEmpty(www.error)){
            if(callBack != null){
                callBack(www.textureNonReadable);
            }
        }else{
            if(callBack != null){
                callBack(null);
            }
        }
        www.Dispose();
    }

}
