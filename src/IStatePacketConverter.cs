/// <summary>
/// Converts a state into the coop packet that carries it and back (named in a packet's
/// StatePacketAttribute, used by Coop_Model_StatePacket).
/// </summary>
public interface IStatePacketConverter
{
	IState ToState(Coop_Model_StatePacket packet);

	Coop_Model_StatePacket ToPacket(IState state);
}
