// Stand-in for Unity's cameras, renderers, materials, meshes, lights, textures, text and immediate GUI (draws nothing).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum LightRenderMode { ForcePixel = 1, ForceVertex = 2 }

	public enum TextAnchor { UpperCenter = 1, UpperRight = 2, MiddleLeft = 3, MiddleCenter = 4, MiddleRight = 5, LowerLeft = 6, LowerCenter = 7, LowerRight = 8 }

	public class Camera : Behaviour
	{
		/// <summary>
		/// Tangent of 30 degrees, which fixes a 60-degree vertical field of view (Unity's default).
		/// The aspect ratio comes from the stub's fixed screen size.
		/// </summary>
		const float k_TanHalfFov = 0.577350269f;

		public Camera() { nearClipPlane = 0.3f; }

		public float nearClipPlane { get; set; }
		public float near { get { return nearClipPlane; } set { nearClipPlane = value; } }
		public RenderTexture targetTexture { get; set; }

		static float Aspect() { return (float)Screen.width / Screen.height; }

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 p = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float h = p.z * k_TanHalfFov;
			return new Vector3(0.5f + 0.5f * p.x / (h * Aspect()), 0.5f + 0.5f * p.y / h, p.z);
		}

		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			float h = position.z * k_TanHalfFov;
			Vector3 p = new Vector3((position.x - 0.5f) * 2f * h * Aspect(), (position.y - 0.5f) * 2f * h, position.z);
			return transform.position + transform.rotation * p;
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 v = WorldToViewportPoint(position);
			return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			return ViewportToWorldPoint(new Vector3(position.x / Screen.width, position.y / Screen.height, position.z));
		}

		public Ray ScreenPointToRay(Vector3 position)
		{
			Vector3 p = ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
			return new Ray(p, p - transform.position);
		}
	}

	public class Material : Object
	{
		Dictionary<string, Color> m_Colors = new Dictionary<string, Color>();
		Dictionary<string, float> m_Floats = new Dictionary<string, float>();
		Dictionary<string, Texture> m_Textures = new Dictionary<string, Texture>();
		Dictionary<string, Vector4> m_Vectors = new Dictionary<string, Vector4>();

		/// <summary>
		/// Fixed render queue of 2000, whereas in Unity a material takes its queue from its shader.
		/// </summary>
		internal Material() { renderQueue = 2000; }

		internal Material(Material source)
		{
			name = source.name + " (Instance)";
			renderQueue = source.renderQueue;
			m_Colors = new Dictionary<string, Color>(source.m_Colors);
			m_Floats = new Dictionary<string, float>(source.m_Floats);
			m_Textures = new Dictionary<string, Texture>(source.m_Textures);
			m_Vectors = new Dictionary<string, Vector4>(source.m_Vectors);
		}

		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public int renderQueue { get; set; }

		public Texture mainTexture
		{
			get
			{
				Texture t;
				m_Textures.TryGetValue("_MainTex", out t);
				return t;
			}
			set { SetTexture("_MainTex", value); }
		}

		public Color GetColor(string propertyName)
		{
			Color c;
			return m_Colors.TryGetValue(propertyName, out c) ? c : Color.white;
		}

		public void SetColor(string propertyName, Color color) { m_Colors[propertyName] = color; }
		public void SetFloat(string propertyName, float value) { m_Floats[propertyName] = value; }
		public void SetTexture(string propertyName, Texture texture) { m_Textures[propertyName] = texture; }
		public void SetVector(string propertyName, Vector4 vector) { m_Vectors[propertyName] = vector; }
	}

	public class Renderer : Component
	{
		Material m_Material;
		[NonSerialized] bool m_Own;

		public Renderer() { enabled = true; }

		public bool enabled { get; set; }
		public Bounds bounds { get { return Collider.WorldBounds(transform, null); } }

		public Material material
		{
			get
			{
				if (!m_Own)
				{
					m_Material = m_Material ? new Material(m_Material) : new Material();
					m_Own = true;
				}
				return m_Material;
			}
			set
			{
				m_Material = value;
				m_Own = true;
			}
		}

		public Material sharedMaterial
		{
			get { return m_Material; }
			set
			{
				m_Material = value;
				m_Own = false;
			}
		}
	}

	public class SkinnedMeshRenderer : Renderer
	{
		public Mesh sharedMesh { get; set; }
		public Transform[] bones { get; set; }
	}

	public class ParticleRenderer : Renderer
	{
	}

	public class TrailRenderer : Renderer
	{
		public TrailRenderer() { time = 5f; }

		public float time { get; set; }
	}

	public class Mesh : Object
	{
		internal Mesh()
		{
			vertices = new Vector3[0];
			uv2 = new Vector2[0];
			boneWeights = new BoneWeight[0];
			bindposes = new Matrix4x4[0];
		}

		public Vector3[] vertices { get; set; }
		public Vector2[] uv2 { get; set; }
		public BoneWeight[] boneWeights { get; set; }
		public Matrix4x4[] bindposes { get; set; }
	}

	public class MeshFilter : Component
	{
		public Mesh sharedMesh { get; set; }

		public Mesh mesh
		{
			get
			{
				// Returns the shared mesh itself, whereas Unity's MeshFilter.mesh duplicates the
				// shared mesh on first access so edits stay with this object.
				if (!sharedMesh) sharedMesh = new Mesh();
				return sharedMesh;
			}
			set { sharedMesh = value; }
		}
	}

	public class Light : Behaviour
	{
		public Light()
		{
			color = Color.white;
			intensity = 1f;
		}

		public Color color { get; set; }
		public float intensity { get; set; }
		public LightRenderMode renderMode { get; set; }
	}

	public static class RenderSettings
	{
		static Color s_AmbientLight = new Color(0.2f, 0.2f, 0.2f, 1f);

		public static Color ambientLight { get { return s_AmbientLight; } set { s_AmbientLight = value; } }
	}

	public class ParticleEmitter : Component
	{
		public ParticleEmitter()
		{
			emit = true;
			minEmission = 50f;
			maxEmission = 50f;
		}

		public bool emit { get; set; }
		public float minEmission { get; set; }
		public float maxEmission { get; set; }
	}

	public class Texture : Object
	{
		internal Texture() { }

		public int width { get; set; }
		public int height { get; set; }
	}

	public class Texture2D : Texture
	{
		internal Texture2D() { }
	}

	public class RenderTexture : Texture
	{
		internal RenderTexture() { }
	}

	public class Font : Object
	{
		internal Font() { }
	}

	public class TextMesh : Component
	{
		public Font font { get; set; }
		public string text { get; set; }
	}

	public class GUIText : Behaviour
	{
		Material m_Material;

		public string text { get; set; }

		public Material material
		{
			get
			{
				if (!m_Material) m_Material = new Material();
				return m_Material;
			}
			set { m_Material = value; }
		}
	}

	public class GUITexture : Behaviour
	{
		public GUITexture() { color = new Color(0.5f, 0.5f, 0.5f, 0.5f); }

		public Color color { get; set; }
		public Rect pixelInset { get; set; }
	}

	public class GUIStyleState
	{
		internal GUIStyleState() { textColor = Color.black; }

		public Color textColor { get; set; }
		public Texture2D background { get; set; }
	}

	public class GUIStyle
	{
		public GUIStyle()
		{
			normal = new GUIStyleState();
			border = new RectOffset();
			stretchWidth = true;
		}

		public bool stretchHeight { get; set; }
		public bool stretchWidth { get; set; }
		public Font font { get; set; }
		public GUIStyleState normal { get; set; }
		public int fontSize { get; set; }
		public RectOffset border { get; set; }
		public TextAnchor alignment { get; set; }
	}

	public class GUISkin : Object
	{
		internal GUISkin()
		{
			box = new GUIStyle();
			button = new GUIStyle();
		}

		public GUIStyle box { get; set; }
		public GUIStyle button { get; set; }
	}

	public static class GUI
	{
		static Color s_Color = Color.white;
		static GUISkin s_Skin = new GUISkin();
		static Matrix4x4 s_Matrix = Matrix4x4.identity;

		public static Color color { get { return s_Color; } set { s_Color = value; } }
		public static GUISkin skin { get { return s_Skin; } set { s_Skin = value; } }
		public static Matrix4x4 matrix { get { return s_Matrix; } set { s_Matrix = value; } }

		/// <summary>
		/// BeginGroup, Box and EndGroup draw nothing here, unlike Unity's immediate-mode GUI.
		/// </summary>
		public static void BeginGroup(Rect position) { }
		public static void Box(Rect position, string text) { }
		public static void EndGroup() { }
	}
}
