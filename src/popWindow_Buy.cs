/*
 * Offers an energy purchase on click, or to any caller of PopBuyEnergy, and applies a confirmed
 * purchase.
 */
using UnityEngine;
using System;

public class popWindow_Buy : MonoBehaviour {

    private void OnClick()
    {
        PopBuyEnergy();
    }
    public static async void PopBuyEnergy(System.Action<int> _callback = null)
    {
        string[] values = new string[2];
        // The 60 shown matches the energy added on success.
        values[0] = "60";

        int bc = UserData.Instance.Info.EnergyBuyCount + 1;
        // Price by the coming purchase number: first 20, second to fifth 40, sixth to eleventh 60,
        // then 80; Discount scales it, rounded to a whole number, so 40 × 0.85 gives 34.
        values[1] = bc < 2 ? "20" : bc < 6 ? "40" : bc < 12 ? "60" : "80";

        values[1] = int.Parse(Math.Round((double)(int.Parse(values[1]) * UserData.Instance.Info.Discount), 0).ToString()).ToString();

        AgreeCancelRechargeBox rb = (await UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AgreeCancelRechargeBoxPrefab")) as AgreeCancelRechargeBox;
        rb.Init("buyMoveAbility", values);
        rb.SetCallback((ret) =>
        {
            // Only choice 1 buys.
            if (ret != 1) return;

            UISystem.Instance.StartLoading();
            GameServer.Instance.Request("user.php?do=EditEnergy", null, delegate (GameServer.Response res)
            {
                UISystem.Instance.OnLoadOK();

                if (!res.Success) return;

                // Cash drops by the server's Cash value, 60 energy is added locally and user info
                // reloaded; the callback runs only on success.
                UserData.Instance.Info.Cash -= int.Parse(res.Data["Cash"].ToString());
                UserData.Instance.Info.EnergyBuyCount = int.Parse(res.Data["EnergyBuyCount"].ToString());
                UserData.Instance.Info.Energy += 60;
                UserData.Instance.RequestUserInfo();

                _callback?.Invoke(1);
            });
        });
    }
}
