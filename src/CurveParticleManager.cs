/*
 * Pools effect objects that fly along an eased, bowed path from a start point to an end point.
 * CurveParticleManager builds a fixed pool of CurveInfo wrappers at Start. Play waits in a
 * coroutine until one is idle, sets it up and adds it to the active list. Update then advances
 * each active entry every frame until it reports IsDone, and returns it to the queue. A CurveInfo
 * finishes in two stages: Move marks the motion ended and schedules Complete 0.25 s later, which
 * runs the caller's callback, clears particles and hides the object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class CurveOffset
{
    /// <summary>
    /// Seconds a flight should take. SetupCurveInfo converts it to a frame count.
    /// </summary>
    public float Duration;
}

public class CurveInfo
{
    private Action m_OnFinish;
    private CurveOffset m_Offset;
    private GameObject m_EffectObject;

    private Vector3 m_Destination;
    private Vector3 m_Origin;

    /// <summary>
    /// m_CurrentFrame is reset only in Complete, so an entry must finish before it is set up again.
    /// </summary>
    private float m_CurrentFrame;
    private float m_TotalFrame;
    private float m_Dx;
    private float m_Dy;

    private bool IsMoveEnd;
    private bool IsEndingDone;

    public CurveInfo(GameObject effectObj, CurveOffset offset)
    {
        m_EffectObject = effectObj;
        m_Offset = offset;
    }

    /// <summary>
    /// 完了状態取得
    /// </summary>
    public bool IsDone
    {
        get { return IsMoveEnd && IsEndingDone; }
    }

    /// <summary>
    /// カーブ情報をセットする
    /// </summary>
    /// <param name="src">始点</param>
    /// <param name="dest">終点</param>
    /// <param name="onFinish">終了時Callback</param>
    public void SetupCurveInfo(Vector3 src, Vector3 dest, Action onFinish)
    {
        // The frame count is fixed from the deltaTime of the setup frame. For example, 0.5 s at a
        // deltaTime of 1/60 gives 30 frames, so a later change in frame rate changes the real
        // flight time.
        m_TotalFrame = m_Offset.Duration / Time.deltaTime;
        m_Origin = src;
        m_Destination = dest;
        m_Dx = dest.x - m_Origin.x;
        m_Dy = dest.y - m_Origin.y;
        m_OnFinish = onFinish;

        // The object is moved to the start point before activation, so it is already there when
        // shown.
        m_EffectObject.transform.position = src;
        m_EffectObject.SetActive(true);
        IsEndingDone = false;
        IsMoveEnd = false;
    }

    /// <summary>
    /// 移動処理
    /// </summary>
    public void Move()
    {
        if (IsMoveEnd) return;
        m_CurrentFrame++;
        // Easing scales t by sin(t·π/2). A raw 0.5 becomes about 0.354 and 1 stays 1, so the
        // motion starts slowly.
        float t = m_CurrentFrame / m_TotalFrame;
        t *= Mathf.Sin(t * Mathf.PI * 0.5f);

        // y = sin(t*Pi)でふわっと上に移動
        float radian = Mathf.Sin(t * Mathf.PI);
        // With Dy equal to 0, Mathf.Sign returns 1, so the y position stays valid.
        float sign = Mathf.Sign(m_Dy);

        Vector3 position = m_Origin;
        position.x += t * m_Dx;
        // The arc offset is sin(t·π) world units against the sign of Dy. It is zero at both ends
        // and reaches 1 when eased t is 0.5.
        position.y += t * m_Dy - (radian * sign);

        m_EffectObject.transform.position = position;

        // Motion ends once the frame counter reaches the total. The object stays active at the end
        // point until Complete runs.
        IsMoveEnd = m_CurrentFrame >= m_TotalFrame;
        if (IsMoveEnd)
        {
            PuzzleManager.instance.FeverProcessor.GainAnimation();
            // Complete is deferred by 0.25 s, so IsDone stays false and the manager keeps the
            // entry in its active list meanwhile.
            StaticMonoBehaviour<AutoTimer>.instance.AddDelay(0.25f, Complete);
        }
    }

    /// <summary>
    /// Runs the callback before clearing particles and hiding the object. IsEndingDone is set last,
    /// so the manager recycles the entry only after cleanup.
    /// </summary>
    void Complete()
    {
        m_CurrentFrame = 0;
        m_TotalFrame = 0;
        m_Dx = m_Dy = 0;

        if (m_OnFinish != null)
        {
            m_OnFinish();
        }

        var particle = m_EffectObject.GetComponentInChildren<ParticleSystem>();
        if (particle != null)
        {
            particle.Clear();
        }
        m_EffectObject.SetActive(false);
        IsEndingDone = true;
    }

    /// <summary>
    /// 破棄処理
    /// </summary>
    public void Destroy()
    {
        if (m_EffectObject != null)
        {
            // Passing true also allows the call to destroy assets.
            GameObject.DestroyImmediate(m_EffectObject, true);
        }
    }
}

/// <summary>
/// カーブ移動
/// </summary>
/// <example>
/// <code>
/// CurveParticleManager particleManager;
/// particleManager.Play(以下略
/// </code>
/// </example>
public class CurveParticleManager : MonoBehaviour
{
    private const float QUEUE_WAIT_TIME = 0.25f;
    [SerializeField]
    private int m_MaxParticleInPlay;
    [SerializeField]
    private GameObject m_ParticlePrefab;
    [SerializeField]
    private CurveOffset m_CurveOffset;

    /// <summary>
    /// The queue holds idle entries and the list holds entries in flight. Play and Update move each
    /// entry between the two.
    /// </summary>
    private Queue<CurveInfo> m_CurveInfoQueue;
    private List<CurveInfo> m_CurveInfoList;

    private void Awake()
    {
        m_CurveInfoQueue = new Queue<CurveInfo>();
        m_CurveInfoList = new List<CurveInfo>();
    }

    private void Start()
    {
        // If any setting is missing, no pool is built, and Play coroutines keep polling without
        // starting a flight.
        if (m_MaxParticleInPlay <= 0) return;
        if (m_ParticlePrefab == null) return;
        if (m_CurveOffset == null) return;
        SetupCurves();
    }

    /// <summary>
    /// カーブ情報を作成する
    /// </summary>
    private void SetupCurves()
    {
        for (int i = 0; i < m_MaxParticleInPlay; i++)
        {
            // Pool objects are cloned as children of this manager and start hidden.
            var effect = ResourceManager.ClonePrefabAsChild(m_ParticlePrefab, transform);
            effect.SetActive(false);
            effect.transform.position = Vector3.zero;
            var curveInfo = new CurveInfo(effect, m_CurveOffset);
            m_CurveInfoQueue.Enqueue(curveInfo);
        }
    }

    private void Update()
    {
        // Count is read once, so entries that Play adds during the loop are handled next frame.
        // Finished slots are set to null rather than removed, and null slots are skipped.
        int count = m_CurveInfoList.Count;
        if (count <= 0) return;
        for (int i = 0; i < count; i++)
        {
            if (m_CurveInfoList[i] == null) continue;

            if (!m_CurveInfoList[i].IsDone)
            {
                m_CurveInfoList[i].Move();
            }
            else
            {
                m_CurveInfoQueue.Enqueue(m_CurveInfoList[i]);
                m_CurveInfoList[i] = null;
            }
        }
    }

    /// <summary>
    /// Effectを再生する
    /// </summary>
    /// <param name="start">始点</param>
    /// <param name="end">終点</param>
    /// <param name="callback">完了時Callback</param>
    public void Play(Vector3 start, Vector3 end, Action callback)
    {
        StartCoroutine(WaitQueueAndPlay(start, end, callback));
    }

    private IEnumerator WaitQueueAndPlay(Vector3 start, Vector3 end, Action callback)
    {
        // Each waiting call polls independently every QUEUE_WAIT_TIME seconds until an idle entry
        // exists.
        while (m_CurveInfoQueue.Count <= 0)
        {
            yield return new WaitForSeconds(QUEUE_WAIT_TIME);
        }

        var curveInfo = m_CurveInfoQueue.Dequeue();
        curveInfo.SetupCurveInfo(start, end, callback);
        m_CurveInfoList.Add(curveInfo);
    }

    private void OnDestroy()
    {
        // Idle entries are merged into the active list so that one pass destroys every pooled
        // effect object.
        m_CurveInfoList.AddRange(m_CurveInfoQueue.ToArray());
        foreach (var curveInfo in m_CurveInfoList)
        {
            if (curveInfo != null)
            {
                curveInfo.Destroy();
            }
        }
    }
}
