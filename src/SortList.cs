using System.Collections;
using System.Collections.Generic;

/// <summary>
/// List kept in the order of its comparer: Add inserts each item after the items that compare
/// less than or equal to it, so items that tie keep the order they were added in.
/// </summary>
public class SortList<T> : IEnumerable<T>
{
    private List<T> m_listItems = new List<T>();
    private IComparer<T> m_pobjComparer;

    public SortList(IComparer<T> comparer)
    {
        m_pobjComparer = comparer ?? Comparer<T>.Default;
    }

    public int Count
    {
        get { return m_listItems.Count; }
    }

    public T this[int index]
    {
        get { return m_listItems[index]; }
    }

    public void Add(T item)
    {
        // Binary search for the first item that compares greater than the new one.
        int lo = 0;
        int hi = m_listItems.Count;
        while (lo < hi)
        {
            int mid = (lo + hi) / 2;
            if (m_pobjComparer.Compare(m_listItems[mid], item) <= 0)
            {
                lo = mid + 1;
            }
            else
            {
                hi = mid;
            }
        }
        m_listItems.Insert(lo, item);
    }

    public bool Remove(T item)
    {
        return m_listItems.Remove(item);
    }

    public void Clear()
    {
        m_listItems.Clear();
    }

    public void CopyTo(T[] array, int arrayIndex)
    {
        m_listItems.CopyTo(array, arrayIndex);
    }

    public T[] ToArray()
    {
        return m_listItems.ToArray();
    }

    public IEnumerator<T> GetEnumerator()
    {
        return m_listItems.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return m_listItems.GetEnumerator();
    }
}
