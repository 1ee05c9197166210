/*
 * Plays an intro in which the car drives in from the right with spinning wheels, then zooms and
 * raises the view and loads the ChooseCup scene. Start builds two endlessly looping wheel
 * sequences whose ids are the wheel transforms, so the drive-in's completion callback can stop
 * just those by id. Both the zoom's callback and skipClick end in gotoNext.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using DG.Tweening;
using DG.Tweening.Core;

public class CarScene : MonoBehaviour {
    public Transform car;
    public Transform wheel0;
    public Transform wheel1;
    public Transform rootContainer;
    public GameObject btn_skip;
	// Use this for initialization
	void Start () {
        // The flag is set to 1 only after a full run of the intro, so the skip button appears from
        // the second visit on.
        if (PlayerPrefs.GetInt("btn_skip", 0) == 1)
        {
            btn_skip.SetActive(true);
        }

        AudioManager.Instance.PlaySoundEffect("Sound/Car horn");
        float dur = 1.5f;
        Sequence seq0 = DOTween.Sequence();
        seq0.Append(wheel0.DORotate(new Vector3(0, 0, 180), dur).SetEase(Ease.Linear)).
            Append(wheel0.DORotate(new Vector3(0, 0, 360), dur).SetEase(Ease.Linear))
            .SetLoops(-1).SetId(wheel0);

        Sequence seq1 = DOTween.Sequence();
        seq1.Append(wheel1.DORotate(new Vector3(0, 0, 180), dur).SetEase(Ease.Linear)).
            Append(wheel1.DORotate(new Vector3(0, 0, 360), dur).SetEase(Ease.Linear))
            .SetLoops(-1).SetId(wheel1);

        AudioManager.Instance.PlaySoundEffect("Sound/Car brake", 1, 3);
        AudioManager.Instance.PlaySoundEffect("Voice/Here I come 1", 1.5f);
        var originPos = this.car.position;
        // The car starts 13 units right of where it was placed and moves back linearly over 6 s,
        // so its placed position is where it stops.
        this.car.position = originPos + new Vector3(13, 0, 0);
        
        car.DOMove(originPos, 6f).SetEase(Ease.Linear).OnComplete(()=>{
            DOTween.Kill(wheel0);
            DOTween.Kill(wheel1);
            this.rootContainer.DOScale(1.8f, 1.5f).SetDelay(0.5f).OnComplete(()=>{
                PlayerPrefs.SetInt("btn_skip", 1);
                PlayerPrefs.Save();
                gotoNext();
            });
            this.rootContainer.DOMove(this.rootContainer.position + new Vector3(0,1,0),0.9f).SetDelay(0.5f);
        });
    }

    public void skipClick()
    {
        gotoNext();
    }

    void gotoNext()
    {
        // KillAll also kills the car's move, so a skip during the drive-in cancels that move's
        // completion callback and gotoNext does not run a second time.
        DOTween.KillAll();
        btn_skip.SetActive(false);
        SceneManager.LoadScene("ChooseCup");
        PluginManager.Instance.analyticsPlugin.SetUserProperty("level", "choosecup");
    }
	
	// Update is called once per frame
	void Update () {
		
	}
}
