/*
 * Shows the outcome of an abyss layer run. Enter switches between the win and fail panels and
 * applies the LayerComplete to the cached UserAbyssData: crystal, weekly crystal, weekly limit,
 * energy and story. It also fills the count labels. On a win, up to four badge icons are placed at
 * random free slots from m_vectorArr and shrink and fade in through one DOTween sequence whose
 * target is this window. OnSureClick kills that sequence, closes the window, and runs the callback
 * stored by Enter.
 */
using UnityEngine;
using System;
using DG.Tweening;
using DG.Tweening.Core;

public class CrystalAbyssResult : UIWindow
{
    public GameObject m_objSuccess;
    public GameObject m_objFail;

    public UILabel m_up_limit;

    public UILabel m_battleCount;
    public UILabel m_baseCollect;
    public UILabel m_additionCollect;

    public UILabel m_awardCollect;
    public UILabel m_retreatLoss;

    public UILabel m_obtain;
    public Action m_pfuncCallback;

    /// <summary>
    /// Indexed by badge: 0 energy restore, 1 breakthrough, 2 new record, 3 new product.
    /// </summary>
    public GameObject[] m_icons;

    /// <summary>
    /// Maximum random jitter in x and y, in local units, added to each badge's slot position.
    /// </summary>
    public float RandomOffect = 10.0f;

    /// <summary>
    /// Candidate badge positions. Each shown badge removes its slot, so the list must hold at least
    /// as many entries as badges shown, and it shrinks for the life of the window.
    /// </summary>
    public System.Collections.Generic.List<Vector3> m_vectorArr;

    protected override void OnLoad(UISystem.Navigation op)
    {
        op.transparent = true;
        op.startTransferEffect = false;
    }

    public void Enter(bool isWin, AbyssServiceController.LayerComplete result, bool isbreakThrough, Action callBack)
    {
        m_objSuccess.SetActive(isWin);
        m_objFail.SetActive(!isWin);

        m_pfuncCallback = callBack;



        // With a null result, only the panels and callback are set; the labels keep their previous
        // text and no cached data changes.
        if (result == null) return;


        // Only the last AbysCrystal award is kept, not a sum: crystal entries of 5 and then 8 give
        // 8. Energy awards, by contrast, are added up straight into the cache.
        int crystalGained = 0;
        for (int i = 0; i < result.awards.Length; i++)
        {
            if (result.awards[i].AwardType == (int)ItemTypeDefine.ItemType.AbysCrystal)
            {
                crystalGained = result.awards[i].AwardValue;
            }
            else if (result.awards[i].AwardType == (int)ItemTypeDefine.ItemType.AbyssStrength)
            {
                UserAbyssData.abyssData.energy += result.awards[i].AwardValue;
            }
        }

        // These local updates mirror the server so the shop and other windows show the new totals
        // without refetching.
        UserAbyssData.abyssData.abcrystal_week_limit = result.abcrystal_week_limit;

        UserAbyssData.abyssData.abcrystal += crystalGained;
        UserAbyssData.abyssData.abcrystal_week += crystalGained;

        // The label shows weekly crystal against the weekly limit, e.g. 120/500 after the gain has
        // been added.
        string aa = UserAbyssData.abyssData.abcrystal_week + "/" + UserAbyssData.abyssData.abcrystal_week_limit;
        m_up_limit.text = Common.FillString(LanguageSystem.Instance.IDTable.GetUIString("CrystalAbyss_ResultUpLimit"), new string[] { aa });

        m_battleCount.text = result.fight_num + "/" + UserAbyssData.abyssData.nob_limits;
        m_baseCollect.text = result.base_abcrystal.ToString();
        m_additionCollect.text = result.enhance_abcrystal.ToString();

        // Only one of the two labels is written per outcome; the other belongs to the hidden
        // panel.
        if (isWin)
        {
            m_awardCollect.text = result.extra_abcrystal.ToString();
        }
        else
        {
            m_retreatLoss.text = result.loss_abcrystal.ToString();
        }

        m_obtain.text = crystalGained.ToString();

        // The cached story is replaced only when the result carries one; otherwise the old story
        // stays.
        if (result.story != null)
        {
            UserAbyssData.abyssData.story = result.story;
        }

        if (isWin)
        {
            Sequence seq = DOTween.Sequence().SetTarget(this);

            if (result.energy_restore)
            {
                // Picking a random index and then removing it gives each badge a different slot.
                int index = UnityEngine.Random.Range(0, m_vectorArr.Count);
                // Each axis gets an offset in [-RandomOffect, RandomOffect], so badges on the same
                // slot layout never line up exactly.
                Vector3 v3 = m_vectorArr[index] + new Vector3(UnityEngine.Random.Range(-RandomOffect, RandomOffect), UnityEngine.Random.Range(-RandomOffect, RandomOffect), 0);

                m_vectorArr.RemoveAt(index);

                m_icons[0].transform.localPosition = v3;
                // The integer Random.Range excludes its upper bound, so the tilt is -30 to 29
                // degrees.
                int rotate = UnityEngine.Random.Range(-30, 30);
                m_icons[0].transform.localRotation = Quaternion.Euler(m_icons[0].transform.localRotation.x, m_icons[0].transform.localRotation.y, rotate);

                UITexture sprite = m_icons[0].gameObject.GetComponent<UITexture>();
                sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, 0);
                // Starts large and transparent; the tween below shrinks it to 116 in 0.2 s while
                // alpha rises to 1, giving a stamp-down effect.
                m_icons[0].transform.localScale = new Vector3(348, 348, 348);
                m_icons[0].gameObject.SetActive(true);

                DOGetter<float> getter = new DOGetter<float>(()
                    => sprite.alpha);
                DOSetter<float> setter = new DOSetter<float>((value) =>
                  sprite.alpha = value);

                // 4 minus the remaining slots is this badge's order when the list starts with four
                // entries. With four slots, the first badge fades at 0.2 s, the second at 0.4 s,
                // and so on. The Append branch is taken only when four slots are still left after
                // the removal.
                if (4 - m_vectorArr.Count == 0)
                {
                    seq.Append(DOTween.To(getter, setter, 1f, 0.2f));
                }
                else
                {
                    seq.Insert(0.2f * (4 - m_vectorArr.Count), DOTween.To(getter, setter, 1f, 0.2f));
                }

                // The shrink starts at the same offset as the fade, so both run together.
                seq.Insert(0.2f * (4 - m_vectorArr.Count), m_icons[0].transform.DOScale(116f, 0.2f));
            }

            if (isbreakThrough)
            {
                int index = UnityEngine.Random.Range(0, m_vectorArr.Count);
                Vector3 v3 = m_vectorArr[index] + new Vector3(UnityEngine.Random.Range(-RandomOffect, RandomOffect), UnityEngine.Random.Range(-RandomOffect, RandomOffect), 0);
                m_vectorArr.RemoveAt(index);

                m_icons[1].transform.localPosition = v3;

                int rotate = UnityEngine.Random.Range(-30, 30);
                m_icons[1].transform.localRotation = Quaternion.Euler(m_icons[1].transform.localRotation.x, m_icons[1].transform.localRotation.y, rotate);

                UITexture sprite = m_icons[1].gameObject.GetComponent<UITexture>();
                sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, 0);
                m_icons[1].transform.localScale = new Vector3(348, 348, 348);
                m_icons[1].gameObject.SetActive(true);

                DOGetter<float> getter = new DOGetter<float>(()
                    => sprite.alpha);
                DOSetter<float> setter = new DOSetter<float>((value) =>
                  sprite.alpha = value);

                if (4 - m_vectorArr.Count == 0)
                {
                    seq.Append(DOTween.To(getter, setter, 1f, 0.2f));
                }
                else
                {
                    seq.Insert(0.2f * (4 - m_vectorArr.Count), DOTween.To(getter, setter, 1f, 0.2f));

                }

                seq.Insert(0.2f * (4 - m_vectorArr.Count), m_icons[1].transform.DOScale(116f, 0.2f));
            }

            if (result.new_record)
            {
                int index = UnityEngine.Random.Range(0, m_vectorArr.Count);
                Vector3 v3 = m_vectorArr[index] + new Vector3(UnityEngine.Random.Range(-RandomOffect, RandomOffect), UnityEngine.Random.Range(-RandomOffect, RandomOffect), 0);
                m_vectorArr.RemoveAt(index);

                m_icons[2].transform.localPosition = v3;

                int rotate = UnityEngine.Random.Range(-30, 30);
                m_icons[2].transform.localRotation = Quaternion.Euler(m_icons[2].transform.localRotation.x, m_icons[2].transform.localRotation.y, rotate);

                UITexture sprite = m_icons[2].gameObject.GetComponent<UITexture>();
                sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, 0);
                m_icons[2].transform.localScale = new Vector3(348, 348, 348);
                m_icons[2].gameObject.SetActive(true);
                DOGetter<float> getter = new DOGetter<float>(()
                    => sprite.alpha);
                DOSetter<float> setter = new DOSetter<float>((value) =>
                  sprite.alpha = value);

                // Unlike the other badges, the new-record fade is appended after everything
                // already in the sequence, while its shrink starts at 0. With two earlier badges
                // at 0.2 s and 0.4 s, the fade runs from 0.6 to 0.8 s.
                seq.Append(DOTween.To(getter, setter, 1f, 0.2f));

                seq.Insert(0, m_icons[2].transform.DOScale(116f, 0.2f));
            }

            if (result.new_product)
            {
                int index = UnityEngine.Random.Range(0, m_vectorArr.Count);
                Vector3 v3 = m_vectorArr[index] + new Vector3(UnityEngine.Random.Range(-RandomOffect, RandomOffect), UnityEngine.Random.Range(-RandomOffect, RandomOffect), 0);
                m_vectorArr.RemoveAt(index);

                m_icons[3].transform.localPosition = v3;

                int rotate = UnityEngine.Random.Range(-30, 30);

                m_icons[3].transform.localPosition = v3;
                m_icons[3].transform.localRotation = Quaternion.Euler(m_icons[3].transform.localRotation.x, m_icons[3].transform.localRotation.y, rotate);

                UITexture sprite = m_icons[3].gameObject.GetComponent<UITexture>();
                sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, 0);
                m_icons[3].transform.localScale = new Vector3(348, 348, 348);
                m_icons[3].gameObject.SetActive(true);
                DOGetter<float> getter = new DOGetter<float>(()
                    => sprite.alpha);
                DOSetter<float> setter = new DOSetter<float>((value) =>
                  sprite.alpha = value);

                if (4 - m_vectorArr.Count == 0)
                {
                    seq.Append(DOTween.To(getter, setter, 1f, 0.2f));
                }
                else
                {
                    seq.Insert(0.2f * (4 - m_vectorArr.Count), DOTween.To(getter, setter, 1f, 0.2f));

                }

                seq.Insert(0.2f * (4 - m_vectorArr.Count), m_icons[3].transform.DOScale(116f, 0.2f));

            }

            // Plays only on a win; on a loss no sequence is built and no badge is activated here.
            seq.Play();
        }
    }

    public void OnSureClick()
    {
        // Kills this window's tweens before closing.
        DG.Tweening.DOTween.Kill(this);
        // The callback is handed to Backward rather than called directly, so it runs when Backward
        // invokes it.
        UISystem.Instance.Backward(gameObject, () =>
        {
            m_pfuncCallback?.Invoke();

        });
    }
}
