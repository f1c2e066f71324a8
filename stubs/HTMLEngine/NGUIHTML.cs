// Stand-in for HTMLEngine's NGUI view (NGUIHTML, NGUILinkText), an outside HTML-to-UI library that can't be had here: plain labels for the text and its links, no layout or styling.
using System.Collections.Generic;
using System.Net;
using System.Text.RegularExpressions;
using HTMLEngine;
using UnityEngine;

/// <summary>Sits on a link label made by NGUIHTML and keeps the link's href.</summary>
public class NGUILinkText : MonoBehaviour
{
    public string linkText;
}

/// <summary>
/// Shows html. Process replaces its children with a label "text" holding the whole text (tags
/// dropped, line breaks kept) and one label "link0", "link1", ... per &lt;a href&gt;, carrying an
/// NGUILinkText and a UIButtonMessage that sends "onLinkClicked" (with the link object) to this
/// object, where the callers' link handlers sit. Height estimates the text's height in lines
/// of HtEngine.DefaultFontSize wrapped at maxLineWidth.
/// </summary>
public class NGUIHTML : MonoBehaviour
{
    static readonly Regex s_regLink = new Regex("<a\\s[^>]*?href\\s*=\\s*[\"']?([^\"'>]*)[\"']?[^>]*>(.*?)</a\\s*>", RegexOptions.IgnoreCase | RegexOptions.Singleline);
    static readonly Regex s_regBreak = new Regex("<br\\s*/?>|</p\\s*>|<p\\s*/>", RegexOptions.IgnoreCase);
    static readonly Regex s_regTag = new Regex("<[^>]*>");

    public string html = "";
    public int maxLineWidth = 400;
    public Color m_FontColor = Color.white;

    public int Height { get; private set; }

    public void Process()
    {
        for (int i = transform.childCount - 1; i >= 0; i--)
        {
            DestroyImmediate(transform.GetChild(i).gameObject);
        }

        string strHtml = html ?? "";
        var links = new List<KeyValuePair<string, string>>();
        string strText = PlainText(s_regLink.Replace(strHtml, m =>
        {
            links.Add(new KeyValuePair<string, string>(WebUtility.HtmlDecode(m.Groups[1].Value), PlainText(m.Groups[2].Value)));
            return m.Groups[2].Value;
        })).Trim();

        AddLabel("text", strText);
        for (int i = 0; i < links.Count; i++)
        {
            UILabel label = AddLabel("link" + i, links[i].Value);
            label.gameObject.AddComponent<NGUILinkText>().linkText = links[i].Key;
            label.gameObject.AddComponent<BoxCollider>();
            UIButtonMessage message = label.gameObject.AddComponent<UIButtonMessage>();
            message.target = gameObject;
            message.functionName = "onLinkClicked";
        }

        Height = CountLines(strText) * HtEngine.DefaultFontSize;
        HtEngine.Log(HtLogLevel.Debug, "NGUIHTML " + name + ": " + links.Count + " link(s), height " + Height);
    }

    UILabel AddLabel(string strName, string strText)
    {
        var go = new GameObject(strName);
        go.transform.SetParent(transform, false);
        go.layer = gameObject.layer;
        UILabel label = go.AddComponent<UILabel>();
        label.text = strText;
        label.color = m_FontColor;
        return label;
    }

    static string PlainText(string strHtml)
    {
        string s = s_regBreak.Replace(strHtml, "\n");
        return WebUtility.HtmlDecode(s_regTag.Replace(s, "")).Replace("\r\n", "\n");
    }

    // Lines after wrapping: a character counts half the font size wide if ASCII, else the full size.
    int CountLines(string strText)
    {
        if (string.IsNullOrEmpty(strText))
        {
            return 0;
        }
        int nLines = 0;
        foreach (string line in strText.Split('\n'))
        {
            float fWidth = 0f;
            foreach (char c in line)
            {
                fWidth += c < 128 ? HtEngine.DefaultFontSize * 0.5f : HtEngine.DefaultFontSize;
            }
            nLines += maxLineWidth > 0 ? Mathf.Max(1, Mathf.CeilToInt(fWidth / maxLineWidth)) : 1;
        }
        return nLines;
    }
}
