/*
 * Finds the first UILabel among its children on Awake; the card and rune sort handlers return at
 * once when no label was found.
 */
using UnityEngine;

public class UISortTxt : MonoBehaviour
{
    UILabel m_txt;
    void Awake()
    {
        m_txt = GetComponentInChildren<UILabel>();
    }

    void OnGUICardSortTxt(Common.UICardSortType star)
    {
        if (m_txt == null)
        {
            return;
        }
    }

    void OnGUIRuneSortTxt(Common.UIRuneSortType star)
    {
        if (m_txt == null)
        {
            return;
        }
    }
}
