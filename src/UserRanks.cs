/*
 * Fetches the top of the arena ranking from the game server and keeps up to ten entries for lookup
 * by user id. Request fills m_szRanks in its response callback, and GetRankUser searches it
 * linearly. The lookup returns null before the first successful response or when no entry matches.
 */
using UnityEngine;
using LitJson;
using System;

public class UserRanks
{
	public class User
	{
		public string UID{ get; set; }
		public string Name{ get; set; }
		public int Rank{ get; set; }
	}

	private	User [] m_szRanks;

	public User GetRankUser( string uid )
	{
		if ( m_szRanks == null )
		{
			return null;
		}
		foreach( User user in m_szRanks )
		{
			if ( user == null )
			{
				continue;
			}
			if ( user.UID == uid )
			{
				return user;
			}
		}
		return null;
	}

	// 请求冠军榜数据 
	public void Request ( Action<GameServer.Response> callback )
	{
		WWWForm param = new WWWForm ();
		param.AddField ( "Amount", "150" );	// 按150请求这里是因为韩国11区有人排到150名以后，需要护卫队才能显示
		param.AddField ( "StartRank", "1" );
		GameServer.Instance.Request ("arena.php?do=GetRankUsers",param
		                             ,(GameServer.Response res) => {

						if (res.Success) {
							// Keeps at most the first ten competitors, so 4 competitors give an
							// array of 4. Entries missing Uid, NickName or Rank stay null, and
							// GetRankUser skips them.
							int l=Mathf.Min(10,res.Data["Competitors"].Count);
							m_szRanks = new User[l];
							for (int i=0; i<l; ++i) {
								if (res.Data["Competitors"][i] != null ) {

									JsonData jd= res.Data["Competitors"][i];
	
									if( jd != null && jd.Contains("Uid") && jd.Contains("NickName") && jd.Contains("Rank")
									    && jd["Uid"] != null && jd["NickName"] != null && jd["Rank"] != null )
									{
										m_szRanks[i]=new User();
										m_szRanks[i].UID=jd["Uid"].ToString();
										m_szRanks[i].Name=jd["NickName"].ToString();
										m_szRanks[i].Rank=int.Parse(jd["Rank"].ToString());
									}																		
								}

							}
						}
						
						// The callback runs on failure too. A failed response leaves the previous
						// ranks in place.
						if (callback != null) {
							callback (res);
						}
		});

	}
}
