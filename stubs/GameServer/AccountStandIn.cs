// Part of the game-server stand-in: the passport's account services (phone code login and binding, password change, account deletion, ID card, e-mail and play time).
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
        /// <summary>Accounts made by phone login, which have no ID card until one is bound.</summary>
        readonly HashSet<string> m_setNoIdCard = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        readonly Dictionary<string, string> m_dictIdCards = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        readonly Dictionary<string, string> m_dictAskedEmails = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        readonly Dictionary<string, string> m_dictAskedPasswords = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        /// <summary>Accounts whose ID card the passport finds abnormal until a card is bound again.</summary>
        readonly HashSet<string> m_setAbnormalIdCard = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        /// <summary>Play time left today, in seconds, of accounts under the anti-addiction rules.</summary>
        readonly Dictionary<string, int> m_dictPlayTime = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);

        /// <summary>Set by GuestsMustBindPhones: a guest without a bound phone is asked to bind one (60020) before its device login.</summary>
        bool m_bGuestsMustBindPhones;

        /// <summary>Has the passport ask each guest without a bound phone to bind one before its device login goes through.</summary>
        public void GuestsMustBindPhones()
        {
            lock (m_objLock)
            {
                m_bGuestsMustBindPhones = true;
            }
        }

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

        /// <summary>Sets the play time left today of an account under the anti-addiction rules (an account without ID card or a minor's).</summary>
        public void SetPlayTime(string userName, int seconds)
        {
            lock (m_objLock)
            {
                m_dictPlayTime[userName] = seconds;
            }
        }

        /// <summary>Marks the account's ID card abnormal: its logins ask for the ID card again until one is bound.</summary>
        public void SetIdCardAbnormal(string userName)
        {
            lock (m_objLock)
            {
                m_setAbnormalIdCard.Add(userName);
            }
        }

        /// <summary>The ID card number bound to this account name, or null.</summary>
        public string IdCard(string userName)
        {
            lock (m_objLock)
            {
                return m_dictIdCards.TryGetValue(userName, out string id) ? id : null;
            }
        }

        /// <summary>getTelephoneLoginCode and bindTelephone: makes the code for the phone and keeps it.</summary>
        string SendPhoneCode(Dictionary<string, string> para)
        {
            para.TryGetValue("telephone", out string phone);
            NewPhoneCode(phone ?? "");
            return PassportAnswer("0", "code sent");
        }

        /// <summary>Makes and keeps a code for the phone; no SMS is sent, so it is written to the output for the player to read.</summary>
        void NewPhoneCode(string phone)
        {
            m_dictPhoneCodes[phone] = m_objCodeRandom.Next(100000, 1000000).ToString();
            Console.WriteLine("code for " + phone + ": " + m_dictPhoneCodes[phone]);
        }

        /// <summary>guestCheckTelephoneCode: the right code binds the phone to the guest's account (named, or the one its udid made).</summary>
        string GuestBindTelephone(Dictionary<string, string> para)
        {
            para.TryGetValue("udid", out string udid);
            if (!para.TryGetValue("userName", out string name) || !m_dictAccounts.ContainsKey(name ?? ""))
                para["userName"] = "guest_" + (udid ?? "").Replace(":", "");
            return BindTelephone(para);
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
                m_setNoIdCard.Add(name);
            }
            string answer = LoginAnswer("passport/telephoneLogin", account);
            if (!m_setAbnormalIdCard.Contains(name))
                return answer;
            // An abnormal ID card: the login answers 90234 and names the account to bind a card to.
            var abnormal = (JsonObject)JsonNode.Parse(answer);
            abnormal["returnCode"] = "90234";
            abnormal["returnObjs"]["source"] = name;
            return abnormal.ToJsonString();
        }

        /// <summary>checkUserActivedJson of an account with an abnormal ID card: the login answer carries querytime 9999.</summary>
        string MarkAbnormal(string answer)
        {
            var login = (JsonObject)JsonNode.Parse(answer);
            if (login["returnCode"]?.ToString() != "0" || m_objLastAccount == null || !m_setAbnormalIdCard.Contains(m_objLastAccount.UserName))
                return answer;
            login["returnObjs"]["querytime"] = "9999";
            return login.ToJsonString();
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

        /// <summary>isBindPhone: returnMsg is the account's bound phone, "" without one.</summary>
        string BoundPhoneAnswer(Dictionary<string, string> para)
        {
            para.TryGetValue("userName", out string name);
            if (name == null || !m_dictAccounts.ContainsKey(name))
                return PassportAnswer("0", "user not find");
            return PassportAnswer("0", m_dictBoundPhones.TryGetValue(name, out string phone) ? phone : "");
        }

        /// <summary>changePwdByPhone: the code for the new password goes to the account's bound phone.</summary>
        string SendPasswordCode(Dictionary<string, string> para)
        {
            para.TryGetValue("userName", out string name);
            para.TryGetValue("newPassword", out string pwd);
            if (name == null || !m_dictBoundPhones.TryGetValue(name, out string phone))
                return PassportAnswer("90401", "no phone bound");
            NewPhoneCode(phone);
            m_dictAskedPasswords[name] = pwd;
            return PassportAnswer("0", "code sent");
        }

        /// <summary>checkChangePwdByPhoneCode: the right code sets the new password asked for.</summary>
        string ChangePasswordByPhone(Dictionary<string, string> para)
        {
            para.TryGetValue("userName", out string name);
            if (name == null || !m_dictAccounts.TryGetValue(name, out Account account) || !m_dictBoundPhones.TryGetValue(name, out string phone) || !m_dictAskedPasswords.TryGetValue(name, out string pwd))
                return PassportAnswer("90401", "no phone bound");
            para["telephone"] = phone;
            if (!TakePhoneCode(para, out phone))
                return WrongCodeAnswer;
            account.Password = pwd;
            return PassportAnswer("0", "password changed");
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
            m_dictIdCards.Remove(name);
            return PassportAnswer("0", "user deleted");
        }

        /// <summary>The account named by callPara.userName, else the one that logged in last (guests send no name).</summary>
        Account NamedAccount(Dictionary<string, string> para)
        {
            if (para.TryGetValue("userName", out string name) && name != null && m_dictAccounts.TryGetValue(name, out Account account))
                return account;
            return m_objLastAccount;
        }

        /// <summary>"18+", "18-16", "16-8" or "8-" from the birth date in an ID card number, "" without a card.</summary>
        static string AgeOf(string idCard)
        {
            if (idCard == null || !DateTime.TryParseExact(idCard.Substring(6, 8), "yyyyMMdd", null, System.Globalization.DateTimeStyles.None, out DateTime birth))
                return "";
            int years = DateTime.UtcNow.Year - birth.Year - (DateTime.UtcNow.DayOfYear < birth.DayOfYear ? 1 : 0);
            return years >= 18 ? "18+" : years >= 16 ? "18-16" : years >= 8 ? "16-8" : "8-";
        }

        /// <summary>
        /// isBindIDCard and gameTime (and their guest forms): an account without ID card answers
        /// "0" (not bound) and a minor's or unbound account its play time left, less the reported
        /// gameTime; other accounts answer the data file (bound, adult).
        /// </summary>
        string PlayTime(string service, Dictionary<string, string> para)
        {
            Account account = NamedAccount(para);
            string name = account?.UserName ?? "";
            m_dictIdCards.TryGetValue(name, out string idCard);
            bool bound = idCard != null || !m_setNoIdCard.Contains(name);
            string age = idCard != null ? AgeOf(idCard) : bound ? "18+" : "";
            bool checking = service.EndsWith("IDCard", StringComparison.Ordinal);
            JsonObject answer = Load(checking ? (bound ? "passport/" + service : "passport/isBindIDCard_unbound") : "passport/" + service);
            if (age == "18+")
                return answer.ToJsonString();
            if (!m_dictPlayTime.TryGetValue(name, out int left))
                left = int.Parse(Load("passport/isBindIDCard_unbound")["returnObjs"]["gametime"].ToString());
            if (!checking && para.TryGetValue("gameTime", out string spent) && int.TryParse(spent, out int seconds))
                left = Math.Max(0, left - seconds);
            m_dictPlayTime[name] = left;
            answer["returnObjs"]["age"] = age;
            answer["returnObjs"]["gametime"] = left.ToString();
            return answer.ToJsonString();
        }

        /// <summary>bindIDCard: a name and an 18-character ID card number with a birth date bind; anything else is refused with 90424.</summary>
        string BindIdCard(Dictionary<string, string> para)
        {
            Account account = NamedAccount(para);
            para.TryGetValue("idCard", out string id);
            para.TryGetValue("idCardName", out string idName);
            if (account == null || string.IsNullOrWhiteSpace(idName) || id == null || id.Length != 18 || AgeOf(id) == "")
                return PassportAnswer("90424", "invalid id card");
            m_dictIdCards[account.UserName] = id;
            m_setAbnormalIdCard.Remove(account.UserName);
            var answer = new JsonObject { ["returnCode"] = "0", ["returnMsg"] = "bound" };
            answer["returnObjs"] = new JsonObject { ["isTeen"] = AgeOf(id) == "18+" ? "false" : "true" };
            return answer.ToJsonString();
        }

        /// <summary>bindEmailByPhone: the code goes to the account's bound phone.</summary>
        string SendEmailCode(Dictionary<string, string> para)
        {
            Account account = NamedAccount(para);
            if (account == null || !m_dictBoundPhones.TryGetValue(account.UserName, out string phone))
                return PassportAnswer("90401", "no phone bound");
            NewPhoneCode(phone);
            para.TryGetValue("newEmail", out string email);
            m_dictAskedEmails[account.UserName] = email ?? "";
            return PassportAnswer("0", "code sent");
        }

        /// <summary>checkBindEmailByPhoneCode: the right code sent for an e-mail binds it.</summary>
        string BindEmail(Dictionary<string, string> para)
        {
            Account account = NamedAccount(para);
            if (account == null || !m_dictBoundPhones.TryGetValue(account.UserName, out string phone) || !m_dictAskedEmails.ContainsKey(account.UserName))
                return PassportAnswer("90401", "no phone bound");
            para["telephone"] = phone;
            return TakePhoneCode(para, out phone) ? PassportAnswer("0", "bound") : WrongCodeAnswer;
        }
    }
}
