// Stand-in for Unity's Sign in with Apple package (Apple's sign-in is a host that isn't here): every login answers cancelled.
namespace UnityEngine.SignInWithApple
{
    public class SignInWithApple : MonoBehaviour
    {
        public struct UserInfo
        {
            public string userId;
        }

        public struct CallbackArgs
        {
            public UserInfo userInfo;
            public string error;
        }

        public delegate void Callback(CallbackArgs args);

        private Callback m_LoginCallback;

        /// <summary>
        /// A given callback replaces the stored one; the answer goes to the stored callback.
        /// </summary>
        public void Login(Callback callback = null)
        {
            if (callback != null)
            {
                m_LoginCallback = callback;
            }
            CallbackArgs args = new CallbackArgs();
            args.error = "cancelled";
            if (m_LoginCallback != null)
            {
                m_LoginCallback(args);
            }
        }
    }
}
