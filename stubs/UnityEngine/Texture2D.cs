// Stand-in for UnityEngine.Texture2D (Unity engine): pixels held in memory; images are read for their size only.
namespace UnityEngine
{
    public enum TextureFormat
    {
        RGBA32 = 4,
        ARGB32 = 5,
    }

    public class Texture2D : Texture
    {
        private Color[] m_pixels;

        public Texture2D(int width, int height)
            : this(width, height, TextureFormat.RGBA32, true)
        {
        }

        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
            : this(width, height, format, mipmap, false)
        {
        }

        /// <summary>
        /// Format, mipmap and linear are ignored here; only the size is kept.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat format, bool mipmap, bool linear)
        {
            Reset(width, height);
        }

        private void Reset(int width, int height)
        {
            m_n32Width = width;
            m_n32Height = height;
            m_pixels = new Color[width * height];
        }

        public bool Resize(int width, int height)
        {
            Reset(width, height);
            return true;
        }

        public Color GetPixel(int x, int y)
        {
            if (m_pixels.Length == 0)
            {
                return default(Color);
            }
            if (wrapMode == TextureWrapMode.Clamp)
            {
                x = Mathf.Clamp(x, 0, width - 1);
                y = Mathf.Clamp(y, 0, height - 1);
            }
            else
            {
                x = ((x % width) + width) % width;
                y = ((y % height) + height) % height;
            }
            return m_pixels[y * width + x];
        }

        public Color[] GetPixels()
        {
            return (Color[])m_pixels.Clone();
        }

        public void SetPixels(Color[] colors)
        {
            System.Array.Copy(colors, m_pixels, System.Math.Min(colors.Length, m_pixels.Length));
        }

        public Color32[] GetPixels32()
        {
            return System.Array.ConvertAll(m_pixels, c => (Color32)c);
        }

        public void SetPixels32(Color32[] colors)
        {
            SetPixels(System.Array.ConvertAll(colors, c => (Color)c));
        }

        public void ReadPixels(Rect source, int destX, int destY)
        {
            for (int y = 0; y < (int)source.height && destY + y < height; y++)
            {
                for (int x = 0; x < (int)source.width && destX + x < width; x++)
                {
                    // Fills the area with the default color, where Unity copies pixels from the
                    // active render target.
                    m_pixels[(destY + y) * width + destX + x] = default(Color);
                }
            }
        }

        public void Apply()
        {
        }

        /// <summary>
        /// Only the size is read from a PNG or JPEG header, and every pixel is left at the default
        /// color, where Unity also decodes the pixels.
        /// </summary>
        public bool LoadImage(byte[] data)
        {
            if (data.Length >= 24 && data[0] == 0x89 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
            {
                Reset(BigEndian(data, 16, 4), BigEndian(data, 20, 4));
                return true;
            }
            for (int i = 2; data.Length >= 4 && data[0] == 0xFF && data[1] == 0xD8 && i + 9 < data.Length; i += 2 + BigEndian(data, i + 2, 2))
            {
                if (data[i] == 0xFF && data[i + 1] >= 0xC0 && data[i + 1] <= 0xC2)
                {
                    Reset(BigEndian(data, i + 7, 2), BigEndian(data, i + 5, 2));
                    return true;
                }
            }
            return false;
        }

        private static int BigEndian(byte[] data, int offset, int count)
        {
            int value = 0;
            for (int i = 0; i < count; i++)
            {
                value = (value << 8) | data[offset + i];
            }
            return value;
        }
    }
}
