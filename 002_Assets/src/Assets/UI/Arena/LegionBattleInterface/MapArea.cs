using UnityEngine;

// One map of the legion-war board: m_PiexlColor is its colour in the board's hit mask; a selected area shows its outline.
public class MapArea : MonoBehaviour
{
    public Color m_OutLineColor;
    public Color m_PiexlColor;
    public UISprite m_pobjOutLine = null;

    public void OnClickArea(Vector3 vecWorldPos)
    {
        m_pobjOutLine.color = m_OutLineColor;
        m_pobjOutLine.gameObject.SetActive(true);
    }

    void OnMapAreaUnSelect(bool bSelected)
    {
        m_pobjOutLine.gameObject.SetActive(bSelected);
    }
}
