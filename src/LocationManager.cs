/*
 * Acquires the device location once through Unity's Input.location service and keeps the result as
 * latitude, longitude and a status. GetLocation starts a coroutine that clears the coordinates,
 * sets ACQUIRING and waits up to about ten seconds for the service to leave Initializing. It then
 * records TIME_OUT, FAILED or COMPLETE, stops the service and calls the optional callback on each
 * of these paths. IsCompleted yields until the status leaves ACQUIRING. GenerateLocationOption
 * formats the stored coordinates together with an MD5 hex digest of them.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Security.Cryptography;
using System.Text;

public class LocationManager : Singleton<LocationManager>
{
    public enum STATUS
    {
        NONE = -1,
        ACQUIRING,
        TIME_OUT,
        FAILED,
        COMPLETE,
    }

    [SerializeField]
    private float m_Latitude;

    [SerializeField]
    private float m_Longitude;

    [SerializeField]
    private LocationManager.STATUS m_CurrentStatus = LocationManager.STATUS.NONE;

    public LocationManager.STATUS CurrentStatus
    {
        get { return m_CurrentStatus; }
        private set { m_CurrentStatus = value; }
    }

    public float Latitude
    {
        get { return m_Latitude; }
        private set { m_Latitude = value; }
    }

    public float Longitude
    {
        get { return m_Longitude; }
        private set { m_Longitude = value; }
    }

    public void GetLocation(Action onComplete = null)
    {
        StartCoroutine(this.StartAcquiringLocation(onComplete));
    }

    private IEnumerator StartAcquiringLocation(Action onComplete)
    {
        // 初期化
        this.Latitude = 0.0f;
        this.Longitude = 0.0f;

        this.CurrentStatus = LocationManager.STATUS.ACQUIRING;

        Input.location.Start();

        // Counts one-second waits. For example, after ten waits while still Initializing, maxWait
        // reaches 0 and the loop ends.
        int maxWait = 10; // 最大10秒待機

        while (Input.location.status == LocationServiceStatus.Initializing && 0 < maxWait)
        {
            yield return new WaitForSeconds(1.0f);
            maxWait--;
        }

        // A maxWait of 0 means timeout even if the service left Initializing during the final
        // second.
        if (maxWait < 1) // time out
        {
            Debug.LogError("LocationManger\tStatus\tTimeOut");
            this.CurrentStatus = LocationManager.STATUS.TIME_OUT;
            Input.location.Stop();
            if (onComplete != null) { onComplete(); }
            yield break;
        }

        // Any status other than Failed, not only Running, falls through to reading lastData.
        if (Input.location.status == LocationServiceStatus.Failed) // failed
        {
            Debug.LogError("LocationManger\tStatus\tFailed");
            this.CurrentStatus = LocationManager.STATUS.FAILED;
            Input.location.Stop();
            if (onComplete != null) { onComplete(); }
            yield break;
        }

        this.Latitude = Input.location.lastData.latitude;
        this.Longitude = Input.location.lastData.longitude;

        Input.location.Stop();

        this.CurrentStatus = LocationManager.STATUS.COMPLETE;

        if (onComplete != null) { onComplete(); }
    }

    public YieldInstruction IsCompleted()
    {
        // Returns the Coroutine as a YieldInstruction so that a calling coroutine can yield on it.
        // If the status is not ACQUIRING, the wait ends at once.
        return StartCoroutine(this.WaitCompleteAcquringLocation());
    }

    private IEnumerator WaitCompleteAcquringLocation()
    {
        while (this.CurrentStatus == LocationManager.STATUS.ACQUIRING)
        {
            yield return new WaitForSeconds(1.0f);
        }
    }

    public string GenerateLocationDataHash()
    {
        // The two values are joined with no separator and formatted with the current culture. "x2"
        // then gives two lowercase hex digits per byte, so the 16-byte MD5 digest becomes 32
        // characters.
        string sourceString = Latitude.ToString() + Longitude.ToString();
        byte[] makedHash = System.Security.Cryptography.MD5.Create().ComputeHash(System.Text.Encoding.UTF8.GetBytes(sourceString));
        System.Text.StringBuilder hashString = new System.Text.StringBuilder();
        for (int i = 0; i < makedHash.Length; i++)
        {
            hashString.Append(makedHash[i].ToString("x2"));
        }
        return hashString.ToString();
    }

    public string GenerateLocationOption()
    {
        // Produces "latitude:longitude:hash" from the current stored values, which are 0 after a
        // timeout or failure.
        return string.Format("{0}:{1}:{2}", Latitude, Longitude, GenerateLocationDataHash());
    }
}
