/*
 * Shows one member row in the co-op maze hall list. Init finds the row's child widgets by path,
 * fills in the name and level, and picks either the captain look or the ready-state look from the
 * member info. The status setter keeps the status label and the prepare button's caption matched
 * to the stored info. CoolDown briefly disables the local player's prepare button, and clicking
 * the row passes the row to the top window.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class CoopMazeHallMemberItem : MonoBehaviour
{
    /// <summary>
    /// Every property reads from this record, and the status setter writes back into it.
    /// </summary>
    CoopMazeMessageParser.MemberInfo info;

    UILabel labelName;
    UILabel labelLevel;
    StringIDLabel labelStatus;
    UISprite spriteIcon;
    UITexture texHead;
    GameObject objHighlight;
    UIButton buttonPrepare;
    StringIDLabel labelButtonPrepare;

    public bool selected
    {
        get { return objHighlight.activeSelf; }
        set { objHighlight.SetActive(value); }
    }

    public short status
    {
        get { return info.status; }
        set
        {
            info.status = value;
            Debug.Log(info.nick +" status set to "+ status.ToString());
            // Only status 1 counts as ready; any other value shows the red preparing text, and the
            // button caption always offers the opposite state.
            labelStatus.stringID = !ready ? "ui_coopmaze_prepairing" : "ui_coopmaze_prepared";
            labelStatus.color = !ready ? Color.red : Color.green;
            labelButtonPrepare.stringID = ready ? "ui_coopmaze_unprepared" : "ui_coopmaze_prepared";
        }
    }

    public bool ready
    {
        get { return info.status == 1; }
    }

    public string uid
    {
        get { return info.uid; }
    }

    public bool isMaster
    {
        get { return info.master == 1; }
    }

    public bool isMyself
    {
        get { return uid == UserData.Instance.Info.UID; }
    }

    public void Init(CoopMazeMessageParser.MemberInfo info)
    {
        this.info = info;
        // Widget fields stay null until these lookups run, so the status setter and selected fail
        // if used before Init.
        labelName = transform.Find("Name").GetComponent<UILabel>();
        labelLevel = transform.Find("Label_Level").GetComponent<UILabel>();
        labelStatus = transform.Find("RightAnchor/Status").GetComponent<StringIDLabel>();
        spriteIcon = transform.Find("RightAnchor/Icon_Master").GetComponent<UISprite>();
        texHead = transform.Find("Head/Texture").GetComponent<UITexture>();
        objHighlight = transform.Find("Highlight").gameObject;
        buttonPrepare = transform.Find("RightAnchor/ButtonPrepare").GetComponent<UIButton>();
        labelButtonPrepare = buttonPrepare.GetComponentInChildren<StringIDLabel>();

        labelName.text = info.nick;
        labelLevel.text = info.level.ToString();

        if (isMaster)
        {
            labelStatus.stringID = "ui_coopmaze_captain";
            labelStatus.color = new Color(0.9019608f, 0.7058824f, 0.03921569f, 1);
            buttonPrepare.gameObject.SetActive(false);
            spriteIcon.gameObject.SetActive(true);
        }
        else
        {
            spriteIcon.gameObject.SetActive(false);
            buttonPrepare.gameObject.SetActive(isMyself);
            // Assigning through the property runs the setter, so non-captain rows get their label
            // text, colour and button caption.
            status = info.status;
        }

        ResourceSystem.LoadAsync(Common.GetCardHeadPath(info.avatar.ToString(), info.sex.ToString()), delegate (UnityEngine.Object asset)
        {
            texHead.mainTexture = asset as Texture;
        });
    }

    public void CoolDown()
    {
        // Only the local non-captain row shows a prepare button, so every other row returns early.
        if (!isMyself)
            return;
        if (isMaster)
            return;

        buttonPrepare.isEnabled = false;
        // A callback scheduled through NextTick turns the button back on later.
        GameClient.Instance.NextTick(delegate ()
        {
            buttonPrepare.isEnabled = true;
        }, 3);
    }

    private void OnClickItem()
    {
        // DontRequireReceiver keeps the call quiet when the top window has no OnSelectMember
        // handler.
        UISystem.Instance.TopWindow.SendMessage("OnSelectMember", this, SendMessageOptions.DontRequireReceiver);
    }
}
