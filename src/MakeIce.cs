/*
 * Runs the first steps of making ice. It slides the mould list in with input off. When a mould is
 * chosen, it loads that mould's prefab into modleTemps, brings in the water bowl and removes the
 * list. PourWater's end callback triggers the step animator to show the refrigerator, and
 * showRefigeratorEnd gives the Frouzen component this class's frozenEnd. frozenEnd plays stars and
 * loads the CutFruit scene after 2.5 s. The chosen index is stored on GameManager, where Frouzen
 * reads it to pick ice sprites.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MakeIce : MonoBehaviour
{
    public GameObject waterBowl;
    public GameObject refrigerator;
    public Animator stepChange;
    /// <summary>
    /// Voice clip names, prefixed with Voice/ when played.
    /// </summary>
    private string[] chooseSounds = { "Great choice", "Wow you are very talented", "Good", "Sweet", "Nice", "Fabulous", "Good" };
    private EventSystem _currenEventSytem;
    private ScrollRect rect;

    public Transform finger ;

    // Use this for initialization
    void Start()
    {
        AudioManager.Instance.PlaySoundEffect("Voice/Lets start to make a new flavor", 1, 0);
        AudioManager.Instance.PlaySoundEffect("Sound/Slide the sight",1,0 );
        rect = GameObject.Find("modleView").GetComponent<ScrollRect>();
        _currenEventSytem = EventSystem.current;
        // Input stays off until the slide-in in show finishes, so no mould can be picked
        // mid-animation.
        _currenEventSytem.enabled = false;
        rect.gameObject.SetActive(false);
        show();
    }

    private void show()
    {
        rect.gameObject.SetActive(true);
        // The content starts 2000 units left of its place and slides to x 0 over 1.5 s at constant
        // speed.
        rect.content.anchoredPosition = rect.content.anchoredPosition + new Vector2(-2000, 0);
        rect.content.DOAnchorPosX(0, 1.5f).SetEase(Ease.Linear).OnComplete(()=> {
            _currenEventSytem.enabled = true;
        });
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void chooseModle(int index)
    {
        int tIndex = Random.Range(0, chooseSounds.Length - 1);
        AudioManager.Instance.PlaySoundEffect("Voice/" + chooseSounds[tIndex], 1, 0);
        AudioManager.Instance.PlaySoundEffect("Sound/Slushy cup", 1, 0);
        AudioManager.Instance.PlaySoundEffect("Sound/Tools slide in and out",1,0 );
        GameManager.Instance.modle_index = index;
        // The item and prefab names use different bases: index 0 finds itme_1 but loads the prefab
        // modle0.
        string tItem = "itme_" + (index + 1);
        GameObject tTemp = GameObject.Find(tItem);
        // World position of the chosen item's pivot; the container jumps from there back to its
        // own place.
        Vector3 tPos = tTemp.transform.TransformPoint(Vector2.zero);
        GameObject modleCotainer = GameObject.Find("modleTemps");
        Vector3 tTempPos = modleCotainer.transform.position;
        modleCotainer.transform.position = tPos;
        modleCotainer.transform.DOJump(tTempPos, 0.6f, 1, 0.5f);
        GameObject tempPre = Resources.Load("modle" + index) as GameObject;
        GameObject modle = GameObject.Instantiate(tempPre);
        modle.name = "modle";
        modle.GetComponent<Transform>().SetParent(modleCotainer.GetComponent<Transform>(), true);
        modle.transform.localPosition = Vector3.zero;
        modle.transform.localScale = Vector3.one;
        Vector3 waterBowlPos = waterBowl.transform.position;
        Vector3 sPos = waterBowlPos;
        // Puts the bowl at the right screen edge, keeping its y and z, before it tweens back in.
        sPos.x = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width, 0, 0)).x;
        waterBowl.transform.position = sPos;
        DragSprite drag = waterBowl.GetComponent<DragSprite>();
        // Dragging stays off until the bowl has arrived and the finger hint has started.
        drag.enabled = false;
        waterBowl.transform.DOMove(waterBowlPos, 0.5f).SetEase(Ease.InOutBack).OnComplete(()=> {
            GameManager.doJumpFinger(finger, waterBowl.transform.position, modleCotainer.transform.position, 1.4f);
            drag.enabled = true;
        });
        waterBowl.SetActive(true);
        PourWater pour = waterBowl.GetComponent<PourWater>();
        pour.pourWaterEnd = addWaterEnd;
        // Removing the list means a mould can be chosen only once in this scene.
        Destroy(GameObject.Find("modleView"));
    }
    protected void addWaterEnd()
    {
        // The animator is on only for this transition; showRefigeratorEnd turns it off again.
        stepChange.enabled = true;
        AudioManager.Instance.PlaySoundEffect("Sound/Tools slide in and out",1,0);
        stepChange.SetTrigger("showRefigerator");
    }

    public void showRefigeratorEnd()
    {
        stepChange.enabled = false;
        refrigerator.SetActive(true);
        // Assigned with =, which replaces any earlier handler.
        refrigerator.GetComponent<Frouzen>().frozenEnd = frozenEnd;
    }


    public void frozenEnd()
    {
        GameObject.Find("startParticle").GetComponent<Particle2DUGUI>().Play();
        AudioManager.Instance.PlaySoundEffect("Sound/all star",1 , 0);
        Sequence sequence = DOTween.Sequence();
        sequence.AppendInterval(2.5f).AppendCallback(() =>
        {
            SceneManager.LoadScene("CutFruit");
        });
    }

    private void initChooseView()
    {
    }
}
