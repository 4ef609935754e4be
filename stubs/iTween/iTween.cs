// Stands in for the iTween plug-in: tweens position, scale, rotation, shakes and values over the engine's frames, calling back by SendMessage.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
	public enum EaseType
	{
		easeInQuad, easeOutQuad, easeInOutQuad, easeInCubic, easeOutCubic, easeInOutCubic,
		easeInQuart, easeOutQuart, easeInOutQuart, easeInQuint, easeOutQuint, easeInOutQuint,
		easeInSine, easeOutSine, easeInOutSine, easeInExpo, easeOutExpo, easeInOutExpo,
		easeInCirc, easeOutCirc, easeInOutCirc, linear, spring,
		easeInBounce, easeOutBounce, easeInOutBounce, easeInBack, easeOutBack, easeInOutBack,
		easeInElastic, easeOutElastic, easeInOutElastic, punch
	}

	public enum LoopType { none, loop, pingPong }

	enum Kind { Move, MoveBy, Scale, Rotate, Value, ShakePosition, ShakeRotation }

	Kind m_Kind;
	Hashtable m_Args;
	float m_Time = 1f, m_Delay, m_Elapsed;
	EaseType m_Ease = EaseType.easeOutExpo;
	LoopType m_Loop;
	bool m_Local, m_Started, m_IsFloat;
	Vector3 m_From, m_To;
	Vector3[] m_Path;

	public static Hashtable Hash(params object[] args)
	{
		Hashtable table = new Hashtable();
		// With an odd number of arguments the last key is dropped here, unlike iTween, which logs
		// an error and returns null.
		for (int i = 0; i + 1 < args.Length; i += 2) table[args[i]] = args[i + 1];
		return table;
	}

	public static void MoveTo(GameObject target, Hashtable args) { Launch(target, args, Kind.Move); }
	public static void MoveBy(GameObject target, Hashtable args) { Launch(target, args, Kind.MoveBy); }
	public static void ScaleTo(GameObject target, Hashtable args) { Launch(target, args, Kind.Scale); }
	public static void ScaleTo(GameObject target, Vector3 scale, float time) { ScaleTo(target, Hash("scale", scale, "time", time)); }
	public static void RotateTo(GameObject target, Hashtable args) { Launch(target, args, Kind.Rotate); }
	public static void ValueTo(GameObject target, Hashtable args) { Launch(target, args, Kind.Value); }
	public static void ShakePosition(GameObject target, Hashtable args) { Launch(target, args, Kind.ShakePosition); }
	public static void ShakeRotation(GameObject target, Hashtable args) { Launch(target, args, Kind.ShakeRotation); }

	public static void Stop() { foreach (iTween t in FindObjectsOfType(typeof(iTween))) t.Dispose(); }
	public static void Stop(GameObject target) { foreach (iTween t in target.GetComponents<iTween>()) t.Dispose(); }

	void Dispose()
	{
		enabled = false;
		Destroy(this);
	}

	static void Launch(GameObject target, Hashtable args, Kind kind)
	{
		iTween tween = target.AddComponent<iTween>();
		tween.m_Kind = kind;
		tween.m_Args = args;
		if (args.ContainsKey("time")) tween.m_Time = Convert.ToSingle(args["time"]);
		if (args.ContainsKey("delay")) tween.m_Delay = Convert.ToSingle(args["delay"]);
		if (args.ContainsKey("islocal")) tween.m_Local = (bool)args["islocal"];
		if (args["easetype"] is EaseType) tween.m_Ease = (EaseType)args["easetype"];
		else if (args["easetype"] is string) Enum.TryParse((string)args["easetype"], true, out tween.m_Ease);
		if (args["looptype"] is LoopType) tween.m_Loop = (LoopType)args["looptype"];
		else if (args["looptype"] is string) Enum.TryParse((string)args["looptype"], true, out tween.m_Loop);
	}

	void Update()
	{
		if (m_Delay > 0f && (m_Delay -= Time.deltaTime) > 0f) return;
		// No onstart callback is sent here, unlike iTween, which sends it when the tween starts
		// after its delay.
		if (!m_Started) Begin();
		// Time.deltaTime is always used, so an ignoretimescale argument has no effect here, unlike
		// in iTween.
		m_Elapsed += Time.deltaTime;
		float p = m_Time > 0f ? Mathf.Clamp01(m_Elapsed / m_Time) : 1f;
		Apply(p);
		Send("onupdate", m_Kind == Kind.Value ? Value(m_From + (m_To - m_From) * Ease(m_Ease, p)) : m_Args["onupdateparams"]);
		if (p < 1f) return;
		if (m_Loop == LoopType.none)
		{
			Dispose();
			Send("oncomplete", m_Args["oncompleteparams"]);
			return;
		}
		m_Elapsed = 0f;
		if (m_Loop == LoopType.pingPong) { Vector3 from = m_From; m_From = m_To; m_To = from; }
	}

	// Takes the start values when the delay is over, as the plug-in does.
	void Begin()
	{
		m_Started = true;
		foreach (iTween other in GetComponents<iTween>())
			if (other != this && other.m_Started && m_Kind != Kind.Value && Group(other.m_Kind) == Group(m_Kind)) other.Dispose();
		Transform t = transform;
		switch (m_Kind)
		{
		case Kind.Move:
		case Kind.ShakePosition:
			m_From = m_Local ? t.localPosition : t.position;
			break;
		case Kind.MoveBy:
			m_From = t.localPosition;
			break;
		case Kind.Scale:
			m_From = t.localScale;
			break;
		default:
			m_From = m_Local ? t.localEulerAngles : t.eulerAngles;
			break;
		}
		m_To = m_From;
		object to = m_Args[m_Kind == Kind.Move ? "position" : m_Kind == Kind.Scale ? "scale" : m_Kind == Kind.Rotate ? "rotation" : m_Kind == Kind.Value ? "to" : "amount"];
		if (to is Transform) to = m_Kind == Kind.Scale ? ((Transform)to).localScale : m_Kind == Kind.Rotate ? ((Transform)to).eulerAngles : ((Transform)to).position;
		if (to is Vector3) m_To = (Vector3)to;
		else if (m_Kind != Kind.Value)
		{
			if (m_Kind == Kind.MoveBy || m_Kind >= Kind.ShakePosition) m_To = Vector3.zero;
			if (m_Args.ContainsKey("x")) m_To.x = Convert.ToSingle(m_Args["x"]);
			if (m_Args.ContainsKey("y")) m_To.y = Convert.ToSingle(m_Args["y"]);
			if (m_Args.ContainsKey("z")) m_To.z = Convert.ToSingle(m_Args["z"]);
		}
		if (m_Kind == Kind.MoveBy) m_To += m_From;
		if (m_Kind == Kind.Value)
		{
			m_IsFloat = !(to is Vector3);
			m_From = m_IsFloat ? new Vector3(Convert.ToSingle(m_Args["from"]), 0f, 0f) : (Vector3)m_Args["from"];
			if (m_IsFloat) m_To = new Vector3(Convert.ToSingle(to), 0f, 0f);
		}
		if (m_Kind == Kind.Move && m_Args["path"] is Vector3[])
		{
			Vector3[] path = (Vector3[])m_Args["path"];
			m_Path = new Vector3[path.Length + 1];
			m_Path[0] = m_From;
			path.CopyTo(m_Path, 1);
			m_To = path[path.Length - 1];
		}
		// A speed argument is read only for MoveTo here, while iTween also takes it for its other
		// tweens.
		if (m_Kind == Kind.Move && m_Args.ContainsKey("speed"))
			m_Time = (m_Path != null ? PathLength(m_Path) : Vector3.Distance(m_From, m_To)) / Convert.ToSingle(m_Args["speed"]);
	}

	void Apply(float p)
	{
		float e = Ease(m_Ease, p);
		Vector3 v = m_From + (m_To - m_From) * e;
		Transform t = transform;
		switch (m_Kind)
		{
		case Kind.Move:
			if (m_Path != null) v = PointOnPath(m_Path, e);
			if (m_Local) t.localPosition = v; else t.position = v;
			break;
		case Kind.MoveBy:
			t.localPosition = v;
			break;
		case Kind.Scale:
			t.localScale = v;
			break;
		case Kind.Rotate:
			v = new Vector3(Mathf.LerpAngle(m_From.x, m_To.x, e), Mathf.LerpAngle(m_From.y, m_To.y, e), Mathf.LerpAngle(m_From.z, m_To.z, e));
			if (m_Local) t.localEulerAngles = v; else t.eulerAngles = v;
			break;
		case Kind.ShakePosition:
		case Kind.ShakeRotation:
			Vector3 shake = p < 1f ? Vector3.Scale(m_To * (1f - p), new Vector3(UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f))) : Vector3.zero;
			if (m_Kind == Kind.ShakeRotation) { if (m_Local) t.localEulerAngles = m_From + shake; else t.eulerAngles = m_From + shake; }
			else if (m_Local) t.localPosition = m_From + shake;
			else t.position = m_From + shake;
			break;
		}
	}

	// Tweens of one group on one object replace each other, the newer one going on.
	static Kind Group(Kind kind) { return kind == Kind.MoveBy ? Kind.Move : kind; }

	object Value(Vector3 v) { return m_IsFloat ? (object)v.x : v; }

	void Send(string callback, object param)
	{
		string method = m_Args[callback] as string;
		if (string.IsNullOrEmpty(method)) return;
		GameObject target = m_Args[callback + "target"] as GameObject ?? gameObject;
		target.SendMessage(method, param, SendMessageOptions.DontRequireReceiver);
	}

	static float Ease(EaseType type, float t)
	{
		if (type == EaseType.linear || type == EaseType.punch) return t;
		if (type == EaseType.spring) return (Mathf.Sin(t * Mathf.PI * (0.2f + 2.5f * t * t * t)) * Mathf.Pow(1f - t, 2.2f) + t) * (1f + 1.2f * (1f - t));
		string name = type.ToString();
		if (name.StartsWith("easeInOut")) return t < 0.5f ? EaseIn(name.Substring(9), 2f * t) / 2f : 1f - EaseIn(name.Substring(9), 2f - 2f * t) / 2f;
		if (name.StartsWith("easeOut")) return 1f - EaseIn(name.Substring(7), 1f - t);
		return EaseIn(name.Substring(6), t);
	}

	static float EaseIn(string curve, float t)
	{
		switch (curve)
		{
		case "Quad": return t * t;
		case "Cubic": return t * t * t;
		case "Quart": return t * t * t * t;
		case "Quint": return t * t * t * t * t;
		case "Sine": return 1f - Mathf.Cos(t * Mathf.PI / 2f);
		case "Expo": return t == 0f ? 0f : Mathf.Pow(2f, 10f * (t - 1f));
		case "Circ": return 1f - Mathf.Sqrt(1f - t * t);
		case "Back": return t * t * (2.70158f * t - 1.70158f);
		case "Elastic": return t == 0f || t == 1f ? t : -Mathf.Pow(2f, 10f * (t - 1f)) * Mathf.Sin((t - 1.075f) * 2f * Mathf.PI / 0.3f);
		default: return 1f - BounceOut(1f - t);
		}
	}

	static float BounceOut(float t)
	{
		if (t < 1f / 2.75f) return 7.5625f * t * t;
		if (t < 2f / 2.75f) return 7.5625f * (t -= 1.5f / 2.75f) * t + 0.75f;
		if (t < 2.5f / 2.75f) return 7.5625f * (t -= 2.25f / 2.75f) * t + 0.9375f;
		return 7.5625f * (t -= 2.625f / 2.75f) * t + 0.984375f;
	}

	// A Catmull-Rom curve through the points, its ends drawn on past the first and last point.
	public static Vector3 PointOnPath(Vector3[] path, float percent)
	{
		if (path.Length < 2) return path[0];
		Vector3[] pts = new Vector3[path.Length + 2];
		path.CopyTo(pts, 1);
		pts[0] = 2f * path[0] - path[1];
		pts[pts.Length - 1] = 2f * path[path.Length - 1] - path[path.Length - 2];
		int sections = path.Length - 1;
		int i = Mathf.Min(Mathf.FloorToInt(percent * sections), sections - 1);
		float u = percent * sections - i;
		Vector3 a = pts[i], b = pts[i + 1], c = pts[i + 2], d = pts[i + 3];
		return 0.5f * ((-a + 3f * b - 3f * c + d) * (u * u * u) + (2f * a - 5f * b + 4f * c - d) * (u * u) + (c - a) * u + 2f * b);
	}

	public static float PathLength(Vector3[] path)
	{
		float length = 0f;
		int steps = path.Length * 20;
		Vector3 prev = PointOnPath(path, 0f);
		for (int i = 1; i <= steps; i++)
		{
			Vector3 p = PointOnPath(path, (float)i / steps);
			length += Vector3.Distance(prev, p);
			prev = p;
		}
		return length;
	}
}
