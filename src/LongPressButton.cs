/*
 * Splits a press into a tap or a long press. OnPointerDown starts a timer on real time, and Update
 * fires onLongPress once the hold reaches LongPressTime. OnPointerClick fires onClick only if no
 * long press happened in that press, and releasing or leaving the button stops the timer.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

/// <summary>
/// タップと長押しを分けて通知するボタン
/// 押してから LongPressTime 秒たつと onLongPress、それより前に離すと onClick
/// </summary>
public class LongPressButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerExitHandler, IPointerClickHandler
{
	public float LongPressTime = 0.5f;

	public UnityEvent onClick = new UnityEvent();
	public UnityEvent onLongPress = new UnityEvent();

	private bool m_IsPressing = false;
	private bool m_IsLongPressed = false;
	private float m_PressTime;

	public void OnPointerDown(PointerEventData eventData)
	{
		m_IsPressing = true;
		m_IsLongPressed = false;
		// realtimeSinceStartup ignores Time.timeScale, so a long press still works while game time
		// is paused.
		m_PressTime = Time.realtimeSinceStartup;
	}

	public void OnPointerUp(PointerEventData eventData)
	{
		m_IsPressing = false;
	}

	public void OnPointerExit(PointerEventData eventData)
	{
		m_IsPressing = false;
	}

	public void OnPointerClick(PointerEventData eventData)
	{
		// 長押しが成立した時はタップにしない
		if (m_IsLongPressed)
		{
			return;
		}
		onClick.Invoke();
	}

	private void Update()
	{
		if (!m_IsPressing || m_IsLongPressed)
		{
			return;
		}
		// With the default 0.5, a press at 10.0 s fires in the first frame at or after 10.5 s, and
		// only once.
		if (Time.realtimeSinceStartup - m_PressTime >= LongPressTime)
		{
			m_IsLongPressed = true;
			onLongPress.Invoke();
		}
	}
}
