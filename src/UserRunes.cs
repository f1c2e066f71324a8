/*
 * Holds the player's runes and rune album. UserRuneInfo wraps one rune's JSON and looks up its
 * definition through RuneDataBase; its comparers order runes by star or level, with property and
 * rune id as tie-breaks. UserRunes indexes runes by user rune id in a dictionary. Once a sort type
 * is set, it also fills a SortList given the matching comparer, which GetUserRuneIDs reads for
 * sorted order. UserRuneAlbum records collected base rune ids and counts four- and five-star
 * additions.
 */
using UnityEngine;
using LitJson;
using System.Collections;
using System.Collections.Generic;

public class UserRuneInfo
{
	private	JsonData		m_pobjData;

	public class ComparerByStar : IComparer<UserRuneInfo>
	{
		/// <summary>
		/// Orders by Star, then by Property and RuneId parsed as integers. For example, two 3-star
		/// runes with properties "2" and "1" compare as 2 - 1 = 1, so the second comes first. If x
		/// has no definition it compares lower; otherwise a missing y definition compares higher.
		/// </summary>
		public int Compare( UserRuneInfo x, UserRuneInfo y )
		{
			RuneData rx = Singleton<RuneDataBase>.Instance.GetRuneForID( x.RuneId );
			RuneData ry = Singleton<RuneDataBase>.Instance.GetRuneForID( y.RuneId );
			
			if ( rx == null )	{ return -1;	}
			if ( ry == null )	{ return 1;		}
			
			int c = rx.Star - ry.Star;
			if ( c == 0 )
			{
				c = int.Parse( rx.Property ) - int.Parse( ry.Property );
				if ( c == 0 )
				{
					c = int.Parse( rx.RuneId ) - int.Parse( ry.RuneId );
				}
			}
			return c;
		}
	}
	
	public class ComparerByStarInverted : IComparer<UserRuneInfo>
	{
		public int Compare( UserRuneInfo x, UserRuneInfo y )
		{
			return new ComparerByStar().Compare( x, y ) * -1;
		}
	}

	public class ComparerByLevel : IComparer<UserRuneInfo>
	{
		public int Compare( UserRuneInfo x, UserRuneInfo y )
		{
			// Level decides first. Definitions are looked up only for equal levels, and then
			// Property and RuneId break the tie as in ComparerByStar.
			int c = x.Level - y.Level;
			if ( c == 0 )
			{
				RuneData rx = Singleton<RuneDataBase>.Instance.GetRuneForID( x.RuneId );
				RuneData ry = Singleton<RuneDataBase>.Instance.GetRuneForID( y.RuneId );
				
				if ( rx == null )	{ return -1;	}
				if ( ry == null )	{ return 1;		}
				
				c = int.Parse( rx.Property ) - int.Parse( ry.Property );
				if ( c == 0 )
				{
					c = int.Parse( rx.RuneId ) - int.Parse( ry.RuneId );
				}
			}
			return c;
		}
	}

	public class ComparerByLevelInverted : IComparer<UserRuneInfo>
	{
		public int Compare( UserRuneInfo x, UserRuneInfo y )
		{
			return new ComparerByLevel().Compare( x, y ) * -1;
		}
	}

	public class ComparerDefault : IComparer<UserRuneInfo>
	{
		public int Compare( UserRuneInfo x, UserRuneInfo y )
		{
			return -1;
		}
	}

	public UserRuneInfo( string userRuneId, string baseRuneId, int level )
	{
		m_pobjData = new JsonData();
		m_pobjData[ "UserRuneId" ]	= userRuneId;
		m_pobjData[ "RuneId" ]		= baseRuneId;
		m_pobjData[ "Level" ]		= level;
		m_pobjData[ "Exp" ]			= 0;

		// BaseRune reads RuneId from m_pobjData, so RuneId must be set before this lookup. Exp
		// becomes the definition's ExpArray entry for the given level, or stays 0 when there is no
		// definition.
		RuneData RuneData = BaseRune;
		if ( RuneData != null )
		{
			m_pobjData[ "Exp" ]			= RuneData.ExpArray[ level ];
		}
	}

	public UserRuneInfo( JsonData data )
	{
		m_pobjData	= data;
	}

	//------------公开外部属性------------
	public string					UserRuneId	{ get { return m_pobjData[ "UserRuneId"	].ToString();		} }
	public string					RuneId		{ get { return m_pobjData[ "RuneId"		].ToString();		} }
	public string					UID			{ get { return m_pobjData[ "Uid"		].ToString();		} }
	public int						Level		{ get { return int.Parse( m_pobjData[ "Level"	].ToString() );	} }
	public int						Exp			{ get { return int.Parse( m_pobjData[ "Exp"		].ToString() );	} }
	public RuneData					BaseRune	{ get { return Singleton<RuneDataBase>.Instance.GetRuneForID( RuneId );	} }

	public void						UpdateRune( int level, int exp )
	{
		m_pobjData[ "Level"	] = level;
		m_pobjData[ "Exp"	] = exp;
	}
}

public class UserRunes
{
    private	SortList<UserRuneInfo>				m_listUserRuneInfo;
    private Dictionary<string, UserRuneInfo>	m_dictUserRuneInfo = new Dictionary<string, UserRuneInfo>();
    private RuneSortType						m_eRunesSortType;
	private JsonData							m_pobjData;

	public UserRunes( JsonData data )
	{
		m_pobjData			= data;
		
		// Runes are keyed by UserRuneId, and a duplicate id in the data makes Dictionary.Add
		// throw. This constructor leaves the sort type at its default value and builds no sorted
		// list.
		if ( m_pobjData.Contains( "Runes" ) &&  m_pobjData[ "Runes" ].IsArray &&  m_pobjData[ "Runes" ].Count > 0 )
		{
			for ( int i = 0 ; i <	m_pobjData[ "Runes" ].Count ; ++i )
			{
				UserRuneInfo runeInfo = new UserRuneInfo( m_pobjData[ "Runes" ][ i ] );
				m_dictUserRuneInfo.Add( runeInfo.UserRuneId, runeInfo );
			}
		}
	}

	public UserRunes()
	{
		m_pobjData = JsonMapper.ToObject( "[]" );

		m_dictUserRuneInfo.Clear();
		
		m_eRunesSortType = RuneSortType.OrderByGetTime;
	}
	
	public UserRuneInfo GetUserRuneInfo( string userRuneID )
	{
		if ( m_dictUserRuneInfo.ContainsKey( userRuneID ) )
		{
			return m_dictUserRuneInfo[userRuneID];
		}
		return null;
	}
	
	public bool addRuneInfo( UserRuneInfo userRune )
	{
		// Throws on a duplicate UserRuneId, and also adds to the sorted list once one has been built.
		m_dictUserRuneInfo.Add( userRune.UserRuneId, userRune );
		if ( m_listUserRuneInfo != null )
		{
			m_listUserRuneInfo.Add( userRune );
		}
		return true;
	}

	public string[] GetUserRuneIDs( )
	{
		string [] id = new string[m_dictUserRuneInfo.Keys.Count];

		// OrderByGetTime copies the dictionary keys in enumeration order. Any other type reads
		// m_listUserRuneInfo, which only SetRunesSortType creates, so set a sort type first.
		if ( m_eRunesSortType == RuneSortType.OrderByGetTime )
		{
			m_dictUserRuneInfo.Keys.CopyTo( id, 0 );
		}
		else
		{
			for ( int i = 0 ; i < m_listUserRuneInfo.Count ; ++i )
			{
				id[i] = m_listUserRuneInfo[i].UserRuneId;
			}
		}
		return id;	
	}
	public int UserRunesNum
	{
		get
		{
			return m_dictUserRuneInfo.Keys.Count;
		}
	}

	public void SetRuneSortCommonType( Common.UIRuneSortType type )
	{
		switch ( type )
		{
		    // The normal and inverted UI choices map to the same sort type.
		    case Common.UIRuneSortType.SortByExp				: { SetRunesSortType( RuneSortType.OrderByLevel ); }	break;
		    case Common.UIRuneSortType.SortByExpInverted		: { SetRunesSortType( RuneSortType.OrderByLevel ); }	break;
		    case Common.UIRuneSortType.SortByQuality			: { SetRunesSortType( RuneSortType.OrderByStar ); }		break;
		    case Common.UIRuneSortType.SortByQualityInverted	: { SetRunesSortType( RuneSortType.OrderByStar  ); }	break;
		    default												: { SetRunesSortType( RuneSortType.OrderByGetTime ); }	break;
		}
	}

	public void SetRunesSortType( RuneSortType type )
	{
		m_eRunesSortType = type;

	    switch( type )
	    {
		    // OrderByGetTime and other values still get a star-ordered list, which GetUserRuneIDs
		    // ignores for OrderByGetTime. Every call replaces the list and refills it from the
		    // dictionary.
		    case RuneSortType.OrderByLevel		: { m_listUserRuneInfo = new SortList<UserRuneInfo>( new UserRuneInfo.ComparerByLevel() ); }	break;
		    case RuneSortType.OrderByStar		: { m_listUserRuneInfo = new SortList<UserRuneInfo>( new UserRuneInfo.ComparerByStar() );  }	break;
		    default								: { m_listUserRuneInfo = new SortList<UserRuneInfo>( new UserRuneInfo.ComparerByStar() );  }	break;
	    }

		foreach ( string key in m_dictUserRuneInfo.Keys )
		{
			UserRuneInfo value = m_dictUserRuneInfo[key];
			m_listUserRuneInfo.Add( value );
		}
	}

	public void UpdateRune( string id, int level, int exp )
	{
		if ( m_dictUserRuneInfo.ContainsKey( id ) ) 
		{
			m_dictUserRuneInfo[ id ].UpdateRune( level, exp );
		}
		
		// Refills the list after every update, even when the id is unknown, because it holds the
		// same UserRuneInfo objects whose level may just have changed.
		SetRunesSortType( m_eRunesSortType );
	}
}


public class UserRuneAlbum
{
    private List<string>				m_listUserRuneAlbum = new List<string>();
	
	public UserRuneAlbum( JsonData data )
	{
		// The counts start at zero and grow only in AddNewRune, so runes in the initial data are
		// not counted.
		FourStarCount = 0;
		FiveStarCount = 0;

		for ( int i = 0 ; i <	data.Count ; ++i )
		{
			m_listUserRuneAlbum.Add( data[ i ].ToString() );
		}
    }

	public void AddNewRune( string id )
	{
		// Ids already listed are ignored, so each id is counted at most once. A rune without a
		// definition is listed but not counted.
		if ( !m_listUserRuneAlbum.Contains( id ) )
		{
			m_listUserRuneAlbum.Add( id );

			RuneData data = Singleton<RuneDataBase>.Instance.GetRuneForID( id );
			if ( data != null )
			{
				if ( data.Star == 4 ) { FourStarCount ++; }
				if ( data.Star == 5 ) { FiveStarCount ++; }
			}
		}
	}
	
	public int Count
	{
		get
		{
			return m_listUserRuneAlbum.Count;
		}
	}

	public int FourStarCount 
	{
		get; 
		protected set; 
	}

	public int FiveStarCount 
	{
		get; 
		protected set; 
	}  
}
