/// <summary>
/// The state of a user building (TownModel.BuiltBuildingInfo.status) as the town reads it: the
/// numbers the server sends, the same as BuiltBuildingModel.Status.
/// </summary>
public enum TownBuildingState
{
	Constructing = (int)BuiltBuildingModel.Status.Construct,	// 建築中（建設・レベルアップ）
	Complete = (int)BuiltBuildingModel.Status.Built,			// 完成
	Storage = (int)BuiltBuildingModel.Status.Storage,		// 保管
	Destroy = (int)BuiltBuildingModel.Status.Destroy,		// 撤去中（障害物）
}
