/*
 * Shows a rune's name and icon looked up by id; clicking opens the rune details window for the
 * stored id. The name is set immediately, while the icon appears when the asynchronous load
 * finishes.
 */
using UnityEngine;

public class RunesItemDetail : MonoBehaviour
{
    public UILabel m_name;

    public UITexture level_icon;

    public string m_RuneId { get; set; }

    public void Create(string RuneId)
    {
        m_RuneId = RuneId;
        var data = Singleton<RuneDataBase>.Instance.GetRuneForID(RuneId);
      
        ResourceSystem.LoadAsync(Common.GetRuneIconPath(data.RuneId), delegate (Object asset)
        {
            level_icon.mainTexture = asset as Texture;

        });

        m_name.text = data.RuneName;
    }

    public void OnClickSelef()
    {
        CardRuneDetailsWindow.ShowBaseRune(m_RuneId);
    }
}
