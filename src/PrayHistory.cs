/*
 * Shows the draw history in pages of six entries. Init requests the history; OnDrawHistory stores
 * it, draws page 0 and computes PageCount, and a failed request closes the box. The next and
 * previous buttons move PageIndex, swap each button's two textures, update the page label and
 * redraw through IndexPage.
 */
using UnityEngine;
using LitJson;
/// <summary>
/// 
/// GUI/Pray/PrayHistory
/// </summary>
public class PrayHistory : UIMessageBox
{
      public UIGrid m_grid;
      public GameObject itemPrefeb;
      public UILabel m_labPage;
      public UITexture[] m_texBtnPreviousbg;
      public UITexture[] m_texBtnNextbg;

      private int PageCount;
      private int PageIndex;
      private JsonData historyData;
      public void Init()
      {
          //获取历史
          GameServer.Instance.Request("Inori.php?do=GetHistory", null, OnDrawHistory);
      }

      private void OnDrawHistory(GameServer.Response res)
      {
          if (!res.Success)
          {
              Cancel();
              return;
          }

          historyData = res.Data;
          IndexPage(0);
          Debug.LogWarning("num" + (historyData.Count / 6));//num无括号何向下取整

         // Rounds up: 13 entries give 3 pages, 12 give 2, and 0 give 0.
         PageCount = historyData.Count %6 == 0 ? historyData.Count/6 : (historyData.Count/6)+1;
      }

      /// <summary>
      /// Draws entries from 6×index up to 6×index+6, capped at Count; index 2 with 13 entries shows
      /// only entry 12. Old items are detached before Destroy so the clearing loop ends.
      /// </summary>
      private void IndexPage(int index)
      {
          int i = 6;
          int pageEnd = i * index + 6;
          if (pageEnd > historyData.Count)
	      {
              pageEnd = historyData.Count;
	      }
          Transform Grid = m_grid.transform;
          while (Grid.transform.childCount > 0)
          {
              Transform Itwm = Grid.transform.GetChild(0);
              Itwm.parent = null;
              GameObject.Destroy(Itwm.gameObject);
          }
           i = i * index;
          for (; i < pageEnd ; i++)
          {
              GameObject itemObj = Instantiate(itemPrefeb);
              itemObj.transform.parent = m_grid.transform;
              itemObj.transform.localScale = Vector3.one;
              itemObj.transform.localPosition = new Vector3(0, 0, 0);
              itemObj.name = i.ToString();

              itemObj.GetComponent<HistoryItem>().Init(historyData[i], i);
          }
          m_grid.Reposition();  
      }

      private void OnClickClose()
      {
          Confirm();
      }

      private void OnClickNextPage()
      {
          if (historyData.Count == 0)
          {
              return;
          }
          // Stops on the last page. Texture 0 of each button is shown when no further move is
          // possible in that direction, and texture 1 otherwise.
          if (PageIndex+1 == PageCount)
          {
              return;
          }
          PageIndex++;

          m_texBtnNextbg[0].gameObject.SetActive(PageIndex + 1 == PageCount);
          m_texBtnNextbg[1].gameObject.SetActive(!(PageIndex + 1 == PageCount));

          m_texBtnPreviousbg[0].gameObject.SetActive(false);
          m_texBtnPreviousbg[1].gameObject.SetActive(true);
          m_labPage.text = (PageIndex + 1).ToString();
          IndexPage(PageIndex);
      }

      private void OnClickPrevious()
      {
          // Page 0 is the first page; moving back from it does nothing.
          if (PageIndex == 0)
          {
              return;
          }
          PageIndex--;

          m_texBtnPreviousbg[0].gameObject.SetActive(PageIndex == 0);
          m_texBtnPreviousbg[1].gameObject.SetActive(PageIndex != 0);

          m_texBtnNextbg[0].gameObject.SetActive(false); 
          m_texBtnNextbg[1].gameObject.SetActive(true);
          m_labPage.text = (PageIndex + 1).ToString();
          IndexPage(PageIndex);
      }
}
