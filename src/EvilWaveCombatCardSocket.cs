/*
 * Holds at most one card head in a socket slot. Init(bool) removes any head and shows the back,
 * and also the tip when the slot is required. Init with a UserCardInfo replaces any head with a
 * new DetailCardHead. HasCard records whether a head child exists, and OnClickSocket passes the
 * socket to OnSelectedCard listeners.
 */
using UnityEngine;
using UnityEngine.UI;
public class EvilWaveCombatCardSocket : MonoBehaviour
{
    #region 序列化字段
    [SerializeField] private GameObject TipObject;
    [SerializeField] private GameObject BackObj;
    [SerializeField] private GameObject CardSocketObj;

    #endregion
    #region 暴露UI组件
    public UITexture IsSupportCard;

    #endregion
    #region 事件
    public event System.Action<EvilWaveCombatCardSocket> OnSelectedCard;
    #endregion
    #region 属性
    public bool HasCard { get; private set; }
    public bool IsRequired { get; private set; }
    public UserCardInfo CardInfo { get; private set; }
    #endregion

    #region 公有方法
    public void Init(bool isRequired)
    {
        // HasCard guards the destroy because a child head exists only after SetCardInfo has run.
        if (HasCard)
        {
            Destroy(CardSocketObj.transform.GetChild(0).gameObject);
        }
        BackObj.SetActive(true);
        HasCard = false;
        IsRequired = isRequired;
        TipObject.SetActive(isRequired);
    }
    public void Init(UserCardInfo cardInfo, bool showDetail = false, bool showSkill = false )
    {
        SetCardInfo(cardInfo, showDetail, showSkill);
    }


    #endregion

    #region 内部方法
    private void SetCardInfo(UserCardInfo cardInfo, bool showDetail = false, bool showSkill = false)
    {
        if (HasCard)
        {
            Destroy(CardSocketObj.transform.GetChild(0).gameObject);
        }
        // CardInfo is replaced here but is not cleared by Init(bool).
        CardInfo = cardInfo;
        DetailCardHead.Create(CardSocketObj.transform).Init(cardInfo,false,showSkill,showDetail);
        BackObj.SetActive(false);
        HasCard = true;
    }
    public void OnClickSocket()
    {
        OnSelectedCard?.Invoke(this);
    }
    #endregion

}
