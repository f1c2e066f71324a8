/*
 * Wraps an NGUI UILabel whose text comes from a string ID in LanguageSystem's ID table and whose
 * scale depends on GameClient's current language. The label getter finds the UILabel, or adds one
 * set up from the hidden serialized fields, then applies the per-language scale and the looked-up
 * text. Setting stringID trims the ID and pushes the looked-up text. Format fills placeholders
 * into either the table string or the current text. FontSize keeps one scale per language, and
 * unset languages default from the chs value.
 */
using UnityEngine;
using DG.Tweening;

[ExecuteInEditMode]
[AddComponentMenu("NGUI/Ext/IDLabel")]
[RequireComponent(typeof(UILabel))]
public class StringIDLabel : MonoBehaviour
{
	/// <summary>
	/// These settings are used only when the label getter has to add a new UILabel; an existing
	/// UILabel keeps its own settings apart from scale and text.
	/// </summary>
	[HideInInspector][SerializeField] string mText = "";
	[HideInInspector][SerializeField] UIFont mFont;
	[HideInInspector][SerializeField] int mMaxLineWidth;
	[HideInInspector][SerializeField] int mMaxLineHeight;
	[HideInInspector][SerializeField] int mMaxLineCount;
	[HideInInspector][SerializeField] bool mEncoding = true;
	[HideInInspector][SerializeField] UILabel.Effect mEffectStyle;
	[HideInInspector][SerializeField] Color mEffectColor = Color.black;
	[HideInInspector][SerializeField] Vector2 mEffectDistance = Vector2.one;
	[HideInInspector][SerializeField] bool mShrinkToFit;
	[HideInInspector][SerializeField] Color mColor = Color.white;
	[HideInInspector][SerializeField] UIWidget.Pivot mPivot = UIWidget.Pivot.Center;
	[HideInInspector][SerializeField] int mDepth = 0;

	/// <summary>
	/// These are the per-language scales, where zero means unset and InitFontSize fills it in.
	/// </summary>
	[HideInInspector][SerializeField] Vector2 mFontSize_en;
	[HideInInspector][SerializeField] Vector2 mFontSize_chs;
    [HideInInspector][SerializeField] Vector2 mFontSize_fr;
    [HideInInspector][SerializeField] Vector2 mFontSize_ru;
    [HideInInspector][SerializeField] Vector2 mFontSize_thai;
	[HideInInspector][SerializeField] Vector2 mFontSize_de;

    [HideInInspector][SerializeField] string mStringID = "";

    protected UILabel mLabel;

    public UILabel label
    {
        get
        {
			if (mLabel != null)
			{
				return mLabel;
			}
			mLabel = gameObject.GetComponent<UILabel>();
			if(mLabel != null)
			{
				// mLabel is already assigned at this point, so reading label here returns it at
				// once instead of recursing again.
				label.cachedTransform.localScale = FontSize;
			}
			else
			{
				mLabel = gameObject.AddComponent<UILabel>();
				label.font = mFont;
				label.cachedTransform.localScale = FontSize;
				label.lineHeight = mMaxLineHeight;
				label.lineWidth = mMaxLineWidth;
				label.maxLineCount = mMaxLineCount;
				label.supportEncoding = mEncoding;
				label.effectStyle = mEffectStyle;
				label.effectColor = mEffectColor;
				label.effectDistance = mEffectDistance;
				label.shrinkToFit = mShrinkToFit;
				label.color = mColor;
				label.pivot = mPivot;
				label.depth = mDepth;
				label.text = mText;
			}
			
			// On the first lookup the table entry replaces the label text, and "N/A" is used when
			// the ID has no entry.
			if (!string.IsNullOrEmpty(stringID))
			{
				string id_name = LanguageSystem.Instance.IDTable.GetUIString(mStringID);
				if (id_name == null)
					id_name = "N/A";
				label.text = id_name;
			}
			return mLabel;
        }
    }

    public string text
    {
        get
        {
            return label.text;
        }
        set
        {
            label.text = value;
        }
    }

    public Color color
    {
        get
        {
            return label.color;
        }
        set
        {
            label.color = value;
        }
    }

    public int lineWidth
    {
        get
        {
            return label.lineWidth;
        }
        set
        {
            label.lineWidth = value;
        }
    }

    public string stringID
    {
        get
        {
            return mStringID;
        }
        set
        {
            if (mStringID == value)
                return;
                
            mStringID = value;
            
            if(!string.IsNullOrEmpty(mStringID))
            {
                mStringID = mStringID.Trim();
            }
            // An empty or null ID is stored but leaves the current text as it is.
            if (string.IsNullOrEmpty(mStringID))
                return;
			
			mStringID = mStringID.Trim();
			string id_name = LanguageSystem.Instance.IDTable.GetUIString(mStringID);
			if (id_name == null)
				id_name = "N/A";
			text = id_name;
        }
    }

	public void Format(params string[] param_list)
    {
        // Without an ID, the fill works on the current text, which already holds the result of any
        // earlier Format call.
        if (string.IsNullOrEmpty(stringID))
        {
            text = Common.FillString(text, param_list);
            return;
        }

		// With an ID, the template is read again from the table each time, so Format can be called
		// repeatedly with new values.
		string id_name = LanguageSystem.Instance.IDTable.GetUIString(mStringID);
		if (id_name == null)
			id_name = "N/A";
		text = Common.FillString(id_name, param_list);
    }

	void InitFontSize()
	{
		// chs is the base and defaults to 31×31. thai, fr and de default to chs, while ru defaults
		// to the en value, which itself defaults to chs.
		if (mFontSize_chs == Vector2.zero)
		{
            mFontSize_chs = new Vector2(31, 31);
		}

		if (mFontSize_en == Vector2.zero)
		{
			mFontSize_en = mFontSize_chs;
		}

        if(mFontSize_ru == Vector2.zero)
        {
            mFontSize_ru = mFontSize_en;
        }

        if (mFontSize_thai == Vector2.zero)
        {
            mFontSize_thai = mFontSize_chs;
        }

        if (mFontSize_fr == Vector2.zero)
        {
            mFontSize_fr = mFontSize_chs;
        }

		if (mFontSize_de == Vector2.zero)
		{
			mFontSize_de = mFontSize_chs;
		}
	}

	public Vector2 FontSize
	{
		get
		{
			InitFontSize();
			switch (GameClient.Instance.m_strLanguage)
			{
			// The en case returns 80% of the chs scale and does not read mFontSize_en, so a 31×31
			// chs scale gives 24.8×24.8.
			case "en":
                    return mFontSize_chs * 0.8f;
			case "chs":
				return mFontSize_chs;
            case "ru":
                return mFontSize_ru;
            case "thai":
                return mFontSize_thai;
            case "fr":
                return mFontSize_fr;
			case "de":
				return mFontSize_de;
			// An unknown language logs an error and gets a zero scale.
			default:
				DebugLog.LogError("String ID Label doesn't support current language " + GameClient.Instance.m_strLanguage);
				return new Vector2(0, 0);
			}
		}
		set
		{
			InitFontSize();
			// Before the new value is stored, the label is rescaled to the current language's size
			// if that size is non-zero and the transform differs from it.
			if (FontSize != Vector2.zero)
			{
				if (transform.localScale.x != FontSize.x || transform.localScale.y != FontSize.y)
				{
					 label.cachedTransform.localScale = FontSize;
				}
			}
			
			if (FontSize == value)
				return;

			switch (GameClient.Instance.m_strLanguage)
			{
			case "en":
                    mFontSize_en = value;
				break;
			case "chs":
                    mFontSize_chs = value;
				break;
            case "ru":
                    mFontSize_ru = value;
                break;
            case "thai":
                    mFontSize_thai = value;
                break;
            case "fr":
                    mFontSize_fr = value;
                break;
			case "de":
					mFontSize_de = value;
				break;
            default:
				DebugLog.LogError("String ID Label doesn't support current language " + GameClient.Instance.m_strLanguage);
				return;
			}
			label.cachedTransform.localScale = FontSize;
		}
	}

    void Start()
    {
        // Reading label creates or looks up the UILabel and applies scale and text, so Start does
        // this when nothing has touched label yet.
        if (mLabel == null)
            label.enabled = true;
    }
}
