/*
 * Result box for a co-op maze run: Init shows the victory or defeat popup, fills the score, time
 * and exp, and clones reward entries into three grids (pass, first win, MVP) from hidden template
 * children of the pass grid. The reward summary stays hidden and the confirm button does nothing
 * until OnPopFinish ends the popup, clears pending and fades the summary in. The nested CardChip,
 * TrialStone and Prop components each fill one cloned reward entry.
 */
using LitJson;
using UnityEngine;

public class CoopMazeResultBox : UIMessageBox
{
    public class CardChip : MonoBehaviour
    {
        Transform cardParent;
        UILabel labelTile;

        public void Init(JsonData data)
        {
            cardParent = transform.Find("CardChip");
            labelTile = transform.Find("Title").GetComponent<UILabel>();
            string Id = "" + data["Id"];
            // Id 1 is shown as text only, with its name and count; any other id is treated as a
            // card and shown as a card-head fragment.
            if (Id.Equals("1"))
            {
                labelTile.text = data["Name"] + "\nx" + data["Num"];
            }
            else
            {
                labelTile.gameObject.SetActive(false);
                CardData cardData = Singleton<CardDataBase>.Instance.GetCardForID(Id);
                CardObject card = CardObject.Create(CardObject.Type.Head, cardParent);
                card.Init(cardData, 0);
                card.showName = true;
                card.isFragment = true;
                // The name falls back from the card name plus the localized chip word, to the
                // reply's Name, to N/A.
                string fullname = "";
                if (cardData != null)
                {
                    fullname = cardData.CardName + " " + LanguageSystem.Instance.IDTable.GetUIString("chip");
                }
                else if (data["Name"] != null)
                {
                    fullname = data["Name"] + "";
                }
                if (string.IsNullOrEmpty(fullname))
                {
                    fullname = "N/A";
                }
                card.name = fullname + " x" + data["Num"];
            }

        }
    }

    /// <summary>
    /// Fills a cloned trial stone entry: the title is hidden, and only the label shows the
    /// localized name and the count.
    /// </summary>
    public class TrialStone : MonoBehaviour
    {
        UILabel labelName;
        UITexture texHead;
        UILabel labelTitle;

        public void Init(string num)
        {
            labelName = transform.Find("TrialStone/Label").GetComponent<UILabel>();
            texHead = transform.Find("TrialStone/Texture").GetComponent<UITexture>();
            labelTitle = transform.Find("Title").GetComponent<UILabel>();
            labelTitle.gameObject.SetActive(false);
            labelName.text = LanguageSystem.Instance.IDTable.GetUIString("ui_devilTrials_trialsStone") + " x" + num;
        }
    }

    public class Prop : MonoBehaviour
    {
        UILabel labelName;
        UITexture texHead;
        UILabel labelTitle;

        public void Init(string propId, string num)
        {
            labelName = transform.Find("TrialStone/Label").GetComponent<UILabel>();
            texHead = transform.Find("TrialStone/Texture").GetComponent<UITexture>();
            labelTitle = transform.Find("Title").GetComponent<UILabel>();
            labelTitle.gameObject.SetActive(false);
            PropData propData = Singleton<PropDataBase>.Instance.GetPropDataForID(propId);
            Common.LoadPropImg(propData.PropId, texHead);
            labelName.text = propData.Name + " x" + num;
        }
    }

    public GameObject objPopup;
    public GameObject objBalance;
    public GameObject objPopVictory;
    public GameObject objPopDefeated;
    public UIGrid gridAwardPass;
    public UIGrid gridAwardFirstwin;
    public UIGrid gridAwardMVP;

    public UILabel labelScore;
    public UILabel labelTime;
    public UILabel labelExp;

    bool pending;
    GameObject prefab;
    public void Init(bool win, float elapse, JsonData data)
    {
        // pending blocks OnSureButton until the popup animation calls OnPopFinish.
        pending = true;
        objPopup.SetActive(true);
        objBalance.SetActive(false);

        // The pass grid's first three children are templates: 0 for card chips in every grid, 1
        // for trial stones and 2 for props. They are hidden, along with the first child of the
        // other two grids, so only clones appear.
        prefab = gridAwardPass.transform.GetChild(0).gameObject;
        gridAwardPass.transform.GetChild(0).gameObject.SetActive(false);
        gridAwardPass.transform.GetChild(1).gameObject.SetActive(false);
        gridAwardPass.transform.GetChild(2).gameObject.SetActive(false);
        gridAwardFirstwin.transform.GetChild(0).gameObject.SetActive(false);
        gridAwardMVP.transform.GetChild(0).gameObject.SetActive(false);


        int time = (int)elapse;
        if (win)
        {
            objPopVictory.SetActive(true);
            objPopDefeated.SetActive(false);
        }
        else
        {
            objPopVictory.SetActive(false);
            objPopDefeated.SetActive(true);
        }

        if (data == null)
        {
            labelScore.text = "--";
            labelExp.text = "0";
            // Without server data the local elapsed seconds are shown as mm:ss, so 125 gives
            // 02:05.
            labelTime.text = (time / 60).ToString("00") + ":" + (time % 60).ToString("00");
        }
        else
        {
            // With data, the server's UseTime replaces the local elapse.
            time = int.Parse(data["UseTime"].ToString());
            labelTime.text = (time / 60).ToString("00") + ":" + (time % 60).ToString("00");

            labelScore.text = data["Score"].ToString();
            // Exp stays 0 unless the reply carries an Award object.
            labelExp.text = "0";
            if (data.Contains("Award") && data["Award"].IsObject)
            {
                labelExp.text = data["Award"]["Exp"].ToString();

                // Each reward block is checked for presence and type before use, so a missing
                // block leaves its grid empty.
                if (data["Award"].Contains("Score") && data["Award"]["Score"].IsObject)
                {
                    JsonData dataScore = data["Award"]["Score"];
                    if (dataScore.Contains("CardChip") && dataScore["CardChip"].IsArray)
                    {
                        AddCardChip(gridAwardPass, dataScore["CardChip"]);
                        gridAwardPass.Reposition();
                    }
                    if (dataScore.Contains("Prop"))
                    {
                        addProp(gridAwardPass,dataScore["Prop"]["PropId"].ToJson(), dataScore["Prop"]["Num"].ToJson());
                    }
                }

                // A TrialStone count of 0 adds no entry.
                if (data["Award"].Contains("TrialStone") && !data["Award"]["TrialStone"].Equals(0))
                {
                    JsonData dataTrial = data["Award"];
                    AddTrialStone(gridAwardPass, dataTrial["TrialStone"].ToString());
                    gridAwardPass.Reposition();
                }

                if (data["Award"].Contains("First") && data["Award"]["First"].IsObject)
                {
                    JsonData dataFirst = data["Award"]["First"];
                    if (dataFirst.Contains("Card") && dataFirst["Card"].IsArray)
                    {
                        AddCardChip(gridAwardFirstwin, dataFirst["Card"]);
                        gridAwardFirstwin.Reposition();
                    }
                }

                if (data["Award"].Contains("Mvp") && data["Award"]["Mvp"].IsObject)
                {
                    JsonData dataMVP = data["Award"]["Mvp"];
                    if (dataMVP.Contains("CardChip") && dataMVP["CardChip"].IsArray)
                    {
                        AddCardChip(gridAwardMVP, dataMVP["CardChip"]);
                        gridAwardMVP.Reposition();
                    }
                }
            }
        }
    }

    private void AddCardChip(UIGrid grid, JsonData cardChips)
    {
        // Every chip gets a fresh clone of the card-chip template, reset to zero position and unit
        // scale under the grid; the caller repositions the grid afterwards.
        for (int i = 0; i < cardChips.Count; i++)
        {
            GameObject itemObj = Object.Instantiate(prefab);
            itemObj.SetActive(true);
            itemObj.transform.parent = grid.transform;
            itemObj.transform.localPosition = Vector3.zero;
            itemObj.transform.localScale = Vector3.one;
            itemObj.AddComponent<CardChip>().Init(cardChips[i]);
        }
    }

    private void AddTrialStone(UIGrid grid, string trialStones)
    {
        // The clone always comes from the pass grid's second template, whichever grid receives it.
        GameObject itemObj = Object.Instantiate(gridAwardPass.transform.GetChild(1).gameObject);
        itemObj.SetActive(true);
        itemObj.transform.parent = grid.transform;
        itemObj.transform.localPosition = Vector3.zero;
        itemObj.transform.localScale = Vector3.one;
        itemObj.AddComponent<TrialStone>().Init(trialStones);
    }

    private void addProp(UIGrid grid, string propId,string num)
    {
        // Cloned from the pass grid's third template.
        GameObject itemObj = Object.Instantiate(gridAwardPass.transform.GetChild(2).gameObject);
        itemObj.SetActive(true);
        itemObj.transform.parent = grid.transform;
        itemObj.transform.localPosition = Vector3.zero;
        itemObj.transform.localScale = Vector3.one;
        itemObj.AddComponent<Prop>().Init(propId, num);
    }

    void OnPopFinish()
    {
        // Swaps the popup for the reward summary and fades it to full opacity over 0.3 seconds.
        pending = false;
        objPopup.SetActive(false);
        objBalance.SetActive(true);
        TweenAlpha.Begin(objBalance, 0.3f, 1);
    }

    void OnSureButton()
    {
        // Confirm is ignored while the popup is still playing.
        if (pending)
            return;
        Confirm();
    }
}
