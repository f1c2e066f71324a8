/*
 * Component exposing two position transforms and a setter that takes a card id.
 */
using LitJson;
using UnityEngine;

public class ConfigureCardPos : MonoBehaviour
{
	public Transform m_fromPos;
	public Transform m_ToPos;
    
    private string m_strID;
	public void setCard (string id)
	{
	}

}
