/*
 * Mirrors log output into an on-screen label and runs typed console commands. Log, LogWarning and
 * LogError stamp the text with the time, write it to Unity's console, then append it to the label
 * of the DebugLog found through Instance. When that object exists but its label is not assigned,
 * the text is queued, and Start flushes the queue. Update scrolls the label from the scroll bar,
 * and OnSubmit parses the input field as a command.
 */
using UnityEngine;
using System.Collections.Generic;

public class DebugLog : MonoBehaviour {
    
    static private DebugLog _instance = null;
    static private bool _bHasSearched = false;
    /// <summary>
    /// Searches the scene once and caches the result, so a null result stays null until Awake
    /// clears the flag; the found object is renamed DebugRoot and kept across scene loads.
    /// </summary>
    static public DebugLog Instance
    {
        get
        {
            if (_bHasSearched)
                return _instance;
            if (_instance == null)
            {
                _instance = FindObjectOfType(typeof(DebugLog)) as DebugLog;
                _bHasSearched = true;
                if (_instance == null)
                    return null;
                _instance.gameObject.name = "DebugRoot";
                DontDestroyOnLoad(_instance.gameObject);
            }
            return _instance;
        }
    }

    void Awake()
    {
        // Clearing the flag forces a fresh search; a DebugLog that is not the one found destroys
        // itself at once.
        _bHasSearched = false;
        if (Instance != this)
        {
            DestroyImmediate(gameObject);
            return;
        }
    }

    static List<string> m_listPending = new List<string>();
    void Start()
    {
        foreach(string str in m_listPending)
            _internal_log(str);
        //log缓存已经进入调试系统
        m_listPending.Clear();
        // Later messages go straight to the label for as long as it stays assigned.
        m_listPending = null;
    }

    void Update()
    {
        Vector3 pos = Vector3.zero;
        // Shifts the label by the part of its scaled height beyond 406 units, in proportion to the
        // scroll value; height 1000 and scroll 0.5 give y = -297.
        pos.y = -(m_pobjLabel.relativeSize.y * m_pobjLabel.transform.localScale.y - 406f) * m_pobjScrollBar.scrollValue;
        m_pobjLabel.transform.localPosition = pos;
    }

    public UILabel m_pobjLabel;
    public UIInput m_pobjInput;
    public UIScrollBar m_pobjScrollBar;

    void _internal_log(string txt)
    {
        m_pobjLabel.text += txt;
        // Keeps roughly the newest 100 lines: with 103 processed lines imax is 3, so the text of
        // the first three lines is removed, then leading whitespace is trimmed.
        string[] lines = m_pobjLabel.processedText.Split("\n".ToCharArray(), System.StringSplitOptions.RemoveEmptyEntries);
        for (int i = 0, imax = lines.Length-100; i < imax; ++i)
        {
            m_pobjLabel.text = m_pobjLabel.text.Replace(lines[i], "");
        }
        m_pobjLabel.text = m_pobjLabel.text.TrimStart();
    }

    public static void Log(object txt)
    {
        // Only Log adds milliseconds, unpadded, so 7 ms shows as 14:05:09.7.
        string s = System.DateTime.Now.ToString("HH:mm:ss") + "." + System.DateTime.Now.Millisecond.ToString() + ": " + txt.ToString() + "\n";
        Debug.Log(s);
        // Nothing reaches the label or the queue when no DebugLog exists in the scene.
        if (Instance == null) return;
        if (Instance != null && Instance.m_pobjLabel != null)
            Instance._internal_log(s);
        else
            m_listPending.Add(s);
    }

    public static void LogWarning(string txt)
    {
        string s = System.DateTime.Now.ToString("HH:mm:ss") + ": " + txt.ToString() + "\n";
        Debug.LogWarning(s);
        if (Instance == null) return;
        if (Instance != null && Instance.m_pobjLabel != null)
            Instance._internal_log(s);
        else
            m_listPending.Add(s);
    }

    public static void LogError(string txt)
    {
        string s = System.DateTime.Now.ToString("HH:mm:ss") +": "+ txt.ToString() + "\n";
        Debug.LogError(s);
        if (Instance == null) return;
        if (Instance != null && Instance.m_pobjLabel != null)
            Instance._internal_log(s);
        else
            m_listPending.Add(s);
    }

    public UIPanel m_pobjLogPanel;
    int m_n32CurrScene = 0;

    void OnInput(string txt)
    {
        OnSubmit();
    }
    void OnSubmit()
    {
        string inputCommond = m_pobjInput.text;
        if (string.IsNullOrEmpty(inputCommond))
        {
            return;
        }
        // An empty separator array splits on whitespace, so the first token picks the command and
        // the second holds its argument.
        string[] ary = inputCommond.Split(new char[0], System.StringSplitOptions.RemoveEmptyEntries);
        if (ary.Length == 0)
        {
            return;
        }
        // Known commands are echoed inside green colour markup; the default case clears the
        // wrapper, so unknown input is echoed plainly.
        string validCommond = "[00ff00]command/> ";
        string validCommondEnd = "[-]";
        string error = "";
        switch (ary[0])
        {
            case "hide":
                m_pobjLogPanel.gameObject.SetActive(false);
                break;
            case "show":
                m_pobjLogPanel.gameObject.SetActive(true);
                break;
            case "clear":
                m_pobjLabel.text = "";
                break;
            case "load":
                {
                    if (ary.Length < 2)
                    {
                        error = "Need Scene Index Param";
                        break;
                    }
                    int index = 0;
                    // The index must parse and be below the build's level count; otherwise a red
                    // error line follows the echo.
                    if (int.TryParse(ary[1], out index) && index < Application.levelCount)
                    {
                        m_n32CurrScene = index;
                        Application.LoadLevel(m_n32CurrScene);
                        break;
                    }
                    else
                    {
                        error = "Bad Scene Index";
                        break;
                    }
                }
            case "quit":
                Application.Quit();
                break;
            default:
                validCommond = "";
                validCommondEnd = "";
                break;
        }
        Log(validCommond + inputCommond + validCommondEnd);
        if (!string.IsNullOrEmpty(error))
        {
            Log("[ff0000]Error: " + error + "[-]");
        }
        m_pobjInput.text = "";
    }
}
