/*
 * Gives a press animation to a target transform, which defaults to this object. On pointer down it
 * invokes onTouchDown and plays a scale bounce, unless this component, or a Button or Toggle on
 * the target, is disabled or not interactable. The bounce either grows uniformly and returns, or
 * squashes and stretches on x and y before settling.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;

[DisallowMultipleComponent]
public class UITouchScale : MonoBehaviour, IPointerDownHandler
{
	public Transform target;
	public float changeScale = 0.07f;
	public float during = 0.4f;
	public bool onlyScale = true;

	public Vector3 baseScale = Vector3.one;
	private Button m_btn;
	private Toggle m_Toggle;

	public UnityEngine.Events.UnityEvent onTouchDown;

	void Start()
	{
		if(!target) target = transform;
		m_btn = target.GetComponent<Button>();
		m_Toggle = target.GetComponent<Toggle>();
	}

	public void OnPointerDown(PointerEventData eventData)
	{
		if (CheckEnable())
		{
			onTouchDown.Invoke();
			Anim();
		}
	}

	private bool CheckEnable()
	{
		if (!enabled) return false;
		if (m_Toggle != null)
		{
			if (!m_Toggle.IsInteractable() || !m_Toggle.enabled)
				return false;
		}
		if (m_btn != null)
		{
			if(!m_btn.IsInteractable() || !m_btn.enabled)
				return false;
		}
		return true;
	}

	public void Anim()
	{
		if (onlyScale)
		{
			Sequence seq = DOTween.Sequence();
			// With the defaults, 1 and 0.07, it grows to 1.07 in 0.2 s and returns in 0.2 s; the
			// return sets z to 1.
			seq.Append(this.target.DOScale(baseScale * (1 + changeScale), during / 2));
			seq.Append(this.target.DOScale(new Vector3(baseScale.x, baseScale.y, 1), during / 2));
			seq.Play();
		}
		else
		{
			Sequence seq = DOTween.Sequence();
			// When x and y share a sign, the bounce goes wide and then tall. When one axis is
			// negative, both components are lowered and then raised by changeScale. With the
			// default 0.4 s, the steps last 0.1, 0.1 and about 0.133 s.
			if (baseScale.x * baseScale.y > 0)
			{
				seq.Append(this.target.DOScale(new Vector3(baseScale.x + changeScale, baseScale.y - changeScale, 1), during / 4));
				seq.Append(this.target.DOScale(new Vector3(baseScale.x - changeScale, baseScale.y + changeScale, 1), during / 4));
			}
			else
			{
				seq.Append(this.target.DOScale(new Vector3(baseScale.x - changeScale, baseScale.y - changeScale, 1), during / 4));
				seq.Append(this.target.DOScale(new Vector3(baseScale.x + changeScale, baseScale.y + changeScale, 1), during / 4));
			}
			seq.Append(this.target.DOScale(new Vector3(baseScale.x, baseScale.y, 1), during / 3));
			seq.Play();
		}
    }
}
