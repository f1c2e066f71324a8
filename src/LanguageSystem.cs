/*
 * Keeps one scene-persistent language component that reads the current language code from
 * GameClient, owns the string-ID and sensitive-word tables, and swaps fonts and textures for that
 * language. Instance finds or creates the component. Init runs on the first access to IDTable or
 * Sensitive: it loads strings and, only in play mode, font replacements. Setting CurrentLanguage
 * reloads strings only if Init has already run, and fonts are not swapped again.
 */
using UnityEngine;
using System;

public class LanguageSystem : MonoBehaviour
{
	static LanguageSystem _instance;
	
	/// <summary>
	/// Searches the scene first and instantiates the "Main/LanguageSystem" resource only when none
	/// exists; DontDestroyOnLoad is applied only while playing.
	/// </summary>
	public static LanguageSystem Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = FindObjectOfType(typeof(LanguageSystem)) as LanguageSystem;
				
				if (_instance == null)
				{
					_instance = (Instantiate(ResourceSystem.Load("Main/LanguageSystem")) as GameObject).GetComponent<LanguageSystem>();
				}
				
				_instance.gameObject.name = "LanguageSystem";
				
				if (Application.isPlaying)
				{
					DontDestroyOnLoad(_instance.gameObject);
				}
			}
			
			return _instance;
		}
	}
	
    public string[] languages = new string[] { "chs", "en", "ru", "thai", "fr", "de" };
    /// <summary>
    /// Exact, case-sensitive linear search of languages; with "fr" this returns 3, and with a code
    /// not in the array it returns -1.
    /// </summary>
    public int langIndex
    {
        get
        {
            for (int i = 0; i < languages.Length; ++i)
            {
                if (languages[i] == GameClient.Instance.m_strLanguage)
                {
                    return i;
                }
            }
            return -1;
        }
    }
    public string lang
    {
        get 
        { 
            return GameClient.Instance.m_strLanguage; 
        }
    }

	// localization ///////////////////////////////////////////////////////////////
	public UIFont mainFont;
	public UIFont titleFont;
	public UIAtlas textAtlas;
	public UIAtlas btnRoundAtlas;
	public UIAtlas btnRectAtlas;
	
	/// <summary>
	/// Set before any loading, so Init does its work once; later calls return at once.
	/// </summary>
	protected bool m_bIsInited = false;
	private StringIDTable mStringIDTable;
	private SensitiveTable m_pobjSensitiveTable;

	/// <summary>
	/// Tables start empty; their contents come from Init or ReInit.
	/// </summary>
	public LanguageSystem ()
	{
		mStringIDTable = new StringIDTable();
		m_pobjSensitiveTable = new SensitiveTable();
	}

    /// <summary>
    /// For lang "en" the fonts are looked up at "Localization/en/fonts/font_en" and
    /// "font_en_title". A missing main font leaves mainFont.replacement unchanged, and a missing
    /// title font falls back to whatever mainFont.replacement now holds.
    /// </summary>
    public void Init()
    {
        if (m_bIsInited)
            return;
        m_bIsInited = true;

        mStringIDTable.LoadStrings();

        if (!Application.isPlaying)
            return;

        GameObject go;
        go = ResourceSystem.Load<GameObject>(string.Format("Localization/{0}/fonts/font_{0}", lang));
        if (go != null)
        {
            // The instance survives scene loads because the replacement font points at it.
            GameObject o = GameObject.Instantiate(go);
            GameObject.DontDestroyOnLoad(o);
            mainFont.replacement = o.GetComponent<UIFont>();
        }
        go = ResourceSystem.Load<GameObject>(string.Format("Localization/{0}/fonts/font_{0}_title", lang));
        if (go != null)
        {
            GameObject o = GameObject.Instantiate(go);
            GameObject.DontDestroyOnLoad(o);
            titleFont.replacement = o.GetComponent<UIFont>();
        }
        else
        {
            titleFont.replacement = mainFont.replacement;
        }
    }
    void OnDestroy()
	{
	}

	void ReInit()
	{
		mStringIDTable.LoadStrings();
	}

	/// <summary>
	/// The name prefix picks the folder. With lang "en", "text_x" loads
	/// "Localization/en/textures/text/text_x". Names with no known prefix return untouched. A
	/// failed load leaves mainTexture null.
	/// </summary>
	public void ProcessUITexture( UITexture texture ) 
	{
		if (texture == null || texture.mainTexture == null)
			return;

		bool resize = false;
		int w = texture.mainTexture.width;
		int h = texture.mainTexture.height;
		if (texture.mainTexture.name.StartsWith("text_")) 
		{
			texture.mainTexture = ResourceSystem.Load("Localization/" + lang + "/textures/text/" + texture.mainTexture.name) as Texture;
			resize = texture.mainTexture != null && ((texture.mainTexture.width != w) || (texture.mainTexture.height != h));
		} 
		else if (texture.mainTexture.name.StartsWith("rect_")) 
		{
			texture.mainTexture = ResourceSystem.Load("Localization/" + lang + "/textures/textBtn_rect/" + texture.mainTexture.name) as Texture;
		} 
		else if (texture.mainTexture.name.StartsWith("round_")) 
		{
			texture.mainTexture = ResourceSystem.Load("Localization/" + lang + "/textures/textBtn_round/" + texture.mainTexture.name) as Texture;
		} 
		else if (texture.mainTexture.name.StartsWith("logo"))
		{
			texture.mainTexture = ResourceSystem.Load("Localization/" + lang + "/textures/Logo/" + texture.mainTexture.name) as Texture;
		}
		else
			return;

		UIWindow window = texture.GetComponentInParent<UIWindow>();
		// Only a "text_" swap whose size changed, inside a UIWindow with resetSprite, in a
		// language other than "chs", is rescaled: native size first, then x and y times 0.5925926
		// (scale 1 becomes about 0.593), z unchanged.
		if (resize && window != null && window.resetSprite && lang != "chs")
		{
			texture.MakePixelPerfect();
			Vector3 s = texture.cachedTransform.localScale;
			s.x *= 0.5925926f;
			s.y *= 0.5925926f;
			texture.cachedTransform.localScale = s;
		}
	}

	/// <summary>
	/// Write-only; assigning the current code does nothing.
	/// </summary>
	public string CurrentLanguage
	{
		set 
		{ 
			if (GameClient.Instance.m_strLanguage != value)
			{
				GameClient.Instance.m_strLanguage = value;
				if (m_bIsInited)
				{
					ReInit();
				}
			}
		}
	}

	
	public StringIDTable IDTable { get { Init(); return mStringIDTable; } }
	public SensitiveTable Sensitive { get { Init(); return m_pobjSensitiveTable; } }
	// localization ///////////////////////////////////////////////////////////////

}
