/*
 * Wraps a legion list response as raw JSON, with no parsing.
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
