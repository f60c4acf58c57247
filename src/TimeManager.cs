using UnityEngine;

/// <summary>
/// The game's clocks. The 3D world runs on Unity's scaled time (DeltaTime3D, TimeScale,
/// SetTimeScale); StopTimeScale halts it (time scale 0) and ResetTimeScaleFromStop gives back
/// the scale it had, or the one set while it was stopped. The UI runs on time that the time scale
/// never touches: DeltaTimeUI is the unscaled frame time, RealTimeSpan the real seconds between
/// the last two frames.
/// </summary>
public class TimeManager : Singleton<TimeManager>
{
	bool m_IsStop = false;

	float m_ScaleBeforeStop = 1f;

	float m_LastRealTime;

	/// <summary>
	/// 3D (game world) frame time: scaled by the time scale, 0 while stopped.
	/// </summary>
	public float DeltaTime3D
	{
		get { return Time.deltaTime; }
	}

	/// <summary>
	/// UI frame time: not scaled, not stopped.
	/// </summary>
	public float DeltaTimeUI
	{
		get { return Time.unscaledDeltaTime; }
	}

	/// <summary>
	/// Real seconds between the last two frames.
	/// </summary>
	public float RealTimeSpan { get; private set; }

	public float TimeScale
	{
		get { return Time.timeScale; }
	}

	protected override void Awake()
	{
		base.Awake();
		m_LastRealTime = Time.realtimeSinceStartup;
	}

	void Update()
	{
		float now = Time.realtimeSinceStartup;
		RealTimeSpan = now - m_LastRealTime;
		m_LastRealTime = now;
	}

	public void SetTimeScale(float scale)
	{
		if (m_IsStop)
		{
			// Stopped: the scale is taken up again when the stop ends.
			m_ScaleBeforeStop = scale;
			return;
		}
		Time.timeScale = scale;
	}

	public void StopTimeScale()
	{
		if (m_IsStop)
		{
			return;
		}
		m_ScaleBeforeStop = Time.timeScale;
		Time.timeScale = 0f;
		m_IsStop = true;
	}

	public void ResetTimeScaleFromStop()
	{
		if (!m_IsStop)
		{
			return;
		}
		m_IsStop = false;
		Time.timeScale = m_ScaleBeforeStop;
	}
}
