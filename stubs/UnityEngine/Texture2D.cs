// Stands in for the Unity engine: Texture2D, holds its pixels (nothing is drawn into it).
namespace UnityEngine
{
	public class Texture2D : Texture
	{
		Color[] m_Pixels;

		public Texture2D(int width, int height)
		{
			this.width = width;
			this.height = height;
			m_Pixels = new Color[width * height];
		}

		public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height) { }

		public Color GetPixel(int x, int y)
		{
			return m_Pixels[Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1)];
		}

		public void SetPixel(int x, int y, Color color)
		{
			m_Pixels[Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1)] = color;
		}

		// Nothing is drawn on screen here, so the pixels read stay as they are.
		public void ReadPixels(Rect source, int destX, int destY) { }

		public void Apply() { }

		public byte[] EncodeToPNG() { return new byte[0]; }

		// Lays the textures side by side in one row; gives each one's place in 0..1 coordinates.
		public Rect[] PackTextures(Texture2D[] textures, int padding, int maximumAtlasSize, bool makeNoLongerReadable)
		{
			int w = 0, h = 0;
			foreach (Texture2D t in textures) { w += t.width + padding; h = Mathf.Max(h, t.height); }
			Rect[] rects = new Rect[textures.Length];
			int x = 0;
			for (int i = 0; i < textures.Length; i++) {
				rects[i] = new Rect((float)x / w, 0f, (float)textures[i].width / w, (float)textures[i].height / h);
				x += textures[i].width + padding;
			}
			width = w;
			height = h;
			m_Pixels = new Color[w * h];
			return rects;
		}
	}
}
