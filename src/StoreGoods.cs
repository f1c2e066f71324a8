/*
 * Wraps one store item's JSON object and reads each field on demand, so every property access
 * indexes the same JsonData and converts the value again rather than caching it. Required numeric
 * fields go through Int32.Parse, so a missing key or non-numeric text fails only when that
 * property is read. ExtraContent, ConTicket and TenTimesBatchCost fall back to an empty string or
 * 0 when their key is absent. Count is the only writable field and writes its value back into the
 * JSON as text.
 */
using LitJson;
using System;

public class StoreGoods {

    /// <summary>
    /// The constructor keeps the caller's JsonData reference, so the Count setter changes that same
    /// object in place.
    /// </summary>
    LitJson.JsonData m_jsonData;

    public StoreGoods(LitJson.JsonData data)
    {
        m_jsonData = data;
    }
    public string GoodsId
    {
        get
        {
            return m_jsonData["GoodsId"].ToString();
        }
    }

    public string Banner
    {
        get
        {
            // Read from the GatchaBanner key; Store_MsgBox uses this value both as the banner
            // cache key and as the download URL.
            return m_jsonData["GatchaBanner"].ToString();
        }
    }

    public string Name
    {
        get
        {
            return m_jsonData["Name"].ToString();
        }
    }

    public string Content
    {
        get
        {
            return m_jsonData["Content"].ToString();
        }
    }

    public string Index
    {
        get
        {
            return m_jsonData["index"].ToString();
        }
    }

    public string ExtraContent
    {
        get
        {
            if (m_jsonData.Contains("ExtraContent"))
            {
                return m_jsonData["ExtraContent"].ToString();
            }
            return "";
        }
    }

    public int Coins
    {
        get
        {
            return Int32.Parse(m_jsonData["Coins"].ToString());
        }
    }
    public int Cash
    {
        get
        {
            return Int32.Parse(m_jsonData["Cash"].ToString());
        }
    }
    public int Ticket
    {
        get
        {
            return Int32.Parse(m_jsonData["Ticket"].ToString());
        }
    }


    public int ConTicket
    {
        get
        {
            if (!m_jsonData.Contains("ConTicket"))
                return 0;
            return Int32.Parse(m_jsonData["ConTicket"].ToString());
        }
    }

    public int TenTimesBatchCost {
        get {
            if (!m_jsonData.Contains("TenTimesBatchCost"))
                return 0;
            return Int32.Parse(m_jsonData["TenTimesBatchCost"].ToString());
        }
    }

    public int Count
    {
        get
        {
            return Int32.Parse(m_jsonData["Count"].ToString());
        }
        set
        {
            m_jsonData["Count"] = value.ToString();
        }
    }

    public int Add
    {
        get
        {
            return Int32.Parse(m_jsonData["Add"].ToString());
        }
    }
}
