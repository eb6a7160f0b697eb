using UnityEngine;

/// <summary>
/// 時間計測. Update advances it by the frame time; onUpdate runs on each update and onEnd when Time
/// has passed. Started with once false it starts over after each end.
/// </summary>
public class Countdown
{
	private float m_Time;
	private NoParameterDel m_OnEnd;
	private NoParameterDel m_OnUpdate;
	private bool m_Once;
	private bool m_Running;

	/// <summary>経過時間 (秒)</summary>
	public float NowTime { get; private set; }

	/// <summary>経過の割合 0 to 1</summary>
	public float Per
	{
		get { return m_Time > 0f ? Mathf.Clamp01(NowTime / m_Time) : 1f; }
	}

	public Countdown(float time, NoParameterDel onEnd, NoParameterDel onUpdate = null)
	{
		m_Time = time;
		m_OnEnd = onEnd;
		m_OnUpdate = onUpdate;
	}

	public void Start(bool once)
	{
		m_Once = once;
		NowTime = 0f;
		m_Running = true;
	}

	public void Update()
	{
		if (!m_Running)
		{
			return;
		}

		NowTime = System.Math.Min(NowTime + Time.deltaTime, m_Time);
		if (m_OnUpdate != null)
		{
			m_OnUpdate();
		}

		if (NowTime >= m_Time)
		{
			if (m_Once)
			{
				m_Running = false;
			}
			else
			{
				NowTime = 0f;
			}
			if (m_OnEnd != null)
			{
				m_OnEnd();
			}
		}
	}
}
