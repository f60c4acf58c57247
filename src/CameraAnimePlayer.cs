using UnityEngine;

/// <summary>
/// Put on the 3D camera: plays a camera animation object (a prefab whose animated "Camera" node,
/// or the object itself, carries the camera), moving the camera with it while the animation
/// runs. The field camera is paused meanwhile; its transform is kept so it can be put back.
/// With IsAutoDestroy (the default) the animation object and this component go when it ends.
/// </summary>
public class CameraAnimePlayer : MonoBehaviour
{
	private GameObject animeObject;
	private Transform cameraNode;
	private Animation anime;
	private FieldCamera fieldCamera;
	private bool isFieldCameraEnabled;
	private Vector3 backupPosition;
	private Quaternion backupRotation;
	private bool isBackup;

	public bool IsAutoDestroy { get; set; }

	public CameraAnimePlayer()
	{
		IsAutoDestroy = true;
	}

	public void Play(GameObject animeObject)
	{
		if (animeObject == null)
		{
			return;
		}
		this.animeObject = animeObject;
		Transform node = animeObject.transform.Find("Camera");
		cameraNode = (node != null) ? node : animeObject.transform;
		anime = animeObject.GetComponentInChildren<Animation>();
		if (anime != null)
		{
			anime.Play();
		}
		if (!isBackup)
		{
			backupPosition = transform.position;
			backupRotation = transform.rotation;
			isBackup = true;
		}
		fieldCamera = GetComponent<FieldCamera>();
		if (fieldCamera != null)
		{
			isFieldCameraEnabled = fieldCamera.enabled;
			fieldCamera.enabled = false;
		}
		FollowNode();
	}

	public bool IsPlaying()
	{
		if (animeObject == null)
		{
			return false;
		}
		return anime != null && anime.isPlaying;
	}

	/// <summary>
	/// Puts the camera back where it was before Play and lets the field camera run again.
	/// </summary>
	public void ReturnBackCameraTransform()
	{
		if (isBackup)
		{
			transform.position = backupPosition;
			transform.rotation = backupRotation;
		}
		if (fieldCamera != null)
		{
			fieldCamera.enabled = isFieldCameraEnabled;
		}
	}

	private void LateUpdate()
	{
		if (animeObject == null)
		{
			return;
		}
		if (IsPlaying())
		{
			FollowNode();
			return;
		}
		if (IsAutoDestroy)
		{
			ReturnBackCameraTransform();
			Destroy(animeObject);
			animeObject = null;
			Destroy(this);
		}
	}

	private void OnDestroy()
	{
		if (fieldCamera != null && !fieldCamera.enabled)
		{
			fieldCamera.enabled = isFieldCameraEnabled;
		}
		if (animeObject != null)
		{
			Destroy(animeObject);
			animeObject = null;
		}
	}

	private void FollowNode()
	{
		if (cameraNode == null)
		{
			return;
		}
		transform.position = cameraNode.position;
		transform.rotation = cameraNode.rotation;
	}
}
