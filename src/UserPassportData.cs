/*
 * Keeps the logged-in account's passport and master-server data in static fields and in
 * PlayerPrefs, and answers account and server questions from them. Init loads the stored passport,
 * and the write methods parse, check and persist new data. The property getters read the passport
 * first, then the master info, then a default that often depends on GameClient's platform and
 * language. Each accepted passport write also pushes the entry into a capped list of saved
 * accounts, saves the server id through UserSettings and raises m_EvSavePassPort. Setters and
 * login-type edits that change the passport rewrite it through writePassPort.
 */
using System;
using System.Text;
using UnityEngine;
using LitJson;
using System.Collections.Generic;

using PP;

//本地存储passport
public static class UserPassportData
{
	/// <summary>
	/// Master data built by writeMaster. It is null until then, and writeMaster resets it to null
	/// before its checks.
	/// </summary>
	private static MasterInfo	m_info = null;
	/// <summary>
	/// Parsed passport JSON, mirrored under the PlayerPrefs key m_strPassPort. It is null when
	/// there is none or when the last write was rejected. Most getters check it first.
	/// </summary>
	private static JsonData		m_Passprot = null;

	//---------------------------------------
	//---------------  Tags  ----------------
	//---------------------------------------
	public static string PP_Login_Type
	{
		// Returns the stored pp_login_type when present. Otherwise a non-APB_ZALLELIA "chs" build
		// defaults to "device". For "en" the default is "username" only when local type 0 was
		// written, and "device" for any other value, including -1 when none is stored. Every other
		// build gets an empty string.
		get
		{
			if ( m_Passprot != null && m_Passprot.Contains("pp_login_type"))
			{
				return (string)m_Passprot["pp_login_type"];
			}
			else
			{
				if ( GameClient.Instance.m_eAuthPlatforms != AUTH_PLATFORMS_BITMARK.APB_ZALLELIA  && GameClient.Instance.m_strLanguage == "chs" )
				{	// 腾讯版本、简体
					return m_touristLogin;
				}
				else if ( GameClient.Instance.m_strLanguage == "en" )
				{
					if (getLocalType == 0)
					{
						return m_pWdLogin;
					}
					else
					{
						return m_touristLogin;
					}
				}
				else
				{
					return "";
				}
			}
		}
	}

	public static string Bindemailphone
	{
		get
		{
			// A telephone value counts only when it is neither empty nor the literal text "null".
			// Otherwise the bindphone entry is used, and an empty string when neither applies.
			if ( m_Passprot != null && m_Passprot.Contains("telephone") && m_Passprot["telephone"].ToString() != ""  && m_Passprot["telephone"].ToString() != "null") 
			{
				// 由于passport中多次出现telephone这个属性，根据效率改此为优先
				return (string)m_Passprot["telephone"];
			}
			else if ( m_Passprot != null && m_Passprot.Contains("bindphone") )
			{

				return (string)m_Passprot["bindphone"];
			}
			else
			{
				return "";
			}
		}
		set
		{
			// Always writes to telephone, even when bindphone supplied the value that was read.
			// writePassPort then re-parses the text, so m_Passprot becomes a new object, or null
			// if the passport has no key.
			m_Passprot["telephone"] = value;
			writePassPort(m_Passprot.ToJson());
		}
	}

	static bool _isIDCardBound = false;

	public static string Telephone
	{
		get
		{
			// Unlike Bindemailphone, an empty telephone value is returned as is. The fallback key
			// is the "phone" login-type constant.
			if (		m_Passprot != null	&& m_Passprot.Contains("telephone"))
			{
				return (string)m_Passprot["telephone"];
			}
			else if (	m_Passprot != null	&& m_Passprot.Contains(m_phoneLogin))
			{
				return (string)m_Passprot[m_phoneLogin];
			}
			else
			{
				return "";
			}
		}
		set
		{
			m_Passprot["telephone"] = value;
			writePassPort(m_Passprot.ToJson());
		}
	}

	public static bool isPhoneBound
	{
		get
		{
			// Phone binding is reported as done in every case.
			return true;
		}
	}

	public static bool isIDCardBound
	{
		get
		{
			// Outside the non-APB_ZALLELIA "chs" combination, identity verification counts as done;
			// the getter and setter both force true.
			if ( GameClient.Instance.m_eAuthPlatforms != AUTH_PLATFORMS_BITMARK.APB_ZALLELIA || GameClient.Instance.m_strLanguage != "chs" )
			{
				return true;
			}
			else
			{
				return _isIDCardBound;
			}
		}
		set
		{
			if ( GameClient.Instance.m_eAuthPlatforms != AUTH_PLATFORMS_BITMARK.APB_ZALLELIA || GameClient.Instance.m_strLanguage != "chs" )
			{
				_isIDCardBound = true;
			}
			else
			{
				_isIDCardBound = value;
			}
		}
	}

	static bool _isAbnormalIDCard = false;
	public static bool isAbnormalIDCard
	{
		// The stored flag is read and written only on APB_ZALLELIA with language "chs". On any
		// other build the getter returns true and the setter stores true whatever value it gets.
		get
		{
			if ( GameClient.Instance.m_eAuthPlatforms != AUTH_PLATFORMS_BITMARK.APB_ZALLELIA || GameClient.Instance.m_strLanguage != "chs" )
			{
				return true;
			}
			else
			{
				return _isAbnormalIDCard;
			}
		}
		set
		{
			if ( GameClient.Instance.m_eAuthPlatforms != AUTH_PLATFORMS_BITMARK.APB_ZALLELIA || GameClient.Instance.m_strLanguage != "chs" )
			{
				_isAbnormalIDCard = true;
			}
			else
			{
				_isAbnormalIDCard = value;
			}
		}
	}

	public static string UserDisplayName
	{
		get
		{
			// Phone logins display the telephone number. Every other login type, including an
			// empty one, shows UserName.
			if (PP_Login_Type == m_phoneLogin)
			{
				return Telephone;
			}
			else
			{
				return UserName;
			}
		}
	}

	public static string User_Identifier
	{
		get
		{
			// For device login the identifier depends on build: the PP UDID for the "chs"
			// non-APB_ZALLELIA build, the user name for "en", otherwise the plain UDID.
			if (PP_Login_Type == m_touristLogin)
			{
				if ( GameClient.Instance.m_eAuthPlatforms != AUTH_PLATFORMS_BITMARK.APB_ZALLELIA && GameClient.Instance.m_strLanguage == "chs" )
				{	// 腾讯版本、简体
					return PassportServer.UDID_FOR_PP;
				}
				else if ( GameClient.Instance.m_strLanguage == "en" )
				{
					return UserName;
				}
				else
				{
					return PassportServer.UDID;
				}
			}
			else if (PP_Login_Type == m_phoneLogin)
			{
				return Telephone;
			}
			else if (PP_Login_Type == m_pWdLogin)
			{
				return UserName;
			}
			else
			{	// 繁体
				// Reached for an empty or unrecognised login type, which PP_Login_Type yields for
				// builds other than "en" and non-APB_ZALLELIA "chs" when no pp_login_type is
				// stored.
				if ( GameClient.Instance.m_eAuthPlatforms != AUTH_PLATFORMS_BITMARK.APB_ZALLELIA && GameClient.Instance.m_strLanguage == "chs" )
				{	// 腾讯版本、简体
					return PassportServer.UDID_FOR_PP;
				}
				else
				{
					return "";
				}
			}
		}
	}

	public const string m_strPassPort = "PassPort";
	public const string m_strMaster_User = "Master_User";
	public const string m_strMaster_Server = "Master_Server";

	/// <summary>
	/// Values stored in pp_login_type. m_phoneLogin also serves as a passport key in Telephone.
	/// </summary>
	public const string m_touristLogin = "device";		// 游客登录
	public const string m_phoneLogin = "phone";			// 手机号，邮箱登录
	public const string m_pWdLogin = "username";		// 用户名登录
	/// <summary>
	/// PlayerPrefs key for the integer local type read by getLocalType and written by
	/// writeLocalType.
	/// </summary>
	public const string m_localType = "localType";
	/// <summary>
	/// PlayerPrefs key for the JSON array of saved account passports, newest first, which
	/// addToPassportArray caps at 10 entries.
	/// </summary>
	public const string m_strPassPortArr = "PassPortArray";// 用来存储多个账号

	public static string BindCardUserName;			//实名验证是填写的名，这个变量用于存储实名场景下玩家填写的名

	//---------------------------------------
	//-----------  处理口令  ------------------
	//---------------------------------------
	public static event System.Action m_EvSavePassPort;

	/// <summary>
	/// Loads the stored passport only when GameClient.isPassport is set; until then, or until a
	/// write, the getters see no passport. A stored passport without "key" is deleted from
	/// PlayerPrefs and dropped.
	/// </summary>
	public static void Init()
	{
		if (GameClient.Instance.isPassport)
		{
			if (PlayerPrefs.HasKey(m_strPassPort))
			{
				m_Passprot = JsonMapper.ToObject(PlayerPrefs.GetString(m_strPassPort));
			}

			if (m_Passprot != null && !m_Passprot.Contains("key")) {
				deletePassPort();
				m_Passprot = null;
			}
		}
	}

	/// <summary>
	/// True when either a passport or master info is held in memory. PlayerPrefs is not consulted.
	/// </summary>
	public static bool haveLoginCache()
	{
		if (m_Passprot != null)
		{
			return true;
		}
		else
		{
			if ( m_info != null )
			{
				return true;
			}
		}
		return false;
	}


	//---------------------------------------
	//--------------  Master  ---------------
	//---------------------------------------
	public static string GameServerID
	{
		// Uses ToString rather than a string cast, so a non-string GS_ID is still returned. This
		// is also the id that writePassPort saves into UserSettings.
		get
		{
			if ( m_Passprot	!= null	&& m_Passprot.Contains("GS_ID")		)	{ return m_Passprot["GS_ID"].ToString();	}
			if ( m_info		!= null										)	{ return m_info.GS_ID;						}
			else																{ return "";								}
		}
	}

	public static string ChatIP
	{
		get
		{
			// On non-APB_ZALLELIA platforms a selected server's chat address takes priority over
			// both passport and master data.
			if ( GameClient.Instance.m_eAuthPlatforms != AUTH_PLATFORMS_BITMARK.APB_ZALLELIA
				&& PluginConnect.Instance._m_currentServer != null)
			{
				return PluginConnect.Instance._m_currentServer.gsChatIp;
			}
			else if (m_Passprot != null && m_Passprot.Contains("GS_CHAT_IP"))
			{
				return (string)m_Passprot["GS_CHAT_IP"];
			}
			else if (m_info != null)														
			{
				return m_info.GS_CHAT_IP;
			}
			else															
			{
				// 这里现在都为客户端相同IP
				return GameClient.Instance.m_strHost.Replace("http://", "").Replace("/", "");
			}
		}
	}

	/// <summary>
	/// Uses the same precedence as ChatIP. The last fallback is a fixed port string.
	/// </summary>
	public static string ChatPort
	{
		get
		{
			if ( GameClient.Instance.m_eAuthPlatforms != AUTH_PLATFORMS_BITMARK.APB_ZALLELIA
				&& PluginConnect.Instance._m_currentServer != null)
			{
				return PluginConnect.Instance._m_currentServer.gsChatPort;
			}
			else if (m_Passprot != null && m_Passprot.Contains("GS_CHAT_PORT"))
			{
				return (string)m_Passprot["GS_CHAT_PORT"];
			}
			else if (m_info != null)
			{
				return m_info.GS_CHAT_PORT;
			}
			else
			{
				return "8000";
			}
		}
	}

	public static string ServerName
	{
		get
		{
			if ( m_Passprot	!= null	&& m_Passprot.Contains("GS_DESC")	)	{ return (string)m_Passprot["GS_DESC"];	}
			if ( m_info		!= null										)	{ return m_info.GS_NAME;				}
			else																{ return "";							}
		}
	}
	//server
	public static string GameServerIP
	{
		get
		{
			if ( m_Passprot != null && m_Passprot.Contains("GS_IP"))	{ return (string)m_Passprot["GS_IP"];}
			if ( m_info		!= null										)	{ return m_info.GS_IP;			}
			else																{ return "";					}
		}
	}

	public static String Invitation
	{
		get
		{
			if ( m_Passprot != null  && m_Passprot.Contains("invite_code"))
			{
				return (string)m_Passprot["invite_code"];
			}
			return "";
		}
	}


	//user
	public static string Uin
	{
		get
		{
			// Only master info holds uin; the passport is not consulted.
			if (m_info != null) { return m_info.uin; }
			else { return ""; }
		}
	}

	public static string UserName
	{
		get
		{
			if( m_Passprot != null && m_Passprot.Contains("userName"))
			{
				return (string)m_Passprot["userName"];
			}
			if (m_info != null) { return m_info.nick; }
			else { return ""; }
		}
	}

	public static string Timestamp
	{
		get
		{
			if( m_Passprot != null && m_Passprot.Contains("timestamp"))
			{
				return (string)m_Passprot["timestamp"];
			}
			if (m_info != null) { return m_info.time; }
			else { return ""; }
		}
	}

	public static string Sign
	{
		// Returns null, not an empty string, when there is no master info.
		get { if (m_info != null) { return m_info.sign; } else { return null; } }
	}

	public static string Ppsign
	{
		get { if (m_info != null) { return m_info.ppsign; } else { return ""; } }
	}

	public static string UDID_FOR_PP
	{
		get
		{
			if ( m_Passprot != null && m_Passprot.Contains("UDID_FOR_PP"))
			{
				return (string)m_Passprot["UDID_FOR_PP"];
			}
			else
			{
				return "";
			}
		}
	}

	public static string Uid
	{
		get
		{
			if ( m_Passprot != null  && m_Passprot.Contains("U_ID"))
			{
				return (string)m_Passprot["U_ID"];
			}

			if (m_info != null) { return m_info.MUid; }

			else { return ""; }
		}
	}

	public static String Key
	{
		get
		{
			if ( m_Passprot != null  && m_Passprot.Contains("key"))
			{
				return (string)m_Passprot["key"];
			}
			return "";
		}
	}


	public static string ppAccessToken
	{
		get
		{
			// No token is used for "en" builds or when no passport is held.
			if (m_Passprot == null || GameClient.Instance.m_strLanguage=="en")
			{
				return "";
			}
			else if (!m_Passprot.Contains("ppAccessToken"))
			{
				// A missing token is first set to empty, then looked up in the saved-accounts list
				// by matching GS_USER_NAME. The result is kept only in m_Passprot and is not
				// persisted here. Later calls return it without searching.
				m_Passprot["ppAccessToken"]="";
				List<JsonData> lstPP = UserPassportData.getPassportArray();
				for (int i = 0; i < lstPP.Count; ++i)
				{
					if (m_Passprot.Contains("GS_USER_NAME") && lstPP[i]["GS_USER_NAME"].ToString() == m_Passprot["GS_USER_NAME"].ToString())
					{
						m_Passprot["ppAccessToken"] = lstPP[i]["ppAccessToken"];
						break;
					}
				}
			}

			return m_Passprot["ppAccessToken"].ToString();
		}
	}

	public static bool hasBindEmail
	{
		get
		{
			// With no passport, or no uEmailState field, email counts as bound. Otherwise only the
			// value "1" counts.
			if (m_Passprot == null)	return true;

			if ( !m_Passprot.Contains("uEmailState") ) return true;

			return m_Passprot["uEmailState"].ToString() == "1";
		}
		set
		{
			// The assigned value is ignored. When a passport is held, the state is set to "1" and
			// persisted.
			if (m_Passprot != null)
			{
				m_Passprot["uEmailState"] = "1";
				writePassPort(m_Passprot.ToJson());
			}
		}
	}

	public static int getLocalType
	{
		get
		{
			// -1 means no local type was ever written.
			if (PlayerPrefs.HasKey(m_localType))
			{
				return PlayerPrefs.GetInt(m_localType);
			}
			else
			{
				return -1;
			}
		}
	}

	/// <summary>
	/// Clears the in-memory passport first, so an empty string or JSON without "key" leaves none
	/// loaded while PlayerPrefs keeps the previous copy. On success it stores the text, adds it to
	/// the saved-accounts list, saves GameServerID and raises m_EvSavePassPort, in that order.
	/// </summary>
	public static bool writePassPort(string str)
	{
		m_Passprot = null;

		if (string.IsNullOrEmpty(str))					return false;		

		JsonData data = LitJson.JsonMapper.ToObject(str);

		if (!data.Contains("key"))						return false;		

		m_Passprot = data;

		PlayerPrefs.SetString(m_strPassPort, str);
		PlayerPrefs.Save();
		addToPassportArray(data);
		// Runs after m_Passprot is assigned, so GameServerID reads the new passport's GS_ID.
		UserSettings.cachedAccounts.SaveGSID(GameServerID);
		if (m_EvSavePassPort != null)
			m_EvSavePassPort ();

		return true;
	}

	/// <summary>
	/// Same steps as writePassPort but without the "key" check, so any non-empty JSON is kept and
	/// persisted. Init discards such a passport on the next start if it has no key.
	/// </summary>
	public static bool writePassNewPort(string str)
	{
		m_Passprot = null;

		if (string.IsNullOrEmpty(str))
			return false;

		JsonData data = JsonMapper.ToObject(str);

		m_Passprot = data;
		
		PlayerPrefs.SetString(m_strPassPort, str);
		PlayerPrefs.Save();
		addToPassportArray(data);
		UserSettings.cachedAccounts.SaveGSID(GameServerID);
		if (m_EvSavePassPort != null)
			m_EvSavePassPort();
		
		return true;
	}
	
	/// <summary>
	/// Clearing m_info before the checks means a rejected call also discards earlier master info.
	/// user must contain uin and server must contain GS_IP. The result is what
	/// MasterInfo.saveMaster reports.
	/// </summary>
	public static bool writeMaster(JsonData user, JsonData server)
	{
		m_info = null;

		if (	string.IsNullOrEmpty( user.ToJson())	|| string.IsNullOrEmpty( server.ToJson())	)	{ return false;	}
		if (	!user	.Contains("uin"	)	)	{ return false;	}
		if (	!server	.Contains("GS_IP")	)	{ return false;	}

		m_info = new MasterInfo( user, server );

		return m_info.saveMaster();
	}

	public static void writeLocalType(int _type)
	{
		PlayerPrefs.SetInt(m_localType, _type);
		PlayerPrefs.Save();		
	}

	public static void deletePassPort()
	{
		// Resets identity verification along with the passport. Outside the "chs" non-APB_ZALLELIA
		// case the setter turns this back to true.
		isIDCardBound = false;
		PlayerPrefs.DeleteKey (m_strPassPort);
		PlayerPrefs.Save();
		m_Passprot = null;
	}

	public static void deleteMaster()
	{
		PlayerPrefs.DeleteKey (m_strMaster_User);
		PlayerPrefs.DeleteKey (m_strMaster_Server);
		PlayerPrefs.Save();
	}

	/// <summary>
	/// Checks PlayerPrefs rather than memory. It requires isPassport and a stored passport with
	/// both key and pp_login_type, and for "en" also a written local type. hasPassPort deletes an
	/// incomplete stored passport as a side effect.
	/// </summary>
	public static bool hasLoginGameKey()
	{
		if (GameClient.Instance.isPassport)
		{
			if ( hasPassPort() == false )
			{
				return false;
			}
			else
			{	// 繁体新增
				if ( GameClient.Instance.m_strLanguage == "en" )
				{
					if (getLocalType == -1)
						{
							return false;
						}
				}
			}

			return true;
		}

		return false;
	}

	//------------内部私有函数---------------
	private static bool hasPassPort()
	{
		// Checks the stored copy, not m_Passprot. deletePassPort also clears the in-memory
		// passport and resets the ID-card flag.
		if (!PlayerPrefs.HasKey(m_strPassPort)) return false;
	
		JsonData passport = JsonMapper.ToObject(PlayerPrefs.GetString(m_strPassPort));

		if (!passport.Contains("key"))  { deletePassPort(); return false; }										
		if (!passport.Contains("pp_login_type")) { deletePassPort(); return false; }										

		return true;
	}

	/// <summary>
	/// Both master keys must exist and parse to objects with GS_IP and uin; otherwise the stored
	/// master data is deleted. m_info is left as it is.
	/// </summary>
	private static bool hasMaster()
	{
		if (!(PlayerPrefs.HasKey(m_strMaster_User) && PlayerPrefs.HasKey(m_strMaster_Server))) return false;

		JsonData user = JsonMapper.ToObject(PlayerPrefs.GetString(m_strMaster_User));
		JsonData server = JsonMapper.ToObject(PlayerPrefs.GetString(m_strMaster_Server));

		if (!(server.Contains("GS_IP") && user.Contains("uin"))) { deleteMaster(); return false; }

		return true;
	}

	/// <summary>
	/// Returns the raw stored passport text only when it passes hasPassPort, which may delete it;
	/// otherwise returns an empty string.
	/// </summary>
	public static string getPassPortdel()
	{
		if (hasPassPort())
		{
			return PlayerPrefs.GetString(m_strPassPort);
		}
		return "";
	}


	//------------登录类型支持--添加---------
	public static bool isBindType(string strType)
	{
		// LOGIN_TYPE may be a JSON array or a string holding array text such as
		// ["device","phone"]. Both forms are searched for an exact match, and any other form
		// counts as not bound.
		if (m_Passprot == null) return false;
		if ( m_Passprot.Contains("LOGIN_TYPE") && m_Passprot["LOGIN_TYPE"].IsString)
		{
			JsonData jd = JsonMapper.ToObject(m_Passprot["LOGIN_TYPE"].ToString());
			if ( jd.IsArray )
			{
				for ( int i = 0; i < jd.Count; ++i )
				{
					if ( jd[i].ToString().Equals(strType) )
					{
						return true;
					}
				}
			}
		}
		
		else if ( m_Passprot.Contains("LOGIN_TYPE") && m_Passprot["LOGIN_TYPE"].IsArray)
		{		
			for ( int i = 0; i < m_Passprot["LOGIN_TYPE"].Count; ++i )
			{
				if ( m_Passprot["LOGIN_TYPE"][i].ToString().Equals(strType) )
				{
					return true;
				}
			}
		}
		
		return false;
	}

	/// <summary>
	/// 绑定一个登录类型
	/// </summary>
	public static void addLoginType(string strType)
	{
		// A string LOGIN_TYPE is parsed and written back as a real array only when strType is new.
		// The passport is rewritten through writePassPort even when the type was already present.
		if (m_Passprot == null) return;
		//if 之前没有 LOGIN_TYPE，则添加
		if(!m_Passprot.Contains("LOGIN_TYPE"))
		{
			// An absent field starts as an empty array, so adding "phone" then yields ["phone"].
			m_Passprot["LOGIN_TYPE"] = JsonMapper.ToObject("[]");
		}
		
		JsonData typeList = null;

		//以下代码作用：获取passport中的LOGIN_TYPE字段，其作用是
		//string是为了兼容老版本遗留下来的bug，当string是由u3d打包的时候，客户端同步了数据，登陆过新的服务器再退出登陆后再次使用老用户登录（别的渠道登录账户仍旧在老的服务器），没有执行过LoginPassport.Login_Passport_Success_Callback函数(LoginPassport.Login_Passport_Success_Callback中解析新服务器返回的数据)导致passport中的LOGIN_TYPE还是老的[,"device"],u3d疯狂报错
		//当因为老服务器的LOGIN_TYPE的字段为[,"device"]时，出现错误：简体中文、繁体中文登录后无法登录游戏，
		if(m_Passprot["LOGIN_TYPE"].IsString)
		{
			typeList = JsonMapper.ToObject(m_Passprot["LOGIN_TYPE"].ToString());
		}
		else if(m_Passprot["LOGIN_TYPE"].IsArray)
		{
			typeList = m_Passprot["LOGIN_TYPE"];
		}
		bool bFind = false;
		//这里遍历类型，找是否已经有此类型，有的话不再添加，没有的话添加，然后保存
		for (int i = 0; i < typeList.Count; ++i)
		{
			if (typeList[i].ToString() == strType)
			{
				bFind = true;
				break;
			}
		}
		if (bFind == false)
		{
			typeList.Add(strType);
			m_Passprot["LOGIN_TYPE"] = typeList;
		}
		writePassPort(m_Passprot.ToJson());
	}
	public static void delLoginType(string strType)
	{
		// Returns early when there is no passport or the array is already empty. Otherwise
		// LOGIN_TYPE is rebuilt as a new array without any entry equal to strType, which also
		// turns a string form into an array. For example, ["device","phone","phone"] minus "phone"
		// gives ["device"].
		if (m_Passprot == null) return;
		if (m_Passprot["LOGIN_TYPE"].IsArray && m_Passprot["LOGIN_TYPE"].Count == 0) return;
		
		JsonData jd = JsonMapper.ToObject("[]");
		JsonData jdl = null;

		if (m_Passprot["LOGIN_TYPE"].IsString)
		{
			jdl = JsonMapper.ToObject(m_Passprot["LOGIN_TYPE"].ToString());
		}
		else
		{
			jdl = m_Passprot["LOGIN_TYPE"];
		}
		
		for (int i = 0; i < jdl.Count; ++i)
		{
			if (jdl[i].ToString() != strType)
			{
				jd.Add(jdl[i].ToString());
			}
		}

		m_Passprot["LOGIN_TYPE"] = jd;
		
		writePassPort(m_Passprot.ToJson());
	}

	/// <summary>
	/// Forwards to the master info only. Passport server fields are unchanged, so getters that
	/// prefer the passport keep returning its values.
	/// </summary>
	public static void updateServer(string gsid, string name, string gsip, string chatip, string chatport, string status)
	{
		if ( m_info != null )
		{
			m_info.updateServer(gsid, name, gsip, chatip, chatport, status);
		}
	}

	public static string PP_GS_USER_NAME
	{
		get
		{
			if (m_Passprot != null && m_Passprot.Contains("GS_USER_NAME"))
			{
				return (string)m_Passprot["GS_USER_NAME"];
			}
			else
			{
				return "";
			}
		}
	}

	public static System.Collections.Generic.List<JsonData> getPassportArray()
	{
		System.Collections.Generic.List<JsonData> lstPassport = new System.Collections.Generic.List<JsonData>();

		// Outside "en", entries without ppAccessToken are skipped, so ppAccessToken's lookup only
		// sees entries that carry one.
		JsonData dataArray = LitJson.JsonMapper.ToObject(PlayerPrefs.GetString(m_strPassPortArr));

		if (dataArray != null && dataArray.IsArray)
		{
			for (int i = 0; i < dataArray.Count; ++i)
			{
				if (GameClient.Instance.m_strLanguage != "en" && !dataArray[i].Contains("ppAccessToken"))
				{
					continue;
				}

				lstPassport.Add( dataArray[i] );
			}
		}

		return lstPassport;
	}

	public static void addToPassportArray(JsonData data)
	{
		// Only passports with GS_USER_NAME are listed, since the user name identifies an account
		// within the array.
		if (!data.Contains("GS_USER_NAME"))
		{
			return;
		}
		
		JsonData newArray = LitJson.JsonMapper.ToObject(PlayerPrefs.GetString(m_strPassPortArr));
		// Because && binds before ||, the token handling applies to "CARDNEW-IPHONE-CHS" on any
		// platform, and to "CARDNEW-ANDROID-CHS" only on APB_ZALLELIA.
		if ( (GameClient.Instance.m_eAuthPlatforms == AUTH_PLATFORMS_BITMARK.APB_ZALLELIA 
			&& GameClient.Instance.m_strGameName == "CARDNEW-ANDROID-CHS")|| GameClient.Instance.m_strGameName == "CARDNEW-IPHONE-CHS")
		{
			if( newArray != null && newArray.IsArray && GameClient.Instance.m_strLanguage != "en" &&  !data.Contains("ppAccessToken"))
			{
				for (int i = 0; i < newArray.Count; ++i)
				{
					// For a non-"en" passport without a token, the array is left untouched if the
					// same user's saved entry also lacks one. Otherwise that entry's token is
					// copied into data. data is the object the write methods just assigned to
					// m_Passprot, so the token appears in memory too.
					if (newArray[i]["GS_USER_NAME"].ToString() == data["GS_USER_NAME"].ToString())
					{
						if (!newArray[i].Contains("ppAccessToken"))
						{
							return;
						}
						
						if (GameClient.Instance.m_strLanguage != "en")
						{
							data["ppAccessToken"] = newArray[i]["ppAccessToken"];
						}
						break;
					}
				}
				
			}
		}

		// The new entry goes first, then earlier entries of other users in stored order, up to 10
		// in total. For example, with 10 saved accounts and a new user, the new entry plus the
		// first 9 old ones are kept. Re-saving a listed user moves it to the front.
		JsonData jd = new JsonData();
		jd.Add(data);

		if (newArray != null && newArray.IsArray)
		{
			for (int i = 0; i < newArray.Count; ++i)
			{
				if (jd.Count >= 10)
				{
					break;
				}

				if (data["GS_USER_NAME"].ToString() == newArray[i]["GS_USER_NAME"].ToString())
				{
					continue;
				}

				jd.Add(newArray[i]);
			}
		}

		PlayerPrefs.SetString(m_strPassPortArr, jd.ToJson());
		PlayerPrefs.Save();
	}
}
