using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using LitJson;
using System.Text;
using Spine.Unity;
using DG.Tweening;



public class GameServer : HttpUtility
{
	private static GameServer instance;
	public static GameServer Instance
	{
		get
		{
			if (instance == null)
			{
				instance = new GameObject().AddComponent<GameServer>();
				instance.gameObject.name = "GameServer";
				DontDestroyOnLoad(instance.gameObject);
			}
			return instance;
		}
	}

	public string host { get; set; }

	public void Init()
	{
	}

	public async System.Threading.Tasks.Task<Response> Request(string operation, WWWForm data)
	{
		System.Threading.Tasks.TaskCompletionSource<Response> tc = new System.Threading.Tasks.TaskCompletionSource<Response>();
		Request(operation, data, (res) =>
		{
			tc.SetResult(res);
		});
		return await tc.Task;
	}

	public void RequestRaw(string url, byte[] data, Action<Response> callback)
	{
		request(url, data, callback, false, true);
	}

	public void Request(string operation, WWWForm data, Action<Response> callback)
	{
		byte[] body;
		bool needCheckVersion;

		string url = prepare(operation, data, out body, out needCheckVersion);
		request(url, body, callback, needCheckVersion, true);
	}

	public void RequestNoFilter(string operation, WWWForm data, Action<Response> callback)
	{
		byte[] body;
		bool needCheckVersion;

		string url = prepare(operation, data, out body, out needCheckVersion);
		request(url, body, callback, needCheckVersion,false);
	}

	int m_n32Opid = 0;
	protected string prepare(string operation, WWWForm data, out byte[] body, out bool needCheckVersion)
	{
		if (m_n32Opid == 0)
			m_n32Opid = UnityEngine.Random.Range(1000, 9999);
		++m_n32Opid;

		if (data == null)
			data = new WWWForm();

		if( false == GameClient.Instance.ConsoleMode)
		{
			data.AddField("pvpNewVersion", 1);
			data.AddField("OpenCardChip", 1);//判断是否支持新功能 宠物芯片
		}
		

		var urlAndParam = operation.Split('?');
		var url = urlAndParam[0];

		needCheckVersion = false;

		if (!url.StartsWith("Http://", StringComparison.OrdinalIgnoreCase) &&
			!url.StartsWith("Https://", StringComparison.OrdinalIgnoreCase))
		{
			url = GameClient.Instance.m_strHost + url;
			needCheckVersion = true;
		}

		string op = m_n32Opid.ToString();
		var opparam = urlAndParam[1] + "&v=" + op + "&" + GameClient.Instance.Param;
		var vs = GameClient.Instance.m_strHost.Replace("http://", "");
		vs = vs.Split(new char[] { '/' }, 1)[0];
		vs = vs.Replace("/", "");
		vs = vs.Trim();

		var key = "YOUR_REQUEST_SIGN_KEY";
		var opt = "";

		try
		{
			opt = UserData.Instance.Info.UID;
		}
		catch
		{
			opt = "";
		}

		var vsd = MD5.GetMd5String(vs + opt);
		var vsh = MD5.GetMd5String(key + vsd + op);
		opparam += "&encrypt=";
		opparam += vsh;

        if (!string.IsNullOrEmpty(GameClient.Instance.m_strEncryptedKey) && data!=null && data.data.Length!=0) {

			JsonData jsonAes = new JsonData();
			jsonAes["mzsg"] = opparam;

			opparam = "";

			string[] parts = System.Text.Encoding.UTF8.GetString(data.data, 0, data.data.Length).Split('&');
			foreach (string pair in parts) {
				string[] keyValuePair = pair.Split('=');

				string unEscapeKey = UnityEngine.Networking.UnityWebRequest.UnEscapeURL(keyValuePair[0]);
				string unEscapeValue = UnityEngine.Networking.UnityWebRequest.UnEscapeURL(keyValuePair[1]);

				jsonAes[unEscapeKey] = unEscapeValue;
			}
				
			var testBytes = System.Text.Encoding.UTF8.GetBytes(jsonAes.ToJson());				
			MemoryStream ms = new MemoryStream();
			ComponentAce.Compression.Libs.zlib.ZOutputStream outZStream = new ComponentAce.Compression.Libs.zlib.ZOutputStream (ms, ComponentAce.Compression.Libs.zlib.zlibConst.Z_BEST_COMPRESSION);
			outZStream.Write (testBytes, 0, testBytes.Length);
			outZStream.Close ();
				
			string enc_str = Convert.ToBase64String (ms.ToArray ());			
			ms.Close ();

			string aesKey = Common.RandomString (5);
			string tmpStr = Common.RandomString (UnityEngine.Random.Range (1, 9));
			int pos = tmpStr.Length;			
			string enc_str_new = aesKey + pos.ToString() + tmpStr + enc_str;
			string md5Str = MD5.GetMd5String (enc_str_new + GameClient.Instance.m_strEncryptedKey);
				
			data = new WWWForm();
			data.AddField("z", enc_str_new);
			data.AddField("b", md5Str);	
		}

		if (opparam != "")
			url = url + "?" + opparam;
		body = data.data;

		return url;
	}

	bool existErrorBox = false;
	protected bool request(string url, byte[] body, Action<Response> callback, bool neecCheckVersion, bool bFilter)
	{
		Dictionary<string, string> form = new Dictionary<string, string>();
		form["Content-Type"] = "application/x-www-form-urlencoded";
		HttpUtility.Post(url, form, body, (UnityEngine.Networking.UnityWebRequest req, string txt) =>
		{
			Response r = new Response();
			r.m_strRequestURL = host;

			if (!string.IsNullOrEmpty(req.error))
			{
				DebugLog.Log("Operation \"" + url + "\" failed because " + req.error);
				r.Init(req.error);
				if (bFilter)
					MessageFilter(r);
				if (callback != null) callback(r);
				return;
			}

			JsonData jd = HttpUtility.Process(txt);

			if (jd != null)
			{
				r.Init(jd);
				r.bCheckVersion = neecCheckVersion;
				if (!r.Success)
					DebugLog.Log("Operation \"" + url + "\" failed because " + r.ErrorMessage);
			}
			else
			{
				DebugLog.LogError("Error: HTTP Server return " + req.downloadHandler.text + "\n");
				r.Init(null);
			}
			if (bFilter)
				MessageFilter(r);
			if (callback != null) callback(r);
		});
		return true;
	}

	private void MessageFilter(GameServer.Response ret)
	{
		if (!ret.Success)
		{
			if (ret.NetError)
			{
				if (!existErrorBox)
				{
					existErrorBox = true;
					GeneralMessageBoxController.Pop("http_io", "", (res) =>
					{
						existErrorBox = false;
					});
					UnityEngine.Debug.Log(ret.ErrorMessage);
				}
				return;
			}
			if (ret.Type == 1)
			{
				if (UISystem.Instance.RootWindow is MainInterface)
				{
					GeneralMessageBoxController.Pop("", ret.ErrorMessage, (click) =>
					{
						UISystem.Instance.StartLoading(null);
						GameServer.Instance.Login((ret2) =>
						{
							UISystem.Instance.OnLoadOK(null);
						});
					});
				}
				GeneralMessageBoxController.Pop("", ret.ErrorMessage, null);
			}
			else if (ret.Type == 2)
			{
				GeneralMessageBoxController.Pop("", ret.ErrorMessage, (click) =>
				{
					GameClient.Instance.Logout();
				});
			}
			else if (ret.Type == 3)
			{
				GeneralMessageBoxController.Pop("", ret.ErrorMessage, GeneralMessageBoxController.Style.AgreeCancel, null);
			}
			else if (ret.Type == 4)
			{
				GeneralMessageBoxController.Pop("", ret.ErrorMessage, (click) =>
				{
					popWindow_Buy.PopBuyEnergy(null);
				});
			}
			else
			{
				GeneralMessageBoxController.Pop("", ret.ErrorMessage, null);
			}
		}
		else
		{
			if (ret.verifyTime)
			{
				UserData.Instance.Now = ret.ServerTime;
			}

			if (ret.Achievements != null && ret.Achievements.Count > 0)
			{
				DebugLog.Log(ret.Achievements.ToJson());
				for (int i = 0;i < ret.Achievements.Count;i++)
				{
					NoticeUI.Create("恭喜您，获得成就:$0", new string[] { ret.Achievements[i]["Name"].ToString() }, 0f, null);
				}
			}

			if (ret.Version != null)
			{
				GameClient.Instance.CheckVersion(int.Parse(ret.Version["http"].ToString()));
			}
		}
    }

    public void Login(Action<Response> callback)
	{
		if(GameClient.Instance.m_eAuthPlatforms != 0 || GameClient.Instance.m_strLanguage != "chs")
        {
			LoginForPassport(callback);
			return;
        }
		if (SteamManager.IsSteamPlatform())
		{
			LoginForPassport(callback);
			return;
		}
		
		UserAntindulgence.Instance.checkedBindIDStart (delegate {
			LoginForPassport(callback);
		});
	}

	public void LoginForPassport(Action<Response> callback)
	{
		string udid;
		var org = GameClient.Instance.m_strOrigin;
		string timestamp = "";
		string password_key = "";
		string password_uid = "";
		var goi = "";

#if UNITY_IPHONE && !UNITY_EDITOR
		udid = iOSInterface.getIDFV();
#else
			udid = GameClient.Instance.UDID;
#endif

		var un = UserPassportData.UserName;
		timestamp = UserPassportData.Timestamp;
		password_key = UserPassportData.Key;
		password_uid = UserPassportData.Uid;
		GameClient.Instance.m_strHost = UserPassportData.GameServerIP;

		WWWForm data = new WWWForm();
		data.AddField("Udid", udid);
		data.AddField("time", timestamp);
		data.AddField("UserName", un);
		data.AddField("Origin", org);
		data.AddField("key", password_key);
		data.AddField("Password", password_uid);
		data.AddField("Devicetoken", goi);

		Debug.LogWarning("Udid--" + udid + "time--" + timestamp + "username--" + un + "Origin--" + org);
		Request("login.php?do=PassportLogin", data, (ret) =>
		{
			DebugLog.Log("Login GameServer using Passport: " + (ret.Success ? "Success" : "Failed"));
            if(ret.Success && ret.Data.Contains("aacrole_token") && ret.Data["aacrole_token"]!=null)
            {
				Debug.Log(string.Format("获得全局角色中心Token：{0}", ret.Data["aacrole_token"]));
				UserData.Instance.aacrole_token = ret.Data["aacrole_token"].ToString();
            }
			callback?.Invoke(ret);
		});
		DebugLog.Log("Start login to " + GameClient.Instance.m_strHost);
	}

	public async System.Threading.Tasks.Task<Response> GetIndepServicesURLs()
	{
		System.Threading.Tasks.TaskCompletionSource<Response> tc = new System.Threading.Tasks.TaskCompletionSource<Response>();
		Request("/aacrole.php?do=getUrl" , null , (res)=> {
			if(res.Success)
            {
				AbyssServiceController.Init(res.Data["abyss"].ToString());
				BattlePassController.Init(res.Data["bpass"].ToString());
            }
			tc.SetResult(res);
		});
		return await tc.Task;
	}

	// 以下为内部类

	public class Response
	{
		private string m_strwwwError;
		public string m_strRequestURL;//http请求的URL
		/// <summary>
		/// 初始化为Json的数据
		/// </summary>
		/// <param name="ret"></param>
		public void Init(JsonData ret)
		{
			if (ret == null)
			{
				DebugLog.LogError("HTTP 200 OK but no data");
				m_strwwwError = "HTTP 200 OK but no data";
			}
			Body = ret;
		}

		/// <summary>
		/// 初始化为有错误的HTTP请求
		/// </summary>
		public void Init(string wwwError)
		{
			Body = null;
			m_strwwwError = wwwError;
		}

		public int Status
		{
			get
			{
				if (NetError || !Body.Contains("status"))
					return 0;
				return int.Parse(Body["status"].ToString());
			}
		}

		public int Ret
		{
			get
			{
				if (NetError || !Body.Contains("ret"))
					return -1;
				return int.Parse(Body["ret"].ToString());
			}
		}

		/// <summary>
		/// 获取错误类型
		///  1: 重新登录游戏服务器
		/// </summary>
		public int Type
		{
			get
			{
				if (Body != null && Body.Contains("type"))
					return int.Parse(Body["type"].ToString());
				return 0;
			}
		}

		/// <summary>
		/// 表示网络有错误
		/// </summary>
		public bool NetError
		{
			get { return Body == null; }
		}

		/// <summary>
		/// 是否成功。包括网络错误和游戏服务器错误
		/// </summary>
		public bool Success
		{
			get { return (Status == 1 || Ret == 0); }
		}

		/// <summary>
		/// 获取原始的Json
		/// </summary>
		public JsonData Body { get; private set; }

		/// <summary>
		/// 获取在Success时服务器返回的数据
		/// </summary>
		public JsonData Data
		{
			get
			{
				if (!Success)
					return null;
				return Body["data"];
			}
		}

		/// <summary>
		/// 是否检查版本
		/// </summary>
		public bool bCheckVersion
		{
			get;
			set;
		}

		/// <summary>
		/// 获取在不Success时服务器返回的信息
		/// </summary>
		public string ErrorMessage
		{
			get
			{
				if (Success)
					return "";
				if (NetError)
					return m_strwwwError;
				if (Body.Contains("message"))
					return (Body["message"].ToString());
				if (Body.Contains("msg"))
					return (Body["msg"].ToString());
				return "Unkown error.";
			}
		}

		/// <summary>
		/// 获取服务器报错类型
		/// </summary>
		public string ErrorType
		{
			get
			{
				if (Success || NetError)
					return ("");
				if (!Body.Contains("type"))
					return ("");
				return (Body["type"].ToString());
			}
		}

		/// <summary>
		/// 获取服务器返回的版本信息
		/// </summary>
		public JsonData Version
		{
			get
			{
				if (bCheckVersion == false || !Body.Contains("version"))
					return null;
				return (Body["version"]);
			}
		}

		/// <summary>
		/// 获取获得的成就
		/// </summary>
		public JsonData Achievements
		{
			get
			{
				if (!Body.Contains("AchievementInfos"))
					return null;
				return (Body["AchievementInfos"]);
			}
		}

		/// <summary>
		/// 是否更新服务器时间
		/// </summary>
		public bool verifyTime
		{
			get
			{
				return Body.Contains("servertime");
			}
		}
		/// <summary>
		/// 获取服务器时间
		/// </summary>
		public DateTime ServerTime
		{
			get
			{
				if (Body.Contains("servertime"))
				{
					string[] str = Body["servertime"].ToString().Split('-');
					return new DateTime(int.Parse(str[0]), int.Parse(str[1]), int.Parse(str[2]), int.Parse(str[3]), int.Parse(str[4]), int.Parse(str[5]));
				}
				return DateTime.Now;
			}
		}

		public string ToJson()
		{
			return Body.ToJson();
		}
	}
}

public static class WebRequest
{
    public static bool GetUrl(string url, Action<UnityEngine.Networking.UnityWebRequest> callback)
    {
        if (!url.StartsWith("Http://", StringComparison.OrdinalIgnoreCase) &&
            !url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) &&
            !url.StartsWith("https://", StringComparison.OrdinalIgnoreCase) &&
            !url.StartsWith("Https://", StringComparison.OrdinalIgnoreCase))
            url = GameClient.Instance.m_strHost + url;

        GameClient.Instance.StartCoroutine(Get(url, callback));

        return true;
    }

    public static bool GetUrlDirect(string url, Action<UnityEngine.Networking.UnityWebRequest> callback)
    {
        GameClient.Instance.StartCoroutine(Get(url, callback));

        return true;
    }

    public static bool PostUrl(string url, byte[] postData, string contentType, Action<UnityEngine.WWW> callback)
    {
        GameClient.Instance.StartCoroutine(Post(url, postData, contentType, callback));

        return true;
    }



    private static System.Collections.IEnumerator Get(string url, Action<UnityEngine.Networking.UnityWebRequest> callback)
    {
		UnityEngine.Networking.UnityWebRequest www = new UnityEngine.Networking.UnityWebRequest(url) ;
		www.downloadHandler = new UnityEngine.Networking.DownloadHandlerTexture (true);
		
        yield return www.SendWebRequest();

        callback(www);
    }

    private static System.Collections.IEnumerator GetByWebRequest(string url, Action<UnityEngine.Networking.UnityWebRequest> callback)
    {
        UnityEngine.Networking.UnityWebRequest request = new UnityEngine.Networking.UnityWebRequest(url);
        request.downloadHandler = new UnityEngine.Networking.DownloadHandlerTexture(true);
        yield return request.SendWebRequest();
        callback(request);
    }

    private static System.Collections.IEnumerator Post(string url, byte[] postData, string contentType, Action<UnityEngine.WWW> callback)
    {
        var headers = new Dictionary<string, string>();
        if (!string.IsNullOrEmpty(contentType))
            headers.Add("content-type", contentType);

        UnityEngine.WWW www = new UnityEngine.WWW(url, postData, headers);
        yield return www;
        callback(www);
    }


}
