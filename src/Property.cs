/// <summary>
/// Holds one shared, writable string used as the app's bundle identifier.
/// </summary>
public static class Property {
	public static string BundleIdentifier = "com.example.game";
}
