/*
 * Wraps the JSON data of a legion list, stored exactly as passed in.
 */
using LitJson;

public class LegionList
{
    public JsonData m_pobjData;

    public LegionList(JsonData data)
    {
        m_pobjData = data;
    }
}
