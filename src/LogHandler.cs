using System;

/// <summary>
/// Base of the log handlers (StreamHandler, FileHandler, UnityConsoleHandler): a logger hands it
/// each record (Handle), the handler writes it out (Emit) in the text Format makes of it.
/// </summary>
public abstract class LogHandler {

	/// <summary>
	/// Creates a new instance of LogHandler.
	/// </summary>
	protected LogHandler () {
	}

	/// <summary>
	/// Handles the specified record: emits it.
	/// </summary>
	/// <param name="record">Record.</param>
	public void Handle (LogRecord record) {
		Emit(record);
	}

	/// <summary>
	/// Writes the specified record out.
	/// </summary>
	/// <param name="record">Record.</param>
	protected abstract void Emit (LogRecord record);

	/// <summary>
	/// Formats the specified record: time, level, logger and message, then the exception and the
	/// stack trace where the record has them.
	/// </summary>
	/// <param name="record">Record.</param>
	public virtual string Format (LogRecord record) {
		string text = string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} {1} {2}: {3}",
			record.time, record.levelName, record.loggerName, record.formattedMessage);
		if (record.exception != null) {
			text += Environment.NewLine + record.exception;
		}
		if (record.stackTrace != null) {
			text += Environment.NewLine + record.stackTrace;
		}
		return text;
	}
}
