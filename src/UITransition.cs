/*
 * Fades an Image's alpha to cover or uncover the screen. TransitionIn fades to opaque, then runs
 * the caller's callback. TransitionOut fades to clear, then deactivates the object.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// シーン切り替えの演出 (フェードシート)
/// TransitionIn で画面を覆い、覆い終わったらコールバック。TransitionOut で覆いを外して消える
/// </summary>
[RequireComponent(typeof(Image))]
public class UITransition : MonoBehaviour
{
	[SerializeField]
	private float m_Duration = 0.3f;

	private Image m_Sheet;

	private void Awake()
	{
		m_Sheet = GetComponent<Image>();
	}

	public void TransitionIn(Action onCovered)
	{
		gameObject.SetActive(true);
		// Stopping the running fade first keeps two fades from writing alpha at once; a fade cut
		// off this way never calls its callback.
		StopAllCoroutines();
		StartCoroutine(Fade(1.0f, onCovered));
	}

	public void TransitionOut()
	{
		gameObject.SetActive(true);
		StopAllCoroutines();
		StartCoroutine(Fade(0.0f, () => gameObject.SetActive(false)));
	}

	private IEnumerator Fade(float targetAlpha, Action onDone)
	{
		Color color = m_Sheet.color;
		float startAlpha = color.a;
		float elapsed = 0.0f;
		while (elapsed < m_Duration)
		{
			color.a = Mathf.Lerp(startAlpha, targetAlpha, elapsed / m_Duration);
			m_Sheet.color = color;
			yield return null;
			elapsed += Time.deltaTime;
		}
		color.a = targetAlpha;
		m_Sheet.color = color;

		if (onDone != null)
		{
			onDone();
		}
	}
}
