/// <summary>
/// Asset paths of the UI: ResourcesPath is the model shown for a character, "__ID__" standing
/// for its id.
/// </summary>
public static class UI_Resources
{
	public const string ResourcesPath = "CharacterView/Prefabs/__ID__.prefab";
}
