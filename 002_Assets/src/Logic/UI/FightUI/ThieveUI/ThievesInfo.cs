/*
 * Builds the thief list once, in array order, from the reply's "Thieves" array; a null reply, no
 * such key or a non-array value leaves it empty.
 */
using System.Collections.Generic;
using LitJson;

public class ThievesInfo
{
    private List<Thief> m_listThieves = new List<Thief>();

    public ThievesInfo(JsonData data)
    {
        if (data != null && data.Contains("Thieves") && data["Thieves"].IsArray)
        {
            for (int i = 0; i < data["Thieves"].Count; ++i)
            {
                m_listThieves.Add(new Thief(data["Thieves"][i]));
            }
        }
    }

    public int Count
    {
        get { return m_listThieves.Count; }
    }

    public Thief Get(int index)
    {
        // An index out of range gives null rather than throwing.
        return index >= 0 && index < m_listThieves.Count ? m_listThieves[index] : null;
    }
}
