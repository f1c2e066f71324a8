/*
 * Shows one co-op maze room as a row in a list. Init caches the child labels and the highlight
 * object, then fills them from the room info. ChangeNumber later refreshes only the member count.
 * A click is forwarded to the topmost window.
 */
using UnityEngine;

public class CoopMazeHallPartyItem : MonoBehaviour {

	public CoopMazeMessageParser.RoomInfo info;

	public int id { get { return info.roomId; } }
	public bool sameLegion { get { return info.condition == 1; } }
	/// <summary>
	/// The selection state is stored only in the highlight object's active flag, so it can be read
	/// or set only after Init has found that object.
	/// </summary>
	public bool selected { get { return objHighlight.activeSelf; } set { objHighlight.SetActive( value ); } }

	private UILabel labelName;
	private UILabel labelLegion;
	private UILabel labelNumber;
	private StringIDLabel labelCondition;
	private GameObject objHighlight;

	public void Init(CoopMazeMessageParser.RoomInfo info) {
		this.info = info;

		labelName = transform.Find( "Name" ).GetComponent<UILabel>( );
		labelLegion = transform.Find( "Legion" ).GetComponent<UILabel>( );
		labelNumber = transform.Find( "RightAnchor/Label_Number" ).GetComponent<UILabel>( );
		labelCondition = transform.Find( "RightAnchor/Label_Conditon" ).GetComponent<StringIDLabel>( );

		objHighlight = transform.Find( "Highlight" ).gameObject;

		labelName.text = info.nick;
		if (info.legionId != 0) {
			labelLegion.text = info.legionName;
		} else {
			labelLegion.text = "";
		}
		// The member count is shown out of a fixed 3; for example, 2 members shows "2/3".
		labelNumber.text = info.members.ToString( ) + "/3";
		labelCondition.stringID = info.condition == 1 ? "ui_coopmaze_conditionSameLegion" : "ui_coopmaze_conditionNone";

		selected = false;
	}

	public void ChangeNumber(short number) {
		info.members = number;
		labelNumber.text = info.members.ToString( ) + "/3";
	}

	void OnClickItem() {
		// DontRequireReceiver lets a top window that has no OnSelectParty handler ignore the click
		// instead of logging an error.
		UISystem.Instance.TopWindow.SendMessage( "OnSelectParty" , this , SendMessageOptions.DontRequireReceiver );
	}
}
