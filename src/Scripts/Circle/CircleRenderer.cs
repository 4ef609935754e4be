/*
 * Draws an ellipse or arc with a LineRenderer in local space and rebuilds its points every frame
 * from the current radii, widths and angle. When animation is on, both radii are driven by a
 * repeating timer before the points are rebuilt.
 */
using UnityEngine;

public class CircleRenderer : MonoBehaviour
{

	public int segments;
	public float m_XRadius;
	public float m_YRadius;
	public float m_StartWidth;
	public float m_EndWidth;
	public float m_StartDeg;

	LineRenderer line;

	public bool m_IsAnimate;
	public float m_StartScale;
	public float m_EndScale;
	public float m_AnimateTime;
	float m_Timer;

	public float m_Angle = 360f;

	void Start ()
	{
		line = gameObject.GetComponent<LineRenderer>();

		// Segments + 1 vertices are used so that with m_Angle at 360 the last point lands on the
		// first one and closes the outline.
		line.SetVertexCount(segments + 1);

		line.useWorldSpace = false;
		CreatePoints ();
	}

	void Update ()
	{
		SetAnimate();
		CreatePoints ();
	}

	void CreatePoints ()
	{
		float x;
		float y;
		float z = 0f;

		float d = m_StartDeg;

		line.SetWidth(m_StartWidth, m_EndWidth);

		for (int i = 0; i < (segments + 1); i++)
		{
			// X uses sine and y uses cosine, so 0 degrees is at the top (0, yRadius). At 90
			// degrees the point is (xRadius, 0), so larger angles go clockwise.
			x = Mathf.Sin (Mathf.Deg2Rad * d) * m_XRadius;
			y = Mathf.Cos (Mathf.Deg2Rad * d) * m_YRadius;

			line.SetPosition (i, new Vector3(x,y,z) );

			// Each step adds the same share of m_Angle; for example, 360 degrees over 36 segments
			// gives 10 degrees per step.
			d += m_Angle / segments;
		}
	}

	// ラインの幅を設定し直す
	public void SetWidth(float sWidth, float eWidth)
	{
		m_StartWidth = sWidth;
		m_EndWidth = eWidth;
	}
	// ラインの半径を設定し直す
	public void SetRadius(float xRad, float yRad)
	{
		m_XRadius = xRad;
		m_YRadius = yRad;
	}



	public void SetAnimationParam(float sScale, float eScale, float time)
	{
		m_IsAnimate = true;
		m_StartScale = sScale;
		m_EndScale = eScale;
		m_AnimateTime = time;
	}

	private void SetAnimate()
	{
		if (m_IsAnimate)
		{
			m_Timer += Time.deltaTime;
			if (m_Timer > m_AnimateTime)
			{
				m_Timer = 0.0f;
			}
			// The fraction runs from 1 down to 0 as the timer grows, so each cycle moves the
			// radius from m_EndScale toward m_StartScale and then jumps back. Both radii get the
			// same value, which makes a circle.
			float deltaScale = Mathf.Lerp(m_StartScale, m_EndScale, (m_AnimateTime - m_Timer) / m_AnimateTime );
			m_XRadius = deltaScale;
			m_YRadius = deltaScale;
		}
	}
}
