/*
 * Draws a debug button near the top of the screen that shows the total ruby count from
 * LocalRubyCounter and, when clicked, opens a scrollable panel listing each history category and
 * its entries. The history is fetched only when a static countdown, shared by all instances and
 * decremented on every OnGUI call, reaches exactly zero; Reload resets the countdown to ten.
 */
using UnityEngine;

public class LocalRubyCountViewer : MonoBehaviour
{
	private static int delayFrame = 10;

	public static void Reload()
	{
		delayFrame = 10;
	}

	void OnGUI()
	{
		float scale = Screen.height / 320f;
		GUI.matrix = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, new Vector3(scale, scale, 1.0f));
		Rect rect = new Rect(166.666f, 0.0f, 200.0f, 20.0f);

		// Until this fetch happens, history is null and the button shows -1. After zero the
		// counter keeps going negative, so there is no new fetch until Reload is called.
		if (--delayFrame == 0)
		{
			history = LocalRubyCounter.GetLocalRubyHistory();
		}

		if (!openDetail)
		{
			if (GUI.Button(rect, "Ruby History " + (null != history ? history.totalRubyCount : -1)))
			{
				openDetail = true;
			}
		}
		else
		{
			if (GUI.Button(rect, "Close"))
			{
				openDetail = false;
				return;
			}

			float aspect = (float)Camera.main.pixelWidth / (float)Camera.main.pixelHeight;
			float spaceX = 10;
			Rect areaRect = new Rect(spaceX, 30, 320 * aspect - spaceX - spaceX, 270);
			Rect bgRect = new Rect(areaRect.x - 10.0f, areaRect.y - 10, areaRect.width + 20, areaRect.height + 20);
			GUI.Box(bgRect, string.Empty);
			GUI.Box(bgRect, string.Empty);

			GUILayout.BeginArea(areaRect);
			scroll = GUILayout.BeginScrollView(scroll, GUILayout.Width(areaRect.width), GUILayout.Height(areaRect.height));
			foreach (var kvp in history.histories)
			{
				GUILayout.BeginHorizontal();
				GUILayout.Label(kvp.Key.ToString());
				GUILayout.EndHorizontal();
				foreach (var elem in kvp.Value)
				{
					GUILayout.BeginHorizontal();
					int price = elem.useRuby;
					int cnt = elem.count;
					// Each row shows the total, then the unit price and count, then the text,
					// padded to widths 8, 4, 3 and left-aligned 30. For example, price 50 and
					// count 3 give "     150 =   50 x   3 : " followed by the text.
					GUILayout.Label(string.Format("{0,8} = {1,4} x {2,3} : {3,-30}", price * cnt, price, cnt, elem.text));
					GUILayout.EndHorizontal();
				}
				GUILayout.BeginHorizontal();
				GUILayout.Space(20);
				GUILayout.EndHorizontal();
			}
			GUILayout.EndScrollView();

			GUILayout.EndArea();
		}
	}

	private bool openDetail;
	private LocalRubyCounter.Histroy history;
	private Vector2 scroll = Vector2.zero;
}
