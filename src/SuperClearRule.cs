/*
 * Rule message box that shows one of two language variants of its rule content when loaded, and
 * closes through UISystem.
 */
using UnityEngine;

public class SuperClearRule : UIMessageBox {

    public GameObject[] mRules;

    /// <summary>
    /// Needs exactly two entries: "chs" shows the first and "en" the second. Any other language or
    /// array size leaves both as they were.
    /// </summary>
    protected override void OnLoad(UISystem.Navigation op)
    {
        if (mRules != null && mRules.Length == 2)
        {
            if (GameClient.Instance.m_strLanguage == "chs")
            {
                mRules[0].gameObject.SetActive(true);
                mRules[1].gameObject.SetActive(false);
            }
            else if (GameClient.Instance.m_strLanguage == "en")
            {
                mRules[0].gameObject.SetActive(false);
                mRules[1].gameObject.SetActive(true);
            }
        }
    }
	void OnClickClose()
	{
		UISystem.Instance.DestroyMessageBox (this.gameObject);
	}
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
