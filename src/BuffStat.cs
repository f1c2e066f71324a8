/*
 * Shows one buff icon with its stack count. The count label updates on every Set, but the icon
 * under Imgs/Buffs loads asynchronously only when the effect id changes. Because effect starts at
 * 0, a first Set with 0 loads nothing.
 */
using UnityEngine;

public class BuffStat : MonoBehaviour
{
    public UITexture texBuffIcon;
    public UILabel labelStackCount;

    protected int effect;

    public void Set(int effect, int stack)
    {
        labelStackCount.text = stack.ToString();

        if (this.effect != effect)
        {
            this.effect = effect;

            Resources.LoadAsync<Texture>("Imgs/Buffs/" + effect).completed += delegate(AsyncOperation obj)
            {
                if ((obj as ResourceRequest).asset != null && texBuffIcon != null)
                {
                    texBuffIcon.mainTexture = (obj as ResourceRequest).asset as Texture;
                }
            };
        }
    }
}
