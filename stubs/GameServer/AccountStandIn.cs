// Part of the game-server stand-in: the passport's account services (phone code login and binding).
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace GameServerStandIns
{
    public partial class GameServerStandIn
    {
        /// <summary>Wrong or missing phone code: the passport's invalid-captcha code.</summary>
        const string WrongCodeAnswer = "{\"returnCode\": \"90231\", \"returnMsg\": \"wrong telephone code\"}";

        readonly Dictionary<string, string> m_dictPhoneCodes = new Dictionary<string, string>();
        readonly Dictionary<string, string> m_dictBoundPhones = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        readonly Random m_objCodeRandom = new Random();

        /// <summary>The code the passport would have sent by SMS to this phone (no SMS is sent); null when none was asked.</summary>
        public string PhoneCode(string phone)
        {
            lock (m_objLock)
            {
                return m_dictPhoneCodes.TryGetValue(phone, out string code) ? code : null;
            }
        }

        /// <summary>The phone bound to this account name, or null.</summary>
        public string BoundPhone(string userName)
        {
            lock (m_objLock)
            {
                return m_dictBoundPhones.TryGetValue(userName, out string phone) ? phone : null;
            }
        }

        /// <summary>getTelephoneLoginCode and bindTelephone: makes the code for the phone and keeps it.</summary>
        string SendPhoneCode(Dictionary<string, string> para)
        {
            para.TryGetValue("telephone", out string phone);
            m_dictPhoneCodes[phone ?? ""] = m_objCodeRandom.Next(100000, 1000000).ToString();
            return new JsonObject { ["returnCode"] = "0", ["returnMsg"] = "code sent" }.ToJsonString();
        }

        bool TakePhoneCode(Dictionary<string, string> para, out string phone)
        {
            para.TryGetValue("telephone", out phone);
            para.TryGetValue("telephoneCode", out string code);
            if (phone == null || !m_dictPhoneCodes.TryGetValue(phone, out string sent) || sent != code)
                return false;
            m_dictPhoneCodes.Remove(phone);
            return true;
        }

        /// <summary>telephoneLogin: the right code logs in the account bound to the phone, made on first login.</summary>
        string TelephoneLogin(Dictionary<string, string> para)
        {
            if (!TakePhoneCode(para, out string phone))
                return WrongCodeAnswer;
            string name = phone;
            foreach (var kv in m_dictBoundPhones)
                if (kv.Value == phone)
                    name = kv.Key;
            if (!m_dictAccounts.TryGetValue(name, out Account account))
            {
                account = new Account { UserName = name, Password = null, Uid = (++m_n32NextId).ToString() };
                m_dictAccounts[name] = account;
                m_dictBoundPhones[name] = phone;
            }
            return LoginAnswer("passport/telephoneLogin", account);
        }

        /// <summary>checkTelephoneCode: the right code binds the phone to the named account.</summary>
        string BindTelephone(Dictionary<string, string> para)
        {
            para.TryGetValue("userName", out string name);
            if (name == null || !m_dictAccounts.ContainsKey(name))
                return new JsonObject { ["returnCode"] = "90401", ["returnMsg"] = "no such user" }.ToJsonString();
            if (!TakePhoneCode(para, out string phone))
                return WrongCodeAnswer;
            m_dictBoundPhones[name] = phone;
            return new JsonObject { ["returnCode"] = "0", ["returnMsg"] = "bound" }.ToJsonString();
        }
    }
}
