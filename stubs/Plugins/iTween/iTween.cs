// Stand-in for the iTween plug-in: each tween is an iTween component on the object it moves. It
// waits out its "delay", then over "time" simulated seconds (or at "speed") eases the position,
// scale, rotation, colour or a free value from its start to its end, loops or ping-pongs on
// request, and calls "onstart", "onupdate" and "oncomplete": a method name sent as a message (to
// the "...target" object, with the "...params" value, or for ValueTo the current value) or a
// delegate (given the "...params" value or the current value where it takes one).
// Argument names are matched without regard to case.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine;

public class iTween : MonoBehaviour
{
	/// <summary>
	/// Only part of iTween's ease types exist here. Ones such as easeOutCubic, spring and the
	/// bounce eases are missing, so ToEnum cannot parse a string naming one and the tween falls
	/// back to easeOutExpo.
	/// </summary>
	public enum EaseType
	{
		linear,
		easeInQuad, easeOutQuad, easeInOutQuad,
		easeInCubic,
		easeInQuart, easeOutQuart, easeInOutQuart,
		easeInQuint,
		easeInSine, easeOutSine, easeInOutSine,
		easeInExpo, easeOutExpo,
		easeInBack, easeOutBack,
		easeOutElastic,
	}

	public enum LoopType { none, loop, pingPong }

	enum Kind { Move, Scale, Rotate, Value, Color, ShakePosition, ShakeRotation, PunchScale }

	// The tween's "name" argument.
	public string _name;

	Kind mKind;
	Dictionary<string, object> mArgs;
	float mTime = 1f;
	float mDelay;
	float? mSpeed;
	EaseType mEase = EaseType.easeOutExpo;
	LoopType mLoop = LoopType.none;
	bool mLocal;
	bool mUnscaled;

	bool mStarted;
	bool mStopped;
	bool mPaused;
	bool mReverse;
	float mElapsed;
	float mRunTime;

	// Start and end values, fixed when the tween starts (or at once for the From forms).
	bool mFixed;
	Vector3 mFrom, mTo;
	bool[] mAxes = { true, true, true };
	Vector3[] mPath;
	object mValueFrom, mValueTo;
	Color mColorFrom, mColorTo;
	object mCurrent;

	// ---- argument table -------------------------------------------------------------------------

	public static Hashtable Hash(params object[] args)
	{
		Hashtable table = new Hashtable(args.Length / 2);
		// An odd trailing argument is dropped here and the rest still form a table; iTween's Hash
		// logs an error for an odd count and returns null.
		for (int i = 0; i + 1 < args.Length; i += 2)
			table[args[i]] = args[i + 1];
		return table;
	}

	// ---- starting tweens -----------------------------------------------------------------------

	public static void MoveTo(GameObject target, Hashtable args) { Launch(target, args, Kind.Move, false); }
	public static void MoveFrom(GameObject target, Hashtable args) { Launch(target, args, Kind.Move, true); }
	public static void ScaleTo(GameObject target, Hashtable args) { Launch(target, args, Kind.Scale, false); }
	public static void ScaleFrom(GameObject target, Hashtable args) { Launch(target, args, Kind.Scale, true); }
	public static void RotateTo(GameObject target, Hashtable args) { Launch(target, args, Kind.Rotate, false); }
	public static void RotateAdd(GameObject target, Hashtable args) { Launch(target, WithMode(args, "add"), Kind.Rotate, false); }
	public static void RotateBy(GameObject target, Hashtable args) { Launch(target, WithMode(args, "by"), Kind.Rotate, false); }
	public static void ValueTo(GameObject target, Hashtable args) { Launch(target, args, Kind.Value, false); }
	public static void ColorTo(GameObject target, Hashtable args) { Launch(target, args, Kind.Color, false); }
	public static void ColorFrom(GameObject target, Hashtable args) { Launch(target, args, Kind.Color, true); }
	public static void ColorFrom(GameObject target, Color color, float time) { ColorFrom(target, Hash("color", color, "time", time)); }
	public static void ShakePosition(GameObject target, Hashtable args) { Launch(target, args, Kind.ShakePosition, false); }
	public static void ShakeRotation(GameObject target, Hashtable args) { Launch(target, args, Kind.ShakeRotation, false); }
	public static void PunchScale(GameObject target, Hashtable args) { Launch(target, args, Kind.PunchScale, false); }

	static Hashtable WithMode(Hashtable args, string mode)
	{
		Hashtable copy = new Hashtable(args);
		copy["__rotatemode"] = mode;
		return copy;
	}

	static void Launch(GameObject target, Hashtable args, Kind kind, bool from)
	{
		if (target == null) return;
		// Each call adds another component, so an older tween of the same kind on the object keeps
		// running beside the new one; iTween removes a conflicting older tween when a new one
		// starts.
		iTween tween = target.AddComponent<iTween>();
		tween.Setup(kind, args);
		if (from) tween.FixFrom();
	}

	void Setup(Kind kind, Hashtable args)
	{
		mKind = kind;
		mArgs = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
		if (args != null)
			foreach (DictionaryEntry e in args) mArgs[e.Key.ToString()] = e.Value;

		_name = Arg("name") as string;
		if (Has("time")) mTime = ToFloat(Arg("time"));
		if (Has("speed")) mSpeed = ToFloat(Arg("speed"));
		if (Has("delay")) mDelay = ToFloat(Arg("delay"));
		if (Has("islocal")) mLocal = Convert.ToBoolean(Arg("islocal"));
		if (Has("ignoretimescale")) mUnscaled = Convert.ToBoolean(Arg("ignoretimescale"));
		if (Has("looptype")) mLoop = ToEnum<LoopType>(Arg("looptype"), LoopType.none);
		if (Has("easetype")) mEase = ToEnum<EaseType>(Arg("easetype"), EaseType.easeOutExpo);
		else if (kind == Kind.ShakePosition || kind == Kind.ShakeRotation || kind == Kind.PunchScale) mEase = EaseType.linear;
	}

	// The From forms: the object jumps to the given value now and tweens back to where it was.
	void FixFrom()
	{
		ReadEnds();
		Vector3 t = mFrom; mFrom = mTo; mTo = t;
		Color c = mColorFrom; mColorFrom = mColorTo; mColorTo = c;
		mFixed = true;
		Apply(0f);
	}

	// ---- running -------------------------------------------------------------------------------

	void Update()
	{
		if (mStopped || mPaused) return;
		float dt = mUnscaled ? Engine.FrameTime : Time.deltaTime;
		mElapsed += dt;
		if (mElapsed < mDelay) return;

		if (!mStarted)
		{
			Begin();
			Call("onstart", CurrentValueAt(0f));
			if (mStopped) return;
		}
		else
		{
			mRunTime += dt;
		}

		float percent = (mTime > 0f) ? mRunTime / mTime : 1f;
		if (percent >= 1f)
		{
			if (mLoop == LoopType.none)
			{
				Finish();
				return;
			}
			Apply(mReverse ? 0f : 1f);
			Call("onupdate", mCurrent);
			mRunTime = 0f;
			if (mLoop == LoopType.pingPong) mReverse = !mReverse;
			return;
		}
		Apply(mReverse ? 1f - percent : percent);
		Call("onupdate", mCurrent);
	}

	void Begin()
	{
		mStarted = true;
		mRunTime = 0f;
		if (!mFixed) ReadEnds();
		if (mSpeed.HasValue && mSpeed.Value > 0f) mTime = Distance() / mSpeed.Value;
	}

	void Finish()
	{
		if (mStopped) return;
		if (!mStarted) Begin();
		Apply(1f);
		mStopped = true;
		Call("onupdate", mCurrent);
		Call("oncomplete", mCurrent);
		Destroy(this);
	}

	void Stop()
	{
		mStopped = true;
		Destroy(this);
	}

	// ---- reading and writing values --------------------------------------------------------------

	void ReadEnds()
	{
		switch (mKind)
		{
			case Kind.Move:
				mFrom = mLocal ? transform.localPosition : transform.position;
				if (Has("path"))
				{
					List<Vector3> points = new List<Vector3>();
					bool moveToPath = !Has("movetopath") || Convert.ToBoolean(Arg("movetopath"));
					if (moveToPath) points.Add(mFrom);
					object path = Arg("path");
					if (path is Vector3[] vs) points.AddRange(vs);
					else if (path is Transform[] ts)
						foreach (Transform tr in ts) points.Add(mLocal ? tr.localPosition : tr.position);
					if (points.Count == 0) points.Add(mFrom);
					mPath = points.ToArray();
					mFrom = mPath[0];
					mTo = mPath[mPath.Length - 1];
				}
				else
				{
					mTo = TargetVector("position", mFrom, true);
				}
				break;
			case Kind.Scale:
				mFrom = transform.localScale;
				mTo = TargetVector("scale", mFrom, false);
				break;
			case Kind.Rotate:
			{
				mFrom = mLocal ? transform.localEulerAngles : transform.eulerAngles;
				string mode = Arg("__rotatemode") as string;
				if (mode == "add" || mode == "by")
				{
					Vector3 amount = Amount();
					if (mode == "by") amount *= 360f;
					mTo = mFrom + amount;
				}
				else
				{
					Vector3 to = TargetVector("rotation", mFrom, false);
					mTo = new Vector3(
						mFrom.x + Mathf.DeltaAngle(mFrom.x, to.x),
						mFrom.y + Mathf.DeltaAngle(mFrom.y, to.y),
						mFrom.z + Mathf.DeltaAngle(mFrom.z, to.z));
				}
				break;
			}
			case Kind.Value:
				mValueFrom = Normalize(Arg("from"));
				mValueTo = Normalize(Arg("to"));
				break;
			case Kind.Color:
				mColorFrom = GetColor();
				mColorTo = mColorFrom;
				if (Arg("color") is Color c) mColorTo = c;
				if (Has("r")) mColorTo.r = ToFloat(Arg("r"));
				if (Has("g")) mColorTo.g = ToFloat(Arg("g"));
				if (Has("b")) mColorTo.b = ToFloat(Arg("b"));
				if (Has("a")) mColorTo.a = ToFloat(Arg("a"));
				break;
			case Kind.ShakePosition:
				mFrom = mLocal ? transform.localPosition : transform.position;
				mTo = Amount();
				break;
			case Kind.ShakeRotation:
				mFrom = mLocal ? transform.localEulerAngles : transform.eulerAngles;
				mTo = Amount();
				break;
			case Kind.PunchScale:
				mFrom = transform.localScale;
				mTo = Amount();
				break;
		}
	}

	// The end vector: a Vector3 or Transform under `key`, with "x"/"y"/"z" overriding single axes;
	// for a move given only some axes, only those axes are written.
	Vector3 TargetVector(string key, Vector3 current, bool maskAxes)
	{
		Vector3 v = current;
		object given = Arg(key);
		if (given is Vector3 gv) v = gv;
		else if (given is Transform gt)
		{
			if (mKind == Kind.Move) v = mLocal ? gt.localPosition : gt.position;
			else if (mKind == Kind.Scale) v = gt.localScale;
			else v = mLocal ? gt.localEulerAngles : gt.eulerAngles;
		}
		if (Has("x")) v.x = ToFloat(Arg("x"));
		if (Has("y")) v.y = ToFloat(Arg("y"));
		if (Has("z")) v.z = ToFloat(Arg("z"));
		if (maskAxes && given == null)
			mAxes = new bool[] { Has("x"), Has("y"), Has("z") };
		return v;
	}

	Vector3 Amount()
	{
		Vector3 v = (Arg("amount") is Vector3 a) ? a : Vector3.zero;
		if (Has("x")) v.x = ToFloat(Arg("x"));
		if (Has("y")) v.y = ToFloat(Arg("y"));
		if (Has("z")) v.z = ToFloat(Arg("z"));
		return v;
	}

	float Distance()
	{
		switch (mKind)
		{
			case Kind.Move:
				if (mPath != null)
				{
					float length = 0f;
					for (int i = 1; i < mPath.Length; i++) length += (mPath[i] - mPath[i - 1]).magnitude;
					return length;
				}
				return (mTo - mFrom).magnitude;
			case Kind.Value:
				if (mValueFrom is float f0 && mValueTo is float f1) return Mathf.Abs(f1 - f0);
				if (mValueFrom is Vector3 v0 && mValueTo is Vector3 v1) return (v1 - v0).magnitude;
				if (mValueFrom is Vector2 w0 && mValueTo is Vector2 w1) return (w1 - w0).magnitude;
				return 0f;
			default:
				return (mTo - mFrom).magnitude;
		}
	}

	// Sets the object to the tween's state at linear progress p (0..1).
	void Apply(float p)
	{
		float e = Ease(mEase, p);
		switch (mKind)
		{
			case Kind.Move:
			{
				Vector3 v = (mPath != null) ? PointOnPath(e) : mFrom + (mTo - mFrom) * e;
				Vector3 cur = mLocal ? transform.localPosition : transform.position;
				if (mAxes[0]) cur.x = v.x;
				if (mAxes[1]) cur.y = v.y;
				if (mAxes[2]) cur.z = v.z;
				if (mLocal) transform.localPosition = cur; else transform.position = cur;
				mCurrent = cur;
				break;
			}
			case Kind.Scale:
				transform.localScale = mFrom + (mTo - mFrom) * e;
				mCurrent = transform.localScale;
				break;
			case Kind.Rotate:
				SetEuler(mFrom + (mTo - mFrom) * e);
				break;
			case Kind.Value:
				mCurrent = Interpolate(mValueFrom, mValueTo, e);
				break;
			case Kind.Color:
			{
				Color c = mColorFrom + (mColorTo - mColorFrom) * e;
				SetColor(c);
				mCurrent = c;
				break;
			}
			case Kind.ShakePosition:
			{
				Vector3 v = (p >= 1f) ? mFrom : mFrom + Jitter(mTo * (1f - p));
				if (mLocal) transform.localPosition = v; else transform.position = v;
				mCurrent = v;
				break;
			}
			case Kind.ShakeRotation:
				SetEuler((p >= 1f) ? mFrom : mFrom + Jitter(mTo * (1f - p)));
				break;
			case Kind.PunchScale:
				transform.localScale = (p >= 1f) ? mFrom : mFrom + mTo * (Mathf.Sin(p * Mathf.PI * 6f) * (1f - p));
				mCurrent = transform.localScale;
				break;
		}
	}

	void SetEuler(Vector3 euler)
	{
		if (mLocal) transform.localRotation = Quaternion.Euler(euler);
		else transform.rotation = Quaternion.Euler(euler);
		mCurrent = euler;
	}

	static Vector3 Jitter(Vector3 amount)
	{
		return new Vector3(
			UnityEngine.Random.Range(-amount.x, amount.x),
			UnityEngine.Random.Range(-amount.y, amount.y),
			UnityEngine.Random.Range(-amount.z, amount.z));
	}

	/// <summary>
	/// The point moves along straight segments between the path points, placed by distance
	/// travelled; iTween's path is a curve (a Catmull-Rom spline) through the same points.
	/// </summary>
	Vector3 PointOnPath(float t)
	{
		if (mPath.Length == 1) return mPath[0];
		float total = Distance();
		if (total <= 0f) return mPath[mPath.Length - 1];
		float d = Mathf.Clamp01(t) * total;
		for (int i = 1; i < mPath.Length; i++)
		{
			float seg = (mPath[i] - mPath[i - 1]).magnitude;
			if (d <= seg && seg > 0f) return mPath[i - 1] + (mPath[i] - mPath[i - 1]) * (d / seg);
			d -= seg;
		}
		return mPath[mPath.Length - 1];
	}

	object CurrentValueAt(float p)
	{
		Apply(p);
		return mCurrent;
	}

	// A widget's colour where the object has one, else its renderer's material colour.
	Color GetColor()
	{
		UIWidget w = GetComponent<UIWidget>();
		if (w != null) return w.color;
		Renderer r = GetComponent<Renderer>();
		if (r != null && r.material != null) return r.material.color;
		return Color.white;
	}

	/// <summary>
	/// An NGUI widget is coloured first, otherwise the renderer's material; only the object itself
	/// is changed. iTween's ColorTo has no NGUI handling, and it also colours the object's children
	/// unless includechildren is false.
	/// </summary>
	void SetColor(Color c)
	{
		UIWidget w = GetComponent<UIWidget>();
		if (w != null) { w.color = c; return; }
		Renderer r = GetComponent<Renderer>();
		if (r != null && r.material != null) r.material.color = c;
	}

	static object Normalize(object v)
	{
		if (v is int || v is double || v is long || v is short || v is decimal) return Convert.ToSingle(v);
		return v;
	}

	static object Interpolate(object from, object to, float e)
	{
		if (from is float f0 && to is float f1) return f0 + (f1 - f0) * e;
		if (from is Vector3 v0 && to is Vector3 v1) return v0 + (v1 - v0) * e;
		if (from is Vector2 w0 && to is Vector2 w1) return w0 + (w1 - w0) * e;
		if (from is Color c0 && to is Color c1) return c0 + (c1 - c0) * e;
		if (from is Rect r0 && to is Rect r1)
			return new Rect(r0.x + (r1.x - r0.x) * e, r0.y + (r1.y - r0.y) * e, r0.width + (r1.width - r0.width) * e, r0.height + (r1.height - r0.height) * e);
		return (e >= 1f) ? to : from;
	}

	// ---- callbacks -----------------------------------------------------------------------------

	void Call(string key, object value)
	{
		object handler = Arg(key);
		if (handler == null) return;
		bool hasParams = Has(key + "params");
		object param = Arg(key + "params");
		GameObject target = (Arg(key + "target") as GameObject) ?? gameObject;

		if (handler is string method)
		{
			if (string.IsNullOrEmpty(method) || target == null) return;
			object arg = hasParams ? param : (mKind == Kind.Value ? value : null);
			target.SendMessage(method, arg, SendMessageOptions.DontRequireReceiver);
		}
		else if (handler is Delegate d)
		{
			ParameterInfo[] ps = d.GetType().GetMethod("Invoke").GetParameters();
			object[] args = null;
			if (ps.Length == 1)
			{
				Type pt = ps[0].ParameterType;
				if (hasParams && (param == null ? !pt.IsValueType : pt.IsInstanceOfType(param))) args = new[] { param };
				else if (value != null && pt.IsInstanceOfType(value)) args = new[] { value };
				else args = new[] { pt.IsValueType ? Activator.CreateInstance(pt) : null };
			}
			try { d.DynamicInvoke(args); }
			catch (TargetInvocationException ex) { ExceptionDispatchInfo.Capture(ex.InnerException).Throw(); }
		}
	}

	// ---- stopping and queries ------------------------------------------------------------------

	static iTween[] TweensOn(GameObject target)
	{
		return (target == null) ? new iTween[0] : target.GetComponents<iTween>();
	}

	public static void Stop(GameObject target)
	{
		foreach (iTween t in TweensOn(target)) t.Stop();
	}

	public static void StopByName(GameObject target, string name)
	{
		foreach (iTween t in TweensOn(target))
			if (t._name == name) t.Stop();
	}

	public static void StopAndCompleteByName(GameObject target, string name)
	{
		foreach (iTween t in TweensOn(target))
			if (t._name == name && !t.mStopped) t.Finish();
	}

	public static bool IsRunningByName(GameObject target, string name)
	{
		foreach (iTween t in TweensOn(target))
			if (t._name == name && !t.mStopped) return true;
		return false;
	}

	public static void Pause(GameObject target)
	{
		foreach (iTween t in TweensOn(target)) t.mPaused = true;
	}

	// Tweens live on their objects and go with them: there is no list to clear.
	public static void ClearInvalidTweeens() { }

	// ---- helpers -------------------------------------------------------------------------------

	bool Has(string key) { return mArgs.ContainsKey(key); }

	object Arg(string key)
	{
		object v;
		return mArgs.TryGetValue(key, out v) ? v : null;
	}

	static float ToFloat(object v) { return Convert.ToSingle(v); }

	static T ToEnum<T>(object v, T fallback) where T : struct
	{
		if (v is T t) return t;
		T parsed;
		if (v != null && Enum.TryParse<T>(v.ToString(), true, out parsed)) return parsed;
		return fallback;
	}

	static float Ease(EaseType type, float t)
	{
		const float back = 1.70158f;
		switch (type)
		{
			case EaseType.easeInQuad: return t * t;
			case EaseType.easeOutQuad: return 1f - (1f - t) * (1f - t);
			case EaseType.easeInOutQuad: return t < 0.5f ? 2f * t * t : 1f - Mathf.Pow(-2f * t + 2f, 2f) / 2f;
			case EaseType.easeInCubic: return t * t * t;
			case EaseType.easeInQuart: return t * t * t * t;
			case EaseType.easeOutQuart: return 1f - Mathf.Pow(1f - t, 4f);
			case EaseType.easeInOutQuart: return t < 0.5f ? 8f * t * t * t * t : 1f - Mathf.Pow(-2f * t + 2f, 4f) / 2f;
			case EaseType.easeInQuint: return t * t * t * t * t;
			case EaseType.easeInSine: return 1f - Mathf.Cos(t * Mathf.PI / 2f);
			case EaseType.easeOutSine: return Mathf.Sin(t * Mathf.PI / 2f);
			case EaseType.easeInOutSine: return -(Mathf.Cos(Mathf.PI * t) - 1f) / 2f;
			case EaseType.easeInExpo: return t <= 0f ? 0f : Mathf.Pow(2f, 10f * t - 10f);
			case EaseType.easeOutExpo: return t >= 1f ? 1f : 1f - Mathf.Pow(2f, -10f * t);
			case EaseType.easeInBack: return (back + 1f) * t * t * t - back * t * t;
			case EaseType.easeOutBack: return 1f + (back + 1f) * Mathf.Pow(t - 1f, 3f) + back * Mathf.Pow(t - 1f, 2f);
			case EaseType.easeOutElastic:
				if (t <= 0f) return 0f;
				if (t >= 1f) return 1f;
				return Mathf.Pow(2f, -10f * t) * Mathf.Sin((t * 10f - 0.75f) * (2f * Mathf.PI / 3f)) + 1f;
			default: return t;
		}
	}
}
