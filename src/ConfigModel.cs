/// <summary>
/// User settings with enums for handedness, sorting and camera levels. Camera slide, rotate and
/// shake are stored as floats from 0 to 1 and mapped to a level by multiplying by Max minus 1,
/// which is 3, and rounding: 0.4 gives 1.2, so S, the shake default of 1 gives L and the rotate
/// default of 1/3 gives S. GetTargetFrameRate returns 30 plus 30 times qualityFPS, truncated to
/// int, so the default 1/3 gives 40 and 1 gives 60.
/// </summary>
public class ConfigModel : BaseModel 
{
	public Param result;

	[System.Serializable]
	public class Param
	{
		public enum HandednessType
		{
			R,
			L,
		}

		public enum SortType
		{
			Date,
			Level,
			Cost,
			HP,
			SP,
			ATK,
			DEF,
			HIT,
			AGI,
			Total,
			Rare,
			Sell,
			Max
		}

		public enum SortOrder
		{
			Asc,
			Desc
		}

		private const float QualityFPS_Min = 30f;
		private const float QualityFPS_Max = 60f;

		public enum CameraSlideType
		{
			None = 0,
			S,
			M,
			L,
			Max
		}
		public enum CameraRotateType
		{
			None = 0,
			S,
			M,
			L,
			Max
		}
		public enum CameraShakeType
		{
			None = 0,
			S,
			M,
			L,
			Max
		}
		
		public float cameraSlide;
		public CameraSlideType CameraSlide
		{
			get { return (CameraSlideType)UnityEngine.Mathf.RoundToInt(cameraSlide * ((int)CameraSlideType.Max-1)); }
		}

		public HandednessType handednessType;
		
		public float volumeBgm = 0.5f;
		public float volumeSe = 0.7f;
		public float volumeVoice = 1f;
		public float cameraRotate = 1f/(float)((int)CameraRotateType.Max - 1);
		public CameraRotateType CameraRotate
		{
			get { return (CameraRotateType)UnityEngine.Mathf.RoundToInt(cameraRotate * ((int)CameraRotateType.Max-1)); }
		}
		public float cameraShake = 1f;
		public CameraShakeType CameraShake
		{
			get { return (CameraShakeType)UnityEngine.Mathf.RoundToInt(cameraShake * ((int)CameraShakeType.Max-1)); }
		}
		public float qualityFPS = 1f/3f;
		
		public int GetTargetFrameRate()
		{
			return (int)(QualityFPS_Min + QualityFPS_Min * qualityFPS);
		}
	}
}
