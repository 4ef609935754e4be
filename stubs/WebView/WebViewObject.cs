// Stands in for the web view plug-in: keeps the page and visibility asked for; no page is loaded or shown, so it never calls back.
using System;
using UnityEngine;

public class WebViewObject : MonoBehaviour
{
	string m_Url;
	bool m_Visible;

	public void Init(Action<string> callback, string option1 = "", string option2 = "", string option3 = "") { }
	public void SetMargins(int left, int top, int right, int bottom) { }
	public void SetCookie(string host, string name, string value) { }
	public void LoadURL(string url) { m_Url = url; }
	public void SetVisibility(bool visibility) { m_Visible = visibility; }
}
