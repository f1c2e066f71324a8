/*
 * Shows one buff as an icon with a stack count. Reset stores the buff, sets visibility from its
 * stack and vfx id, and loads the icon by that id in the background.
 */
using UnityEngine;

public class BuffsIcon : MonoBehaviour {

    
    public UITexture tex_icon;
    public UILabel label_stack;

    public FighterBase.BuffData buff { get; protected set; }


    public void Reset( FighterBase.BuffData buff)
    {
        this.buff = buff;
        label_stack.text = buff.stack.ToString();

        gameObject.SetActive(buff.stack == 0 ? false : true);//驱散完成后是0需要隐藏

        label_stack.gameObject.SetActive(buff.stack > 1 ? true : false);

        int tex_id = buff.vfx;
        if (tex_id == 0)
        {
            gameObject.SetActive(false);
        }
        // The texture is assigned only when the load completes, and only if the asset exists and
        // tex_icon is still set.
        Resources.LoadAsync<Texture>("Imgs/Buffs/" + tex_id).completed +=(AsyncOperation obj)=> {
            var resqu =(ResourceRequest)obj;
            if (resqu.asset != null && tex_icon != null)
            {
                tex_icon.mainTexture = resqu.asset as Texture;
            }
        };
    }
}
