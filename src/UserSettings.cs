/*
 * Keeps client settings in Unity PlayerPrefs: a battle toggle and a token kept per game server and
 * player, an animation toggle, a list of cached login accounts, a phone number, a server id and
 * agreement flags. Player-scoped keys join GS_ID, the user's UID and a fixed name. Reads and
 * writes of these keys are ignored until the client has finished initializing, a user is loaded
 * and a login cache exists. Init must run to load cachedAccounts, and account data is stored as
 * JSON passed through Common's string encryption.
 */
using System.Collections.Generic;
using UnityEngine;
using LitJson;

public class UserSettings
{
    public static void Init()
    {
        cachedAccounts.Reload();
    }

	/// <summary>
	/// Returns null when there is no login cache. Every player-scoped setting then reads its
	/// default and drops writes.
	/// </summary>
	private static string GS_ID
    {
        get{
            if(!UserPassportData.haveLoginCache())
            {
                return null;
            }
            return UserPassportData.GameServerID;
        }
    }
    /// <summary>
    /// 自动战斗开关，记录
    /// </summary>
    public static bool AutoBattle
    {
        get
        {
            if (UserData.Instance.Info == null || !GameClient.Instance.InitFinished)
                return false;

            if(GS_ID == null)
            {
                return false;
            }

            // Stored as 1 or 0 under a key built from server id, UID and a fixed name, so each
            // player on each server has a separate switch. A missing key reads as 0, which is off.
            return PlayerPrefs.GetInt(GS_ID + "_" + UserData.Instance.Info.UID + "_" + "AutoBattle", 0) == 1 ? true : false;
        }
        set
        {
            if (UserData.Instance.Info == null || !GameClient.Instance.InitFinished)
                return;

            if(GS_ID == null)
            {
                return;
            }

            PlayerPrefs.SetInt(GS_ID + "_" + UserData.Instance.Info.UID + "_" + "AutoBattle", value ? 1 : 0);
            PlayerPrefs.Save();
        }
    }

    /// <summary>
    /// 活动背景动画开关
    /// </summary>
    public static bool EnvAnimation
    {
        get
        {
            if (!GameClient.Instance.InitFinished)
                return false;
            // This setting is device-wide rather than per player. It defaults to on (1) when never
            // set.
            return PlayerPrefs.GetInt("EnvAnimation", 1) == 1 ? true : false;
        }
        set
        {
            if (!GameClient.Instance.InitFinished)
                return;
            PlayerPrefs.SetInt("EnvAnimation", value ? 1 : 0);
            PlayerPrefs.Save();
        }
    }

    /// <summary>
    /// SNS token
    /// </summary>
    public static string SNSToken
    {
        get
        {
            if (UserData.Instance.Info == null || !GameClient.Instance.InitFinished)
            {
                return null;
            }
			      
			if(GS_ID == null)
            {
                return null;
            }
			
            return PlayerPrefs.GetString(GS_ID + "_" + UserData.Instance.Info.UID + "_" + "weibo" + "_" + "Token", null);
        }
        set
        {
            if (UserData.Instance.Info == null || !GameClient.Instance.InitFinished)
            {
                return;
            }

			      if(GS_ID == null)
            {
                return;
            }

            string key = GS_ID + "_" + UserData.Instance.Info.UID + "_" + "weibo" + "_" + "Token";
            // Assigning null deletes the stored token rather than saving an empty value.
            if (value == null)
            {
                PlayerPrefs.DeleteKey(key);
            }
            else
            {
                PlayerPrefs.SetString(key, value);
            }
            PlayerPrefs.Save();
        }
    }

    public class CachedAccounts
    {
        public bool hasCached
        {
            get { return accounts.Count > 0; }
        }

        /// <summary>
        /// The most recently used account comes first, and Add keeps at most ten entries.
        /// </summary>
        public List<Account> accounts = new List<Account>();

        public string phone = "";

        public class Account
        {
            public string uname;
            public string pwd;

            public Account(string a, string b)
            {
                uname = a;
                pwd = b;
            }
        }

        /// <summary>
        /// Rebuilds the list from the encrypted JSON array under CachedAccounts. It then migrates a
        /// single account from the older AccountLoginName entry, and finally loads the phone. Any
        /// accounts held in memory are discarded first.
        /// </summary>
        public void Reload()
        {
            accounts.Clear();
            if (PlayerPrefs.HasKey("CachedAccounts"))
            {
                string account1 = Common.DecryptString(PlayerPrefs.GetString("CachedAccounts"));
                if (!string.IsNullOrEmpty(account1))
                {
                    JsonData accounts1 = JsonMapper.ToObject(account1);
                    for (int i = 0; i < accounts1.Count; ++i)
                    {
                        accounts.Add(new Account(accounts1[i]["uname"].ToString(),
                            accounts1[i]["pwd"].ToString()));
                    }
                }
            }

            if (PlayerPrefs.HasKey("AccountLoginName"))
            {
                string account = Common.DecryptString(PlayerPrefs.GetString("AccountLoginName"));
                if (!string.IsNullOrEmpty(account))
                {
                    //删除老存储数据
                    PlayerPrefs.DeleteKey("AccountLoginName");

                    // The old entry is deleted before parsing, so it is migrated at most once. Add
                    // puts it at the front and calls Save.
                    JsonData accounts = JsonMapper.ToObject(account);
                    if (accounts.Contains("LoginName") && accounts.Contains("LoginPassword"))
                    {
                        Add(accounts["LoginName"].ToString(), accounts["LoginPassword"].ToString());
                    }
                }
            }

            if (PlayerPrefs.HasKey("AccountPhone"))
            {
                string account = Common.DecryptString(PlayerPrefs.GetString("AccountPhone"));
                if (!string.IsNullOrEmpty(account))
                {
                    phone = account;
                }
            }
        }

        /// <summary>
        /// An existing uname gets the new password and moves to the front. A new uname is inserted
        /// at the front, and entries beyond ten are dropped from the end. Example: with ten cached
        /// accounts, adding an eleventh removes the last one.
        /// </summary>
        public void Add(string uname, string pwd)
        {
            Account a = Get(uname);
            if (a != null)
            {
                a.pwd = pwd;
                if (accounts[0] != a)
                {
                    accounts.Remove(a);
                    accounts.Insert(0, a);
                }
                Save();
                return;
            }

            accounts.Insert(0, new Account(uname, pwd));
            while (accounts.Count > 10)
            {
                accounts.RemoveAt(accounts.Count - 1);
            }
            Save();
        }

        /// <summary>
        /// Removes the entry only when both name and password match it.
        /// </summary>
        public void Remove(string uname, string pwd)
        {
            Account a = Get(uname);
            if (a != null && a.pwd == pwd)
            {
                accounts.Remove(a);
                Save();
            }
        }

        public Account Get(string uname)
        {
            for (int i = 0; i < accounts.Count; ++i)
            {
                if (accounts[i].uname == uname)
                {
                    return accounts[i];
                }
            }

            return null;
        }

        /// <summary>
        /// Does nothing until GameClient has finished initializing, so changes made earlier exist
        /// only in memory. After that it writes the whole list as an encrypted JSON array of
        /// objects with uname and pwd fields.
        /// </summary>
        public void Save()
        {
            if (!GameClient.Instance.InitFinished)
                return;

            JsonData v = JsonMapper.ToObject("[]");
            for (int i = 0; i < accounts.Count; ++i)
            {
                v.Add(new JsonData());
                v[i]["uname"] = accounts[i].uname;
                v[i]["pwd"] = accounts[i].pwd;
            }
            PlayerPrefs.SetString("CachedAccounts", Common.EncryptString(v.ToJson()));

            PlayerPrefs.Save();
        }

        public void SavePhone(string phone)
        {
            PlayerPrefs.SetString("AccountPhone", Common.EncryptString(phone));

            PlayerPrefs.Save();
        }
		
		public void SaveGSID(string gsid)
        {
            PlayerPrefs.SetString("AccountGSID", Common.EncryptString(gsid));

            PlayerPrefs.Save();
        }
		
		/// <summary>
		/// Unlike the save methods, this is static. It returns an empty string when nothing is
		/// stored or the stored value decrypts to empty.
		/// </summary>
		public static string GSID()
        {
			string gsid = "";
			if (PlayerPrefs.HasKey("AccountGSID"))
			{
				string account = Common.DecryptString(PlayerPrefs.GetString("AccountGSID"));
				if (!string.IsNullOrEmpty(account))
				{
					gsid = account;
				}
			}
			return gsid;
        }
    }

    public static CachedAccounts cachedAccounts = new CachedAccounts();

    /// <summary>
    /// 是否确认过协议
    /// </summary>
    public static bool Agreement(string id)
    {
        // Only the presence of the key counts, not its value. SetAgreement writes or deletes it
        // without calling PlayerPrefs.Save.
        bool bo = false;
        if(PlayerPrefs.HasKey("SureAgreemet_"+id))
        {
            bo = true;
        }
        return bo;
    }

    public static void SetAgreement(string id,bool agree)
    {
        if(agree)
        {
            PlayerPrefs.SetString("SureAgreemet_"+id,"1");
        }else
        {
            PlayerPrefs.DeleteKey("SureAgreemet_"+id);
        }
    }
    
}
