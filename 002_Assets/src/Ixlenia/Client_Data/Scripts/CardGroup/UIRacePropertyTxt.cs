/*
 * Shows, on a child StringIDLabel, the string ID for a chosen card race or rune property. Awake
 * caches the label first; each handler maps its enum value to an ID and assigns it.
 */
using UnityEngine;

public class UIRacePropertyTxt : MonoBehaviour
{
    /// <summary>
    /// Set in Awake from this object or its children; if none is found it stays null and both
    /// handlers return without change.
    /// </summary>
    private StringIDLabel m_txt;

    private void Awake()
    {
        m_txt = GetComponentInChildren<StringIDLabel>();
    }

    private void OnGUICardRace(Common.UICardRace type)
    {
        if (m_txt == null)
            return;
        // Fallback for any race not matched below, so unmatched values always overwrite the label
        // with this ID.
        string stringID = "all_races";
        switch (type)
        {
            case Common.UICardRace.KingdomRace:
                stringID = "kindom";
                break;
            case Common.UICardRace.ForestRace:
                stringID = "senlin";
                break;
            case Common.UICardRace.HellRace:
                stringID = "hell";
                break;
            case Common.UICardRace.SavageRace:
                stringID = "manghuan";
                break;
        }

        m_txt.stringID = stringID;
    }

    private void OnGUIRuneProperty(Common.UIRuneProperty type)
    {
        if (m_txt == null)
            return;
        // Same fallback rule for rune properties not matched by the switch.
        string stringID = "all_qua";
       
        switch (type)
        {
            case Common.UIRuneProperty.SoilProperty:
                stringID = "g_qua";
                break;
            case Common.UIRuneProperty.WaterProperty:
                stringID = "w_qua";
                break;
            case Common.UIRuneProperty.WindProperty:
                stringID = "wi_qua";
                break;
            case Common.UIRuneProperty.FireProperty:
                stringID = "f_qua";
                break;
        }

        m_txt.stringID = stringID;
    }
}
