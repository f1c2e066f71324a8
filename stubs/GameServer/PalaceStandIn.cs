// Part of the game-server stand-in (the game's server is not rebuilt): the endless palace's run state per player.
using System.Text.Json.Nodes;

namespace GameServerStandIns
{
    public partial class GameServerStandIn
    {
        /// <summary>
        /// palace.php: Risk spends a ticket and opens the first floor of data/palace/Risk.json in the
        /// player's own palace/Default; Reset ends the run; NoCombat pays a room's coins.
        /// </summary>
        string Palace(Player player, string op)
        {
            JsonObject home = (JsonObject)Own(player, "palace/Default")["data"];
            JsonObject ticket = (JsonObject)home["InitPower"]["Ticket"];
            switch (op)
            {
                case "Risk":
                    if (int.Parse(ticket["Now"].ToString()) <= 0)
                        return Fail("No palace ticket left");
                    ticket["Now"] = (int.Parse(ticket["Now"].ToString()) - 1).ToString();
                    JsonObject risk = Load("palace/Risk");
                    home["CurrentLayer"] = risk["data"]["CurrentLayer"].DeepClone();
                    return risk.ToJsonString();
                case "Reset":
                    home.Remove("CurrentLayer");
                    return new JsonObject { ["status"] = 1, ["data"] = new JsonObject() }.ToJsonString();
                default:
                    JsonObject answer = Load("palace/NoCombat");
                    JsonObject info = (JsonObject)Own(player, "user/GetUserinfo")["data"];
                    info["Coins"] = (int.Parse(info["Coins"].ToString()) + int.Parse(answer["data"]["Awards"]["Coins"].ToString())).ToString();
                    return answer.ToJsonString();
            }
        }
    }
}
