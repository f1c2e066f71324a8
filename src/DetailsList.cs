/*
 * Fills one row of the details list with its goods and probability text, then loads the rarity
 * texture for the given id asynchronously.
 */
using UnityEngine;
public class DetailsList : MonoBehaviour {
    [SerializeField]public UITexture m_texRairty;
    [SerializeField]public UILabel m_labProbability;
    [SerializeField]public UISprite m_sprLine;
    [SerializeField]public UILabel m_pobjGoodsList;

    public void Init(int rairty,string goodlist,float hight, string probability)
    {
        m_pobjGoodsList.text = goodlist;
        m_labProbability.text = probability;
        // The texture is assigned only when the load callback fires, which may be after Init has
        // returned.
        ResourceSystem.LoadAsync("UIAtlas/Pray/Rairty/" + rairty.ToString(), (asset) =>
        {
             this.m_texRairty.mainTexture= (asset as Texture);
        });
    }
}
