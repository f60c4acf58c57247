using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

/// <summary>
/// A delegate for logging filtering.
/// </summary>
public delegate bool LogFilter (LogRecord record);

/// <summary>
/// Provides facilities for logging.
/// </summary>
/// <description>
/// Logger's are organized into a hierarchy based on the dot-separated namespacing
/// used for logger names. For example, a logger named "Demo.Tutorials" is a child of
/// the logger named "Demo". Note the period (.) is used as a separator, and is not part of a name.
/// 
/// The name "" is the root of the logger hierarchy. All loggers are descendants of
/// this root.
/// </description>
public class Logger {

	// backing stroage for filter
	LogFilter _filter;

	// backing storage for handlers
	List<LogHandler> _handlers = new List<LogHandler>();

	/// <summary>
	/// Creates a new instance of Logger with the specified name.
	/// </summary>
	/// <param name="name">The name of the logger.</param>
	public Logger (string name) {
		this.name = name;
		minLevel = 0;
	}

	/// <summary>
	/// Gets the name of the logger.
	/// </summary>
	/// <value>The name.</value>
	public string name {
		get;
		private set;
	}

	/// <summary>
	/// Gets or sets the minimum level of the logger.
	/// </summary>
	/// <value>The minimum log level.</value>
	public int minLevel {
		get;
		set;
	}

	/// <summary>
	/// Determines whether or not the logger will log messages of the specified level.
	/// </summary>
	/// <returns><c>true</c> if logger is enabled for level; otherwise, <c>false</c>.</returns>
	/// <param name="level">The log level to check.</param>
	public bool IsEnabledForLevel (int level) {
		return level > Logging.disabledLevel && level >= minLevel;
	}

	/// <summary>
	/// Adds the handler to the logger.
	/// </summary>
	/// <param name="handler">Handler.</param>
	public void AddHandler (LogHandler handler) {
		_handlers.Add(handler);
	}

	/// <summary>
	/// Removes the handler from the logger.
	/// </summary>
	/// <param name="handler">Handler.</param>
	public void RemoveHandler (LogHandler handler) {
		_handlers.Remove(handler);
	}

	/// <summary>
	/// Add the specified log filter to the logger. Log filters decide which messages should be logged
	/// by the handler.
	/// </summary>
	/// <param name="filter">The filter to add.</param>
	public void AddFilter (LogFilter filter) {
		_filter += filter;
	}

	/// <summary>
	/// Removes the specified log filter from the logger.
	/// </summary>
	/// <param name="filter">The filter to remove.</param>
	public void RemoveFilter (LogFilter filter) {
		_filter -= filter;
	}

	/// <summary>
	/// Log the specified level and message with arguments.
	/// </summary>
	/// <param name="level">The log level of the message</param>
	/// <param name="message">The message to log. This may contain format specifiers.</param>
	/// <param name="args">Arguments that can be formatted into <paramref name="message"/>.</param>
	public void Log (int level, string message, params object[] args) {
		StackTrace stackTrace = null;
		Log(level, message, args, stackTrace, null);
	}

	/// <summary>
	/// Log the specified message at the debug level.
	/// </summary>
	/// <param name="message">The message to log. This may contain format specifiers.</param>
	/// <param name="args">Arguments that can be formatted into <paramref name="message"/>.</param>
	public void LogDebug (string message, params object[] args) {
		StackTrace stackTrace = null;
		Log(10, message, args, stackTrace, null);
	}

	/// <summary>
	/// Log the specified message at the info level.
	/// </summary>
	/// <param name="message">The message to log. This may contain format specifiers.</param>
	/// <param name="args">Arguments that can be formatted into <paramref name="message"/>.</param>
	public void LogInfo (string message, params object[] args) {
		StackTrace stackTrace = null;
		Log(20, message, args, stackTrace, null);
	}

	/// <summary>
	/// Log the specified message at the warning level.
	/// </summary>
	/// <param name="message">The message to log. This may contain format specifiers.</param>
	/// <param name="args">Arguments that can be formatted into <paramref name="message"/>.</param>
	public void LogWarning (string message, params object[] args) {
		StackTrace stackTrace = null;
		Log(30, message, args, stackTrace, null);
	}

	/// <summary>
	/// Log the specified message at the error level.
	/// </summary>
	/// <param name="message">The message to log. This may contain format specifiers.</param>
	/// <param name="args">Arguments that can be formatted into <paramref name="message"/>.</param>
	public void LogError (string message, params object[] args) {
		StackTrace stackTrace = null;
		Log(40, message, args, stackTrace, null);
	}

	/// <summary>
	/// Log the specified message at the critical level.
	/// </summary>
	/// <param name="message">The message to log. This may contain format specifiers.</param>
	/// <param name="args">Arguments that can be formatted into <paramref name="message"/>.</param>
	public void LogCritical (string message, params object[] args) {
		StackTrace stackTrace = null;
		Log(50, message, args, stackTrace, null);
	}

	/// <summary>
	/// Logs an exception.
	/// </summary>
	/// <param name="exception">The exception that occurred.</param>
	/// <param name="message">The message to log. This may contain format specifiers.</param>
	/// <param name="args">Arguments that can be formatted into <paramref name="message"/>.</param>
	public void LogException (Exception exception, string message, params object[] args) {
		StackTrace stackTrace = null;
		Log(40, message, args, stackTrace, exception);
	}

	/// <summary>
	/// Log the specified level, message and args with the stackTrace and exception.
	/// </summary>
	/// <param name="level">Level.</param>
	/// <param name="message">Message.</param>
	/// <param name="args">Arguments.</param>
	/// <param name="stackTrace">Stack trace.</param>
	/// <param name="exception">Exception.</param>
	public void Log (int level, string message, object[] args, StackTrace stackTrace, Exception exception) {
		Log(new LogRecord(name, level, message, args, stackTrace, exception), true);
	}

	/// <summary>
	/// Log the specified record and notifyParents.
	/// </summary>
	/// <description>
	/// If notifyParents is true then all ancestor loggers will be given the log record to log too.
	/// The same loggers are given the log record with notifyParentes set to false so that handlers
	/// aren't given the log message multiple times.
	/// </description>
	/// <param name="record">Record.</param>
	/// <param name="notifyParents">If set to <c>true</c> notify parents.</param>
	void Log (LogRecord record, bool notifyParents) {
		if (!IsEnabledForLevel(record.level)) {
			return;
		}

		if (_filter != null && !_filter(record)) {
			return;
		}

		foreach (LogHandler handler in _handlers) {
			handler.Handle(record);
		}

		if (notifyParents) {
			foreach (Logger parentLogger in Logging.GetParentLoggers(name)) {
				parentLogger.Log(record, false);
			}
		}
	}
}

/// <summary>
/// Represents a log record generated by a call to one of the Logger's log methods.
/// </summary>
/// <description>
/// All of the parameters to the constructor are set as properties.
/// 
/// Note that the <see cref="formattedMessage"/> property uses <see cref="string.Format"/> to
/// perform formatting and substituion of the message with supplied args. If performance is important
/// then you should check to see if the logger is enabled for the level before logging the message.
/// </description>
public class LogRecord {

	string _message;
	object[] _args;
	DateTime _time;

	/// <summary>
	/// Creates a new instance of LogRecord.
	/// </summary>
	/// <param name="loggerName">Logger name.</param>
	/// <param name="level">Level.</param>
	/// <param name="message">Message.</param>
	/// <param name="args">Arguments.</param>
	/// <param name="exception">Exception.</param>
	public LogRecord (string loggerName, int level, string message, object[] args, StackTrace stackTrace, Exception exception) {
		this.loggerName = loggerName;
		this.level = level;
		_message = message;
		_args = args;
		this.stackTrace = stackTrace;
		this.exception = exception;
		_time = DateTime.Now;
	}

	/// <summary>
	/// Gets the name of the logger.
	/// </summary>
	/// <value>The name of the logger.</value>
	public string loggerName {
		get;
		private set;
	}

	/// <summary>
	/// Gets the log level.
	/// </summary>
	/// <value>The log level.</value>
	public int level {
		get;
		private set;
	}

	/// <summary>
	/// Gets the name of the log level in a human friendly format.
	/// </summary>
	/// <value>The name of the log level.</value>
	public string levelName {
		get {
			return Logging.GetLevelName(level);
		}
	}

	/// <summary>
	/// Gets the log message with format specifiers.
	/// </summary>
	/// <value>The log message.</value>
	public string message {
		get {
			return _message;
		}
	}

	/// <summary>
	/// Gets the format args.
	/// </summary>
	/// <value>The format arguments.</value>
	public object[] args {
		get {
			return _args;
		}
	}

	/// <summary>
	/// Gets the formattedMessage message. This is a formatted and substituted message using <see cref="string.Format"/>.
	/// </summary>
	/// <value>The formatted message.</value>
	public string formattedMessage {
		get {
			if (_args == null || _args.Length < 1) {
				return _message;
			}
			return string.Format(_message, _args);
		}
	}

	/// <summary>
	/// Gets the stack trace if one was recorded.
	/// </summary>
	/// <value>The stack trace.</value>
	public StackTrace stackTrace {
		get;
		private set;
	}

	/// <summary>
	/// Gets the exception if one was thrown.
	/// </summary>
	/// <value>The exception.</value>
	public Exception exception {
		get;
		private set;
	}

	/// <summary>
	/// Gets the time of when the record was created.
	/// </summary>
	/// <value>The time.</value>
	public DateTime time {
		get {
			return _time;
		}
	}
}

/// <summary>
/// The logging module: the level names, the level at and below which nothing is logged, and the
/// loggers by name. GetLogger gives the one logger of a name; the parents of a logger are the
/// loggers of its dot-separated name's prefixes, up to the root "".
/// </summary>
public static class Logging {

	// backing storage for the loggers by name
	static Dictionary<string, Logger> _loggers = new Dictionary<string, Logger>();

	/// <summary>
	/// Messages of this level and below are not logged by any logger (0: none disabled).
	/// </summary>
	public static int disabledLevel = 0;

	/// <summary>
	/// Gets the name of the log level: DEBUG (10), INFO (20), WARNING (30), ERROR (40),
	/// CRITICAL (50), otherwise "Level n".
	/// </summary>
	/// <returns>The level name.</returns>
	/// <param name="level">The log level.</param>
	public static string GetLevelName (int level) {
		switch (level) {
		case 10: return "DEBUG";
		case 20: return "INFO";
		case 30: return "WARNING";
		case 40: return "ERROR";
		case 50: return "CRITICAL";
		}
		return "Level " + level;
	}

	/// <summary>
	/// Gets the logger of the specified name, making it on first use.
	/// </summary>
	/// <returns>The logger.</returns>
	/// <param name="name">The logger's name ("" for the root).</param>
	public static Logger GetLogger (string name) {
		Logger logger;
		if (!_loggers.TryGetValue(name, out logger)) {
			logger = new Logger(name);
			_loggers.Add(name, logger);
		}
		return logger;
	}

	/// <summary>
	/// Gets the existing ancestors of the named logger, nearest first, the root last.
	/// </summary>
	/// <returns>The parent loggers.</returns>
	/// <param name="name">The logger's name.</param>
	public static IEnumerable<Logger> GetParentLoggers (string name) {
		string parentName = name;
		while (parentName.Length > 0) {
			int dot = parentName.LastIndexOf('.');
			parentName = dot < 0 ? string.Empty : parentName.Substring(0, dot);
			Logger parent;
			if (_loggers.TryGetValue(parentName, out parent)) {
				yield return parent;
			}
		}
	}
}
