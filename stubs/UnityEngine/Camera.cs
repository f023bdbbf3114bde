// Part of the stand-in for the Unity engine: Camera, with real perspective and orthographic projection math.
// The camera looks along its transform's +z; screen and viewport origins are bottom left.
namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public float fieldOfView = 60;
		public bool orthographic;
		public float orthographicSize = 5;
		public float nearClipPlane = 0.3f;
		public Color backgroundColor;
		public Rect pixelRect = new Rect(0, 0, Screen.width, Screen.height);

		public float pixelWidth { get { return pixelRect.width; } }
		public float pixelHeight { get { return pixelRect.height; } }
		public float aspect { get { return pixelRect.width / pixelRect.height; } }

		// The first enabled camera tagged MainCamera, else the first enabled camera.
		public static Camera main
		{
			get
			{
				Camera first = null;
				foreach (Camera c in FindObjectsOfType(typeof(Camera)))
				{
					if (c == null || !c.enabled || !c.gameObject.active)
						continue;
					if (c.gameObject.tag == "MainCamera")
						return c;
					if (first == null)
						first = c;
				}
				return first;
			}
		}

		// Half the view's height at distance z in front of the camera.
		float HalfHeight(float z)
		{
			return orthographic ? orthographicSize : z * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
		}

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 p = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float h = HalfHeight(p.z);
			return new Vector3(0.5f + 0.5f * p.x / (h * aspect), 0.5f + 0.5f * p.y / h, p.z);
		}

		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			float h = HalfHeight(position.z);
			Vector3 p = new Vector3((position.x - 0.5f) * 2 * h * aspect, (position.y - 0.5f) * 2 * h, position.z);
			return transform.position + transform.rotation * p;
		}

		public Vector3 ViewportToScreenPoint(Vector3 position)
		{
			return new Vector3(pixelRect.x + position.x * pixelRect.width, pixelRect.y + position.y * pixelRect.height, position.z);
		}

		public Vector3 ScreenToViewportPoint(Vector3 position)
		{
			return new Vector3((position.x - pixelRect.x) / pixelRect.width, (position.y - pixelRect.y) / pixelRect.height, position.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 position) { return ViewportToScreenPoint(WorldToViewportPoint(position)); }
		public Vector3 ScreenToWorldPoint(Vector3 position) { return ViewportToWorldPoint(ScreenToViewportPoint(position)); }
		public Ray ScreenPointToRay(Vector3 position) { return ViewportPointToRay(ScreenToViewportPoint(position)); }

		// The ray starts on the near plane; a perspective ray points away from the camera's position.
		public Ray ViewportPointToRay(Vector3 position)
		{
			Vector3 origin = ViewportToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
			Vector3 direction = orthographic ? transform.forward : origin - transform.position;
			return new Ray(origin, direction);
		}
	}
}
