/*
 * Each frame, copies the clip region of the nearest UIPanel above this object onto this object's
 * own UIPanel. It turns the region's centre into this object's local space and keeps its size.
 */
using UnityEngine;

public class UIPanelClipCopy : MonoBehaviour {  
	//需要复制的panel控件
	private UIPanel m_TargetPanel;
	//自己绑定的panel控件
	private UIPanel m_MyPanel;
	void Start () {
		m_MyPanel = GetComponent<UIPanel>();
		Transform tmp = null;
		tmp = transform.parent;
		// The search stops before the root, so a UIPanel on the root itself is never picked. If no
		// panel is found, m_TargetPanel stays null, which Update relies on.
		while (tmp != transform.root) {
			m_TargetPanel = tmp.GetComponent<UIPanel>();
			if (m_TargetPanel != null)
				break;   //已经判断是否为NULL
			tmp = tmp.parent;	
		}
	}
	void Update () {
		Vector3 tmpVector = Vector3.zero;
		tmpVector.x = m_TargetPanel.clipRange.x;
		tmpVector.y = m_TargetPanel.clipRange.y;
		
		//转换为世界坐标
		Vector3 tempWorldPos = m_TargetPanel.transform.TransformPoint( tmpVector );	
		//转换为目标panel控件对应的排列下 局部坐标	
		Vector3 relativelyPos = transform.InverseTransformPoint( tempWorldPos );
		//目标circlePanel的clipPanel
		Vector4 loClipPanel = new Vector4(
			relativelyPos.x,
			relativelyPos.y,
			m_TargetPanel.clipRange.z,
			m_TargetPanel.clipRange.w);
		// Only the centre is converted. Width and height are copied unchanged, so any scale
		// between the two panels is not applied to them.
		m_MyPanel.clipRange = loClipPanel;
	}
}
