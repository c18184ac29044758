// Stand-in for the game engine (UnityEngine): renderers, materials, textures, fonts, text assets and asset bundles hold values only.
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public class Shader : Object
	{
		internal Shader(string name)
		{
			this.name = name;
		}

		public static Shader Find(string name)
		{
			return new Shader(name);
		}
	}

	public class Material : Object
	{
		public Material(Shader shader)
		{
			this.shader = shader;
			name = shader != null ? shader.name : string.Empty;
		}

		public Shader shader { get; set; }

		public Vector2 mainTextureScale { get; set; } = Vector2.one;
	}

	public class Renderer : Component
	{
		Material[] m_Materials = new Material[] { new Material(Shader.Find("Sprites/Default")) };

		public Material[] sharedMaterials
		{
			get { return m_Materials; }
			set { m_Materials = value; }
		}

		public Material[] materials
		{
			get { return m_Materials; }
			set { m_Materials = value; }
		}
	}

	public class LineRenderer : Renderer
	{
		Vector3[] m_Positions = new Vector3[0];

		public int positionCount
		{
			get { return m_Positions.Length; }
			set { System.Array.Resize(ref m_Positions, value < 0 ? 0 : value); }
		}

		public void SetPosition(int index, Vector3 position)
		{
			m_Positions[index] = position;
		}
	}

	public class ParticleRenderer : Renderer
	{
		public float lengthScale { get; set; } = 2f;

		public float maxParticleSize { get; set; } = 0.25f;
	}

	public class EllipsoidParticleEmitter : Component
	{
		public float minSize { get; set; } = 0.1f;

		public float maxSize { get; set; } = 0.1f;
	}

	public class Texture : Object
	{
		public virtual int width { get; set; }

		public virtual int height { get; set; }
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height)
		{
			this.width = width;
			this.height = height;
		}
	}

	public class Font : Object
	{
	}

	public class TextAsset : Object
	{
		readonly byte[] m_Bytes;

		internal TextAsset(string name, string text)
		{
			this.name = name;
			m_Bytes = Encoding.UTF8.GetBytes(text ?? string.Empty);
		}

		public string text { get { return Encoding.UTF8.GetString(m_Bytes); } }
	}

	/// <summary>A bundle: a bundle file here is the plainest form, a JSON object of asset paths to their text (other bytes give
	/// an empty bundle); a path with a sound extension is an AudioClip placeholder, a .prefab path a GameObject built from the
	/// prefab description it holds, any other a TextAsset.</summary>
	public class AssetBundle : Object
	{
		readonly Dictionary<string, string> m_Texts = new Dictionary<string, string>();

		internal AssetBundle(string name)
		{
			this.name = name;
		}

		internal AssetBundle(string name, byte[] bytes) : this(name)
		{
			try
			{
				using (System.Text.Json.JsonDocument doc = System.Text.Json.JsonDocument.Parse(bytes))
					if (doc.RootElement.ValueKind == System.Text.Json.JsonValueKind.Object)
						foreach (System.Text.Json.JsonProperty p in doc.RootElement.EnumerateObject())
							if (p.Value.ValueKind == System.Text.Json.JsonValueKind.String)
								m_Texts[p.Name.ToLowerInvariant()] = p.Value.GetString();
			}
			catch (System.Text.Json.JsonException)
			{
				// not a bundle of this form: empty
			}
		}

		/// <summary>The asset of that path or file name (without extension); null when absent.</summary>
		public Object LoadAsset(string name)
		{
			foreach (KeyValuePair<string, string> pair in m_Texts)
				if (string.Equals(pair.Key, name, System.StringComparison.OrdinalIgnoreCase)
					|| string.Equals(Path.GetFileNameWithoutExtension(pair.Key), name, System.StringComparison.OrdinalIgnoreCase))
				{
					string asset = Path.GetFileNameWithoutExtension(pair.Key);
					if (System.Array.IndexOf(new[] { ".wav", ".ogg", ".mp3", ".clip" }, Path.GetExtension(pair.Key)) >= 0)
						return new AudioClip(asset);
					if (Path.GetExtension(pair.Key) == ".prefab")
						return Prefabs.LoadTemplateText(pair.Value, asset);
					return new TextAsset(asset, pair.Value);
				}
			return null;
		}

		public string[] GetAllAssetNames()
		{
			return new List<string>(m_Texts.Keys).ToArray();
		}

		/// <summary>A missing file gives a request whose assetBundle is null, as the engine's does.</summary>
		public static AssetBundleCreateRequest LoadFromFileAsync(string path)
		{
			return new AssetBundleCreateRequest(File.Exists(path) ? new AssetBundle(Path.GetFileName(path)) : null);
		}
	}

	public class AssetBundleCreateRequest : AsyncOperation
	{
		readonly AssetBundle m_AssetBundle;

		internal AssetBundleCreateRequest(AssetBundle bundle)
		{
			m_AssetBundle = bundle;
			m_IsDone = true;
			m_Progress = 1f;
		}

		public AssetBundle assetBundle { get { return m_AssetBundle; } }
	}
}
