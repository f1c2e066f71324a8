/*
 * Fills one reward slot from a JSON entry whose Type picks one of three displays: a piece sprite,
 * a rune icon texture, or a waste sprite, each with a name label. Init sets the sprite or texture
 * and the label, then activates the matching object. Clear hides both objects and blanks the label
 * so the slot can be filled again. The owning MuseMainInterface is kept only to pass its wrapper
 * to the guide system.
 */
using UnityEngine;
using LitJson;

public class RunePiece : MonoBehaviour {
	
	public UISprite m_objWaste;
	public UITexture m_objRune;
	public StringIDLabel m_strLabelName;

	private MuseMainInterface m_objScript;
	
	public void Init(JsonData data, MuseMainInterface script) {
		m_objScript = script;
		// Type and Value are JSON values compared by their string form, so a Type sent as the
		// number 1 matches "1".
		if (data["Type"].ToString() == "1") {
			if (data["Value"].ToString() == "3") {
				m_objWaste.spriteName = "piece_3";
				m_strLabelName.stringID = "蓝色碎片";
			}
			else if (data["Value"].ToString() == "4") {
				m_objWaste.spriteName = "piece_4";
				m_strLabelName.stringID = "紫色碎片";
			}
			else if (data["Value"].ToString() == "5") {
				m_objWaste.spriteName = "piece_5";
				m_strLabelName.stringID = "金色碎片";
			}
			// The sprite object is activated even when Value matched no branch; in that case the
			// sprite keeps whatever name it already had.
			m_objWaste.gameObject.SetActive(true);
			m_objWaste.MakePixelPerfect();
			// guide
			Singleton<GuideSystem>.Instance.OnEvent(GuideEvent.GetPiece, m_objScript.m_objWrapper);
		}
		else if (data["Type"].ToString() == "2") {
			// The texture is assigned only when the load callback runs, so the icon object is
			// shown before its texture arrives.
			ResourceSystem.LoadAsync(Common.GetRuneIconPath(data["Value"].ToString()), delegate(UnityEngine.Object asset) {
				m_objRune.mainTexture = asset as Texture;
			});
			m_objRune.gameObject.SetActive(true);
			m_strLabelName.text = Singleton<RuneDataBase>.Instance.GetRuneForID(data["Value"].ToString()).RuneName;
		}
		else if (data["Type"].ToString() == "3") {
			if (data["Value"].ToString() == "1") {
                m_objWaste.spriteName = "waste_1";
				m_strLabelName.stringID = "破碎的符文";
			}
			else if (data["Value"].ToString() == "2") {
                m_objWaste.spriteName = "waste_2";
				m_strLabelName.stringID = "遗失的符文";
			}
			else if (data["Value"].ToString() == "3") {
                m_objWaste.spriteName = "waste_3";
				m_strLabelName.stringID = "奇怪的符文";
			}
			else if (data["Value"].ToString() == "4") {
                m_objWaste.spriteName = "waste_4";
				m_strLabelName.stringID = "断裂的符文";
			}
			else if (data["Value"].ToString() == "5") {
                m_objWaste.spriteName = "waste_5";
				m_strLabelName.stringID = "孩子的涂鸦";
			}
            
            m_objWaste.gameObject.SetActive(true);
            m_objWaste.MakePixelPerfect();
		}
	}

	public void Clear(){
		m_objWaste.gameObject.SetActive(false);
		m_objRune.gameObject.SetActive(false);
		m_strLabelName.stringID = "";
		m_strLabelName.text = "";
	}

}
