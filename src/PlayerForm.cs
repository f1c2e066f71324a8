/*
 * Edits and persists one side's battle setup as comma-separated text fields, converting between
 * those fields and LocalBattleLoader.Player. Init must run first: it sets Side, which keys the
 * PlayerPrefs entries, and refills the inputs from the last saved JSON. Get builds a Player from
 * the inputs and, only when enabled, saves it as JSON so the next Init restores it. Each set
 * method appends to its input's text and the matching get method parses it back, filling in fixed
 * levels and position-based user ids.
 */
using System;
using JsonData = LitJson.JsonData;
using UnityEngine;
using JsonConvert = Newtonsoft.Json.JsonConvert;

public class PlayerForm : MonoBehaviour
{
    public UIInput inputHP;
    public UIInput inputHeroSpells;
    public UIInput inputRunes;
    public UIInput inputContracts;
    public UIInput inputCards;

    public UICheckbox checkEnabled;
	public UICheckbox checkShuffleOrNot;

    /// <summary>
    /// Side is the suffix for both saved keys, e.g. "atk" gives "local_battle_player_atk" and
    /// "local_battle_player_atkenabled".
    /// </summary>
    public string Side { get; protected set; }
    public bool Enabled { get; protected set; }

    public void Init(string side)
    {
        Side = side;

        var playerJson = PlayerPrefs.GetString("local_battle_player_" + Side);
        // With no saved player the method returns before the enabled flag is read, so Enabled
        // keeps its default false and SetState is not called.
        if (string.IsNullOrEmpty(playerJson))
        {
            return;
        }

        var player = JsonConvert.DeserializeObject<LocalBattleLoader.Player>(playerJson);

        setHP(player.Hp);
        setHeroSpells(player.HeroSpells);
        setRunes(player.Runes);
        setContracts(player.Contracts);
        setCards(player.Cards);

        // Defaults to 1, so a saved player with no stored flag loads as enabled.
        var enabled = PlayerPrefs.GetInt("local_battle_player_" + Side + "enabled", 1);
        Enabled = enabled != 0;
        checkEnabled.isChecked = Enabled;
        SetState(Enabled);
    }

    /// <summary>
    /// Toggles each input's parent controller and stores the flag immediately, so the choice
    /// survives even if Get is never called.
    /// </summary>
    public void SetState(bool enabled)
    {
        Enabled = enabled;
        inputHP.GetComponentInParent<PlayerFormInputController>().Set(Enabled);
        inputHeroSpells.GetComponentInParent<PlayerFormInputController>().Set(Enabled);
        inputRunes.GetComponentInParent<PlayerFormInputController>().Set(Enabled);
        inputContracts.GetComponentInParent<PlayerFormInputController>().Set(Enabled);
        inputCards.GetComponentInParent<PlayerFormInputController>().Set(Enabled);
        PlayerPrefs.SetInt("local_battle_player_" + Side + "enabled", Enabled ? 1 : 0);
        PlayerPrefs.Save();
    }

    public LocalBattleLoader.Player Get()
    {
		// Avatar, Level and NoShuffle are set whether or not the form is enabled; a disabled form
		// returns Hp 0 and null arrays and leaves its earlier save untouched.
		var ret = new LocalBattleLoader.Player
		{
			Avatar = 2,
			Level = 100,
			NoShuffle = !checkShuffleOrNot.isChecked
		};

      
        if (Enabled)
        {
            ret.Hp = getHP();
            // RemainHp is set equal to Hp, so the side starts at full health.
            ret.RemainHp = this.getHP();
            ret.HeroSpells = getHeroSpells();
            ret.Runes = getRunes();
            ret.Contracts = getContracts();
            ret.Cards = GetCards();

            var json = JsonConvert.SerializeObject(ret);
            PlayerPrefs.SetString("local_battle_player_" + Side, json);
            PlayerPrefs.Save();
        }

        return ret;
    }

    protected int getHP()
    {
        var num = 0;
        // The text is trimmed first; non-numeric or out-of-int-range input yields 0.
        if (int.TryParse(inputHP.text.Trim(), out num))
        {
            return num;
        }
        return 0;
    }

    protected void setHP(long hp)
    {
        inputHP.text = hp.ToString();
    }

    protected string[] getHeroSpells()
    {
        if (string.IsNullOrEmpty(inputHeroSpells.text))
        {
            return new string[0];
        }

        // Entries are not trimmed, so "a, b" yields "a" and " b".
        return inputHeroSpells.text.Split(',');
    }

    /// <summary>
    /// Appends to the current text instead of replacing it, so it relies on the input being empty
    /// beforehand.
    /// </summary>
    protected void setHeroSpells(string[] heroSpells)
    {
        if (heroSpells == null)
        {
            return;
        }

        for (var i = 0; i < heroSpells.Length; i++)
        {
            if (i > 0)
            {
                inputHeroSpells.text += ",";
            }
            inputHeroSpells.text += heroSpells[i];
        }
    }

    protected LocalBattleLoader.Rune[] getRunes()
    {
        if (string.IsNullOrEmpty(inputRunes.text))
        {
            return new LocalBattleLoader.Rune[0];
        }

        var runes = inputRunes.text.Split(',');
        var ret = new LocalBattleLoader.Rune[runes.Length];
        for (var i = 0; i < runes.Length; i++)
        {
            // Only the part before the first '_' is used, e.g. "12_3" gives RuneId 12; UserRuneId
            // comes from the position (index 0 gets 10001), and int.Parse throws on a non-numeric
            // id.
            var r = runes[i].Trim().Split('_');
            ret[i] = new LocalBattleLoader.Rune
            {
                RuneId = int.Parse(r[0]),
                UserRuneId = i + 10001,
                Level = 4,
            };
        }

        return ret;
    }

    protected void setRunes(LocalBattleLoader.Rune[] runes)
    {
        if (runes == null)
        {
            return;
        }

        for (var i = 0; i < runes.Length; i++)
        {
            if (i > 0)
            {
                inputRunes.text += ",";
            }
            // Only RuneId is written back, matching getRunes, which reads nothing else.
            inputRunes.text += runes[i].RuneId;
        }
    }

    protected LocalBattleLoader.Contract[] getContracts()
    {
        if (string.IsNullOrEmpty(inputContracts.text))
        {
            return new LocalBattleLoader.Contract[0];
        }

        var contracts = inputContracts.text.Split(',');
        var ret = new LocalBattleLoader.Contract[contracts.Length];
        for (var i = 0; i < contracts.Length; i++)
        {
            // Format is id_condition_skill; e.g. "501_2_X" gives CardId 501, ContractCondition 2,
            // SkillNew "X", while a bare "501" leaves condition 0 and SkillNew null.
            var r = contracts[i].Trim().Split('_');
            ret[i] = new LocalBattleLoader.Contract
            {
                CardId = int.Parse(r[0]),
                UserCardId = i + 10001,
                Level = 15,
                Evolution = 1,
            };
            if (r.Length > 1)
            {
                ret[i].ContractCondition = int.Parse(r[1]);
            }
            if (r.Length > 2)
            {
                ret[i].SkillNew = r[2];
            }
        }

        return ret;
    }

    protected void setContracts(LocalBattleLoader.Contract[] contracts)
    {
        if (contracts == null)
        {
            return;
        }

        for (var i = 0; i < contracts.Length; i++)
        {
            if (i > 0)
            {
                inputContracts.text += ",";
            }
            // The condition is always written, even when 0, so a saved "501" comes back as
            // "501_0".
            inputContracts.text += contracts[i].CardId + "_" + contracts[i].ContractCondition;
            if (!string.IsNullOrEmpty(contracts[i].SkillNew))
            {
                inputContracts.text += "_" + contracts[i].SkillNew;
            }
        }
    }

    protected LocalBattleLoader.Card[] GetCards()
    {
        if (string.IsNullOrEmpty(inputCards.text))
        {
            return new LocalBattleLoader.Card[0];
        }

        var cards = inputCards.text.Split(',');
        var ret = new LocalBattleLoader.Card[cards.Length];
        for (var i = 0; i < cards.Length; i++)
        {
            // Format is id_skill; e.g. "77_S" gives CardId 77 and SkillNew "S", and any parts
            // after the second are ignored. Ids start at 10001 here independently of contracts.
            var r = cards[i].Trim().Split('_');
            ret[i] = new LocalBattleLoader.Card
            {
                CardId = int.Parse(r[0]),
                UserCardId = i + 10001,
                Level = 15,
                Evolution = 1,
            };
            if (r.Length > 1)
            {
                ret[i].SkillNew = r[1];
            }
        }

        return ret;
    }

    protected void setCards(LocalBattleLoader.Card[] cards)
    {
        if (cards == null)
        {
            return;
        }

        for (var i = 0; i < cards.Length; i++)
        {
            if (i > 0)
            {
                inputCards.text += ",";
            }
            inputCards.text += cards[i].CardId;
            // The suffix is added only when a skill is present, so plain cards come back as bare
            // ids.
            if (!string.IsNullOrEmpty(cards[i].SkillNew))
            {
                inputCards.text += "_" + cards[i].SkillNew;
            }
        }
    }
}
