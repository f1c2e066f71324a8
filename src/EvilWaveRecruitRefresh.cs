/*
 * Message box that fills its tip with the required gem count and confirms or cancels through its
 * two buttons.
 */
using UnityEngine;
public class EvilWaveRecruitRefresh:UIMessageBox
{
    [SerializeField]
    UILabel TipLabel;

   

    public void Init(int needGem)
    {

        TipLabel.text = Common.FillString(LanguageSystem.Instance.IDTable.GetUIString("EvilWave_Recruit_SupportTips"), new string[] { needGem.ToString()});
    }
    void OnClickConfrim()
    {
        Confirm();
    }
    void OnClickCancel()
    {
        Cancel();
    }
}
