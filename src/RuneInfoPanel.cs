/*
 * Shows one row of the rune exchange list and forwards clicks to the RuneExchangeTab on the
 * GameObject passed to Init. Init branches on the rune id: ids 99999 and 99998 get fixed piece
 * sprites and chip counts with the rune texture hidden. Other runes get a chip sprite chosen by
 * star, their condition text and fragment cost, and an icon loaded asynchronously. Cancel and
 * Active only toggle the select icon.
 */
using System;
using UnityEngine;


public class RuneInfoPanel : MonoBehaviour 
{
    public UITexture m_objRuneTex;
    public UILabel m_LabelRuneName;
    public StringIDLabel m_LabelContent;
    public UISprite m_sprChip;
    public UILabel m_labChipNum;
    public GameObject m_objBackground;
    public GameObject m_objSelectIcon;
    public UISprite m_spritePiece;

    /// <summary>
    /// Set on every Init, because the same row is reused for different runes.
    /// </summary>
    private GameObject m_objExChangeInterface;
    private string m_strRuneId;
    public string GetRuneId()
    {
        return m_strRuneId;
    }

    public bool Init(RuneData info, GameObject exChangeInterface)
    {
        m_objExChangeInterface = exChangeInterface;

        m_strRuneId = info.RuneId;
        m_LabelRuneName.text = info.RuneName;

		if(m_strRuneId == "99999")
		{
            m_sprChip.spriteName = "piece_4";
            m_labChipNum.text = "10";
            m_LabelContent.text = "";
			m_spritePiece.spriteName = "piece_5";
			m_spritePiece.gameObject.SetActive(true);
			m_objRuneTex.gameObject.SetActive(false);
		}
		else if(m_strRuneId == "99998")
		{
			m_LabelContent.text = "";
            m_sprChip.spriteName = "piece_3";
            m_labChipNum.text = "20";
			m_spritePiece.gameObject.SetActive(true);
			m_spritePiece.spriteName = "piece_4";
			m_objRuneTex.gameObject.SetActive(false);
		}
		else
		{
	        // Only stars 3, 4 and 5 are handled. Any other star returns false after the id and
	        // name are already set, with the remaining fields left from earlier; RuneExchangeTab
	        // does not read the result.
	        switch (info.Star)
	        {
	            case 3:
                    m_sprChip.spriteName = "piece_3";
	                break;
	            case 4:
                    m_sprChip.spriteName = "piece_4";
	                break;
	            case 5:
                    m_sprChip.spriteName = "piece_5";
	                break;
	            default:
	                DebugLog.Log("muse, rune star is error");
	                return false;
	        }			
			
			m_LabelContent.text = info.Condition(0);
			m_labChipNum.text = info.Fragment;
			
			m_objRuneTex.gameObject.SetActive(true);
			m_spritePiece.gameObject.SetActive(false);
			
	        // The texture is assigned whenever the load completes.
	        ResourceSystem.LoadAsync(Common.GetRuneIconPath(info.RuneId.ToString()), delegate(UnityEngine.Object asset) {
	            m_objRuneTex.mainTexture = asset as Texture ;
	        });
		}
        return true;
    }

    void Update()
    {
        // The label width is recomputed every frame as the background's x scale minus the row's x
        // position minus 180. For example, a scale of 700 and x of 20 give 500.
        m_LabelContent.lineWidth = (int)(m_objBackground.transform.localScale.x - this.gameObject.transform.localPosition.x - 180);
    }

    private void OnClickRune()
    {
        // Selection is handled by the tab, which keeps only one selected rune across all rows.
        m_objExChangeInterface.GetComponent<RuneExchangeTab>().SelectRune(this);
    }

    public void Cancel()
    {
        m_objSelectIcon.SetActive(false);
    }

    public void Active()
    {
        m_objSelectIcon.SetActive(true);
    }

    public void OnClickRuneInfo()
    {
        CardRuneDetailsWindow.ShowBaseRune(m_strRuneId);
    }
}
