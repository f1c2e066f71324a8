/*
 * Opens the given URL through Unity's Application.OpenURL as a static call.
 */
using System;
using UnityEngine;

public class WebPlugin : MonoBehaviour
{

	public static void OpenWebBrowser (String url)
	{
		Application.OpenURL (url);
	}
}
