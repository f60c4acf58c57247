// Stands in for the Unity engine: Camera. It draws nothing; it keeps its settings and maps points between
// the world, the viewport and the screen with its perspective projection.
namespace UnityEngine
{
	public class Camera : Behaviour
	{
		float m_FieldOfView = 60f;
		float m_NearClipPlane = 0.3f;
		float m_FarClipPlane = 1000f;
		float m_Depth;
		int m_CullingMask = -1;
		Color m_BackgroundColor = new Color(0.19f, 0.3f, 0.47f, 0f);
		RenderTexture m_TargetTexture;
		Matrix4x4 m_ProjectionMatrix;
		bool m_CustomProjection;

		public float fieldOfView { get { return m_FieldOfView; } set { m_FieldOfView = value; } }
		public float nearClipPlane { get { return m_NearClipPlane; } set { m_NearClipPlane = value; } }
		public float farClipPlane { get { return m_FarClipPlane; } set { m_FarClipPlane = value; } }
		public float depth { get { return m_Depth; } set { m_Depth = value; } }
		public int cullingMask { get { return m_CullingMask; } set { m_CullingMask = value; } }
		public Color backgroundColor { get { return m_BackgroundColor; } set { m_BackgroundColor = value; } }
		public RenderTexture targetTexture { get { return m_TargetTexture; } set { m_TargetTexture = value; } }

		static float Aspect { get { return Screen.height == 0 ? 1f : (float)Screen.width / Screen.height; } }

		public Matrix4x4 projectionMatrix
		{
			get
			{
				if (m_CustomProjection) return m_ProjectionMatrix;
				Matrix4x4 m = Matrix4x4.zero;
				float n = m_NearClipPlane, f = m_FarClipPlane;
				float t = 1f / Mathf.Tan(m_FieldOfView * 0.5f * Mathf.Deg2Rad);
				m.m00 = t / Aspect;
				m.m11 = t;
				m.m22 = -(f + n) / (f - n);
				m.m23 = -2f * f * n / (f - n);
				m.m32 = -1f;
				return m;
			}
			set { m_ProjectionMatrix = value; m_CustomProjection = true; }
		}

		public void ResetProjectionMatrix() { m_CustomProjection = false; }

		// half the view's width and height at a distance
		void HalfSize(float distance, out float halfWidth, out float halfHeight)
		{
			halfHeight = distance * Mathf.Tan(m_FieldOfView * 0.5f * Mathf.Deg2Rad);
			halfWidth = halfHeight * Aspect;
		}

		/// <summary>
		/// Ignores a projection set through projectionMatrix and always maps with fieldOfView and
		/// the screen's aspect, whereas Unity maps through the camera's projection matrix, custom
		/// or not.
		/// </summary>
		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 p = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float hw, hh;
			HalfSize(p.z, out hw, out hh);
			if (hw == 0f || hh == 0f) return new Vector3(0.5f, 0.5f, p.z);
			return new Vector3((p.x / hw + 1f) * 0.5f, (p.y / hh + 1f) * 0.5f, p.z);
		}

		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			float hw, hh;
			HalfSize(position.z, out hw, out hh);
			Vector3 local = new Vector3((position.x * 2f - 1f) * hw, (position.y * 2f - 1f) * hh, position.z);
			return transform.position + transform.rotation * local;
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 v = WorldToViewportPoint(position);
			return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			float x = Screen.width == 0 ? 0f : position.x / Screen.width;
			float y = Screen.height == 0 ? 0f : position.y / Screen.height;
			return ViewportToWorldPoint(new Vector3(x, y, position.z));
		}

		public Ray ScreenPointToRay(Vector3 position)
		{
			Vector3 near = ScreenToWorldPoint(new Vector3(position.x, position.y, m_NearClipPlane));
			return new Ray(near, near - transform.position);
		}
	}
}
