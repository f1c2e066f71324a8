/*
 * Drives a two-sided duel display. Up fills the left and right slots from JSON records holding a
 * name, HP, card HP and avatar. Battle plays a weapon effect for each side and then shrinks each
 * side's red and green bars to the values in a result record, and Down fades out or hides a side.
 * Start must run before Up and Battle, because it captures the full bar scales and resting
 * portrait positions that every later layout and bar ratio is computed from. ReportAtkResult
 * spawns a result panel that reads the names stored by Up.
 */
using UnityEngine;

public class Attacker : MonoBehaviour {

	public UISprite m_uiSpriteLeft;
	public UISprite m_uiSpriteRight;
	public UILabel m_labelNameLeft;
	public UILabel m_labelNameRight;
	public UISprite m_uiSpriteLeftRedBlood;
	public UISprite m_uiSpriteRightRedBlood;
	public UISprite m_uiSpriteLeftGreenBlood;
	public UISprite m_uiSpriteRightGreenBlood;
	public GameObject m_objEffectL;
	public GameObject m_objEffectR;
	/// <summary>
	/// Full-size bar scales captured in Start. The x component is the full bar length, and a bar
	/// shows remaining HP by scaling x in proportion to it.
	/// </summary>
	private Vector3 m_V3RedBloodLengthLeft;
	private Vector3 m_V3GreenBloodLengthLeft;
	private Vector3 m_V3RedBloodLengthRight;
	private Vector3 m_V3GreenBloodLengthRight;
	/// <summary>
	/// Resting portrait positions from Start. Race offsets are always applied relative to these, so
	/// repeated Up calls do not accumulate shifts.
	/// </summary>
	private Vector3 m_V3L;
	private Vector3 m_V3R;
	/// <summary>
	/// Records from the last Up call. Down(string), ReportAtkResult and the log lines read Uid and
	/// NickName from them, so a side must have been filled by Up before those run.
	/// </summary>
	private LitJson.JsonData m_JsdataLeft;
	private LitJson.JsonData m_JsdataRight;

	/// <summary>
	/// Avatar IDs kept from Up so that Battle can choose each side's weapon effect without the
	/// original records.
	/// </summary>
	private string m_strAvatarLeft;
	private string m_strAvatarRight;

	/// <summary>
	/// Total HP is parsed from "HP" and is the denominator of the red bar ratio. LastHp is the HP
	/// last shown, and Battle compares it with the new value to decide whether a hit effect plays.
	/// </summary>
	private int m_n32TatalHpLeft;
	/// <summary>
	/// Parsed from "CARDHP". It is the denominator of the green bar ratio.
	/// </summary>
	private int m_n32TatalCardHpLeft;
	private int m_n32LastHpLeft;

	private int m_n32TatalHpRight;
	private int m_n32TatalCardHpRight;
	private int m_n32LastHpRight;

	// Use this for initialization
	void Start () {
		m_V3RedBloodLengthLeft = m_uiSpriteLeftRedBlood.transform.localScale;
		m_V3GreenBloodLengthLeft = m_uiSpriteLeftGreenBlood.transform.localScale;
		m_V3RedBloodLengthRight = m_uiSpriteRightRedBlood.transform.localScale;
		m_V3GreenBloodLengthRight = m_uiSpriteRightGreenBlood.transform.localScale;
		m_V3L = m_uiSpriteLeft.transform.localPosition;
		m_V3R = m_uiSpriteRight.transform.localPosition;
	}

	public void Up(LitJson.JsonData left, LitJson.JsonData right)
	{
		// A null argument leaves that side's stored record and display unchanged, so one slot can
		// be refilled without touching the other.
		if (left != null)
		{
			m_JsdataLeft = left;
			m_strAvatarLeft = left["Avatar"].ToString();
			ShowLeft(left);
			DebugLog.Log("Up " + m_JsdataLeft["Uid"].ToString() + " " + m_JsdataLeft["NickName"].ToString() );

		}
		if (right != null)
		{
			m_JsdataRight = right;
			m_strAvatarRight = right["Avatar"].ToString();
			ShowRight(right);
			DebugLog.Log("Up " + m_JsdataRight["Uid"].ToString() + " " + m_JsdataRight["NickName"].ToString() );
		}
	}

	/// <summary>
	/// Sets the name and HP totals, resets both bars to full, and picks a portrait. Avatar "0", an
	/// ID with no card, or race "5" all use "person0" shifted 6 left of m_V3L. Races 1 to 4 use
	/// "person" plus the race, shifted 4, 2, 7 or 10 left; for example, race "3" gives person3 at
	/// m_V3L.x - 7. Any other race sets the sprite name but leaves the position as it was.
	/// </summary>
	private void ShowLeft(LitJson.JsonData data)
	{
		m_labelNameLeft.text = data["NickName"].ToString();
		m_n32TatalHpLeft = int.Parse (data["HP"].ToString());
		// LastHp starts at the total, so the first Battle compares against full health.
		m_n32LastHpLeft = m_n32TatalHpLeft;
		m_n32TatalCardHpLeft = int.Parse (data["CARDHP"].ToString());

		m_uiSpriteLeftGreenBlood.transform.localScale = m_V3GreenBloodLengthLeft;
		m_uiSpriteLeftRedBlood.transform.localScale = m_V3RedBloodLengthLeft;

		if (data["Avatar"].ToString() == "0")
		{
			m_uiSpriteLeft.spriteName = "person0";
			m_uiSpriteLeft.transform.localPosition = new Vector3 (m_V3L.x - 6.0f, m_V3L.y, m_V3L.z);           
		}
		else
		{
			CardData card = Singleton<CardDataBase>.Instance.GetCardForID (data["Avatar"].ToString());
			if (null == card)
			{
				m_uiSpriteLeft.spriteName = "person0";
				m_uiSpriteLeft.transform.localPosition = new Vector3 (m_V3L.x - 6.0f, m_V3L.y, m_V3L.z);           
			} else {

				if (card.Race == "5")
				{
					m_uiSpriteLeft.spriteName = "person0";
					m_uiSpriteLeft.transform.localPosition = new Vector3 (m_V3L.x - 6.0f, m_V3L.y, m_V3L.z);           
				} else {

					m_uiSpriteLeft.spriteName = "person" + card.Race;

					if (card.Race == "1")
					{
						m_uiSpriteLeft.transform.localPosition = new Vector3 (m_V3L.x - 4.0f, m_V3L.y, m_V3L.z);
					} else if (card.Race == "2") {
						m_uiSpriteLeft.transform.localPosition = new Vector3 (m_V3L.x - 2.0f, m_V3L.y, m_V3L.z);           
					} else if (card.Race == "3") {
						m_uiSpriteLeft.transform.localPosition = new Vector3 (m_V3L.x - 7.0f, m_V3L.y, m_V3L.z);           
					} else if (card.Race == "4") {
						m_uiSpriteLeft.transform.localPosition = new Vector3 (m_V3L.x - 10.0f, m_V3L.y, m_V3L.z);           
					}
				}
			}
		}
		// Reactivates the parent and restores alpha, undoing what Down's fade and hide leave
		// behind.
		m_uiSpriteLeft.transform.parent.gameObject.SetActive (true);
		m_uiSpriteLeft.alpha = 1.0f;
		m_uiSpriteLeft.MakePixelPerfect();
	}

	/// <summary>
	/// Same flow as ShowLeft, using right-side offsets: person0 cases shift 2 left of m_V3R. Race
	/// "1" shifts 2, race "2" sits exactly at m_V3R, and races "3" and "4" shift 7 and 9.
	/// </summary>
	private void ShowRight(LitJson.JsonData data)
	{
		m_labelNameRight.text = data["NickName"].ToString();
		m_n32TatalHpRight = int.Parse (data["HP"].ToString());
		m_n32LastHpRight = m_n32TatalHpRight;
		m_n32TatalCardHpRight = int.Parse (data["CARDHP"].ToString());

		m_uiSpriteRightRedBlood.transform.localScale = m_V3RedBloodLengthRight;
		m_uiSpriteRightGreenBlood.transform.localScale = m_V3GreenBloodLengthRight;

		if (data["Avatar"].ToString() == "0")
		{
			m_uiSpriteRight.spriteName = "person0";
			m_uiSpriteRight.transform.localPosition = new Vector3 (m_V3R.x - 2.0f, m_V3R.y, m_V3R.z);
		}
		else
		{
			CardData card = Singleton<CardDataBase>.Instance.GetCardForID (data["Avatar"].ToString());
			if (null == card)
			{
				m_uiSpriteRight.spriteName = "person0";
				m_uiSpriteRight.transform.localPosition = new Vector3 (m_V3R.x - 2.0f, m_V3R.y, m_V3R.z);
			} else {

				if (card.Race == "5")
				{
					m_uiSpriteRight.spriteName = "person0";
					m_uiSpriteRight.transform.localPosition = new Vector3 (m_V3R.x - 2.0f, m_V3R.y, m_V3R.z);
				} else {
					
					m_uiSpriteRight.spriteName = "person" + card.Race;

					if (card.Race == "1")
					{
						m_uiSpriteRight.transform.localPosition = new Vector3 (m_V3R.x - 2.0f, m_V3R.y, m_V3R.z);
					} else if (card.Race == "2") {
						m_uiSpriteRight.transform.localPosition = m_V3R;           
					} else if (card.Race == "3") {
						m_uiSpriteRight.transform.localPosition = new Vector3 (m_V3R.x - 7.0f, m_V3R.y, m_V3R.z);           
					} else if (card.Race == "4") {
						m_uiSpriteRight.transform.localPosition = new Vector3 (m_V3R.x - 9.0f, m_V3R.y, m_V3R.z);           
					}
				}
			}
		}
		m_uiSpriteRight.transform.parent.gameObject.SetActive (true);
		m_uiSpriteRight.alpha = 1.0f;
		m_uiSpriteRight.MakePixelPerfect();
	}

	public delegate void OnDown ();
	/// <summary>
	/// side 1 is the left slot and side 2 the right; any other value does nothing. Both bars are
	/// emptied at once, and the fade tween is reset and replayed. When the fade finishes, the slot
	/// is hidden, the tween disabled and the callback run. onFinished is assigned rather than added
	/// to, so only the latest call's handler is kept.
	/// </summary>
	public void Down(int side, OnDown callback)
	{
		if (side == 1)
		{
			m_uiSpriteLeftRedBlood.transform.localScale = new Vector3(0, m_V3RedBloodLengthLeft.y,m_V3RedBloodLengthLeft.z);
			m_uiSpriteLeftGreenBlood.transform.localScale = new Vector3(0, m_V3GreenBloodLengthLeft.y,m_V3GreenBloodLengthLeft.z);
			m_uiSpriteLeft.GetComponent<TweenAlpha>().Reset();
			m_uiSpriteLeft.GetComponent<TweenAlpha>().Play(true);
			m_uiSpriteLeft.GetComponent<TweenAlpha>().onFinished = (UITweener tween) => 
			{
				m_uiSpriteLeft.transform.parent.gameObject.SetActive(false);
				m_uiSpriteLeft.GetComponent<TweenAlpha>().enabled = false;
				if(callback != null)
				{
					callback();
				}
				if (m_JsdataLeft != null)
				{
					DebugLog.Log("Down " + m_JsdataLeft["Uid"].ToString() + " " + m_JsdataLeft["NickName"].ToString() );
				}
			};
		} 

		if (side == 2)
		{
			m_uiSpriteRightRedBlood.transform.localScale = new Vector3(0, m_V3RedBloodLengthRight.y,m_V3RedBloodLengthRight.z);
			m_uiSpriteRightGreenBlood.transform.localScale = new Vector3(0, m_V3GreenBloodLengthRight.y,m_V3GreenBloodLengthRight.z);
			m_uiSpriteRight.GetComponent<TweenAlpha>().Reset();
			m_uiSpriteRight.GetComponent<TweenAlpha>().Play(true);
			m_uiSpriteRight.GetComponent<TweenAlpha>().onFinished = (UITweener tween) => 
			{
				m_uiSpriteRight.transform.parent.gameObject.SetActive(false);
				m_uiSpriteRight.GetComponent<TweenAlpha>().enabled = false;
				if(callback != null)
				{
					callback();
				}
				if (m_JsdataRight != null)
				{
					DebugLog.Log("Down " + m_JsdataRight["Uid"].ToString() + " " + m_JsdataRight["NickName"].ToString() );
				}
			};
		}
	}

	public delegate void OnBattle();
	/// <summary>
	/// Expects data["atk"] and data["def"] arrays whose elements 1 and 2 are integer strings, the
	/// new HP and new card HP of the left and right sides; int.Parse throws otherwise.
	/// </summary>
	public void Battle(LitJson.JsonData data,OnBattle callback)
	{		
		// Shared countdown: each side's chain decrements it once, so the callback runs only after
		// both sides finish, in either order.
		int count = 2;	
		string strEffectName = "";
		string strEffectName1 = "";
		// Weapon choice: avatar "0", an unknown card, race "1" or any unlisted race gives the
		// sword; races "2", "3" and "4" give lance, axe and scythe. The right side uses the same
		// mapping with the _R suffix.
		if (m_strAvatarLeft == "0")
		{
			strEffectName = "LegionBattle/fx_legionbattle_sword_L";			
		} else {
			CardData card = Singleton<CardDataBase>.Instance.GetCardForID (m_strAvatarLeft);
			if (null == card)
			{
				strEffectName = "LegionBattle/fx_legionbattle_sword_L";				
			} else {
				if (card.Race == "1")
				{
					strEffectName = "LegionBattle/fx_legionbattle_sword_L";					
				} else if (card.Race == "2") {
					strEffectName = "LegionBattle/fx_legionbattle_lance_L";					
				} else if (card.Race == "3") {
					strEffectName = "LegionBattle/fx_legionbattle_axe_L";					
				} else if (card.Race == "4") {
					strEffectName = "LegionBattle/fx_legionbattle_scythe_L";					
				} else {
					strEffectName = "LegionBattle/fx_legionbattle_sword_L";
				}
			}
		}

		if (m_strAvatarRight == "0")
		{
			strEffectName1 = "LegionBattle/fx_legionbattle_sword_R";			
		} else {
			CardData card = Singleton<CardDataBase>.Instance.GetCardForID (m_strAvatarRight);
			if (null == card)
			{
				strEffectName1 = "LegionBattle/fx_legionbattle_sword_R";				
			} else {
				if (card.Race == "1")
				{
					strEffectName1 = "LegionBattle/fx_legionbattle_sword_R";					
				} else if (card.Race == "2") {
					strEffectName1 = "LegionBattle/fx_legionbattle_lance_R";					
				} else if (card.Race == "3") {
					strEffectName1 = "LegionBattle/fx_legionbattle_axe_R";					
				} else if (card.Race == "4") {
					strEffectName1 = "LegionBattle/fx_legionbattle_scythe_R";					
				} else {
					strEffectName1 = "LegionBattle/fx_legionbattle_sword_R";
				}
			}
		}

		// The weapon effect is parented to this object at its origin. Bar updates wait for its
		// completion callback so they line up with the animation.
		Effect.Create(strEffectName, delegate(Effect effect)
		{
			effect.transform.parent = this.gameObject.transform;
			effect.transform.localScale = Vector3.one;
			effect.transform.localPosition = new Vector3(0, 0, 0);
			effect.SetCallback(() => 
			{	
				// A hit effect plays when the new HP is not above the HP last shown, meaning it
				// dropped or stayed equal; otherwise the bars update immediately with no hit.
				if (m_n32LastHpLeft >= int.Parse (data["atk"][1].ToString())) // Fight 
				{
					Effect.Create("LegionBattle/fx_legionbattle_hit", delegate(Effect effect1)
					{
						effect1.transform.parent = m_objEffectL.transform;
						effect1.transform.localScale = Vector3.one;
						effect1.transform.localPosition = new Vector3(0, 0, 0);

						// Bar length equals new HP × full length / total HP, floored to 0.01 when
						// below 0.1 so a sliver stays visible. Example: full x 200, total 1000,
						// new HP 400 gives x = 80; new HP 0 gives 0, which becomes 0.01. The
						// arithmetic is in float, so a zero total does not throw.
						m_uiSpriteLeftRedBlood.transform.localScale = new Vector3(int.Parse(data["atk"][1].ToString()) * m_V3RedBloodLengthLeft.x / m_n32TatalHpLeft < 0.1f ? 0.01f:int.Parse(data["atk"][1].ToString()) * m_V3RedBloodLengthLeft.x / m_n32TatalHpLeft,
							m_V3RedBloodLengthLeft.y,m_V3RedBloodLengthLeft.z);
						// Stored so the next Battle compares against this value.
						m_n32LastHpLeft = int.Parse (data["atk"][1].ToString());

						m_uiSpriteLeftGreenBlood.transform.localScale = new Vector3(int.Parse(data["atk"][2].ToString()) * m_V3GreenBloodLengthLeft.x / m_n32TatalCardHpLeft < 0.1f ? 0.01f:int.Parse(data["atk"][2].ToString()) * m_V3GreenBloodLengthLeft.x / m_n32TatalCardHpLeft,
							m_V3GreenBloodLengthLeft.y,m_V3GreenBloodLengthLeft.z);

						// In the hit branch, this side counts as done only when the hit effect
						// itself finishes.
						effect1.SetCallback(() => 
						{
							count--;
							if (count == 0)
							{
								if(callback != null)
								{
									callback();
								}
							}
						});
					});
				} else  { // no fight 
					m_uiSpriteLeftRedBlood.transform.localScale = new Vector3(int.Parse(data["atk"][1].ToString()) * m_V3RedBloodLengthLeft.x / m_n32TatalHpLeft < 0.1f ? 0.01f:int.Parse(data["atk"][1].ToString()) * m_V3RedBloodLengthLeft.x / m_n32TatalHpLeft,
						m_V3RedBloodLengthLeft.y,m_V3RedBloodLengthLeft.z);
					m_n32LastHpLeft = int.Parse (data["atk"][1].ToString());

					m_uiSpriteLeftGreenBlood.transform.localScale = new Vector3(int.Parse(data["atk"][2].ToString()) * m_V3GreenBloodLengthLeft.x / m_n32TatalCardHpLeft < 0.1f ? 0.01f:int.Parse(data["atk"][2].ToString()) * m_V3GreenBloodLengthLeft.x / m_n32TatalCardHpLeft,
						m_V3GreenBloodLengthLeft.y,m_V3GreenBloodLengthLeft.z);

					count--;
					if (count == 0)
					{
						if(callback != null)
						{
							callback();
						}
					}
				}
			});
		});

		// Mirrors the left chain for the right side, reading data["def"] and placing the hit
		// effect under m_objEffectR.
		Effect.Create(strEffectName1, delegate(Effect effect)
		{
			effect.transform.parent = this.gameObject.transform;
			effect.transform.localScale = Vector3.one;
			effect.transform.localPosition = new Vector3(0, 0, 0);
			effect.SetCallback(() => 
			{	
				if (m_n32LastHpRight >= int.Parse (data["def"][1].ToString()))
				{
					Effect.Create("LegionBattle/fx_legionbattle_hit", delegate(Effect effect1)
					{
						effect1.transform.parent = m_objEffectR.transform;
						effect1.transform.localScale = Vector3.one;
						effect1.transform.localPosition = new Vector3(0, 0, 0);
						m_uiSpriteRightRedBlood.transform.localScale = new Vector3(int.Parse(data["def"][1].ToString()) * m_V3RedBloodLengthRight.x / m_n32TatalHpRight < 0.1f ? 0.01f:int.Parse(data["def"][1].ToString()) * m_V3RedBloodLengthRight.x / m_n32TatalHpRight,
							m_V3RedBloodLengthRight.y,m_V3RedBloodLengthRight.z);
						m_n32LastHpRight = int.Parse (data["def"][1].ToString());

						m_uiSpriteRightGreenBlood.transform.localScale = new Vector3(int.Parse(data["def"][2].ToString()) * m_V3GreenBloodLengthRight.x / m_n32TatalCardHpRight < 0.1f ? 0.01f:int.Parse(data["def"][2].ToString()) * m_V3GreenBloodLengthRight.x / m_n32TatalCardHpRight,
							m_V3GreenBloodLengthRight.y,m_V3GreenBloodLengthRight.z);

						effect1.SetCallback(() => 
						{
							count--;
							if (count == 0)
							{
								if(callback != null)
								{
									callback();
								}
							}
						});
					});
				} else {
					m_uiSpriteRightRedBlood.transform.localScale = new Vector3(int.Parse(data["def"][1].ToString()) * m_V3RedBloodLengthRight.x / m_n32TatalHpRight < 0.1f ? 0.01f:int.Parse(data["def"][1].ToString()) * m_V3RedBloodLengthRight.x / m_n32TatalHpRight,
						m_V3RedBloodLengthRight.y,m_V3RedBloodLengthRight.z);
					m_n32LastHpRight = int.Parse (data["def"][1].ToString());

					m_uiSpriteRightGreenBlood.transform.localScale = new Vector3(int.Parse(data["def"][2].ToString()) * m_V3GreenBloodLengthRight.x / m_n32TatalCardHpRight < 0.1f ? 0.01f:int.Parse(data["def"][2].ToString()) * m_V3GreenBloodLengthRight.x / m_n32TatalCardHpRight,
						m_V3GreenBloodLengthRight.y,m_V3GreenBloodLengthRight.z);

					count--;
					if (count == 0)
					{
						if(callback != null)
						{
							callback();
						}
					}
				}
			});
		});
	}

	/// <summary>
	/// left and right are compared only against "0". When both differ from "0", the panel gets mode
	/// 3 with both names. When only left differs, it gets mode 2 with no right name if op is "6",
	/// otherwise mode 0; when only right differs, it gets mode 2 with no left name if op is "6",
	/// otherwise mode 1. When both are "0", nothing is spawned.
	/// </summary>
	public void ReportAtkResult(string left,string right,string op)
	{		
		if (left != "0" && right != "0")
		{
			ResourceSystem.LoadAsync("GUI/Arena/LegionsBattle/AttackResultPrefab", (prefab) => 
			{
				GameObject goObject = GameObject.Instantiate(prefab) as GameObject;
				goObject.transform.parent = this.gameObject.transform;
				goObject.transform.localScale = Vector3.one;
				// A z of -20 places the panel in front of the slots it is parented beside.
				goObject.transform.localPosition = new Vector3(0.0f,0.0f,-20.0f);
				goObject.GetComponent<TextResult>().SetText(m_JsdataLeft["NickName"].ToString(),m_JsdataRight["NickName"].ToString(),3);
			});
		} else if (left != "0" && right == "0") {
			ResourceSystem.LoadAsync("GUI/Arena/LegionsBattle/AttackResultPrefab", (prefab) => 
			{
				GameObject goObject = GameObject.Instantiate(prefab) as GameObject;
				goObject.transform.parent = this.gameObject.transform;
				goObject.transform.localScale = Vector3.one;
				goObject.transform.localPosition = new Vector3(0.0f,0.0f,-20.0f);
				if (op == "6") {
					goObject.GetComponent<TextResult>().SetText(m_JsdataLeft["NickName"].ToString(),null,2);
				} else {
					goObject.GetComponent<TextResult>().SetText(m_JsdataLeft["NickName"].ToString(),m_JsdataRight["NickName"].ToString(),0);
				}
			});
		} else if (left == "0" && right != "0") {
			ResourceSystem.LoadAsync("GUI/Arena/LegionsBattle/AttackResultPrefab", (prefab) => 
			{
				GameObject goObject = GameObject.Instantiate(prefab) as GameObject;
				goObject.transform.parent = this.gameObject.transform;
				goObject.transform.localScale = Vector3.one;
				goObject.transform.localPosition = new Vector3(0.0f,0.0f,-20.0f);
				if (op == "6") {
					goObject.GetComponent<TextResult>().SetText(null,m_JsdataRight["NickName"].ToString(),2);
				} else {
					goObject.GetComponent<TextResult>().SetText(m_JsdataLeft["NickName"].ToString (),m_JsdataRight["NickName"].ToString(),1);
				}
			});
		}
	}

	/// <summary>
	/// Hides every slot whose stored Uid equals uid, so both are hidden if both match. Unlike
	/// Down(int), there is no fade and the bars keep their scale. Both records must have been set
	/// by Up.
	/// </summary>
	public void Down(string uid)
	{
		if (m_JsdataLeft["Uid"].ToString() == uid)
		{
			m_uiSpriteLeft.transform.parent.gameObject.SetActive (false);
		}
		if (m_JsdataRight["Uid"].ToString() == uid)
		{
			m_uiSpriteRight.transform.parent.gameObject.SetActive (false);
		}
	}
}
