/*
 * Finds the first StringIDLabel among its children on Awake and, on each OnGUIStar message, sets
 * its string id from the star value.
 */
using UnityEngine;

public class UIStarTxt : MonoBehaviour
{
    StringIDLabel m_txt;
    void Awake()
    {
        m_txt = GetComponentInChildren<StringIDLabel>();
    }

    void OnGUIStar(Common.UIStar star)
    {
        if (m_txt == null)
        {
            return;
        }

        // Any value other than the five cases keeps this id.
        string strLabId = "allStartLv";
        switch (star)
        {
            case Common.UIStar.OneStar:
                strLabId = "startLv_1";
                break;
            case Common.UIStar.TwoStar:
                strLabId = "startLv_2";
                break;
            case Common.UIStar.TherrStar:
                strLabId = "startLv_3";
                break;
            case Common.UIStar.FourStar:
                strLabId = "startLv_4";
                break;
            case Common.UIStar.FiveStar:
                strLabId = "startLv_5";
                break;
        }
        m_txt.stringID = strLabId;
    }
}
