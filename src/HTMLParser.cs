/*
 * Scans text that begins with a tag for a balanced run of a, u and font tags, and collects the
 * text outside the accepted tags into a static buffer. CheckTag drives the scan and calls AddTag
 * for each complete tag. GetString returns the text gathered by the most recent CheckTag call.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class HTMLParser
{
   private static Stack<string> m_pstkTags = new Stack<string>();
   private static string[] m_strHtmlTags = new string[] { "a", "u", "font" };
   private static string m_strContent;

   public static int CheckTag(string text)
   {
      if (!text.StartsWith("<"))
      {
         return 0;
      }
      // The stack and the buffer are static and shared by every call, so each scan resets them
      // first.
      m_pstkTags.Clear();
      m_strContent = "";
      int nStart = -1;
      int nIndex = 0;
      int nQuot = 0;
      for (int i = 0; i < text.Length; i++)
      {
         // Quotes are tracked only inside an open tag, so a '>' inside a quoted attribute value
         // does not end the tag.
         if ((text[i] == '"' || text[i] == '\'') && nStart >= 0)
         {
            if (nQuot == 0)
            {
               nQuot = text[i];
            }
            else
            {
               if (nQuot == text[i])
               {
                  nQuot = 0;
               }
            }
         }
         if (text[i] == '<' && nQuot == 0)
         {
            if (nStart < 0)
            {
               nStart = i;
            }
         }
         else if (text[i] == '>' && nStart >= 0 && nQuot == 0)
         {
            if (AddTag(text.Substring(nStart, i - nStart + 1)))
            {
               nIndex = i + 1;
               nStart = -1;
               if (m_pstkTags.Count != 0)
               {
                  continue;
               }
               // Stops as soon as every accepted tag is closed. For "<u>hi</u>rest" the stack
               // empties at the '>' at index 8, so CheckTag returns 9 and the buffer holds "hi".
               break;
            }
            else
            {
               // An unknown tag, or a closing tag that does not match, is kept in the buffer as
               // plain text.
               m_strContent += text.Substring(nStart, i - nStart + 1);
               nStart = -1;
               continue;
            }
         }
         else if (nStart < 0)
         {
            m_strContent += text[i];
            continue;
         }
      }
      if (m_pstkTags.Count != 0)
      {
         DebugLog.LogWarning("Parse Html Tag Error, Not Completed Html");
      }
      return nIndex;
   }

   /// <summary>
   /// Reads the name after '&lt;' or '&lt;/', skipping leading spaces and stopping at the next
   /// space, so "&lt;font color=red&gt;" gives font. A closing tag must match the tag opened most
   /// recently.
   /// </summary>
   private static bool AddTag(string tag)
   {
      string strTag = "";
      int i = 1;
      bool bOpen = true;
      if (tag.Length > 1 && tag[1] == '/')
      {
         bOpen = false;
         i = 2;
      }
      for (; i < tag.Length - 1; i++)
      {
         if (char.IsWhiteSpace(tag[i]))
         {
            if (!string.IsNullOrEmpty(strTag))
            {
               break;
            }
            continue;
         }
         strTag += tag[i];
      }
      if (bOpen)
      {
         if (!IsHtmlTag(strTag))
         {
            return false;
         }
         m_pstkTags.Push(strTag);
      }
      else
      {
         if (m_pstkTags.Count == 0 || m_pstkTags.Peek() != strTag)
         {
            return false;
         }
         m_pstkTags.Pop();
      }
      return true;
   }

   public static string GetString()
   {
      return m_strContent;
   }

   public static bool IsHtmlTag(string tagName)
   {
      for (int i = 0; i < m_strHtmlTags.Length; i++)
      {
         if (m_strHtmlTags[i] == tagName)
         {
            return true;
         }
      }
      return false;
   }
}
