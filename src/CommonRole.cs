/// <summary>
/// Rule and notice dialog with a title label and a body label. The integer init picks a localized
/// rule text by index, while the string overloads show text supplied by the caller and differ only
/// in which localized title key they set. Every method overwrites both labels, except that an
/// unmatched index leaves them as they were. CloseSelf ends the box through Confirm.
/// </summary>
public class CommonRole : UIMessageBox
{
	/// <summary>
	/// Indexes 1 to 19 each map to one rule string ID. Every case except 8 uses the HD_journey_rule
	/// title, and 8 uses AgeAppropriate_Title. Any other value falls through the switch and changes
	/// nothing.
	/// </summary>
	public void init(int idx)
	{
		switch (idx)
		{
		case 1:
			this.m_labRule.text = LanguageSystem.Instance.IDTable.GetUIString("Season_RoleTip1");
			this.m_labTitle.text = LanguageSystem.Instance.IDTable.GetUIString("HD_journey_rule");
			break;
		case 2:
			this.m_labRule.text = LanguageSystem.Instance.IDTable.GetUIString("Season_RoleTip2");
			this.m_labTitle.text = LanguageSystem.Instance.IDTable.GetUIString("HD_journey_rule");
			break;
		case 3:
			this.m_labRule.text = LanguageSystem.Instance.IDTable.GetUIString("Season_RoleTip3");
			this.m_labTitle.text = LanguageSystem.Instance.IDTable.GetUIString("HD_journey_rule");
			break;
		case 4:
			this.m_labRule.text = LanguageSystem.Instance.IDTable.GetUIString("EvilWave_Role");
			this.m_labTitle.text = LanguageSystem.Instance.IDTable.GetUIString("HD_journey_rule");
			break;
		case 5:
			this.m_labRule.text = LanguageSystem.Instance.IDTable.GetUIString("EvilWave_SelectSupportCardTips");
			this.m_labTitle.text = LanguageSystem.Instance.IDTable.GetUIString("HD_journey_rule");
			break;
		case 6:
			this.m_labRule.text = LanguageSystem.Instance.IDTable.GetUIString("Pray_Rule");
			this.m_labTitle.text = LanguageSystem.Instance.IDTable.GetUIString("HD_journey_rule");
			break;
		case 7:
			this.m_labRule.text = LanguageSystem.Instance.IDTable.GetUIString("CurrencyExchange_Rule");
			this.m_labTitle.text = LanguageSystem.Instance.IDTable.GetUIString("HD_journey_rule");
			// Case 7 alone also moves the rule label: English places it at x = -415 and other
			// languages at x = -229, with y and z kept at 64 and 7.
			if (GameClient.Instance.m_strLanguage == "en")
			{
				this.m_labRule.transform.localPosition = new UnityEngine.Vector3(-415f, 64f, 7f);
			}
			else
			{
				this.m_labRule.transform.localPosition = new UnityEngine.Vector3(-229f, 64f, 7f);
			}
			break;
		case 8:
			this.m_labRule.text = LanguageSystem.Instance.IDTable.GetUIString("AgeAppropriate_Tips");
			this.m_labTitle.text = LanguageSystem.Instance.IDTable.GetUIString("AgeAppropriate_Title");
			break;
		case 9:
			this.m_labRule.text = LanguageSystem.Instance.IDTable.GetUIString("SeasonRank_Tips");
			this.m_labTitle.text = LanguageSystem.Instance.IDTable.GetUIString("HD_journey_rule");
			break;
		case 10:
			this.m_labRule.text = LanguageSystem.Instance.IDTable.GetUIString("SeasonRankCardGroup_Tips");
			this.m_labTitle.text = LanguageSystem.Instance.IDTable.GetUIString("HD_journey_rule");
			break;
		case 11:
			this.m_labRule.text = LanguageSystem.Instance.IDTable.GetUIString("DLC_Tips");
			this.m_labTitle.text = LanguageSystem.Instance.IDTable.GetUIString("HD_journey_rule");
			break;
		case 12:
			this.m_labRule.text = LanguageSystem.Instance.IDTable.GetUIString("CrystalAbyss_MainRole");
			this.m_labTitle.text = LanguageSystem.Instance.IDTable.GetUIString("HD_journey_rule");
			break;
		case 13:
			this.m_labRule.text = LanguageSystem.Instance.IDTable.GetUIString("CrystalAbyss_ShopRole");
			this.m_labTitle.text = LanguageSystem.Instance.IDTable.GetUIString("HD_journey_rule");
			break;
		case 14:
			this.m_labRule.text = LanguageSystem.Instance.IDTable.GetUIString("CrystalAbyss_TianxuanBlessingsRole");
			this.m_labTitle.text = LanguageSystem.Instance.IDTable.GetUIString("HD_journey_rule");
			break;
		case 15:
			this.m_labRule.text = LanguageSystem.Instance.IDTable.GetUIString("CrystalAbyss_MapUIRole");
			this.m_labTitle.text = LanguageSystem.Instance.IDTable.GetUIString("HD_journey_rule");
			break;
		case 16:
			this.m_labRule.text = LanguageSystem.Instance.IDTable.GetUIString("CrystalAbyss_BattleDetailRole");
			this.m_labTitle.text = LanguageSystem.Instance.IDTable.GetUIString("HD_journey_rule");
			break;
		case 17:
			this.m_labRule.text = LanguageSystem.Instance.IDTable.GetUIString("BattlePass_battlePassDetailRule");
			this.m_labTitle.text = LanguageSystem.Instance.IDTable.GetUIString("HD_journey_rule");
			break;
		case 18:
			this.m_labRule.text = LanguageSystem.Instance.IDTable.GetUIString("BattlePass_buyBattlePassDetailRule");
			this.m_labTitle.text = LanguageSystem.Instance.IDTable.GetUIString("HD_journey_rule");
			break;
		case 19:
			this.m_labRule.text = LanguageSystem.Instance.IDTable.GetUIString("CardAwake_Details");
			this.m_labTitle.text = LanguageSystem.Instance.IDTable.GetUIString("HD_journey_rule");
			break;
		}
	}

	/// <summary>
	/// Shows the given text as-is, under the title from the HD_update_announcement key.
	/// </summary>
	public void init(string content)
	{
		this.m_labRule.text = content;
		this.m_labTitle.text = LanguageSystem.Instance.IDTable.GetUIString("HD_update_announcement");
	}

	/// <summary>
	/// Same as the string init, but the title comes from DLC_RuleTitle.
	/// </summary>
	public void DLCRule(string content)
	{
		this.m_labRule.text = content;
		this.m_labTitle.text = LanguageSystem.Instance.IDTable.GetUIString("DLC_RuleTitle");
	}

	/// <summary>
	/// Caller text under the title from the HD_xiangqing key.
	/// </summary>
	public void CardAwakeSkillDes(string content)
	{
		this.m_labRule.text = content;
		this.m_labTitle.text = LanguageSystem.Instance.IDTable.GetUIString("HD_xiangqing");
	}

	/// <summary>
	/// Uses the same HD_journey_rule title as most indexed rules, with caller text for the body.
	/// </summary>
	public void CapsuleToy(string content)
	{
		this.m_labRule.text = content;
		this.m_labTitle.text = LanguageSystem.Instance.IDTable.GetUIString("HD_journey_rule");
	}

	/// <summary>
	/// Closes through the base class Confirm, so whatever UIMessageBox does on confirm runs here as
	/// well.
	/// </summary>
	public void CloseSelf()
	{
		this.Confirm();
	}

	/// <summary>
	/// Body text; only index 7 changes its position, and no other call resets it.
	/// </summary>
	public UILabel m_labRule;

	public UILabel m_labTitle;
}
