/*
 * Opens a write-only file stream and hands it to StreamHandler, which writes records there.
 */
using System.IO;

/// <summary>
/// File handler.
/// </summary>
public class FileHandler : StreamHandler {

	/// <summary>
	/// fileMode decides whether an existing file is appended to, truncated or rejected.
	/// </summary>
	public FileHandler (string path, FileMode fileMode, System.Text.Encoding encoding)
		: base(new FileStream(path, fileMode, FileAccess.Write), encoding) {
	}
}
