// The debug helpers' Logging hierarchy. A record goes to its logger's handlers and up to the
// handlers of every logger above it ("Game.Boot" -> "Game" -> ""), if its level is on; the stream and
// file handlers write it formatted, one line a record.
using System.IO;
using System.Text;
using Xunit;

[Collection("Engine")]
public class LoggingTests
{
	[Fact]
	public void ARecordGoesUpTheLoggerHierarchyToEachHandler()
	{
		string file = Path.GetTempFileName();
		MemoryStream stream = new MemoryStream();
		Logger game = Logging.GetLogger("LoggingTests");
		Logger boot = Logging.GetLogger("LoggingTests.Boot");
		StreamHandler streamHandler = new StreamHandler(stream, new UTF8Encoding(false));
		FileHandler fileHandler = new FileHandler(file, FileMode.Create, Encoding.UTF8);
		game.AddHandler(streamHandler);
		boot.AddHandler(fileHandler);
		boot.minLevel = 20;
		try
		{
			boot.LogDebug("not shown");
			boot.LogWarning("title in {0} frames", 20);
			game.AddFilter(record => !record.message.StartsWith("secret"));
			game.LogError("secret");
			game.LogInfo("at the title");
		}
		finally
		{
			game.RemoveHandler(streamHandler);
			boot.RemoveHandler(fileHandler);
			fileHandler.Close();
			streamHandler.Close();
		}

		string[] up = Encoding.UTF8.GetString(stream.ToArray()).TrimEnd().Split('\n');
		string[] own = File.ReadAllText(file).TrimEnd().Split('\n');
		File.Delete(file);
		Assert.Equal(2, up.Length);
		Assert.EndsWith("WARNING LoggingTests.Boot: title in 20 frames", up[0].TrimEnd());
		Assert.EndsWith("INFO LoggingTests: at the title", up[1].TrimEnd());
		Assert.Single(own);
		Assert.EndsWith("WARNING LoggingTests.Boot: title in 20 frames", own[0].TrimEnd());
	}
}
