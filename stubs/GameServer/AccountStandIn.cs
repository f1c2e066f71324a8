// Part of the game-server stand-in: the passport's account services (phone code login and binding, password change, account deletion).
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace GameServerStandIns
{
    public partial class GameServerStandIn
    {
        /// <summary>Wrong or missing phone code: the passport's invalid-captcha code.</summary>
        static readonly string WrongCodeAnswer = PassportAnswer("90231", "wrong telephone code");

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
            return PassportAnswer("0", "code sent");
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
                return PassportAnswer("90401", "user not find");
            if (!TakePhoneCode(para, out string phone))
                return WrongCodeAnswer;
            m_dictBoundPhones[name] = phone;
            return PassportAnswer("0", "bound");
        }

        static string PassportAnswer(string code, string message)
        {
            return new JsonObject { ["returnCode"] = code, ["returnMsg"] = message }.ToJsonString();
        }

        /// <summary>forgetPwd: a known account gets its password mail (none is sent).</summary>
        string ForgetPassword(Dictionary<string, string> para)
        {
            para.TryGetValue("userName", out string name);
            return name != null && m_dictAccounts.ContainsKey(name) ? PassportAnswer("0", "mail sent") : PassportAnswer("90401", "user not find");
        }

        /// <summary>changePwd: the old password must match.</summary>
        string ChangePassword(Dictionary<string, string> para)
        {
            para.TryGetValue("userName", out string name);
            para.TryGetValue("userPassword", out string old);
            para.TryGetValue("newPassword", out string pwd);
            if (name == null || !m_dictAccounts.TryGetValue(name, out Account account))
                return PassportAnswer("90401", "user not find");
            if (account.Password != old)
                return PassportAnswer("60133", "wrong password");
            account.Password = pwd;
            return PassportAnswer("0", "password changed");
        }

        /// <summary>deleteUser: the account goes when its password is given as the verify code.</summary>
        string DeleteUser(Dictionary<string, string> para)
        {
            para.TryGetValue("userName", out string name);
            para.TryGetValue("verifyCode", out string code);
            if (name == null || !m_dictAccounts.TryGetValue(name, out Account account))
                return PassportAnswer("90401", "user not find");
            if (account.Password != code)
                return PassportAnswer("60133", "wrong password");
            m_dictAccounts.Remove(name);
            m_dictBoundPhones.Remove(name);
            return PassportAnswer("0", "user deleted");
        }
    }
}
