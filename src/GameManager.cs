/*
 * Holds shared game state in a lazily created plain singleton that is not a component. It stores
 * made flavors in PlayerPrefs in two steps: setWillUnlockFlavor records currentFlavor as pending,
 * and saveFlavorMade later marks that pending name as made and clears it. It keeps one cup
 * GameObject alive and hidden across scene loads. It also provides two looping DOTween hint
 * animations for a finger image.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using DG.Tweening;

public class GameManager {

    private static GameManager m_Instance;

    public string[] flavorNames = new string[]{ "banana", "carambola", "cherries" , "grapes" , "kiwi" , "lemon" ,
        "mango", "mint" , "orange" , "raspberry", "strawberry", "watermelon" };

    public string cupPath = "decorative pattern/0";
    public int modle_index = 0;
    public string currentFlavor = "mint";

    private GameObject saveCupFlavorRoot;

    public const string EVENT_UNLOCK_CONTENT = "event_unlock_content";
    public const string EVENT_UNLOCK_LEVEL = "event_unlock_level";
    public const string EVENT_POPUP = "event_popup";

    public static GameManager Instance { get { if (m_Instance == null) { m_Instance = new GameManager(); } return m_Instance; } }


    /// <summary>
    /// A missing key reads as 0, so only a flavor saved with the value 1 counts as made.
    /// </summary>
    public bool isFlavorMade(string name) {
        bool made = false;
        int made_int = PlayerPrefs.GetInt(name);
        if(made_int == 1) {
            made = true;
        }
        return made;
    }

    public void saveFlavorMade() {
        string unlockStr =  getWillUnlockFlavor();
        // An empty pending name is skipped, but the pending key is still cleared.
        if(unlockStr != string.Empty) {
            PlayerPrefs.SetInt(unlockStr, 1);
        }
        PlayerPrefs.SetString("willUnlockFlavor", string.Empty);
        PlayerPrefs.Save();
    }


    public string getWillUnlockFlavor() {
        return PlayerPrefs.GetString("willUnlockFlavor", string.Empty);
    }

    public void setWillUnlockFlavor() {
        PlayerPrefs.SetString("willUnlockFlavor", currentFlavor);
        PlayerPrefs.Save();
    }


    public void resetSlushy() {
        if(saveCupFlavorRoot) {
            GameObject.Destroy(saveCupFlavorRoot);
            saveCupFlavorRoot = null;
        }
    }

    /// <summary>
    /// Only one cup root is kept: an older, different root is destroyed, and the new one survives
    /// scene loads but stays inactive until a caller shows it.
    /// </summary>
    public void saveCupFlavor(GameObject rootView) {
        if(saveCupFlavorRoot != null && saveCupFlavorRoot != rootView) {
            GameObject.Destroy(saveCupFlavorRoot);
        }
        GameObject.DontDestroyOnLoad(rootView);
        saveCupFlavorRoot = rootView;
        saveCupFlavorRoot.SetActive(false);
    }

    public GameObject getCupFlavorRoot() {
        return saveCupFlavorRoot;
    }

    /// <summary>
    /// Each loop shows the image, jumps once from start to end with a jump height of 2 over time
    /// seconds, hides it and resets it to the start, then waits 2 seconds. The sequence id is the
    /// finger, so DOTween.Kill(finger) stops it, as is done at the start of each call.
    /// </summary>
    public static void doJumpFinger(Transform finger, Vector3 startPost , Vector3 endPost, float time = 1.4f) {
        Vector3 nextStartPos = new Vector3(startPost.x, startPost.y, finger.position.z);
        Vector3 nextEndPos = new Vector3(endPost.x, endPost.y, finger.position.z);
        DOTween.Kill(finger);
        finger.position = nextStartPos;
        finger.gameObject.SetActive(true);
        Sequence tSq = DOTween.Sequence();
        tSq.AppendCallback(delegate
            {
                finger.GetComponent<Image>().enabled = true;
            })
        .Append(finger.DOJump(nextEndPos, 2, 1, time).SetEase(Ease.Linear))
        .AppendCallback(delegate
            {
                finger.GetComponent<Image>().enabled = false;
                finger.position = nextStartPos;
            })
        .AppendInterval(2)
        .SetId(finger)
        .SetLoops(-1);
    }

    public static void doUpdownFinger(Transform finger, Vector3 pos)
    {
        DOTween.Kill(finger);
        finger.GetComponent<Image>().enabled = true;
        Vector3 nextStartPos = new Vector3(pos.x, pos.y, finger.position.z);
        finger.position = nextStartPos;
        finger.gameObject.SetActive(true);
        Sequence tSq = DOTween.Sequence();
        // finger.position is read when the sequence is built, so each one-second loop goes 0.2
        // units up from pos and returns to pos.
        tSq.Append(finger.DOMove(finger.position + new Vector3(0, 0.2f, 0), 0.5f).SetEase(Ease.Linear))
        .Append(finger.DOMove(finger.position, 0.5f).SetEase(Ease.Linear))
        .SetLoops(-1)
        .SetId(finger);
    }
}
