// Part of the game-server stand-in (not rebuilt): the arena area's operations that change a player's values, and a test's own level setting.
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServerStandIns
{
    public partial class GameServerStandIn
    {
        readonly Dictionary<string, int> m_dictLevels = new Dictionary<string, int>();

        /// <summary>A test's own call: the account of this name plays at this level from its next user info on.</summary>
        public void SetLevel(string userName, int level)
        {
            lock (m_objLock)
            {
                m_dictLevels[userName] = level;
            }
        }

        /// <summary>Answers an arena-area operation that changes values; null lets the data files answer.</summary>
        string Arena(Player player, string folder, string op, Dictionary<string, string> form)
        {
            if (player == null)
                return null;
            if (folder == "user" && op == "GetUserinfo")
            {
                Account account = m_dictAccounts.Values.FirstOrDefault(a => m_dictPlayers.TryGetValue(a.Uid, out Player p) && p == player);
                if (account != null && m_dictLevels.TryGetValue(account.UserName, out int level))
                    Own(player, "user/GetUserinfo")["data"]["Level"] = level.ToString();
            }
            return null;
        }
    }
}
