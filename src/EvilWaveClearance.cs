/*
 * Shown when the evil wave is cleared. Closing it asks the server to reset the mode, and only
 * after a successful reply does it close, return to the main evil wave screen and reload that
 * screen's data.
 */
using UnityEngine;
using LitJson;
using PathologicalGames;

public class EvilWaveClearance : UIMessageBox
{
    public void Init(JsonData jsonData)
    {

    }

    void OnCloseSelf()
    {
        UISystem.Instance.StartLoading(gameObject);
        GameServer.Instance.Request("evilWave.php?do=Reset", null, OnPlayerReset);
    }

    void OnPlayerReset(GameServer.Response res)
    {
        if (!res.Success)
        {
            UISystem.Instance.OnLoadOK(gameObject);
            return;
        }
        Confirm();
        UISystem.Instance.OnLoadOK(gameObject);
        (UISystem.Instance.BackwardTo("GUI/EvilWave/EvilWave") as EvilWave).RequestData(false);
    }
}
