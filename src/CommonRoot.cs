/// <summary>
/// The root object of the Common scene, for what is to live under it (found as
/// Singleton&lt;CommonRoot&gt;.I).
/// </summary>
public class CommonRoot : Singleton<CommonRoot>
{
}
