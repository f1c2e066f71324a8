/*
 * Message box that downloads a banner image from the URL in the user's info data and shows it, and
 * closes when its close button is clicked.
 */
using UnityEngine;
using UnityEngine.Networking;

public class Advertisement : UIMessageBox
{
    public UITexture m_objBanner;

    string m_strLaction = "/public/images/activity/";

    protected override void OnLoad(UISystem.Navigation op)
    {
        // A per-instance copy of the material, so the banner's texture change does not touch the
        // original material.
        Material material = Instantiate(m_objBanner.material);
        m_objBanner.material = material;

        // Backslashes are stripped from the stored URL, so an escaped \/ becomes /.
        WebRequest.GetUrl(UserData.Instance.Info.m_pobjData["AdverUrl"].ToString().Replace("\\", ""),
            OnAckGetPic);
    }

    private void OnAckGetPic(UnityWebRequest www)
    {
        if(www.isHttpError)
        {
            DebugLog.Log(www.isHttpError);
            return;
        }

        Texture2D tex = (www.downloadHandler as DownloadHandlerTexture).texture;

        if (tex != null && m_objBanner != null)
            m_objBanner.mainTexture = tex;
    }

    private void OnClickClose()
    {
        UISystem.Instance.DestroyMessageBox(gameObject); 
    }

    void Start()
    {
    }

    void Update()
    {
    }
}
