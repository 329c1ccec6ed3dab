/*
 * Resizes a Texture2D in place by bilinear sampling: every target pixel maps back to a fractional
 * source position, Mix blends the two horizontal neighbours on the two nearest rows, then blends
 * the rows.
 */
using UnityEngine;

public class TextureScale
{
    // Resizes the texture in place, each new pixel mixed from the four nearest old ones.
    public static void Bilinear(Texture2D tex, int n32Width, int n32Height)
    {
        Color[] aryOld = tex.GetPixels();
        int n32OldWidth = tex.width;
        int n32OldHeight = tex.height;
        // The first and last target pixels map onto the first and last source pixels: 4 px to 7 px
        // gives 3/6 = 0.5, so x = 6 reads source 3.0. A target size of 1 gives ratio 0 and samples
        // only pixel 0.
        float fRatioX = n32Width > 1 ? (n32OldWidth - 1f) / (n32Width - 1f) : 0f;
        float fRatioY = n32Height > 1 ? (n32OldHeight - 1f) / (n32Height - 1f) : 0f;

        Color[] aryNew = new Color[n32Width * n32Height];
        for (int y = 0; y < n32Height; y++)
        {
            float fY = y * fRatioY;
            int y0 = (int)fY;
            int y1 = Mathf.Min(y0 + 1, n32OldHeight - 1);
            for (int x = 0; x < n32Width; x++)
            {
                float fX = x * fRatioX;
                int x0 = (int)fX;
                int x1 = Mathf.Min(x0 + 1, n32OldWidth - 1);
                Color top = Mix(aryOld[y0 * n32OldWidth + x0], aryOld[y0 * n32OldWidth + x1], fX - x0);
                Color bottom = Mix(aryOld[y1 * n32OldWidth + x0], aryOld[y1 * n32OldWidth + x1], fX - x0);
                aryNew[y * n32Width + x] = Mix(top, bottom, fY - y0);
            }
        }

        tex.Resize(n32Width, n32Height);
        tex.SetPixels(aryNew);
        tex.Apply();
    }

    private static Color Mix(Color c0, Color c1, float t)
    {
        return new Color(c0.r + (c1.r - c0.r) * t, c0.g + (c1.g - c0.g) * t, c0.b + (c1.b - c0.b) * t, c0.a + (c1.a - c0.a) * t);
    }
}
