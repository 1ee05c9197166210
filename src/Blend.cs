/*
 * Drives a blender mini-game. On scene start the blender slides in and all mixing animations are
 * built but left paused. Once the dragged cup is dropped in, a cup, lid and blender entrance plays
 * before input is enabled. All mixing tweens share the id blenderActionId, so the pointer handlers
 * resume them while the button is held or turned and pause them on release; whether the button is
 * turned or pressed depends on the object's name. When the downward flavor tween finishes, mixEnd
 * kills the tweens, moves the cup out of the blender and loads the flavor selection scene.
 */
using UnityEngine;
using System;
using DG.Tweening;
using UnityEngine.UI;

using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;

using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
public class Blend : MonoBehaviour,IPointerDownHandler,IPointerUpHandler, IDragHandler
{
	protected enum BlenderType
	{
	  BlenderRotate,
	  BlenderTouch
	};
	/// <summary>
	/// Chosen once in Start from this object's name; it decides which pointer handler runs.
	/// </summary>
	private BlenderType m_blenderType;
	private RectTransform flavorInner;
	private RectTransform m_btnRectTransform;
	private Transform m_cup;
	private Transform m_lid;
	private EventSystem m_eventSystem;
	/// <summary>
	/// Used only as a shared tween id, so every tween created with it is paused, played and killed
	/// together through DOTween's id-based calls.
	/// </summary>
	private UnityEngine.Object blenderActionId = new UnityEngine.Object();

  private Transform finger;
  private Transform rotateFinger;
	private void Start () {

   rotateFinger = GameObject.Find("mixRotate").transform;
   finger = GameObject.Find("finger").transform;
   if (this.name == "btn_on1")
   {
    	m_blenderType = BlenderType.BlenderRotate;
   }
   else
   {
    	m_blenderType = BlenderType.BlenderTouch;
   }
	 
    m_btnRectTransform = GetComponent<RectTransform>();
    m_eventSystem = EventSystem.current;
    // Input stays off until cupDragEnd finishes its entrance animation, and mixEnd turns it off
    // again.
    m_eventSystem.enabled = false;

    //先把相关物体获取
   	m_cup = GameObject.Find("blenderCup").transform;
    m_lid = GameObject.Find("lid").transform;
    flavorInner = GameObject.Find("flavorInner").GetComponent<RectTransform>();
    // The tweens are built here and paused right after, so they advance only while OnDrag or
    // OnPointerDown resumes them.
    blendAction();
    //暂停动画 
    DOTween.Pause(blenderActionId);

    //隐藏游戏物体
    m_cup.gameObject.SetActive(false);
    m_lid.gameObject.SetActive(false);
    
    //今天 搅拌机出场时lid和cup 
    showBlender();
	}

  //设置这个flavorInner的sprite
  void blendAction()
  {
    // Builds the mixing timeline, counted in blending time rather than wall time: the flavor layer
    // fades to 0.6 in 1s, moves down from 1s to 14s and then calls mixEnd; the fruit layers fade
    // in over the first second and out from 12s to 13s; the voice line plays at 10s.
    var flavorImage = flavorInner.GetComponent<Image>();
   
    //获取flavorInner对应的flavor图集   ，试一下
    var str = "mixThings/Slushy_animation/" + GameManager.Instance.currentFlavor + 0; 
    // The sprite path is the flavor name with 0 appended; the same name with 3 appended selects
    // the fruit sprite below.
    flavorImage.sprite = Resources.Load<Sprite>(str);

    //颜色色素为程序渐变显示
    flavorImage.color = new Color(flavorImage.color.r,flavorImage.color.g ,flavorImage.color.b, 0);
    // Alpha is forced to 0 first so both fades start from invisible; the second fade waits 12s.
    flavorImage.DOFade(0.6f, 1.0f).SetId(blenderActionId);
    flavorImage.DOFade(1f, 1.0f).SetId(blenderActionId).SetDelay(12f);
   
    //从1s开始下移，13s后搅拌结束
    flavorInner.DOAnchorPosY(-55f, 13f).SetId(blenderActionId).SetDelay(1f).OnComplete(mixEnd);

      //果肉显示, 外部块
    var fruitInner0 = GameObject.Find("fruitInner0").GetComponent<RectTransform>();

    //中间的一条线
    var fruitInner1 = GameObject.Find("fruitInner1").GetComponent<RectTransform>();
    
    //设置图片
    var fruitInnerSprite = Resources.Load<Sprite>("mixThings/Slushy_animation/" + GameManager.Instance.currentFlavor + 3);
    var fruitInner0Image = fruitInner0.GetComponent<Image>();
    fruitInner0Image.sprite = fruitInnerSprite;
    fruitInner0Image.color = new Color(fruitInner0Image.color.r, fruitInner0Image.color.g, fruitInner0Image.color.b, 0);
    fruitInner0Image.DOFade(1f, 1.0f).SetId(blenderActionId);
    fruitInner0Image.DOFade(0f, 1.0f).SetId(blenderActionId).SetDelay(12f);


    var fruitInner1Image = fruitInner1.GetComponent<Image>();
    fruitInner1Image.sprite = fruitInnerSprite;
    fruitInner1Image.color = new Color(fruitInner1Image.color.r, fruitInner1Image.color.g, fruitInner1Image.color.b, 0);
    fruitInner1Image.DOFade(1f, 1.0f).SetId(blenderActionId);
    fruitInner1Image.DOFade(0f, 1.0f).SetId(blenderActionId).SetDelay(12f);

    // The outer fruit strip slides 516 units in 2s and snaps back, looping until mixEnd kills the
    // id.
    var currentX = fruitInner0.anchoredPosition.x;
    var fruitInner0Action = DOTween.Sequence();
    fruitInner0Action.SetId(blenderActionId);
    fruitInner0Action.Append(fruitInner0.DOAnchorPosX(currentX + 516, 2f).SetEase(Ease.Linear));
    fruitInner0Action.Append(fruitInner0.DOAnchorPosX(currentX,0).SetEase(Ease.Linear));
    fruitInner0Action.SetLoops(-1);
    //果肉块
    currentX = fruitInner1.anchoredPosition.x;
    var fruitInner1Action = DOTween.Sequence();
    fruitInner1Action.SetId(blenderActionId);
    // The middle line first moves +258 in 1s, then jumps to start−258. When this one-off sequence
    // ends it is replaced by a looping one that covers the full 516 units in 2s, keeping the same
    // 258 units per second.
    fruitInner1Action.Append(fruitInner1.DOAnchorPosX(currentX + 258, 1f).SetEase(Ease.Linear));
    fruitInner1Action.Append(fruitInner1.DOAnchorPosX(currentX-258, 0))
                     .OnComplete(() => {
                       // The replacement gets the same id, so pausing and mixEnd's kill still
                       // reach it.
                       fruitInner1Action = DOTween.Sequence();
                       fruitInner1Action.SetId(blenderActionId);
                       fruitInner1Action.Append(fruitInner1.DOAnchorPosX(currentX + 258, 2f).SetEase(Ease.Linear));
                       fruitInner1Action.Append(fruitInner1.DOAnchorPosX(currentX - 258, 0).SetEase(Ease.Linear));
                       fruitInner1Action.SetLoops(-1);
                     });

    //播音效 
    //10s后播放

    var voiceAction = DOTween.Sequence();
    // Because this sequence has the shared id, its 10s wait only counts while blending is active.
    voiceAction.SetId(blenderActionId);
    voiceAction.AppendInterval(10).AppendCallback(delegate ()
    {
      AudioManager.Instance.PlaySoundEffect("Voice/Your slushy will be ready soon");
    });
  }


  //旋转的中转
	public void OnDrag (PointerEventData eventData) {
     // Only the rotate variant reacts to dragging.
     if (m_blenderType != BlenderType.BlenderRotate)
     {
     	return;
     }
    //kill rotateFinger本身
    rotateFinger.DOKill();
    //关闭image
    rotateFinger.GetComponent<Image>().enabled = false;


     // 旋转的声音  ，在OnDrag中播放
     AudioManager.Instance.PlayMusic("Sound/Handeled ice crusher");
    
    Vector2 localPoint;
    // The pointer is converted to the button's local space, so the origin is the button's pivot.
    RectTransformUtility.ScreenPointToLocalPointInRectangle(m_btnRectTransform, eventData.position, Camera.main, out localPoint);
    // Vector2.Angle gives 0–180 degrees from the diagonal (1,1). The cross product's z equals x−y,
    // so a point below the diagonal becomes negative: local point (1,0) gives 45°, and x−y = 1, so
    // the button turns by −45°.
    float angle = Vector2.Angle(Vector2.one, localPoint);

    // vContact为二维向量，通过Cross叉乘获得左右，如果向量符号是正的，则为逆时针，负的则为顺时针
    // y轴是自己后加的z轴默认值0
    Vector3 verticalView = new Vector3(localPoint.x, localPoint.y, 0);
    if (Vector3.Cross(verticalView, new Vector3(1, 1, 0)).z > 0)
    {
      angle = -angle;
    }

     // Rotate adds to the current rotation on every drag event.
     m_btnRectTransform.Rotate(new Vector3(0, 0, angle));
     // Resumes all tweens with the shared id; OnPointerUp pauses them again.
     DOTween.Play(blenderActionId);
     
	}


  //触摸的中转
  public void OnPointerDown(PointerEventData eventData) {
    // Only the press variant reacts here, while OnPointerUp handles release for both variants.
    if (m_blenderType != BlenderType.BlenderTouch)
     {
     	return;
     }
    finger.DOKill();
     finger.GetComponent<Image>().enabled = false;
    DOTween.Play(blenderActionId);
   
    // 播放音效
    AudioManager.Instance.PlayMusic("Sound/Food blender running");
    //播放按键声音
    AudioManager.Instance.PlaySoundEffect("Sound/Press button");
  }


  /// <summary>
  /// Runs for both variants, so mixing pauses whenever the pointer is lifted. Stopping both sounds
  /// covers whichever one was started.
  /// </summary>
  public void OnPointerUp(PointerEventData eventData) {
    // 触摸停止的时候，设置动画停止
    DOTween.Pause(blenderActionId);

    //声音停止
    AudioManager.Instance.StopMusicByPath("Sound/Handeled ice crusher");
    AudioManager.Instance.StopMusicByPath("Sound/Food blender running");
  }

	private void Update () {
	
	}

  //搅拌结束
  protected void mixEnd()
  {
    AudioManager.Instance.PlaySoundEffect("Sound/Ding");
    AudioManager.Instance.StopMusicByPath("Sound/Handeled ice crusher");
    AudioManager.Instance.StopMusicByPath("Sound/Food blender running");
    AudioManager.Instance.PlaySoundEffect("Voice/Well done");
    // The kill removes the looping fruit tweens and any remaining fades, so nothing keeps running
    // past the scene change.
    DOTween.Kill(blenderActionId);
    m_eventSystem.enabled = false;
    // The cup is moved under Canvas before the blender object is destroyed below.
    m_cup.SetParent(GameObject.Find("Canvas").transform);

    //搅拌机移出屏幕
    var blener = GameObject.Find("blener").transform;
    blener.DOMoveX(-4f, 0.7f).SetEase(Ease.InExpo).OnComplete(() =>
    {
      Destroy(blener.gameObject);
    });

    //杯子下移并放大
    m_cup.DOMove(m_cup.position + new Vector3(0, -0.4f, 0), 0.7f);
    // After the 0.7s move and the 1.2× scale, the next flavor is unlocked, effects play and the
    // scene changes 2.5s later.
    m_cup.DOScale(m_cup.localScale * 1.2f, 0.7f).OnComplete(() =>
    {
      GameManager.Instance.setWillUnlockFlavor();
      GameObject.Find("startParticle").GetComponent<Particle2DUGUI>().Play();
      AudioManager.Instance.PlaySoundEffect("Sound/all star");
      var waitAction = DOTween.Sequence();
      waitAction.AppendInterval(2.5f).AppendCallback(() =>
      {
        SceneManager.LoadScene("ChooseFlavor");
        PluginManager.Instance.analyticsPlugin.SetUserProperty("level", "chooseflavor");
      });
    });
  }

  //开始动画
  void showBlender()
  {
    //搅拌机从右进入到中间

    var blener = GameObject.Find("blener").transform;
    //保存当前位置
    var currentPosition =blener.position;
    // The blender starts 2 world units to the right and springs back to its saved position with
    // OutBack.
    blener.position =currentPosition+new Vector3(2,0,0);

    blener.DOMove(currentPosition, 0.4f).SetEase(Ease.OutBack).OnComplete(() =>
    {
      //搅拌机到达位置后提示杯子进入
      GameManager.doJumpFinger(finger, GameObject.Find("blender_cup").transform.position, blener.position, 1.4f);
    });
  }

  /// <summary>
  /// Receives the cup the player dropped and copies its sprites into UI images under mask. The
  /// dropped cup is destroyed at the end of this call, while m_cup animates from the dropped cup's
  /// place and scale to its own.
  /// </summary>
  public void cupDragEnd(DragSprite cupDrag)
  {
    //如果動畫沒有，直接刪除
    finger.DOKill();
    //关闭image
    finger.GetComponent<Image>().enabled = false;
    //停止继承finger的跳动
    cupDrag.enabled = false;
    //cupDrag为未来的杯子
    m_cup.gameObject.SetActive(true);
    //cupDrag的孩子节点也是由子节点组成的
    var srcCup = cupDrag.transform;
    // Sorted ascending by sortingOrder so the copies are created lowest first; in UGUI later
    // siblings draw on top, which keeps the original layering. For orders 3,1,2 the loop yields
    // 1,2,3.
    var children = srcCup.GetComponentsInChildren<SpriteRenderer>();
    
    //按照顺序排序
    for (int i = 0; i< children.Length; i++)
    {
      for(int j = i+1; j < children.Length; j++)
      {
        //按照层级关系
        if(children[i].sortingOrder > children[j].sortingOrder)
        {
          SpriteRenderer temp = children[i];

          children[i] = children[j];
          children[j] = temp;
        }
      }
    }

    //res为资源根方下的路径
    var go = Resources.Load("mixThings/temp") as GameObject;
    //记录杯子进入杯子的中心位置
    var jumpPos = m_cup.position;
    //记录目标大小 
    var scale = m_cup.localScale;

    //杯子先放到拖动杯子的位置
    m_cup.position = srcCup.position;
    // The target place and scale were saved just above, so m_cup starts where the dropped cup was.
    m_cup.localScale = srcCup.localScale;

    var mask = GameObject.Find("mask").transform;
  

        //移动temp 改为image
        //移到杯子里面去，不仅问题 坐标问题，而且中模块问题
    for (int i = 0; i < children.Length; i++)
    {
      // Only parts named ice or fruit are copied; every other renderer goes away with the dropped
      // cup.
      if (children[i].name == "ice" || children[i].name == "fruit")
        {
          //解决世界坐标与UGUI坐标问题，将go放入mask下
           var currentTemp = UnityEngine.Object.Instantiate(go);
          currentTemp.name = children[i].name;
          currentTemp.GetComponent<Image>().sprite = children[i].sprite;
          currentTemp.transform.SetParent(mask);
          //地址改变
          currentTemp.transform.position = children[i].transform.position;
          currentTemp.transform.localRotation = children[i].transform.localRotation;
          currentTemp.transform.localScale = children[i].transform.localScale/1.2f;
        }
     }
    m_cup.DOScale(scale, 0.7f);
    // Entrance chain: the cup jumps in over 0.7s, then the lid drops from 4 units above, then
    // after 0.3s the blender grows to 1.2 and jumps to x = 0. Input is enabled only after that.
    m_cup.DOJump(jumpPos, 1.5f, 1, 0.7f).OnComplete(()=>{

    //激活lid
     m_lid.gameObject.SetActive(true);
     //将lid放置default位置
     var defaultLidPos = m_lid.position;
     m_lid.position = defaultLidPos + new Vector3(0, 4f, 0);
     AudioManager.Instance.PlaySoundEffect("Sound/Open lid");
      
      
     m_lid.DOMove(defaultLidPos, 0.7f).SetEase(Ease.OutExpo).OnComplete(()=>{
              var  blener = GameObject.Find("blener").transform;
                  //随着lid运动，缩小blend慢慢放大
              blener.DOScale(new Vector3(1.2f, 1.2f, 1.2f), 0.7f).SetDelay(0.3f);
               //在动画结合
               //jump是默认，跳动完成后执行
               blener.DOJump(new Vector3(0f, blener.position.y - 0.4f, blener.position.z), 2f, 1, 0.7f).SetDelay(0.3f).OnComplete(()=>
                 {
                  
                  //触摸响应
                  m_eventSystem.enabled = true;
                  //先处理图层问题
                  var UIsataff = m_cup.GetComponentsInChildren<Image>();
                  // Ice images fade over 10s and fruit over 6s under the shared id, and are paused
                  // right after, so they disappear only as blending progresses.
                  foreach (var item in UIsataff)
                  {
                    if (item.name == "ice")
                    {
                      //设置ice隐藏 使用的修改属性器，渐变消失10s
                      item.DOFade(0f, 10f).SetId(blenderActionId);
                    }
                    else if (item.name == "fruit")
                    {
                      item.DOFade(0f, 6f).SetId(blenderActionId);
                    }
                  }
                  ///暂停动画
                  DOTween.Pause(blenderActionId);
                  //响应交互 ，提醒
                  if (m_blenderType == BlenderType.BlenderTouch)
                  {
                  	// The press variant gets a bobbing finger hint one unit below the button.
                  	GameManager.doUpdownFinger(finger,transform.position - new Vector3(0,1,0));	
                  }
                  else 
                  {
                  //启动finger
                   rotateFinger.GetComponent<Image>().enabled = true;
                  //设定位置跟旋转物体
                   rotateFinger.position = transform.position;

                  //绕Z轴顺时针旋转180度和360度
                   var rotateFingerAction =  DOTween.Sequence();
                   // Each half turn takes 2s, so the hint spins once every 4s.
                   rotateFingerAction.Append(rotateFinger.DORotate(new Vector3(0,0,-180),2).SetEase(Ease.Linear));
                   rotateFingerAction.Append(rotateFinger.DORotate(new Vector3(0,0,-360),2).SetEase(Ease.Linear));
                   // The sequence's id is rotateFinger itself, so rotateFinger.DOKill in OnDrag
                   // stops it.
                   rotateFingerAction.SetLoops(-1).SetId(rotateFinger);
                  }
               
                  
                  

                 });
     });

    });
    
    //模拟假设图像被图像，遮罩问题 删除杯子
    UnityEngine.Object.Destroy(cupDrag.gameObject);
  }

}
