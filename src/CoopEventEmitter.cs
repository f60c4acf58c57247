/*
 * Base for components that periodically build a coop model and broadcast it as an in-game event.
 * Start launches one endless coroutine. Each pass waits a frame while play isn't user
 * controllable. Otherwise it asks the subclass for a model, sends it when the socket is connected
 * and the model is non-null, then waits the emission interval.
 */
using UnityEngine;
using System.Collections;

public abstract class CoopEventEmitter : MonoBehaviour {
    private const float DEFAULT_EMISSION_INTERVAL = 10f;

    protected StageObject owner;

    #region Com
    [SerializeField]
    private float emissionInterval = DEFAULT_EMISSION_INTERVAL;
    public float EmissionInterval {
        get { return emissionInterval; }
        set { emissionInterval = value; }
    }
    #endregion

    protected abstract Coop_Model_Base CreateCoopEvent();

    private IEnumerator EmitCoopEvent(float interval) {
        while (true) {
            if (!Singleton<StageManager>.IsValid() || !Singleton<StageManager>.I.IsUserControlable()) {
                yield return new WaitForEndOfFrame();
                continue;
            }

            var model = CreateCoopEvent();
            if (Singleton<ValnetixWebSocket>.I.IsConnected() && model != null) {
                try {
                    // A failed send is logged and the loop keeps running, so one bad model does
                    // not stop later emissions.
                    Singleton<CoopManager>.I.SendInGameEventPacketBroadcast(model, model.GetType(), false, (System.Func<Coop_Model_ACK, bool>)null);
                } catch (System.Exception e) {
                    Debug.LogError("Error CoopEventEmitter " + e.ToString());
                }
            }

            // The field is read on each pass, so a change to EmissionInterval applies from the
            // next wait.
            yield return new WaitForSeconds(emissionInterval);
        }
    }

    // Use this for initialization
    void OnEnable() {
        owner = GetComponent<StageObject>();
    }

    void Start() {
        StartCoroutine(EmitCoopEvent(emissionInterval));
    }
}
