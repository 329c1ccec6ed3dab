// Stand-in for UICenterOnChild (NGUI 2.x): when enabled, scrolls its draggable panel to centre the child nearest
// the middle of the clipped area.
using UnityEngine;

public class UICenterOnChild : MonoBehaviour
{
    private GameObject m_pobjCentered;

    public GameObject centeredObject
    {
        get { return m_pobjCentered; }
    }

    void OnEnable()
    {
        Recenter();
    }

    public void Recenter()
    {
        UIDraggablePanel drag = NGUITools.FindInParents<UIDraggablePanel>(gameObject);
        if (drag == null)
        {
            return;
        }
        Transform panelTrans = drag.transform;
        Vector4 clip = drag.GetComponent<UIPanel>().clipRange;
        Vector3 center = new Vector3(clip.x, clip.y, 0f);
        float fMin = float.MaxValue;
        Vector3 offset = Vector3.zero;
        m_pobjCentered = null;
        for (int i = 0; i < transform.childCount; ++i)
        {
            Transform child = transform.GetChild(i);
            if (!NGUITools.GetActive(child.gameObject))
            {
                continue;
            }
            Vector3 pos = panelTrans.InverseTransformPoint(child.position);
            pos.z = 0f;
            float fDist = (pos - center).magnitude;
            if (fDist < fMin)
            {
                fMin = fDist;
                offset = center - pos;
                m_pobjCentered = child.gameObject;
            }
        }
        if (m_pobjCentered != null)
        {
            // The offset moves the panel on both x and y here, unlike NGUI, which zeroes it on any
            // axis the draggable panel does not scroll.
            SpringPanel.Begin(drag.gameObject, panelTrans.localPosition + offset, 8f);
        }
    }
}
