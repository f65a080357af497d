using UnityEngine;
using System.Collections.Generic;  
using GameUtils;
using System;

/// Data structure that mirrors a win stored on the backend
[Serializable()]
public 	class 	Win
{
	public 	string 				m_ladderName;  		// name of the ladder the player placed on
	public 	int					m_place; 			// The rank/place the player placed at 1=1st
	public	int					m_week; 			// The week the win happened in
	public 	int					m_year; 			// The year the win happened in
	public 	int					m_bucket; 			// What Whale Bucket the win was created in. 0=first whale bucket etc

	public 	int					m_version = 1;			

	/// <summary>
	/// Parses "key_value" pairs joined by underscores. It returns false on empty input or an odd
	/// count of parts, and also returns false when parsing fails.
	/// </summary>
	public bool FromString(string str)
	{
		if(string.IsNullOrEmpty(str))
		{
			return false;
		}

		string[] arr = str.Split('_');

		// An even count is needed because every key must be followed by its value.
		if(arr.Length < 2 || arr.Length % 2 != 0)
		{
			return false;
		}

		try
		{
			System.Collections.Generic.Dictionary<string, string> dict = new System.Collections.Generic.Dictionary<string, string>();

			for(int i = 0; i < arr.Length; i+= 2)
			{
				// A repeated key throws here and is caught below, so the whole parse returns
				// false.
				dict.Add(arr[i], arr[i+1]);
			}

			// The value stored under the week-win key is read as the version number.
			m_version = System.Convert.ToInt32(dict[EarningsCompetionConnect.LeaderKey.kWeekWin]);

			foreach (KeyValuePair<string, string> entry in dict)
			{
				// A missing "p", "w", "y" or "b" key, or a value that is not a number, throws and
				// makes the parse fail.
				m_place	  = System.Convert.ToInt32(dict["p"]); 			// The place the player was as a string
				m_week	  = System.Convert.ToInt32(dict["w"]); 			// The week the win happened in as a string
				m_year	  = System.Convert.ToInt32(dict["y"]); 			// The year the win happened in as a string
				m_bucket = System.Convert.ToInt32(dict["b"]); 			// The whale bucket won in as a string
			}

			return true;
		}
		catch(System.Exception e)
		{
			Debug.LogError("Could not parse win: " + e.Message);
		}

		return false;
	}

	
}//end class Win
