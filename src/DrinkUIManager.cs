/*
 * Builds the drink scene's menu from a prefab, animates its next and save buttons in, and handles
 * their clicks. A save first asks the plugin layer for permission. The permission callback renders
 * the CupCamer camera into an off-screen texture, encodes it as JPG and passes the bytes to the
 * share plugin. The plugin's save success and failure events then show alert dialogs. Input is
 * switched off through the cached EventSystem between the request and the callback. Start
 * subscribes to the plugin events and OnDestroy removes them, so the two must stay paired.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;

public class DrinkUIManager : MonoBehaviour
{
    private GameObject PanelColoLayer;
    /// <summary>
    /// Cached in Start so saveClck can turn input off and back on around the permission request.
    /// </summary>
    private EventSystem _current;

    /// <summary>
    /// Found by name in Start; it is tinted white during the capture and then faded toward
    /// translucent black as a flash effect.
    /// </summary>
    private Image lockLaye;

    // Use this for initialization
    void Start()
    {
        // These handlers are removed in OnDestroy; without that, the long-lived PluginManager
        // instance would keep calling into this destroyed component.
        PluginManager.Instance.OnImageSaveFailed += OnImageSaveFailed;
        PluginManager.Instance.OnImageSaveSuccessed += OnImageSaveSuccessed;
        lockLaye = GameObject.Find("lockLaye").GetComponent<Image>();
        _current = EventSystem.current;
        GameObject upUI = Resources.Load("drink/drinkMenu") as GameObject;
        GameObject uiRoot = GameObject.Instantiate(upUI);
        uiRoot.transform.SetParent(GameObject.Find("Canvas").transform, false);

        // The result includes the root itself, and children are matched by exact object name, so
        // renaming a button in the prefab leaves it unwired.
        Transform[] trans = uiRoot.GetComponentsInChildren<Transform>();

        foreach (Transform tTrans in trans)
        {
            if (tTrans.name == "btn_next")
            {
                Button b_next = tTrans.GetComponent<Button>();
                b_next.onClick.AddListener(nextClick);
                Vector3 tPos = tTrans.position;
                // Shifts the button 1.1 world units right, then tweens it back to its saved
                // position over 0.7 s, so it slides in from the right.
                tTrans.position += new Vector3(1.1f, 0, 0);
                tTrans.DOMove(tPos, 0.7f).SetEase(Ease.InOutBack);
            }
            else if (tTrans.name == "btn_save")
            {
                Button b_save = tTrans.GetComponent<Button>();
                b_save.onClick.AddListener(saveClck);
                // Scale starts at zero and pops to full size after a 0.2 s delay, just after the
                // next button starts moving.
                tTrans.localScale = Vector3.zero;
                tTrans.DOScale(Vector3.one, 0.7f).SetEase(Ease.InOutBack).SetDelay(0.2f);
            }
            else if (tTrans.name == "PanelColoLayer")
            {
                PanelColoLayer = tTrans.gameObject;
            }
        }
    }

    void nextClick()
    {
        AudioManager.Instance.PlaySoundEffect("Sound/Click button", 1, 0);
        Resources.UnloadUnusedAssets();
        SceneManager.LoadScene("ChooseCup");
        PluginManager.Instance.analyticsPlugin.SetUserProperty("level", "choosecup");
    }
    void saveClck()
    {
        AudioManager.Instance.PlaySoundEffect("Sound/Camera", 1, 0);
        // Blocks UI input until the permission callback runs; the callback turns it back on for
        // both outcomes.
        _current.enabled = false;
        // Assigned with =, not +=, so each click replaces any earlier handler; the code argument
        // is not used.
        PluginManager.Instance.OnPermissionAction = (value, code) =>
        {
            _current.enabled = true;
            if (value)
            {
                Camera carmer = GameObject.Find("CupCamer").GetComponent<Camera>();
                //截取的范围
                Rect rect = new Rect(0, 0, Screen.width, Screen.height);
                lockLaye.color = Color.white;
                //在camera内创建一个临时图片
                RenderTexture screenTexture = new RenderTexture(Screen.width, Screen.height, 0);
                screenTexture.antiAliasing = 8;//设置质量,8为最高
                // Rendering into the temporary texture and making it active lets ReadPixels copy
                // the camera's image, over the whole Screen.width by Screen.height area from the
                // bottom-left corner.
                carmer.targetTexture = screenTexture;
                carmer.Render();
                RenderTexture.active = screenTexture;
                //初始化一个Texture2D对象,将Screen内容保存到Texture2D中
                Texture2D screenShotTexture = new Texture2D((int)rect.width, (int)rect.height, TextureFormat.ARGB32, false);
                screenShotTexture.ReadPixels(rect, 0, 0);//这个是开始读取的像素的坐标
                screenShotTexture.Apply();
                lockLaye.color = new Color(1, 1, 1, 0.4f);
                lockLaye.DOColor(new Color(0,0,0,0.4f), 0.4f);
                //注意还原你Camera的targetTexture，不然你的游戏画面会是一片空白
                carmer.targetTexture = null;
                RenderTexture.active = null;
                // The render texture is destroyed once its pixels are copied; the Texture2D is
                // kept until its JPG bytes exist.
                GameObject.Destroy(screenTexture);
                byte[] bytes = screenShotTexture.EncodeToJPG();
                GameObject.Destroy(screenShotTexture);
                PluginManager.Instance.sharePlugin.SaveImage("Slushy", bytes, bytes.Length);
            }
            else
            {
                // A denied permission reports failure only on Android; on other platforms the
                // callback just restores input.
                if (Application.platform == RuntimePlatform.Android)
                {
                    OnImageSaveFailed();
                }
            }
        };
        // The request is made after the handler is set, so the callback finds it in place.
        PluginManager.Instance.RequestPermission();
    }

    void OnImageSaveFailed()
    {
        PluginManager.Instance.internalSDk.popAlertDialog("Fail to save. This app does not have the access to your photos or videos.");
    }

    void OnImageSaveSuccessed()
    {
        PluginManager.Instance.internalSDk.popAlertDialog("Photo saved in album.");
    }

    // Update is called once per frame
    void Update()
    {
    }

    void OnDestroy()
    {
        PluginManager.Instance.OnImageSaveFailed -= OnImageSaveFailed;
        PluginManager.Instance.OnImageSaveSuccessed -= OnImageSaveSuccessed;
    }
}
