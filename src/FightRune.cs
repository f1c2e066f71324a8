/*
 * Drives one rune slot on a fighter's panel. Init binds a rune's data, sets its sprites and sets
 * its remaining-use count. Active spends one use at most once per battle round and plays effects,
 * Tidy removes the glow effect once the round has moved on, and a click opens the rune details
 * window. lastActiveRound and m_nRemainTimes are shared state: Active checks and updates both,
 * SetCount overwrites the count and greys or restores the slot, and Disable also destroys the glow
 * effect.
 */
using UnityEngine;
 
public class FightRune : MonoBehaviour
{
    public UISprite m_pobjSprite;
    public UISprite m_pobjProgress;
    UILabel labelCount;
    FighterBase.RuneData  m_pobjRune;
    public int lastActiveRound { get; protected set; }
    Effect m_pobjEffectEnable;
    int m_nRemainTimes;

    /// <summary>
    /// Reads through the bound rune's owner, so it only works after Init received non-null data.
    /// </summary>
    public BattleGroundBase battleGround { get{ return m_pobjRune.Owner.battleGround; } }
    public void Init(FighterBase.RuneData pobjRune)
    {
        labelCount = GetComponentInChildren<UILabel>();

        // 初始化后 disable
        if ( pobjRune == null)
        {
            // A null rune hides the count label and disables the component, and Fighter.TidyRune
            // then skips this slot.
            labelCount.gameObject.SetActive(false);
            enabled = false;
            return;
        }
        lastActiveRound = 0;    // 初始化上次激活时的战局回合数

        m_pobjRune = pobjRune;

        GetComponent<Collider>().enabled = true;

        //符文エフェクト
        m_pobjSprite.gameObject.SetActive(true);
        m_pobjSprite.spriteName = "rune_active_" + m_pobjRune.ProtoData.Property;
        m_pobjProgress.gameObject.SetActive(true);
        m_pobjProgress.spriteName = "rune_progress_" + m_pobjRune.ProtoData.Property;
        m_nRemainTimes = m_pobjRune.RemainSkillTimes;

        //效果显示剩余回合
        labelCount.text = m_nRemainTimes.ToString();
        // A negative stored count greys the slot and is clamped to zero, so Active's <= 0 check
        // refuses to fire.
        if (m_nRemainTimes < 0)
        {
            Disable();
            m_nRemainTimes = 0;
        }
        m_pobjProgress.fillAmount = 1;
        gameObject.AddComponent<UIButtonMessage>();
        Common.setGrayColor(m_pobjSprite.gameObject, false);
    }
    public void Active(System.Action cb = null)
    {
        // Blocks a second use in the same round and any use with no uses left. The callback still
        // runs on the next tick so callers can chain.
        if ( lastActiveRound == battleGround.RecordPlayer.currRound ||
        	m_nRemainTimes <= 0)
        {
            if (cb != null) GameClient.Instance.NextTick(cb);
            return;
        }
        lastActiveRound = battleGround.RecordPlayer.currRound;
        m_nRemainTimes--;
        if (m_nRemainTimes < 0)
            m_nRemainTimes = 0;

        // 激活时候
        labelCount.text = m_nRemainTimes.ToString();
        // The glow is created once and kept until Deactive destroys it. Effect.Create reports
        // through a callback, so the field is only set when loading finishes.
        if (m_pobjEffectEnable == null)
        {
            Effect.Create("fx_rune_active", (effect)=>{
                m_pobjEffectEnable = effect;
           m_pobjEffectEnable.transform.parent = m_pobjSprite.transform.parent;
           m_pobjEffectEnable.transform.localPosition = new Vector3(0,0 ,-1);
            if (GameClient.Instance.ConsoleMode){
                          m_pobjEffectEnable.transform.localScale = Vector3.one;
                        m_pobjEffectEnable.m_vec3Scale=Vector3.one;
                    }
            });
        }

        // Outside console mode the named rune effect plays only while the count is at least
        // SkillTimes - 1. With SkillTimes 3 and a start of 3, the first use leaves 2 and plays the
        // effect, while the second leaves 1 and only schedules cb.
        if (!GameClient.Instance.ConsoleMode &&
            m_nRemainTimes < m_pobjRune.ProtoData.SkillTimes - 1)
        {
            if (cb != null) GameClient.Instance.NextTick(cb);
            return;
        }

        Effect.Create("fx_rune_" + m_pobjRune.ProtoData.Property, (effect)=>
        {
            effect.BroadcastMessage("Format", m_pobjRune.ProtoData.RuneName);

            effect.transform.parent = m_pobjRune.Owner.battleGround.m_pobjFSEffectLocator;
            effect.transform.localPosition = Vector3.zero;
            // cb runs when the effect ends, not when it is created.
            effect.SetCallback(cb);
        });        
    }
    void Deactive()
    {
        //效果关闭
        if (m_pobjEffectEnable != null)
        {
            Object.Destroy(m_pobjEffectEnable.gameObject);
            m_pobjEffectEnable = null;
        }
    }
    public void Enable()
    {
        labelCount.gameObject.SetActive(true);
        Common.setGrayColor(m_pobjSprite.gameObject, false);
    }
    public void Disable()
    {
        Deactive();
        labelCount.gameObject.SetActive(false);
        Common.setGrayColor(m_pobjSprite.gameObject, true);
    }   
    public void SetCount(int n)
    {
        m_nRemainTimes = n;
        labelCount.text = m_nRemainTimes.ToString();
        if (m_nRemainTimes > 0)
            Enable();
        else
            Disable();
    }
    /// <summary>
    /// Keeps the glow through the round in which the rune fired and removes it in any later round.
    /// </summary>
    public void Tidy()
    {   
        // 去掉本回合符文效果
        if (battleGround.RecordPlayer.currRound != lastActiveRound)
            Deactive();
    }

    async void OnClick()
    {
        if (m_pobjRune == null) return;
        // Builds a rune view from prototype and level so the details window can show it.
        UserRuneInfo userRune = new UserRuneInfo("0", m_pobjRune.ProtoType, m_pobjRune.Level);
        CardRuneDetailsWindow.Options options = new CardRuneDetailsWindow.Options()
        {
            seasonSpecific = UISystem.Instance.FindWindow<BattleGroundWindow>().Season,
            spellDescSpecialMode = true,
        };
        await CardRuneDetailsWindow.ShowUserRune(userRune, options);
    }
}
