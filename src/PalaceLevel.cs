/*
 * Shows one endless-palace level card with a picture chosen by language and level type, a grid of
 * keyword badges, and a skip button shown only for non-boss levels. Clicking the card fetches data
 * through EndlessPalaceControl and then opens the level info window. Skipping sends a skip request
 * and then reloads the palace main data.
 */
using System;
using LitJson;
using UnityEngine;

public class PalaceLevel : MonoBehaviour
{
    private PalaceLevelData Data;
    public UIGrid mGird;
    public GameObject mKeywordPre;
    public UITexture mCardIcon;
    public GameObject mSkipBtn;

    public void Init(PalaceLevelData _data)
    {
        if (_data == null)
        {
            Destroy(gameObject);
            return;
        }
        Data = _data;

        mCardIcon.mainTexture = ResourceSystem.Load("Imgs/Palace/" + LanguageSystem.Instance.lang + "/" + Data.Type) as Texture;

        for (int i = 0; i < Data.keyIds.Count; i++)
        {
            bool lighted = false;
            string id = Data.keyIds[i];
            // A keyword is lit when its id is in EndlessPalaceData's canActiveLvKwIDs, and its
            // Keyword3 gets 1 or 0 to match.
            if (Singleton<EndlessPalaceData>.Instance.canActiveLvKwIDs.Contains(id))
                lighted = true;
            GameObject newObj = Instantiate(mKeywordPre, mGird.transform);
            newObj.transform.localScale = Vector3.one;
            newObj.GetComponent<Keyword3>().Init(1, id, lighted ? 1 : 0);
        }
        mGird.Reposition();
        mSkipBtn.SetActive(Data.IsBoss == 0);
    }

    bool isClickCard = false;
    public void OnClickedCard()
    {
        // The flag drops repeated clicks until the callback scheduled through NextTick clears it.
        if (isClickCard)
            return;

        isClickCard = true;
        GameClient.Instance.NextTick(() => {
            isClickCard = false;
        }, 1);

        UISystem.Instance.StartLoading(gameObject);
        Singleton<EndlessPalaceControl>.Instance.GetCurHolyData(2, (res) => {
            UISystem.Instance.OnLoadOK(gameObject);
            // A result of 1 ends here without opening the info window; the loading indicator has
            // already been removed.
            if (res == 1)
                return;
            var window = Singleton<EndlessPalaceControl>.Instance.ShowLevelInfo(GetComponentInParent<UIWindow>().transform);
            window.Init(Data);
        });
    }

    public void OnClickedSkip()
    {
        GameObject palace = UISystem.Instance.FindWindow<UIEndlessPalace>().gameObject;
        UISystem.Instance.StartLoading(palace);
        Singleton<EndlessPalaceControl>.Instance.SkipLevel(int.Parse(Data.ID), (res) => {
            // Loading is stopped on both paths; if the reload afterwards returns 1, the palace
            // window is backed out of.
            if (res == 1)
            {
                UISystem.Instance.OnLoadOK(palace);
                return;
            }
            Singleton<EndlessPalaceControl>.Instance.RequestMainData((res2) => {
                UISystem.Instance.OnLoadOK(palace);
                if (res2 == 1)
                {
                    UISystem.Instance.Backward(palace, null);
                }
            }, true);

        });
    }
}
