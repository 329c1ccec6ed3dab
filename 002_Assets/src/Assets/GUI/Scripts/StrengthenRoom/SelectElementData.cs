/*
 * Holds one picker selection: sort order, star and race or property filters for cards and for
 * runes, plus the list of chosen IDs.
 */
using UnityEngine;

public class SelectElementData
{
    public Common.UICardSortType m_eCardSortType;
    public Common.UIStar m_eCardStar;
    public Common.UICardRace m_eCardRace;

    public Common.UIRuneSortType m_eRuneSortType;
    public Common.UIStar m_eRuneStar;
    public Common.UIRuneProperty m_eRuneProperty;

    public System.Collections.Generic.List<string> m_strIDs = new System.Collections.Generic.List<string>();
};
