// Part of the game-server stand-in (the game's server is not rebuilt): the endless palace's run, the ruin explorers' exchange, the DLC points awards and the evil wave's tickets, per player.
using System.Collections.Generic;
using System.Linq;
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
                    if (!Spend(ticket, "Now", 1))
                        return Fail("No palace ticket left");
                    JsonObject risk = Load("palace/Risk");
                    home["CurrentLayer"] = risk["data"]["CurrentLayer"].DeepClone();
                    return risk.ToJsonString();
                case "Reset":
                    home.Remove("CurrentLayer");
                    return new JsonObject { ["status"] = 1, ["data"] = new JsonObject() }.ToJsonString();
                default:
                    JsonObject answer = Load("palace/NoCombat");
                    AddCoins(player, int.Parse(answer["data"]["Awards"]["Coins"].ToString()));
                    return answer.ToJsonString();
            }
        }

        /// <summary>
        /// SecretLand.php?do=Exchange: the goods of the player's own SecretLand/GetExchange cost its
        /// points; a good with no exchanges left, or too few points, is refused.
        /// </summary>
        string ExplorersExchange(Player player, Dictionary<string, string> form)
        {
            JsonObject shop = Own(player, "SecretLand/GetExchange");
            form.TryGetValue("GoodsId", out string id);
            JsonObject goods = null;
            foreach (JsonNode node in (JsonArray)shop["data"])
                if (node["goodsId"].ToString() == id)
                    goods = (JsonObject)node;
            int point = int.Parse(shop["point"].ToString());
            if (goods == null || goods["times"].ToString() == "0" || point < int.Parse(goods["point"].ToString()))
                return Fail("This exchange is not possible");
            shop["point"] = (point - int.Parse(goods["point"].ToString())).ToString();
            goods["times"] = (int.Parse(goods["times"].ToString()) - 1).ToString();
            return new JsonObject { ["status"] = 1, ["data"] = new JsonObject() }.ToJsonString();
        }

        /// <summary>
        /// seasonmapstagedlc.php?do=ReceivePointAward: a points award of the player's own
        /// seasonmapstagedlc/PointAward is taken once, when the player's points reach it; its coins
        /// go to the player.
        /// </summary>
        string DlcReceivePointAward(Player player, Dictionary<string, string> form)
        {
            JsonObject data = (JsonObject)Own(player, "seasonmapstagedlc/PointAward")["data"];
            form.TryGetValue("ReceivePoint", out string point);
            if (data["Receive"] is not JsonArray)
                data["Receive"] = new JsonArray();
            JsonArray received = (JsonArray)data["Receive"];
            if (point == null || data["PointAward"][point] == null || received.Any(n => n.ToString() == point)
                || int.Parse(data["UserPoints"].ToString()) < int.Parse(point))
                return Fail("This award can't be taken");
            received.Add(point);
            JsonArray award = (JsonArray)data["PointAward"][point].DeepClone();
            foreach (JsonNode item in award)
                if (item["AwardType"].ToString() == "1")
                    AddCoins(player, int.Parse(item["AwardValue"].ToString()));
            return new JsonObject { ["status"] = 1, ["data"] = award }.ToJsonString();
        }

        /// <summary>
        /// evilWave.php?do=BuyTicket: one ticket of the player's own evilWave/EnterGame for its price in
        /// gems; a player without the gems is refused.
        /// </summary>
        string EvilWaveBuyTicket(Player player)
        {
            JsonObject game = (JsonObject)Own(player, "evilWave/EnterGame")["data"];
            JsonObject ticket = (JsonObject)game["TicketInfo"];
            if (!Spend(Info(player), "Cash", int.Parse(ticket["Cash"].ToString())))
                return Fail("Not enough gems");
            game["UserTicket"] = (int.Parse(game["UserTicket"].ToString()) + 1).ToString();
            ticket["buyCounts"] = (int.Parse(ticket["buyCounts"].ToString()) + 1).ToString();
            return new JsonObject { ["status"] = 1, ["data"] = ticket.DeepClone() }.ToJsonString();
        }
    }
}
