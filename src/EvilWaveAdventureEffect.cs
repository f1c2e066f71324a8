/*
 * Message box that requests the player's adventure records when it opens. It passes their count to
 * a ListCycle, which fills each EvilWaveEffectItem from the record at that index.
 */
using LitJson;
using UnityEngine;

public class EvilWaveAdventureEffect : UIMessageBox
{
    public UIGrid ListGrid;
    public GameObject itemprefab;

    private ListCycle ListCycle;

    private int lineCount;
    private void Awake()
    {
        ListCycle = GetComponent<ListCycle>();
    }
    protected override void OnEnter()
    {
        UISystem.Instance.StartLoading(gameObject);
        GameServer.Instance.Request("evilWave.php?do=GetUserAdventure", null, OnGetAdventure);
    }

    private void OnGetAdventure(GameServer.Response obj)
    {
        // finally ends the loading indicator on every exit: failure, a non-object reply, or an
        // exception.
        try
        {
            if (!obj.Success)
            {
                // A failed request closes the box through Confirm.
                Confirm();
                return;
            }

            if (!obj.Data.IsObject)
            {
                return;
            }


            lineCount = obj.Data.Count;

            // The callback captures the response, so each item reads obj.Data by index as it is
            // filled.
            ListCycle.Init(lineCount, (index, prefab) =>
                {
                    prefab.GetComponent<EvilWaveEffectItem>().Init(obj.Data[index]);
                    prefab.gameObject.SetActive(true);
                });
        }
        finally
        {
            UISystem.Instance.OnLoadOK(gameObject);
        }
    }

    public void CloseSelf()
    {
        Confirm();
    }
}
