/// <summary>
/// An object that can catch (swallow, hold) a character: CharacterStatePredation tells it when
/// the character is caught and when it is released.
/// </summary>
public interface ICatchable
{
	void OnCatchTarget(Character target);

	void OnReleaseTarget(Character target);
}
