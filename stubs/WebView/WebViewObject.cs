// Stands in for the web view plug-in's WebViewObject that PopupWebview drives: a plain component
// that keeps the page and visibility it is given; nothing is loaded or drawn.
using System;
using UnityEngine;

public class WebViewObject : MonoBehaviour
{
	public string Url;
	public bool Visible;
	Action<string> m_Callback;

	public void Init(Action<string> cb)
	{
		m_Callback = cb;
	}

	public void LoadURL(string url)
	{
		Url = url;
	}

	public void SetMargins(Vector4 margins)
	{
	}

	public void SetVisibility(bool v)
	{
		Visible = v;
	}
}
