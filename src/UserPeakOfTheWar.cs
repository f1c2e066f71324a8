/*
 * Wraps server JSON for two match modes. The constructor keeps the data holding both modes' master
 * servers, and SetExcerciseData and SetContestData later wrap each mode's own data in a Mode.
 * Every property reads its JSON field on each access and parses numbers then, so a missing field
 * or non-numeric text throws at that point. Excercise and Contest are null until set.
 */
using UnityEngine;
using LitJson;

public class UserPeakOfTheWar
{
	protected JsonData				m_pobjData;

	//------------公开外部属性------------
	public string					ExcerciseMaster		{ get { return m_pobjData[ "masterserver" ][ "1" ].ToString(); } }
	public string					ContestMaster		{ get { return m_pobjData[ "masterserver" ][ "2" ].ToString(); } }

	public Mode						Excercise			{ get; protected set; }
	public Mode						Contest				{ get; protected set; }

	public UserPeakOfTheWar( JsonData data )
	{
		m_pobjData = data;
	}

	public void SetExcerciseData( JsonData data )
	{
		Excercise = new Mode( data );
	}

	public void SetContestData( JsonData data )
	{
		Contest = new Mode( data );
	}

	public class Mode
	{
		//------------公开外部属性------------
		protected JsonData			data				{ get; set; }
		/// <summary>
		/// The match server and port come from the nested pairserver object's chathost and
		/// chatport.
		/// </summary>
		public string				matchServer			{ get { return data[ "pairserver" ][ "chathost" ].ToString();	} }
		public int					matchPort			{ get { return int.Parse( data[ "pairserver" ][ "chatport" ].ToString() );	} }


		public string				nick				{ get { return data[ "NickName" ].ToString();	} }
		public string				host				{ get { return data[ "Host" ].ToString();		} }
		public string				timestamp			{ get { return data[ "Time" ].ToString();		} }
		public string				sign				{ get { return data[ "Sign" ].ToString();		} }

		public int					star				{ get { return int.Parse( data[ "Star" ].ToString() );	} }
		public int					rank				{ get { return int.Parse( data[ "MyRank" ].ToString() );} }

		public Mode( JsonData data )
		{
			this.data = data;
		}
	}
}
