/*
 * Singleton holding list paging values: a page number starting at 1 and an amount of 10.
 */
using LitJson;

public class LegionsOp : Singleton<LegionsOp>
{

    public int m_n32CurListPage = 1;

    public int m_n32GetAmount = 10;

    public LegionsOp()
    {

    }
}
