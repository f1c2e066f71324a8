/*
 * Plays an animated panel showing how a set of entry ids changes, as one DOTween sequence targeted
 * at this box. OnRefresh must be called after the box loads: it stores the old and new id lists
 * and the status, picks the layout size, resets transforms and builds the timeline. Statuses 0 and
 * 1 show old entries fading to a dim state, then arrows, then new entries flashing in; status 2
 * pops new entries in one by one. The sequence ends by setting is_EndEffect. Until then a close
 * click skips to the final layout through QuickCreatItem, and after it a click closes the box and
 * runs the stored callback.
 */
using System.Collections.Generic;
using DG.Tweening;
using DG.Tweening.Core;
using LitJson;
using UnityEngine;

public class CrystalAbyssEnvironmentalChanges : UIMessageBox
{
    public Transform m_objTop;
    public Transform m_objTitle;
    public Transform m_objTitleBg;
    public Transform m_objContentBg;
    /// <summary>
    /// Indexed by status; cur_status must be a valid index, and only the panel at that index is
    /// activated.
    /// </summary>
    public GameObject[] m_disturbanceStatus;
    public GameObject m_objImtemPrefab;
    /// <summary>
    /// Target Y scale of the content background and target Y of the top block; OnRefresh sets them,
    /// and both the intro and QuickCreatItem read them so the played and skipped end states match.
    /// </summary>
    float m_objContentHeight = 320;
    float m_objTitleTopY = 128;
    List<int> m_old_dic = new List<int>();
    List<int> m_new_dic = new List<int>();
    int m_cur_status = 0;
    /// <summary>
    /// False while the intro sequence runs; decides whether a close click skips the animation or
    /// closes the box.
    /// </summary>
    bool is_EndEffect = false;
    System.Action m_funAdditionCall;
    protected override void OnLoad(UISystem.Navigation op)
    {
        // Reset on load so the first close click on a reused box skips the animation instead of
        // closing.
        is_EndEffect = false;
    }

    public void OnRefresh(List<int> old_dic,List<int> new_dic,int cur_status,System.Action additionCall)
    {
        m_funAdditionCall = additionCall;
        m_cur_status = cur_status;
        //当前是清除状态
        if (cur_status == 0 || cur_status == 1)
        {
            // Clear statuses 0 and 1 hold two grids plus arrows and need the taller 320 body with
            // the top block at 128; any other status uses 200 and 68.
            m_objContentHeight = 320;
            m_objTitleTopY = 128;
        }
        else
        {
            m_objContentHeight = 200;
            m_objTitleTopY = 68;
        }
        m_old_dic = old_dic;
        m_new_dic = new_dic;
        // Scaled to zero so the tween at 1.9s can grow it to full size.
        m_disturbanceStatus[cur_status].transform.localScale = Vector3.zero;
        m_disturbanceStatus[cur_status].SetActive(true);

        RestData();
        PlayEffect(m_old_dic,m_new_dic,cur_status);
    }
    public void RestData()
    {
        // Start pose for the intro: top block at Y 0, content background collapsed to zero height,
        // title at 40% scale.
        m_objTop.localPosition = new Vector3(0, 0, -3f);
        m_objContentBg.localPosition = Vector3.zero;
        m_objContentBg.localScale = new Vector3(m_objContentBg.localScale.x, 0, 1);
        m_objTitle.localScale = new Vector3(0.4f, 0.4f, 1f);
    }
    //播放初次动画
    private void PlayEffect(List<int> old_dic, List<int> new_dic, int cur_status)
    {
        // SetTarget(this) lets DOTween.Kill(this) in OnClickClose stop the whole timeline; every
        // Insert below uses an absolute time from the sequence start.
        Sequence seq = DOTween.Sequence().SetTarget(this);

        UISprite sprite = this.m_objTitleBg.GetComponent<UISprite>();
        sprite.alpha = 0;
        DOGetter<float> fade_getter = () => { return sprite.alpha; };
        DOSetter<float>  fade_setter = (value) => { sprite.alpha = value; };
        // Append on the empty sequence starts at 0: the title background fades in over 0.5s while,
        // from 0.2s, it stretches to Y scale 65.
        seq.Append(DOTween.To(fade_getter, fade_setter, 1, 0.5f));
        seq.Insert(0.2f, m_objTitleBg.DOScaleY(65, 0.5f));
        
        UISprite m_objTitle_sprite1 =  this.m_objTitle.Find("left").GetComponent<UISprite>();
        DOGetter<float> fade_getter1 = () => { return m_objTitle_sprite1.alpha; };
        DOSetter<float>  fade_setter1= (value) => { m_objTitle_sprite1.alpha = value; };
        // From 0.7s to 1.0s the title parts fade in and the title overshoots to 1.2, settling back
        // to 1 by 1.2s; the top block and content background then move and grow until 1.7s, and
        // the status panel scales up from 1.9s to 2.3s.
        seq.Insert(0.7f, DOTween.To(fade_getter1, fade_setter1, 1, 0.3f));
        
        UISprite m_objTitle_sprite2 =  this.m_objTitle.Find("right").GetComponent<UISprite>();
        DOGetter<float> fade_getter2 = () => { return m_objTitle_sprite2.alpha; };
        DOSetter<float>  fade_setter2= (value) => { m_objTitle_sprite2.alpha = value; };
        seq.Insert(0.7f, DOTween.To(fade_getter2, fade_setter2, 1, 0.3f));
        
        
        UILabel m_objTitle_labels =  this.m_objTitle.Find("Tilte").GetComponent<UILabel>();
        DOGetter<float> fade_getter3 = () => { return m_objTitle_labels.alpha; };
        DOSetter<float>  fade_setter3= (value) => { m_objTitle_labels.alpha = value; };
        seq.Insert(0.7f, DOTween.To(fade_getter3, fade_setter3, 1, 0.3f));
        
        seq.Insert(0.7f, m_objTitle.DOScale(1.2f,0.3f));
        seq.Insert(1f, m_objTitle.DOScale(1f,0.2f));
        seq.Insert(1.2f,m_objTop.DOLocalMoveY(m_objTitleTopY,0.5f));
        seq.Insert(1.2f,m_objContentBg.DOScaleY(m_objContentHeight,0.5f));
        seq.Insert(1.9f,m_disturbanceStatus[cur_status].transform.DOScale(1,0.4f));
        //当前是清除状态
        if (cur_status == 0 || cur_status == 1)
        {
            var old_grid = m_disturbanceStatus[cur_status].transform.Find("old_grid").GetComponent<UIGridCenterSort>();
            // Old entries start fading in at 2.5s and end dimmed to 0.6 at 4.0s.
            for (int i = 0; i < old_dic.Count; i++)
            {
                CreatItem(old_grid,old_dic[i],seq,2.5f,0);
            }

            GameObject Up_bj = this.m_disturbanceStatus[cur_status].transform.Find("Up").gameObject;
            UISprite up1_sprite = Up_bj.transform.Find("up1").GetComponent<UISprite>();
            UISprite up2_sprite = Up_bj.transform.Find("up2").GetComponent<UISprite>();
            // Arrows start invisible and at 3.2s fade to 0.4 and 0.6, the same values
            // QuickCreatItem sets.
            up1_sprite.color = new Color(up1_sprite.color.r,up1_sprite.color.g,up1_sprite.color.b,0);
            up2_sprite.color = new Color(up2_sprite.color.r,up2_sprite.color.g,up2_sprite.color.b,0);
            Up_bj.SetActive(true);
            DOGetter<float> up1_fade_getter = () => { return up1_sprite.alpha; };
            DOSetter<float>  up1_fade_setter= (value) => { up1_sprite.alpha = value; };
            seq.Insert(3.2f, DOTween.To(up1_fade_getter, up1_fade_setter, 0.4f, 0.3f));
            
            DOGetter<float> up2_fade_getter = () => { return up2_sprite.alpha; };
            DOSetter<float>  up2_fade_setter= (value) => { up2_sprite.alpha = value; };
            seq.Insert(3.2f, DOTween.To(up2_fade_getter, up2_fade_setter, 0.6f, 0.3f));

             UIGridCenterSort new_grid = this.m_disturbanceStatus[cur_status].transform.Find("new_grid").GetComponent<UIGridCenterSort>();
             for (int i = 0; i < new_dic.Count; i++)
             {
                 // New entries flash in at 4.1s, so when new_dic is not empty the last tween of
                 // this status ends at 4.65s (4.1 + 0.25 + 0.3).
                 CreatItem(new_grid,new_dic[i],seq,4.1f,1);
             }

            
        }
        //新加状态
        else if (cur_status == 2)
        {
            UIGridCenterSort new_grid = this.m_disturbanceStatus[cur_status].transform.Find("new_grid").GetComponent<UIGridCenterSort>();
            for (int i = 0; i < new_dic.Count; i++)
            {
                int z = i;
                // Each new entry is staggered by 0.3s; e.g. the third one (index 2) pops in at 2.5
                // + 0.6 = 3.1s.
                CreatItem(new_grid,new_dic[i],seq,2.5f,2,z);
            }
            
        }
        // AppendCallback places finish after the end of the longest inserted tween, so it fires
        // only once every item has finished; a status other than 0, 1 or 2 adds no items and
        // finishes after the panel scale at 2.3s.
        seq.AppendCallback(this.finish);
        seq.Play();

    }

    private void CreatItem(UIGridCenterSort _grid,int id,Sequence seq,float time,int type,int _index = 0)
    {
        // Each item is a prefab instance parented under the grid with its transform reset. It is
        // filled through Create with default arguments, and the grid is then flagged to lay itself
        // out again.
        var obj = GameObject.Instantiate(m_objImtemPrefab);
        obj.transform.parent = _grid.transform;
        obj.transform.localPosition = Vector3.zero;
        obj.transform.localScale = Vector3.one;
        obj.transform.localEulerAngles = Vector3.zero;
        CrystalAbyssEntryDetails scripts = obj.GetComponent<CrystalAbyssEntryDetails>();
        scripts.Create(id.ToString());
        _grid.repositionNow = true;
        // content/bg and bai_bg must exist in the prefab; bai_bg is used as an overlay that types
        // 1 and 2 fade over the item.
        UISprite obj_bg_sprite = obj.transform.Find("content/bg").GetComponent<UISprite>();
        UISprite obj_bai_bg_sprite = obj.transform.Find("bai_bg").GetComponent<UISprite>();
        //逐渐显示item
        if (type == 0)
        {
            // Type 0: the colour set here replaces the one from Create; bg, name and icon fade
            // from 0 to 1 over 0.4s, then from time+1 dim to 0.6 over 0.5s.
            obj_bg_sprite.color = new Color(1,1,1,0);
            DOGetter<float> fade_getter = () => { return obj_bg_sprite.alpha; };
            DOSetter<float>  fade_setter= (value) => { obj_bg_sprite.alpha = value; };
            seq.Insert(time, DOTween.To(fade_getter, fade_setter, 1, 0.4f));
            seq.Insert(time+1, DOTween.To(fade_getter, fade_setter, 0.6f, 0.5f));
            
            scripts.m_entryName.color = new Color(1,1,1,0);
            DOGetter<float> entryName_fade_getter = () => { return scripts.m_entryName.alpha; };
            DOSetter<float>  entryName_fade_setter= (value) => { scripts.m_entryName.alpha = value; };
            seq.Insert(time, DOTween.To(entryName_fade_getter, entryName_fade_setter, 1, 0.4f));
            seq.Insert(time+1, DOTween.To(entryName_fade_getter, entryName_fade_setter, 0.6f, 0.5f));
            
            
            scripts.level_icon.color = new Color(1,1,1,0);
            DOGetter<float> level_icon_fade_getter = () => { return scripts.level_icon.alpha; };
            DOSetter<float>  level_icon_fade_setter= (value) => { scripts.level_icon.alpha = value; };
            seq.Insert(time, DOTween.To(level_icon_fade_getter, level_icon_fade_setter, 1, 0.4f));
            seq.Insert(time+1, DOTween.To(level_icon_fade_getter, level_icon_fade_setter, 0.6f, 0.5f));
            
        }
        else if (type == 1)
        {
            // Type 1 is a flash: the overlay reaches full alpha in 0.2s, the item beneath snaps to
            // opaque at time+0.2, and from time+0.25 the overlay fades out over 0.3s.
            obj_bai_bg_sprite.color = new Color(1,1,1,0);
            obj_bai_bg_sprite.gameObject.SetActive(true);
            DOGetter<float> obj_bai_bg_fade_getter = () => { return obj_bai_bg_sprite.alpha; };
            DOSetter<float>  obj_bai_bg_fade_setter= (value) => { obj_bai_bg_sprite.alpha = value; };
            seq.Insert(time,DOTween.To(obj_bai_bg_fade_getter, obj_bai_bg_fade_setter, 1, 0.2f));
            
            obj_bg_sprite.color = new Color(1,1,1,0);
            DOGetter<float> obj_bg_fade_getter = () => { return obj_bg_sprite.alpha; };
            DOSetter<float>  obj_bg_fade_setter= (value) => { obj_bg_sprite.alpha = value; };
            seq.Insert(time+0.2f, DOTween.To(obj_bg_fade_getter, obj_bg_fade_setter, 1, 0.01f));
            
            scripts.m_entryName.color = new Color(1,1,1,0);
            DOGetter<float> entryName_fade_getter = () => { return scripts.m_entryName.alpha; };
            DOSetter<float>  entryName_fade_setter= (value) => { scripts.m_entryName.alpha = value; };
            seq.Insert(time+0.2f, DOTween.To(entryName_fade_getter, entryName_fade_setter, 1, 0.01f));
            
            scripts.level_icon.color = new Color(1,1,1,0);
            DOGetter<float> level_icon_fade_getter = () => { return scripts.level_icon.alpha; };
            DOSetter<float>  level_icon_fade_setter= (value) => { scripts.level_icon.alpha = value; };
            seq.Insert(time+0.2f, DOTween.To(level_icon_fade_getter, level_icon_fade_setter, 1, 0.01f));

            
            seq.Insert(time+0.25f, DOTween.To(obj_bai_bg_fade_getter, obj_bai_bg_fade_setter, 0, 0.3f));
        }
        else if (type == 2)
        {
            // Type 2 pops the item from scale 0 with the overlay fully opaque, then fades the
            // overlay out after FadeInOutTime; _index delays both steps by 0.3s per item.
            obj.transform.localScale = Vector3.zero;
            obj_bai_bg_sprite.gameObject.SetActive(true);
            obj_bai_bg_sprite.color = new Color(1,1,1,1);
            DOGetter<float> obj_bai_bg_fade_getter = () => { return obj_bai_bg_sprite.alpha; };
            DOSetter<float>  obj_bai_bg_fade_setter= (value) => { obj_bai_bg_sprite.alpha = value; };
            seq.Insert(time+0.3f*_index, obj.transform.DOScale(1,0.01f));
            seq.Insert(time+FadeInOutTime+0.3f*_index, DOTween.To(obj_bai_bg_fade_getter, obj_bai_bg_fade_setter, 0, 0.2f));
        }
        else if (type == 3)
        {
            // Type 3 is the static end state of type 0 at 0.6 alpha and never touches seq, so
            // QuickCreatItem can pass null; any other type, such as 4, keeps the item as Create
            // left it.
            obj_bg_sprite.color = new Color(1,1,1,0.6f);
            scripts.m_entryName.color = new Color(1,1,1,0.6f);
            scripts.level_icon.color = new Color(1,1,1,0.6f);
        }
    }

    /// <summary>
    /// Jumps straight to the state the intro reaches at its end, using the status, lists and layout
    /// values stored by OnRefresh.
    /// </summary>
    public void QuickCreatItem()
    {
        
        m_objTitle.localScale = Vector3.one;
        m_objTop.localPosition = new Vector3(0, m_objTitleTopY, -3f);
        m_objContentBg.localScale = new Vector3(m_objContentBg.localScale.x, m_objContentHeight, 1);
        m_disturbanceStatus[m_cur_status].transform.localScale = Vector3.one;
        m_disturbanceStatus[m_cur_status].SetActive(true);
        
        UISprite  m_objTitle_sprite1 =  this.m_objTitle.Find("left").GetComponent<UISprite>();
        m_objTitle_sprite1.color = new Color(1,1,1,1);
        
        UISprite  m_objTitle_sprite2 =  this.m_objTitle.Find("right").GetComponent<UISprite>();
        m_objTitle_sprite2.color = new Color(1,1,1,1);
        
        UILabel  m_objTitle_labels =  this.m_objTitle.Find("Tilte").GetComponent<UILabel>();
        m_objTitle_labels.color = new Color(1,1,1,1);
        
        //当前是清除状态
        var Up_bj = this.m_disturbanceStatus[m_cur_status].transform.Find("Up")?.gameObject;
        // Transform.Find returns null when a status panel has no Up child, so only panels with
        // arrows get their final 0.4 and 0.6 alphas.
        if (Up_bj)
        {
            UISprite up1_sprite = Up_bj.transform.Find("up1").GetComponent<UISprite>();
            UISprite up2_sprite = Up_bj.transform.Find("up2").GetComponent<UISprite>();
            up1_sprite.color = new Color(up1_sprite.color.r,up1_sprite.color.g,up1_sprite.color.b,0.4f);
            up2_sprite.color = new Color(up2_sprite.color.r,up2_sprite.color.g,up2_sprite.color.b,0.6f);
            Up_bj.SetActive(true);
        }
        

        var old_grid = this.m_disturbanceStatus[m_cur_status].transform.Find("old_grid")?.GetComponent<UIGridCenterSort>();
        if (old_grid != null)
        {
            // Destroy only takes effect at the end of the frame, so the partly animated items are
            // also detached to leave the grid empty before the static copies are added.
            if (old_grid.transform.childCount > 0)
            {
                for (int i = 0; i < old_grid.transform.childCount; i++)
                {
                    Destroy(old_grid.transform.GetChild(i).gameObject);
                }
                old_grid.transform.DetachChildren();
            }
            
            // Old entries are rebuilt at the dimmed 0.6 alpha of type 3; new entries below use
            // type 4, which leaves them at full opacity.
            for (int i = 0; i < m_old_dic.Count; i++)
            {
                CreatItem(old_grid, m_old_dic[i], null, 0f, 3);
            }
        }

        var new_grid = this.m_disturbanceStatus[m_cur_status].transform.Find("new_grid")?.GetComponent<UIGridCenterSort>();
        if (new_grid != null)
        {
            if (new_grid.transform.childCount > 0)
            {
                for (int i = 0; i < new_grid.transform.childCount; i++)
                {
                    Destroy(new_grid.transform.GetChild(i).gameObject);
                }
                new_grid.transform.DetachChildren();
            }
            
            for (int i = 0; i < m_new_dic.Count; i++)
            {
                CreatItem(new_grid, m_new_dic[i], null, 3.4f, 4);
            }
        }
    }

    public void finish()
    {
        // Reached only through the sequence's final callback or the skip path in OnClickClose.
        is_EndEffect = true;
    }

    public void OnClickClose()
    {
        if (is_EndEffect)
        {
            // After the intro, a click closes the box and then runs the callback given to
            // OnRefresh, if any.
            Cancel();
            m_funAdditionCall?.Invoke();
        }
        else
        {
            //停止协程，让其直接显示
            StopAllCoroutines();
            //Dotween删除本界面的动画
            DOTween.Kill(this);
            // Killing the sequence means its finish callback never runs, so the flag is set here
            // by hand and the next click closes the box.
            QuickCreatItem();
            is_EndEffect = true;
        }
        
    }
}
