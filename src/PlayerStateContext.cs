/// <summary>
/// プレイヤーステートコンテキスト
/// </summary>
public class PlayerStateContext : CharacterStateContext<Player>{
}
