// Stand-in for UnityEngine.Camera: projection settings plus real screen/world point mapping; draws nothing.
namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public float fieldOfView = 60f;
		public bool orthographic;
		public float orthographicSize = 5f;
		public float nearClipPlane = 0.3f, farClipPlane = 1000f;
		public int cullingMask = -1;
		public RenderTexture targetTexture;
		// Viewport rectangle in 0..1 of the screen (or of targetTexture).
		public Rect rect = new Rect(0, 0, 1, 1);
		public Matrix4x4 projectionMatrix = Matrix4x4.identity;
		float? aspectSet;

		// First enabled camera on an active object tagged MainCamera.
		public static Camera main
		{
			get
			{
				foreach (var c in FindObjectsOfType<Camera>())
					if (c.enabled && c.gameObject.CompareTag("MainCamera")) return c;
				return null;
			}
		}

		float pixelWidth => rect.width * (targetTexture != null ? targetTexture.width : Screen.width);
		float pixelHeight => rect.height * (targetTexture != null ? targetTexture.height : Screen.height);
		float pixelX => rect.x * (targetTexture != null ? targetTexture.width : Screen.width);
		float pixelY => rect.y * (targetTexture != null ? targetTexture.height : Screen.height);
		public float aspect
		{
			get { return aspectSet ?? (pixelHeight > 0 ? pixelWidth / pixelHeight : 1f); }
			set { aspectSet = value; }
		}

		public void Render() { }
		public void ResetProjectionMatrix() { projectionMatrix = Matrix4x4.identity; }
		public void ResetWorldToCameraMatrix() { }

		// Half extents of the view at distance 1 (perspective) or in world units (orthographic).
		Vector2 HalfView()
		{
			float h = orthographic ? orthographicSize : Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			return new Vector2(h * aspect, h);
		}
		Vector2 ScreenToNdc(Vector3 p) =>
			new Vector2((p.x - pixelX) / pixelWidth * 2f - 1f, (p.y - pixelY) / pixelHeight * 2f - 1f);

		// A ray from the near plane through the screen point (pixels).
		public Ray ScreenPointToRay(Vector3 pos)
		{
			var n = ScreenToNdc(pos); var hv = HalfView(); var t = transform;
			if (orthographic)
				return new Ray(t.position + t.rotation * new Vector3(n.x * hv.x, n.y * hv.y, nearClipPlane), t.rotation * Vector3.forward);
			var local = new Vector3(n.x * hv.x, n.y * hv.y, 1f);
			return new Ray(t.position + t.rotation * (local * nearClipPlane), t.rotation * local);
		}

		// Screen pixels, z = distance in front of the camera along its forward axis.
		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			var t = transform;
			var local = Quaternion.Inverse(t.rotation) * (p - t.position);
			var hv = HalfView();
			float d = orthographic ? 1f : local.z;
			if (d == 0f) d = 1e-6f;
			float nx = local.x / (d * hv.x), ny = local.y / (d * hv.y);
			return new Vector3(pixelX + (nx + 1f) * 0.5f * pixelWidth, pixelY + (ny + 1f) * 0.5f * pixelHeight, local.z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			var n = ScreenToNdc(p); var hv = HalfView(); var t = transform;
			float d = orthographic ? 1f : p.z;
			return t.position + t.rotation * new Vector3(n.x * hv.x * d, n.y * hv.y * d, p.z);
		}
	}
}
