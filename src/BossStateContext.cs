using UnityEngine;

/// <summary>
/// ボスステートコンテキスト
/// </summary>
public class BossStateContext : CharacterStateContext<Monster> {
}
