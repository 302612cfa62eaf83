// Stand-in of the Unity engine: Camera (projection math only; nothing is drawn).
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }

	// Camera space looks along -Z (the transform's +Z flipped), clip space is OpenGL's, viewport and screen
	// origins are bottom-left, screen pixels come from Screen.width/height or the target texture.
	public class Camera : Behaviour
	{
		float m_Fov = 60f, m_Near = 0.3f, m_Far = 1000f, m_OrthoSize = 5f, m_Depth, m_Aspect;
		bool m_Ortho, m_CustomAspect, m_CustomProjection, m_CustomView;
		Rect m_Rect = new Rect(0f, 0f, 1f, 1f);
		int m_CullingMask = -1;
		CameraClearFlags m_ClearFlags = CameraClearFlags.Skybox;
		Color m_Background = new Color(0.19f, 0.3f, 0.47f, 0f);
		RenderTexture m_Target;
		Matrix4x4 m_Projection, m_View;

		public float fieldOfView { get { return m_Fov; } set { m_Fov = value; } }
		public float fov { get { return m_Fov; } set { m_Fov = value; } }
		public float nearClipPlane { get { return m_Near; } set { m_Near = value; } }
		public float farClipPlane { get { return m_Far; } set { m_Far = value; } }
		public float orthographicSize { get { return m_OrthoSize; } set { m_OrthoSize = value; } }
		public bool orthographic { get { return m_Ortho; } set { m_Ortho = value; } }
		public bool isOrthoGraphic { get { return m_Ortho; } set { m_Ortho = value; } }
		public float depth { get { return m_Depth; } set { m_Depth = value; } }
		public int cullingMask { get { return m_CullingMask; } set { m_CullingMask = value; } }
		public CameraClearFlags clearFlags { get { return m_ClearFlags; } set { m_ClearFlags = value; } }
		public Color backgroundColor { get { return m_Background; } set { m_Background = value; } }
		public RenderTexture targetTexture { get { return m_Target; } set { m_Target = value; } }
		public Rect rect { get { return m_Rect; } set { m_Rect = value; } }

		public Rect pixelRect
		{
			get
			{
				float w = m_Target != null ? m_Target.width : Screen.width, h = m_Target != null ? m_Target.height : Screen.height;
				return new Rect(m_Rect.x * w, m_Rect.y * h, m_Rect.width * w, m_Rect.height * h);
			}
		}

		public float aspect
		{
			get { if (m_CustomAspect) return m_Aspect; Rect r = pixelRect; return r.height > 0f ? r.width / r.height : 1f; }
			set { m_Aspect = value; m_CustomAspect = true; }
		}
		public void ResetAspect() { m_CustomAspect = false; }

		public Matrix4x4 projectionMatrix
		{
			get
			{
				if (m_CustomProjection) return m_Projection;
				float a = aspect;
				return m_Ortho ? Matrix4x4.Ortho(-m_OrthoSize * a, m_OrthoSize * a, -m_OrthoSize, m_OrthoSize, m_Near, m_Far)
					: Matrix4x4.Perspective(m_Fov, a, m_Near, m_Far);
			}
			set { m_Projection = value; m_CustomProjection = true; }
		}
		public void ResetProjectionMatrix() { m_CustomProjection = false; }

		public Matrix4x4 worldToCameraMatrix
		{
			get
			{
				if (m_CustomView) return m_View;
				Transform t = transform;
				return Matrix4x4.Scale(new Vector3(1f, 1f, -1f)) * Matrix4x4.TRS(t.position, t.rotation, Vector3.one).inverse;
			}
			set { m_View = value; m_CustomView = true; }
		}
		public void ResetWorldToCameraMatrix() { m_CustomView = false; }
		public Matrix4x4 cameraToWorldMatrix { get { return worldToCameraMatrix.inverse; } }

		// x, y in viewport units, z the distance in front of the camera in world units.
		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 c = worldToCameraMatrix.MultiplyPoint3x4(position);
			Vector3 n = projectionMatrix.MultiplyPoint(c);
			return new Vector3((n.x + 1f) * 0.5f, (n.y + 1f) * 0.5f, -c.z);
		}
		public Vector3 WorldToScreenPoint(Vector3 position) { return ViewportToScreenPoint(WorldToViewportPoint(position)); }

		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			// The points of this viewport position on the near and far clip planes, in camera space;
			// the one asked for lies on the line between them at camera depth position.z.
			Matrix4x4 inv = projectionMatrix.inverse;
			float x = position.x * 2f - 1f, y = position.y * 2f - 1f;
			Vector3 a = inv.MultiplyPoint(new Vector3(x, y, -1f)), b = inv.MultiplyPoint(new Vector3(x, y, 1f));
			float t = Mathf.Abs(b.z - a.z) < 1E-12f ? 0f : (-position.z - a.z) / (b.z - a.z);
			return cameraToWorldMatrix.MultiplyPoint3x4(a + (b - a) * t);
		}
		public Vector3 ScreenToWorldPoint(Vector3 position) { return ViewportToWorldPoint(ScreenToViewportPoint(position)); }

		public Vector3 ScreenToViewportPoint(Vector3 position)
		{
			Rect r = pixelRect;
			return new Vector3((position.x - r.x) / r.width, (position.y - r.y) / r.height, position.z);
		}
		public Vector3 ViewportToScreenPoint(Vector3 position)
		{
			Rect r = pixelRect;
			return new Vector3(r.x + position.x * r.width, r.y + position.y * r.height, position.z);
		}

		// From the near clip plane, through the point.
		public Ray ViewportPointToRay(Vector3 position)
		{
			Vector3 a = ViewportToWorldPoint(new Vector3(position.x, position.y, m_Near));
			Vector3 b = ViewportToWorldPoint(new Vector3(position.x, position.y, m_Near + 1f));
			return new Ray(a, b - a);
		}
		public Ray ScreenPointToRay(Vector3 position) { return ViewportPointToRay(ScreenToViewportPoint(position)); }

		public void Render() { }

		// Settings, pose and layer of the other camera.
		public void CopyFrom(Camera other)
		{
			foreach (FieldInfo f in typeof(Camera).GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				f.SetValue(this, f.GetValue(other));
			transform.position = other.transform.position;
			transform.rotation = other.transform.rotation;
			gameObject.layer = other.gameObject.layer;
		}

		// Enabled cameras of active objects, by depth.
		public static Camera[] allCameras
		{
			get
			{
				var list = new List<Camera>();
				foreach (Camera c in FindObjectsOfType(typeof(Camera))) if (c.enabled && c.gameObject.activeInHierarchy) list.Add(c);
				return list.OrderBy(c => c.m_Depth).ToArray();
			}
		}

		// The first enabled camera tagged "MainCamera".
		public static Camera main
		{
			get
			{
				foreach (Camera c in allCameras) if (c.gameObject.tag == "MainCamera") return c;
				return null;
			}
		}
		public static Camera mainCamera { get { return main; } }
	}
}
