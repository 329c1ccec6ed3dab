// Stand-in for UIRoot (NGUI 2.x): the top of a UI and the height it is laid out for.
using UnityEngine;

public class UIRoot : MonoBehaviour
{
    public enum Scaling
    {
        PixelPerfect,
        FixedSize,
    }

    public Scaling scalingStyle = Scaling.PixelPerfect;
    public int manualHeight = 720;
    public int minimumHeight = 320;
    public int maximumHeight = 1536;

    public int activeHeight
    {
        get
        {
            if (scalingStyle == Scaling.FixedSize)
            {
                return manualHeight;
            }
            return Mathf.Clamp(Screen.height, minimumHeight, maximumHeight);
        }
    }

    public float pixelSizeAdjustment
    {
        get { return Screen.height > 0 ? (float)activeHeight / Screen.height : 1f; }
    }
}
