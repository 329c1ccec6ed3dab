/*
 * Resizes a UIPanel's clip width for the screen, measured against a 960 by 640 reference. It
 * checks every half second and recomputes only when the screen size changes. Each resize starts
 * from the clip cached in Start, so changes never add up.
 */
using UnityEngine;

public class PanelClipAutoSize : MonoBehaviour {

	public enum StrechType{
		Aspectratio = 0,
		FixedBorder = 1
	};
	public StrechType m_eStrechType;
	public enum Algin{
		Center = 0,
		Left = 1,
		Right = 2
	};
	public Algin m_eAlgin;

	private UIPanel Panel;
	private Vector4 CachedClip;
	private float cahsedWith =0;
	private float cashedHeight = 0;
	// Use this for initialization
	void Start () {
		Panel = GetComponent<UIPanel>();
		if(Panel==null)
		{
			// Without a UIPanel the component removes itself, so AutoResize never runs.
			Destroy(this);
			return;
		}
		CachedClip = Panel.clipRange;
		InvokeRepeating("AutoResize", 0.0f, 0.5f);
	}

	void AutoResize()
	{
		if(cahsedWith!=Screen.width || cashedHeight !=Screen.height)
		{
			cahsedWith = Screen.width;
			cashedHeight = Screen.height;
			// Example: at 1136x640, the target width is 1136 and the ratio is about 1.183. A clip
			// width of 800 becomes about 946.7 under Aspectratio, or 976 under FixedBorder.
			float targetClipWidth = ( Screen.width * 640 ) / Screen.height;
			float scaleRatio = targetClipWidth/960f;
			Vector4 vec4Clip = Panel.clipRange;
			if(m_eStrechType == StrechType.Aspectratio)
			{
				vec4Clip.z = CachedClip.z * scaleRatio;
			}
			else if(m_eStrechType == StrechType.FixedBorder)
			{
				vec4Clip.z = targetClipWidth + CachedClip.z - 960f;
			}
			// Left puts the clip centre at half the width, Right at minus half the width, and
			// Center at 0.
			if(m_eAlgin == Algin.Left)
				vec4Clip.x  = vec4Clip.z/2;
			else if (m_eAlgin == Algin.Right)
				vec4Clip.x = -vec4Clip.z/2;
			else
 				vec4Clip.x = 0;
			Panel.clipRange = vec4Clip;
		}
	}
}
