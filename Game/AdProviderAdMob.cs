/*
 * Wraps the rewarded-video ad singleton behind IAdProvider. Init hooks its events once, FetchAd
 * requests a load and arms a five-second timeout, and ShowAd clears the previous result and shows
 * the ad. The event handlers turn SDK events into an AdStates result plus a ResultReady flag that
 * callers poll, and forward state changes to the optional state-change callback. A result becomes
 * ready on close, load failure or timeout but not on reward, so a reward is reported as ready only
 * once the ad closes.
 */
using System;
using UnityEngine;
using GoogleMobileAds.Api;
using GameUtils;

public class AdProviderAdMob : IAdProvider
{	
	private bool m_authSetup = false;
	private bool m_testMode = false;
	private bool m_loaded = false;
	private bool m_rewardBasedEventHandlersSet = false;
	private bool m_fetchingAd = false;
	/// <summary>
	/// Set true by close, load failure or the fetch timeout; cleared by start, reward and
	/// ClearResult.
	/// </summary>
	private bool m_adResultReady = false;
	private bool m_started = false;
	private bool m_didShow = false;

	private AdProvider.AdStates m_adResult = AdProvider.AdStates.None;
	
	public System.Action m_resultCallback;
	public AdProvider.AdStateChange m_stateChangeCallback;

	public AdProviderAdMob()
	{}
	
	public bool ResultReady
	{
		get
		{
			return m_adResultReady;
		}
	}
	
	public bool TestMode
	{
		get { return m_testMode; }
		set { m_testMode = value; }
	}
	
	public bool AdStarted
	{
		get { return m_started; }
	}

	public void FetchAd()
	{
		Debug.Log("Fetch AdMob Ad");

		string adUnit = "YOUR_ADMOB_REWARDED_AD_UNIT_ID";
		if( m_testMode )
		{
			adUnit = "ca-app-pub-3940256099942544/5224354917";

		}

		// Reset on each fetch so the timeout below and IsAdReady reflect only this request.
		m_didShow = false;
		m_loaded = false;
		m_started = false;

		AdRequest request = new AdRequest.Builder().Build();
		RewardBasedVideoAd.Instance.LoadAd( request, adUnit );

		// Five seconds after the request, if neither the loaded nor the started event has arrived,
		// the fetch is reported as FailedLoad; the task only writes a result and does not cancel
		// the load.
		Scheduler.ScheduleTask( DateTime.Now + TimeSpan.FromSeconds(5), null, (data, timer ) =>
		{
			if( !m_loaded && !m_started )
			{
				m_adResult = AdProvider.AdStates.FailedLoad;
				m_adResultReady = true;
			}
		}, null );
		
		Debug.Log("Fetch Complete AdMob Ad");
	}

	public AdProvider.AdStates GetAdResults()
	{
		return m_adResult;
	}

	public void Init()
	{
		// Guarded so repeated Init calls do not subscribe to the shared singleton again, which
		// would run each handler once per subscription.
		if( !m_rewardBasedEventHandlersSet )
		{
			RewardBasedVideoAd.Instance.OnAdFailedToLoad += this.HandleRewardBasedVideoFailedToLoad;
			RewardBasedVideoAd.Instance.OnAdStarted += this.HandleRewardBasedVideoStarted;
			RewardBasedVideoAd.Instance.OnAdRewarded += this.HandleRewardBasedVideoRewarded;
			RewardBasedVideoAd.Instance.OnAdClosed += this.HandleRewardBasedVideoClosed;
			RewardBasedVideoAd.Instance.OnAdLoaded += this.HandleRewardAdLoaded;
			m_rewardBasedEventHandlersSet = true;
		}
	}

	public void Update()
	{
	}

	public bool IsAdReady()
	{
		bool ready = m_loaded;
		
		if( ready )
		{
			Debug.Log( "AdMob ad ready" );
		}
		
		return ready;
	}

	public void SetAdResultsReadyCallback( Action callback )
	{
		m_resultCallback = callback;
	}

	public void SetAdStateChangedCallback( AdProvider.AdStateChange callback )
	{
		m_stateChangeCallback = callback;
	}

	public void ShowAd()
	{
		// Resets m_adResult to None, which the closed handler relies on to tell a skip (no reward
		// event before close) from a finished view.
		ClearResult();
		RewardBasedVideoAd.Instance.Show();
	}
	
	private void HandleRewardBasedVideoStarted( object sender, EventArgs args )
	{
		// Game audio stays muted for the length of the ad and is restored in the closed handler.
		Locator.Instance.Locate<SoundController>().Mute();
		Debug.Log("AdMob Started");
		m_adResultReady = false;
		m_started = true;
		m_didShow = true;
		if( m_stateChangeCallback != null ) 
			m_stateChangeCallback( AdProvider.AdStates.Started );
	}

	private void HandleRewardAdLoaded( object sender, EventArgs args)
	{
		Debug.Log("AdMob Loaded");
		m_loaded = true;
		if( m_stateChangeCallback != null ) 
			m_stateChangeCallback( AdProvider.AdStates.Loaded );
	}

	private void HandleRewardBasedVideoClosed( object sender, EventArgs args )
	{
		Locator.Instance.Locate<SoundController>().UnMute();
		Debug.Log("AdMob Closed args "+args);
		// None here means no reward arrived since ShowAd cleared the result, so the close counts
		// as a skip; a Finished result from the reward event is kept.
		if( m_adResult == AdProvider.AdStates.None )
		{
			m_adResult = AdProvider.AdStates.Skipped;
			if( m_stateChangeCallback != null ) 
				m_stateChangeCallback( AdProvider.AdStates.Skipped );
		}
		
		m_didShow = true;
		m_adResultReady = true;
	}
	
	private void HandleRewardBasedVideoFailedToLoad( object sender, AdFailedToLoadEventArgs args )
	{
		Debug.Log("Ad Err: " + args.Message);
		Debug.Log("AdMob Reward video failed");
		// Stored as FailedLoad but reported to the state-change callback as Failed.
		m_adResult = AdProvider.AdStates.FailedLoad;
		m_adResultReady = true;
		
		if( m_stateChangeCallback != null ) 
			m_stateChangeCallback( AdProvider.AdStates.Failed );
	}
	
	private void HandleRewardBasedVideoRewarded( object sender, Reward args )
	{
		Debug.Log("AdMob Finished");
		m_adResult = AdProvider.AdStates.Finished;
		m_didShow = true;
		// Not ready yet: the result is published when the close event follows.
		m_adResultReady = false;

		if( m_stateChangeCallback != null ) 
			m_stateChangeCallback( AdProvider.AdStates.Finished );
	}

	public void ClearResult()
	{
		m_adResultReady = false;
		m_adResult = AdProvider.AdStates.None;
		m_started = false;

	}
}
