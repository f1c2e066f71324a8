/*
 * Fills one effect entry from JSON: the name and description go to their labels, and the star
 * count picks a star sprite.
 */
using UnityEngine;
using LitJson;

public class EvilWaveEffectItem : MonoBehaviour {
    [SerializeField]
    private UILabel title;
    [SerializeField]
    private UILabel explain;
    [SerializeField]
    private UISprite stars;
	
	public void Init(JsonData data)
    {
        this.title.text = data["Name"].ToString();
        this.explain.text = data["Desc"].ToString();
        string starNum = data["Stars"].ToString();
        // Stars is compared as text; only "0" to "3" set a sprite, and any other value leaves the
        // sprite as it was.
        switch (starNum)
        {
            case "0":
                this.stars.spriteName = "xingxing0_di";
                break;
            case "1":
                this.stars.spriteName = "xingxing1_di";
                break;
            case "2":
                this.stars.spriteName = "xingxing2_di";
                break;
            case "3":
                this.stars.spriteName = "xingxing3_di";
                break;
            default:
                break;
        }
    }
}
