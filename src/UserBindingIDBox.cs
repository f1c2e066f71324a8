/*
 * Real-name ID binding dialog. OnSureButton sends the entered name and ID number with the stored
 * bind-card user name and handles the reply. On returnCode "0" it shows a success message unless
 * returnObjs.isTeen reads "true", clears the abnormal-ID flag, starts the anti-indulgence bind
 * check and closes the box. ReturnCode "90424" opens an alpha box instead. The phone row is hidden
 * at Start.
 */
using System;
using static GameServer;
using LitJson;
using PP;
using UnityEngine;

public class UserBindingIDBox : UIMessageBox
{
    public UIInput m_objName;
    public UIInput m_objID;
    public UIInput m_objPhone;

    public GameObject m_gameobjPhone;

    void Start()
    {
        m_gameobjPhone.gameObject.SetActive(false);
    }

    void OnCancelButton()
    {
        Cancel();
    }

    void OnSureButton()
    {
        string username = m_objName.text;
        string ID = m_objID.text;

        // The arguments go in this order: the stored card user name, the ID number, then the
        // entered name.
        PassportAccount.BindIDCard(UserPassportData.BindCardUserName, ID, username, delegate (CallbackData callback)
        {
            UISystem.Instance.OnLoadOK(this.gameObject);

            // A reply without data or returnCode leaves returnCode null.
            string returnCode = (callback.data != null && callback.data.Contains("returnCode") && callback.data["returnCode"] != null) ? callback.data["returnCode"].ToString() : null;
            if(callback.Success && returnCode == "0")
            {
                if (callback.data["returnObjs"] != null && callback.data["returnObjs"].Contains("isTeen"))
                {
                    var isTeenStr = callback.data["returnObjs"]["isTeen"].ToString();
                    if (isTeenStr != "true")
                    {
                        PassportServer.ShowPassportError("bindIDSuccess", null);
                    }

                }
                UserPassportData.isAbnormalIDCard = false;
                UserAntindulgence.Instance.checkedBindIDStart(() =>
                {

                });
                Cancel();
            }
            else if(returnCode == "90424")
            {
                UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab", UILayer.ZOrder.Layer_Dialogue, delegate (UIMessageBox layer) {
                    layer.GetComponent<AlphaBox>().Init("AntiDulgenrence_14", "dialog_sclose");
                    });
            }

        });
    }

    /// <summary>
    /// This only ends the loading indicator for this box; ret is not read.
    /// </summary>
    private void OnGetAward(Response ret)
    {
        UISystem.Instance.OnLoadOK(this.gameObject);
    }
}
