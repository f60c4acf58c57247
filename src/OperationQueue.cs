/*
 * Runs queued actions in Update once each action's delay has passed since it was added. Adding and
 * running lock the same list, so actions can be added from other threads. Due actions run in list
 * order; an exception in one is logged and does not stop the rest. All actions that ran are
 * removed after the pass.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// 処理をキューにためて、順次更新する機能を持つ。
/// 
/// 主にパケットは受信した順に適用する必要があるため。
/// </summary>
public class OperationQueue : MonoBehaviour
{
    /// <summary>
    /// A struct compares by field values, so the removal after a pass matches entries by Time,
    /// Action and Delay.
    /// </summary>
    private struct Operation
    {
        public DateTime Time;
        public Action Action;
        public TimeSpan Delay;
    }


    /// <summary>
    /// 待機中の処理
    /// </summary>
    private List<Operation> _waitingOperations = new List<Operation>();


    /// <summary>
    /// 処理を追加
    /// </summary>
    /// <param name="operation"></param>
    public void AddOperation(Action operation, TimeSpan delay)
    {
        lock (_waitingOperations)
        {
            _waitingOperations.Add(new Operation() { Time = DateTime.Now, Action = operation, Delay = delay });
        }
    }


    /// <summary>
    /// 処理を追加
    /// 
    /// すぐに実行する。
    /// </summary>
    /// <param name="operation"></param>
    public void AddOperation(Action operation)
    {
        // A zero delay makes the action due on the next Update.
        AddOperation(operation, TimeSpan.Zero);
    }


    /// <summary>
    /// Updateで毎フレーム待機中の処理をチェックし、実行する
    /// </summary>
    private void Update()
    {
        lock (_waitingOperations)
        {
            // ディレイ済み、まだ未着手のもの
            var operations = (from o in _waitingOperations
                              where DateTime.Now - o.Time >= o.Delay
                              select o).ToArray();
            foreach (var o in operations)
            {
                try
                {
                    o.Action();
                }
                catch (Exception exception)
                {
                    Debug.LogError(exception.ToString(), this);
                }
            }

            // Only the actions that ran in this pass are removed; actions added by them, or not
            // yet due, stay for a later frame.
            _waitingOperations.RemoveAll(o => operations.Contains(o));
        }
    }
}
