/*
 * Each frame, copies spriteMaster's colour onto this object's UISprite when both are present.
 */
using UnityEngine;

public class UISpriteColorSync : MonoBehaviour {
    public UISprite spriteMaster;

    UISprite spriteCurrent;

	void Start () 
	{
        spriteCurrent = GetComponent<UISprite>();
	}
	
	void Update () 
	{
        if(spriteMaster != null && spriteCurrent != null)
        {
            spriteCurrent.color = spriteMaster.color;
        }
	}
}
