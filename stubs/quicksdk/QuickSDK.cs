// Stand-in for QuickSDK (the channel SDK is a host that isn't here): init succeeds, login fails, a payment answers cancelled.
using System;
using System.Threading;
using UnityEngine;

namespace quicksdk
{
    public enum FuncType
    {
        QUICK_SDK_FUNC_TYPE_REAL_NAME_REGISTER,
        QUICK_SDK_FUNC_TYPE_ANTI_ADDICTION_QUERY,
    }

    public class ErrorMsg
    {
        public string errMsg;
    }

    public class UserInfo
    {
        public string uid;
        public string userName;
        public string token;
        public string errMsg;
    }

    public class PayResult
    {
    }

    public class GameRoleInfo
    {
        public string serverID;
        public string serverName;
        public string gameRoleName;
        public string gameRoleID;
        public string gameRoleBalance;
        public string vipLevel;
        public string gameRoleLevel;
        public string partyName;
        public string roleCreateTime;
        public string gameRoleGender;
        public string gameRolePower;
        public string partyId;
        public string professionId;
        public string profession;
        public string partyRoleId;
        public string partyRoleName;
        public string friendlist;
    }

    public class OrderInfo
    {
        public string goodsID;
        public string goodsName;
        public string goodsDesc;
        public string quantifier;
        public string cpOrderID;
        public string extrasParams;
        public int count;
        public double amount;
        public float price;
    }

    /// <summary>
    /// Receives the SDK's answers, which come in a later frame as they do from the device.
    /// </summary>
    public abstract class QuickSDKListener : MonoBehaviour
    {
        public abstract void onInitSuccess();
        public abstract void onInitFailed(ErrorMsg errMsg);
        public abstract void onLoginSuccess(UserInfo userInfo);
        public abstract void onSwitchAccountSuccess(UserInfo userInfo);
        public abstract void onLoginFailed(ErrorMsg errMsg);
        public abstract void onLogoutSuccess();
        public abstract void onPaySuccess(PayResult payResult);
        public abstract void onPayCancel(PayResult payResult);
        public abstract void onPayFailed(PayResult payResult);
        public abstract void onExitSuccess();
        public abstract void onSucceed(string infos);
        public abstract void onFailed(string message);
    }

    public class QuickSDKImp
    {
        private static QuickSDKImp m_Instance;

        private QuickSDKListener m_Listener;

        public static QuickSDKImp getInstance()
        {
            if (m_Instance == null)
            {
                m_Instance = new QuickSDKImp();
            }
            return m_Instance;
        }

        public void setListener(QuickSDKListener listener)
        {
            m_Listener = listener;
        }

        public void init()
        {
            Answer(listener => listener.onInitSuccess());
        }

        /// <summary>
        /// No channel account can sign in here.
        /// </summary>
        public void login()
        {
            ErrorMsg errMsg = new ErrorMsg();
            errMsg.errMsg = "cancelled";
            Answer(listener => listener.onLoginFailed(errMsg));
        }

        public void logout()
        {
            Answer(listener => listener.onLogoutSuccess());
        }

        /// <summary>
        /// Nothing is paid: the payment answers cancelled.
        /// </summary>
        public void pay(OrderInfo orderInfo, GameRoleInfo roleInfo)
        {
            Answer(listener => listener.onPayCancel(new PayResult()));
        }

        /// <summary>
        /// The SDK has no exit dialog here, so leaving is confirmed at once.
        /// </summary>
        public void exit()
        {
            Answer(listener => listener.onExitSuccess());
        }

        public void exitGame()
        {
            Application.Quit();
        }

        public void createRole(GameRoleInfo roleInfo)
        {
        }

        public void enterGame(GameRoleInfo roleInfo)
        {
        }

        public void updateRole(GameRoleInfo roleInfo)
        {
        }

        public void callFunction(FuncType funcType)
        {
        }

        public int channelType()
        {
            return 0;
        }

        /// <summary>
        /// Delivers an answer to the listener on the frame loop after the call returns (at once when
        /// no frame loop runs).
        /// </summary>
        private void Answer(Action<QuickSDKListener> answer)
        {
            SendOrPostCallback deliver = state =>
            {
                if (m_Listener != null)
                {
                    answer(m_Listener);
                }
            };
            SynchronizationContext context = SynchronizationContext.Current;
            if (context == null)
            {
                deliver(null);
                return;
            }
            context.Post(deliver, null);
        }
    }
}
