/*
 * Stores string values as UTF-8 text files under Application.persistentDataPath, one file per key
 * and game name, so each game name gets its own files. Every call opens the file again, and
 * nothing is kept in memory.
 */
using System.Text;
using UnityEngine;

public class DataBaseStorage
{
	/// <summary>
	/// Drops one leading slash or backslash and appends the game name. Example: key "/AllCards"
	/// with game name G gives persistentDataPath + "/AllCards_G.txt".
	/// </summary>
	public static string GenPath(string key)
	{
		if (key.StartsWith("/") || key.StartsWith("\\"))
		{
			key = key.Remove(0, 1);
		}
		return Application.persistentDataPath + "/" + key + "_" + GameClient.Instance.m_strGameName + ".txt";
	}

	public static bool HasKey(string key)
	{
		System.IO.FileStream fileStream = null;
		try
		{
			// Any failure to open the file counts as absent, not only a missing file.
			fileStream = System.IO.File.OpenRead(GenPath(key));
		}
		catch (System.Exception)
		{
			return false;
		}
		if (fileStream == null)
		{
			return false;
		}
		fileStream.Close();
		return true;
	}

	/// <summary>
	/// Returns null for a missing file or a read error. Only FileNotFoundException is caught around
	/// the open, so other open failures reach the caller. The whole file is read in a single Read
	/// call.
	/// </summary>
	public static string GetString(string key)
	{
		System.IO.FileStream fileStream = null;
		try
		{
			fileStream = System.IO.File.OpenRead(GenPath(key));
		}
		catch (System.IO.FileNotFoundException)
		{
			return null;
		}
		if (fileStream == null)
		{
			return null;
		}
		byte[] bytes = new byte[fileStream.Length];
		try
		{
			fileStream.Read(bytes, 0, (int)fileStream.Length);
			fileStream.Close();
		}
		catch (System.IO.IOException)
		{
			fileStream.Close();
			return null;
		}
		return Encoding.UTF8.GetString(bytes, 0, bytes.Length);
	}

	public static void SetString(string key, string str)
	{
		byte[] bytes = Encoding.UTF8.GetBytes(str);
		try
		{
			// FileMode.Create truncates an existing file. IO errors are swallowed, so the caller
			// cannot tell that a write failed.
			System.IO.Stream stream = System.IO.File.Open(GenPath(key), System.IO.FileMode.Create, System.IO.FileAccess.Write);
			stream.Write(bytes, 0, bytes.Length);
			stream.Flush();
			stream.Close();
		}
		catch (System.IO.IOException)
		{
		}
	}
}
