/*
 * Looks up UI strings by id in the current language's uistring table, asking LanguageSystem's
 * cache for it on every call.
 */
using LitJson;

public class StringIDTable
{
    public static JsonData m_objLanguageTable
    {
        get { return Singleton<LanguageSystem>.Instance.GetTable("uistring"); }
    }

    // An id the table lacks reads as itself.
    public string GetUIString(string strID)
    {
        // A null or empty id gives an empty string.
        if (string.IsNullOrEmpty(strID))
        {
            return string.Empty;
        }

        JsonData pobjTable = m_objLanguageTable;
        if (pobjTable == null || !pobjTable.Contains(strID))
        {
            return strID;
        }
        return pobjTable[strID].ToString();
    }
}
