/*
 * Marks a point in the stage with an event ID and reports activity on it to StageManager. It
 * reports on start, on touch when a Player-layer collider enters, and on attack for the
 * PlayerAction layer, but never when the ID is -1. SaveData snapshots its name, ID and transform.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class StageEvent : StageObject {
    [Serializable]
    public class SaveData {
        public string name = string.Empty;
        public int eventID = -1;
        public Vector3 position = Vector3.zero;
        public Quaternion rotation = Quaternion.identity;
        public Vector3 scale = Vector3.one;

        /// <summary>
        /// Takes world position and rotation but local scale from ev's myTransform.
        /// </summary>
        public void SetParam(StageEvent ev) {
            name = ev.name;
            eventID = ev.EventID;
            position = ev.myTransform.position;
            rotation = ev.myTransform.rotation;
            scale = ev.myTransform.localScale;
        }
    }

    [SerializeField]
    int eventID = -1;
    public int EventID {
        get { return eventID; }
        set { eventID = value; }
    }

    /// <summary>
    /// Set in OnTriggerEnter on a Player-layer touch and cleared in LateUpdate, so it reads true
    /// only between the touch and this object's next LateUpdate.
    /// </summary>
    public bool IsTouchTrigger { get; private set; }

    int generalPropertys;

    protected override void Start() {
        base.Start();

        if (eventID != -1) {
            Singleton<StageManager>.I.OnStartEvent(this);
        }
    }

    protected override void Update() {
        base.Update();
    }

    protected override void LateUpdate() {
        IsTouchTrigger = false;

        base.LateUpdate();
    }

    protected virtual void OnTriggerEnter(Collider collider) {
        if (eventID != -1) {
            if (collider.gameObject.layer == LayerMask.NameToLayer("Player")) {
                Singleton<StageManager>.I.OnTouchEvent(this);
                IsTouchTrigger = true;
            }
            if (collider.gameObject.layer == LayerMask.NameToLayer("PlayerAction")) {
                Singleton<StageManager>.I.OnAttackEvent(this);
            }
        }
    }

    protected override void OnDestroy() {
        base.OnDestroy();
    }

    /// <summary>
    /// Destroys every object StageManager returns for eventeId. Unity's Destroy is deferred, so
    /// those objects remain until the end of the frame.
    /// </summary>
    void DestroyObject(int eventeId) // 同一EventIDのオブジェクトの削除
    {
        List<StageObject> destroyList = Singleton<StageManager>.I.GetObjects(eventeId);

        foreach (StageObject stageObj in destroyList) {
            Destroy(stageObj.gameObject);
        }
    }

    void DestroyMyself() {
        Destroy(gameObject);
    }

}
