/*
 * Acts as one clickable 3D building button: pointer events scale its children for press feedback
 * and report its InnerBtnType through three callbacks the owning window assigns.
 */
using System;
using UnityEngine;

public class InnerItem : MonoBehaviour
{
    public InnerBtnType _type;
    public float ratio = 0.9f;
    public float normalScale = 1.05f;
    public Action<InnerBtnType> OnBtnClick;
    public Action<InnerBtnType> OnBtnEnterClick;
    public Action<InnerBtnType> OnBtnClickUp;

    public void OnPointerClick()
    {

        if (OnBtnClick != null)
        {
            OnBtnClick(_type);
        }
    }

    /// <summary>
    /// Children shrink to normalScale × ratio while pressed and return to normalScale on release.
    /// </summary>
    public void OnPointerDown()
    {
        for (int i = 0; i < transform.childCount;i++)
        {
            transform.GetChild(i).localScale = Vector3.one * normalScale* ratio;
        }
        
        if (OnBtnEnterClick != null)
        {
            OnBtnEnterClick(_type);
        }
    }

    public void OnPointerUp()
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            transform.GetChild(i).localScale = Vector3.one * normalScale;
        }
        if (OnBtnClickUp != null)
        {
            OnBtnClickUp(_type);
        }
    }

}
