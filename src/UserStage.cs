/*
 * Wraps one JSON record of a player's stage progress and reads and writes its fields in place.
 * Changes therefore land in the same JsonData object the caller passed in.
 */
using System;
using LitJson;

public class UserStage
{
    private JsonData m_pobjData;

    public UserStage(JsonData data)
    {
        m_pobjData = data;
    }

    public virtual string ID
    {
        get { return m_pobjData["MapStageDetailId"].ToString(); }
    }
    public string MapID
    {
        get { return m_pobjData["MapStageId"].ToString(); }
    }
    public int Star
    {
        // Star reads FinishedStage. The setter caps values above 3 at 3 and stores lower values,
        // including negatives, unchanged.
        get { return Int32.Parse(m_pobjData["FinishedStage"].ToString()); }
        set
        {
            if (value > 3)
            {
                m_pobjData["FinishedStage"] = 3;
            }
            else
            {
                m_pobjData["FinishedStage"] = value;
            }
        }
    }
    public int CounterTime
    {
        get { return Int32.Parse(m_pobjData["CounterAttackTime"].ToString()); }
        set
        {
            m_pobjData["CounterAttackTime"] = value;
        }
    }
    public bool hasCounter
    {
        set
        {
            if (value == false)
            {
                CounterTime = 0;
            }
        }

        get
        {
            // A counter is pending when CounterTime is positive and UserData.Instance.Epoch has
            // reached it. Setting hasCounter to false clears CounterTime to 0, while setting it to
            // true does nothing.
            if (CounterTime <= 0)
                return false;
            if (UserData.Instance.Epoch < CounterTime)
                return false;
            return true;
        }
    }
}
