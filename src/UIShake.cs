/*
 * Jiggles a UI element around its anchored position from Awake. While shakeDuration is positive,
 * each frame adds a random offset of up to shakeAmount and counts down at decreaseFactor times
 * real time, then the element snaps back. With repeat set, the countdown restarts from the Awake
 * value.
 */
using UnityEngine;
 
public class UIShake : MonoBehaviour {
    public RectTransform uiTransform;
    public float shakeAmount = 0.7f;
    public float shakeDuration; 
    public float decreaseFactor = 1.0f;
    public bool repeat;

    private Vector2 originalPos;
    private Vector2 shakeHelper;
    private float shakeDurationCache;

    void Awake()
    {
        if (uiTransform == null)
            uiTransform = GetComponent(typeof(RectTransform)) as RectTransform;
        originalPos = uiTransform.anchoredPosition;

        // Without repeat the cache stays 0, so after one shake the element stays still.
        if(repeat)
            shakeDurationCache = shakeDuration;
    }

    void Update()
    {
        if (shakeDuration > 0) 
        {
		    Vector3 v3 = Random.insideUnitSphere * shakeAmount;
		    shakeHelper.x = v3.x;
		    shakeHelper.y = v3.y;

		    uiTransform.anchoredPosition = originalPos + shakeHelper;
		
		    // With shakeDuration 1 and decreaseFactor 2, the shake lasts about half a second.
		    shakeDuration -= Time.deltaTime * decreaseFactor;
        }
        else
        {
            shakeDuration = shakeDurationCache;

            uiTransform.anchoredPosition = originalPos;
        }
    }
}
