/// <summary>
/// Stage loading's built-in effects: the ids under which the stage's standing effects sit in the
/// effect table (EffectManager.Create takes them as ints).
/// </summary>
public class StageLoader
{
	public enum BuildinEffectType
	{
		CharacterChangeAppear = 0,	// キャラ交代の登場
		Counter = 1,				// カウンター
		Provocation = 2,			// 挑発
		SpFull = 3,					// SP満タン
	}
}
