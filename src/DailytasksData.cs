/*
 * Declares an empty singleton whose constructor does nothing and which holds no state.
 */
using UnityEngine;
using LitJson;

public class DailytasksData : Singleton<DailytasksData>
{
	public DailytasksData()
	{
	}
}
