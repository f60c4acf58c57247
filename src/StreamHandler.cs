using System;
using System.IO;
using System.Text;

/// <summary>
/// Writes log records to a file stream.
/// </summary>
/// <description>
/// The object creating a StreamHandler is responsible for closing the stream resource.
/// </description>
public class StreamHandler : LogHandler, IDisposable {

	// backing writer used to actually write to the stream
	StreamWriter _writer;

	// whether or not we are disposed
	bool disposed = false;

	/// <summary>
	/// Creates a new instance of StreamHandler with the specified stream and encoding.
	/// </summary>
	public StreamHandler (System.IO.Stream stream, System.Text.Encoding encoding)
		: base () {
		_writer = new StreamWriter(stream, encoding);
	}

	/// <summary>
	/// Creates a new instance of StreamHandler with the specified stream using the default encoding.
	/// </summary>
	public StreamHandler (System.IO.Stream stream)
		: base () {
		_writer = new StreamWriter(stream);
	}

	/// <summary>
	/// Finalizes an instance of the <see cref="StreamHandler"/> class.
	/// </summary>
	~StreamHandler () {
		Dispose(false);
	}

	/// <summary>
	/// Close this instance.
	/// </summary>
	public void Close () {
		Dispose();
	}

	/// <summary>
	/// Dispose this instance.
	/// </summary>
	public void Dispose () {
		Dispose(true);
		GC.SuppressFinalize(this);
	}

	/// <summary>
	/// Emit the specified record to the stream.
	/// </summary>
	/// <param name='record'>Record.</param>
	protected override void Emit (LogRecord record) {
		_writer.WriteLine(Format(record));
		_writer.Flush();
	}

	/// <summary>
	/// Dispose the specified disposing.
	/// </summary>
	/// <param name='disposing'>Disposing.</param>
	protected virtual void Dispose (bool disposing) {
		if (disposed) {
			return;
		}
		if (disposing) {
			_writer.Dispose();
		}
		disposed = true;
	}
}
