using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 時間に合わせて処理を呼ぶ共通タイマー。登録した処理は毎フレーム進み、終わると外れる。
/// Add* は登録番号を返し、DeleteMethod でその処理を外せる。
/// </summary>
public class AutoTimer : StaticMonoBehaviour<AutoTimer>
{
	private class Method
	{
		public int Id;
		public Func<bool> Step;		// 毎フレーム呼ぶ、true で終了
	}

	private List<Method> m_Methods = new List<Method>();
	private int m_NextId = 0;

	/// <summary>
	/// time 秒後に method を一度呼ぶ
	/// </summary>
	public int AddDelay(float time, Action method)
	{
		float elapsed = 0f;
		return Add(() =>
		{
			elapsed += Time.deltaTime;
			if (elapsed < time)
			{
				return false;
			}
			method();
			return true;
		});
	}

	/// <summary>
	/// time 秒の間、毎フレーム update に進み具合(0～1)を渡し、最後に onComplete を呼ぶ
	/// </summary>
	public int AddUpdate(float time, Action<float> update, Action onComplete)
	{
		float elapsed = 0f;
		return Add(() =>
		{
			elapsed += Time.deltaTime;
			float progress = (time <= 0f) ? 1f : Mathf.Clamp01(elapsed / time);
			update(progress);
			if (progress < 1f)
			{
				return false;
			}
			if (onComplete != null)
			{
				onComplete();
			}
			return true;
		});
	}

	/// <summary>
	/// time 秒の間、毎フレーム update を呼ぶ
	/// </summary>
	public int AddUpdate(float time, Action update)
	{
		return AddUpdate(time, (float progress) => update(), null);
	}

	/// <summary>
	/// update が true を返すまで毎フレーム呼ぶ
	/// </summary>
	public int AddUpdate(Func<bool> update)
	{
		return Add(update);
	}

	/// <summary>
	/// interval 秒ごとに method を呼ぶ。method が true を返すか DeleteMethod で止まる
	/// </summary>
	public int AddInterval(float interval, Func<bool> method)
	{
		float elapsed = 0f;
		return Add(() =>
		{
			elapsed += Time.deltaTime;
			if (elapsed < interval)
			{
				return false;
			}
			elapsed -= interval;
			return method();
		});
	}

	/// <summary>
	/// 登録番号の処理を外す
	/// </summary>
	public void DeleteMethod(int id)
	{
		m_Methods.RemoveAll(m => m.Id == id);
	}

	private int Add(Func<bool> step)
	{
		Method method = new Method();
		method.Id = m_NextId++;
		method.Step = step;
		m_Methods.Add(method);
		return method.Id;
	}

	void Update()
	{
		// 処理中に登録・削除されても良いように写しで回す
		foreach (Method method in m_Methods.ToArray())
		{
			if (!m_Methods.Contains(method))
			{
				continue;
			}
			// 例外を出した処理も外し、次のフレームで繰り返さない
			bool done = true;
			try
			{
				done = method.Step();
			}
			finally
			{
				if (done)
				{
					m_Methods.Remove(method);
				}
			}
		}
	}
}
