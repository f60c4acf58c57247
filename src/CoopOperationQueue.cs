using UnityEngine;

/// <summary>
/// Coop用の操作キュー
/// </summary>
public class CoopOperationQueue : OperationQueue
{
    /// <summary>
    /// 自身のインスタンス
    /// </summary>
	private static CoopOperationQueue _sharedQueue;
	
    /// <summary>
    /// Gets the shared queue.
    /// </summary>
    /// <value>
    /// 自身のインスタンス
    /// </value>
	public static CoopOperationQueue SharedQueue { get { return _sharedQueue; } }
	
    /// <summary>
    /// Awake this instance.
    /// Unity API
    /// </summary>
	void Awake()
	{
		_sharedQueue = GetComponent<CoopOperationQueue> ();
	}
}
