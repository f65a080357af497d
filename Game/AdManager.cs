/*
 * Keeps a list of ad providers and, when the static result flag is raised, clears it and logs
 * which outcome the static result holds; a Failed result is consumed without logging.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class AdManager {

	public static bool s_adResultReady = false;
	public static AdProvider.AdStates m_adResult = AdProvider.AdStates.None;

	private List<IAdProvider> m_adProviders = new List<IAdProvider>();


	public void Init()
	{
		m_adProviders = new List<IAdProvider>();
	}

	public void AddProvider( IAdProvider provider )
	{
		m_adProviders.Add( provider );
	}

	void Update ()
	{
		if( s_adResultReady )
		{
			// Clearing the flag first means each posted result is handled once.
			s_adResultReady = false;

			switch( m_adResult )
			{
				case AdProvider.AdStates.Finished:
					Debug.Log("Finished Case");
				break;
				case AdProvider.AdStates.Skipped:
					Debug.Log("Skipped Case");
				break;
				case AdProvider.AdStates.Closed:
					Debug.Log("Closed Case");
				break;
				case AdProvider.AdStates.Failed:
				break;
			}
		}
	}
}
