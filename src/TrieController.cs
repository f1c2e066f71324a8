/*
 * A character trie that stores objects under strings and finds them by prefix. InsertString walks
 * or creates one node per character and stores the object on the last node, which it marks as a
 * tail. Search follows the characters of a prefix and gathers the objects of every tail at or
 * below the prefix's end. GetAllString rebuilds every stored string from the tail nodes.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 根据文字搜索类对象
/// </summary>
public class TrieController<T>
{
    private class TrieNode
    {
        public char character;
        /// <summary>
        /// Depth from the root, which has depth 0.
        /// </summary>
        public int deepIndex;
        public bool isTail;

        public Dictionary<char, TrieNode> childNodes = new Dictionary<char, TrieNode>();
        public List<T> objs;

        public TrieNode()
        {
            objs = new List<T>();
        }

    }

    TrieNode rootNode;
    /// <summary>
    /// Counts distinct strings: it grows only the first time a node becomes a tail, so reinserting
    /// a string only adds a new object.
    /// </summary>
    int stringCount;

    public TrieController()
    {
        rootNode = new TrieNode();
    }
    /// <summary>
    /// 将某一个字符串存储到字典树中。
    /// </summary>
    public void InsertString(string str, T obj)
    {
        if (string.IsNullOrEmpty(str)) return;

        char[] list = str.ToCharArray();

        TrieNode node = rootNode;

        for (int i = 0; i < list.Length; i++)
        {
            char cc = list[i];
            if (!node.childNodes.ContainsKey(cc))
            {
                node.childNodes[cc] = new TrieNode();
                node.childNodes[cc].deepIndex = node.deepIndex + 1;
            }
            node = node.childNodes[cc];
            node.character = cc;
        }
        if (!node.isTail)
        {
            stringCount++;
        }
        node.isTail = true;
        // An object already stored under this exact string is not added twice, but one object may
        // sit under several strings.
        if (!node.objs.Contains(obj))
            node.objs.Add(obj);
    }

    /// <summary>
    /// 从字典树中搜索某个字符串。
    /// </summary>
    public List<T> Search(string str)
    {
        List<T> objs = new List<T>();
        if (string.IsNullOrEmpty(str))
            return objs;

        // Only the first child whose subtree yields objects is used; because children have
        // distinct characters, only the child matching the first character can yield any. After
        // inserting cat with A and car with B, Search("ca") returns A and B.
        foreach(var item in rootNode.childNodes)
        {
            List<T> objList = Search(str, item.Value);
            if(objList.Count > 0)
            {
                foreach (T obj in objList)
                {
                    if(!objs.Contains(obj))
                        objs.Add(obj);
                }
                break;
            }
        }

        return objs;
    }
    List<T> Search(string str, TrieNode node)
    {
        List<T> objs = new List<T>();
        char[] list = str.ToCharArray();
        if (list.Length == 0)
        {
            if (node.isTail)
                objs.AddRange(node.objs);
            foreach (var next in node.childNodes)
            {
                List<T> nextObjs = Search("", next.Value);
                objs.AddRange(nextObjs);
            }
            return objs;
        }
            // A node whose character differs from the next character of the prefix yields nothing.
            if (node.character == list[0])
        {
            //继续查找下一个
            string nextStr = "";
            if (list.Length > 1)
            {
                nextStr = str.Substring(1);
                foreach (var next in node.childNodes)
                {
                    List<T> nextObjs = Search(nextStr, next.Value);
                    if(nextObjs.Count > 0)
                    {
                        objs.AddRange(nextObjs);
                        break;
                    }
                }
            }
            else
            {
                // On the last prefix character the same node is searched with an empty string,
                // collecting its own objects and those of every descendant.
                objs.AddRange(Search(nextStr, node));
            }
        }
        return objs;
    }

    public List<string> GetAllString()
    {
        return GetAllString(rootNode);
    }

    List<string> GetAllString(TrieNode node)
    {
        List<string> list = new List<string>();
        // Each node puts its character in front of the strings below it, so cat and car give [t]
        // and [r], then [at, ar], then [cat, car] at the c node.
        string curStr = node == rootNode ? "" : node.character.ToString();
        if (node.isTail)
        {
            list.Add(curStr);
        }
        foreach (var next in node.childNodes)
        {
            List<string> strs = GetAllString(next.Value);
            foreach (string str in strs)
            {
                list.Add(curStr + str);
            }
        }
        return list;
    }
}
