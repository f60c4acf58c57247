using UnityEngine;

/// <summary>
/// Sends log records into the Unity console.
/// </summary>
public class UnityConsoleHandler : LogHandler {

	/// <summary>
	/// Creates a new instance of UnityConsoleHandler.
	/// </summary>
	public UnityConsoleHandler ()
		: base() {
	}

	/// <summary>
	/// Emit the the specified record.
	/// </summary>
	/// <param name='record'>Record.</param>
	protected override void Emit (LogRecord record) {
		if (record.level < 30) {
			Debug.Log(Format(record));
		}
		else if (record.level < 40) {
			Debug.LogWarning(Format(record));
		}
		else {
			Debug.LogError(Format(record));
		}
	}
}
