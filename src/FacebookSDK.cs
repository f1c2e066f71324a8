/*
 * Gives a Facebook entry point whose base methods do nothing. Instance looks up a type named
 * FacebookSDKImpl by reflection and uses it when it exists, otherwise the empty base class.
 */
using System;


public class FacebookSDK {
    private static FacebookSDK _instance;

    public static FacebookSDK Instance {
        get {
            if (_instance == null) {
                Type type = Type.GetType ("FacebookSDKImpl");
                if (type != null) {
                    // A type that does not derive from FacebookSDK makes the as cast yield null,
                    // so _instance stays null and the lookup repeats on the next read.
                    _instance = Activator.CreateInstance (type) as FacebookSDK;
                } else {
                    _instance = new FacebookSDK ();
                }
            }
            return _instance;
        }
    }

    /// <summary>
    /// The protected setter lets a subclass record the token; from outside it is read-only.
    /// </summary>
    public string facebookLoginToken { get; protected set; }
    public FacebookSDK () {}

    //初始化
    public virtual void Init() {

    }

    //登陆Facebook
    public virtual void loginFacebook(Action<string> suc = null) {

    }

    public virtual void shareFacebook(string contentTitle, string contentDescription, Uri photoURL) {
        
    }

    public virtual void LogOut() {

    }
}
