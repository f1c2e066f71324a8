/*
 * Fills one row of a fight-record list from a JSON record and can replay that fight. Init sets
 * both legion and player names and loads each avatar asynchronously. It also sets the win and lose
 * markers: a "Win" of "1" marks the left (attacking) side as winner, and any other value marks the
 * right side. OnClickPlay passes the stored "fightResult" string to a battle-ground window for
 * replay. OnBattleResult ignores the result.
 */
using UnityEngine;
using LitJson;

public class legionRecord : MonoBehaviour
{
    public UILabel m_labelLName;
    public UILabel m_labelLLegionName;
    public GameObject LStatus;
    public UITexture m_texL;
    public UILabel m_labelRName;
    public UILabel m_labelRLegionName;
    public GameObject RStatus;
    public UITexture m_texR;
    JsonData m_JsData;

    public void Init(JsonData data)
    {
        m_JsData = data;
        m_labelLLegionName.text = data["attackLegionName"].ToString();
        m_labelRLegionName.text = data["defendLegionName"].ToString();
        m_labelLName.text = data["attackNickName"].ToString();
        m_labelRName.text = data["defendNickName"].ToString();
        // Each texture is assigned when its load finishes, so the avatars can appear after the
        // names.
        ResourceSystem.LoadAsync(Common.GetCardHeadPath(data["attackAvatar"].ToString(),data["attackSex"].ToString()), delegate(Object texture){
            m_texL.mainTexture = texture as Texture;
        }); 
         ResourceSystem.LoadAsync(Common.GetCardHeadPath(data["defendAvatar"].ToString(),data["defendSex"].ToString()), delegate(Object texture){
            m_texR.mainTexture = texture as Texture;
        }); 



        if (data["Win"].ToString() == "1" )
        {
            // Each status object needs "win" and "lose" children; the left and right markers are
            // always set to opposite states.
            LStatus.transform.Find("win").gameObject.SetActive(true);
            LStatus.transform.Find("lose").gameObject.SetActive(false);
            RStatus.transform.Find("win").gameObject.SetActive(false);
            RStatus.transform.Find("lose").gameObject.SetActive(true);
        }
        else
        {
            LStatus.transform.Find("win").gameObject.SetActive(false);
            LStatus.transform.Find("lose").gameObject.SetActive(true);
            RStatus.transform.Find("win").gameObject.SetActive(true);
            RStatus.transform.Find("lose").gameObject.SetActive(false);
        }
    }


    void OnClickPlay()
    {
        UISystem.Instance.CreateWindow("GUI/Battle/BattleGround", delegate(UIWindow layer) {
            layer.GetComponent<BattleGroundBase>().StartStageRecord(
                m_JsData["fightResult"].ToString()
                ,new BattleGroundBase.BattleCallback(OnBattleResult)
            );
        });
    }

    /// <summary>
    /// Passed to StartStageRecord as its callback; a replay changes nothing here.
    /// </summary>
    void OnBattleResult(bool bWin, JsonData result)
    {
    }
}
