/*
 * Drives a player stats popup. OnLink finds the labels, counters and sprites, wires the back
 * button to HidePopup and registers the controller with the Locator. ShowPopup stores the chosen
 * board entry and fills every label, then activates the object, and that activation starts the
 * RunCounters animation through OnEnable. After that, ChildUpdate keeps the overtake timer and
 * earnings labels current. It uses live game state when the popup shows the local player's own
 * entry and a next place exists, and the stored entry values otherwise.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using GameUtils;

public class PlayerStatsController : ProgressGameBase 
{
	public UILabel		m_playerName;
	public UILabel		m_playerNameUnicode;
	
	public UILabel 		m_playerRank;
	
	public UILabel		m_startEarningsLabel;
	public UILabel		m_currentEarningsLabel;
	
	public UILabel		m_score;
	public UILabel		m_overtakeTimerLabel;
	
	public UILabel		m_profitMultiplier;
	
	public UILabel		m_bestRankValue;
	public UILabel		m_lastRankValue;
	
	public UISprite		m_activeSprite;
	public TweenColor	m_activeColorTween;
	
	public GameObject	m_trophies;

	public Counter 		m_rankCounter;
	public Counter		m_trophiesCounter;
	
	// Private variables
	private int 			m_place; 		// The Rank of the player
	private BoardEntry 		m_entry; 		// The BoardEntry data of the player
	private BoardEntry		m_nextPlaceEntry;// The BoardEntry data of the player with the next Rank
	/// <summary>
	/// Set in ShowPopup by comparing the logged-in user id with the entry's user id. ChildUpdate
	/// uses it to choose between live and stored earnings.
	/// </summary>
	private bool			m_isPlayer; 	// is this entry the player's entry?

	protected override void OnLink()
	{		
		this.m_playerName 				= JALDALIXUtil.FindGameObject<UILabel>(gameObject,	"Label Name", false, true);
		this.m_playerNameUnicode 		= JALDALIXUtil.FindGameObject<UILabel>(gameObject, 	"Label UnicodeName", false, true);
		this.m_playerRank 				= JALDALIXUtil.FindGameObject<UILabel>(gameObject,	"Label Rank", false, true);
		
		this.m_score 					= JALDALIXUtil.FindGameObject<UILabel>(gameObject,	"Label Current Week percentage", false, true);
		
		this.m_startEarningsLabel 		= JALDALIXUtil.FindGameObject<UILabel>(gameObject,	"Label Earnings Start Value", false, true);
		this.m_currentEarningsLabel 	= JALDALIXUtil.FindGameObject<UILabel>(gameObject,	"Label Earnings Current Value", false, true);
		this.m_overtakeTimerLabel 		= JALDALIXUtil.FindGameObject<UILabel>(gameObject,	"Label Timer", false, true);
		
		// The rank counter sits on the "Label Rank" object, which is the same object that
		// m_playerRank is read from.
		this.m_rankCounter 				= JALDALIXUtil.FindGameObject(gameObject, "Label Rank", true).GetComponentInChildren<Counter>();
		this.m_trophiesCounter			= JALDALIXUtil.FindGameObject(gameObject, "Label Trophies Value", true).GetComponentInChildren<Counter>();
		
		this.m_trophies 				= gameObject.FindChild("Trophies");
		
		this.m_profitMultiplier 		= JALDALIXUtil.FindGameObject<UILabel>(gameObject,	"Label profitMultiplyerValue", false, true);
		
		this.m_lastRankValue 			= JALDALIXUtil.FindGameObject<UILabel>(gameObject,	"Label Previous Rank Value", false, true);
		this.m_bestRankValue 			= JALDALIXUtil.FindGameObject<UILabel>(gameObject,	"Label Best Rank Value", false, true);
		
		this.m_activeSprite 			= JALDALIXUtil.FindGameObject<UISprite>(gameObject,		"Sprite Active Miner", false, true);
		this.m_activeColorTween			= JALDALIXUtil.FindGameObject<TweenColor>(gameObject, "Sprite Active Miner", false, true);
		
		this.m_rankCounter.m_onChangeSound 		= "CounterBeep";
		this.m_trophiesCounter.m_onChangeSound 	= "CounterBeep";
		
		UIButton closeButton = JALDALIXUtil.FindGameObject<UIButton>(gameObject, "Button Player Stats Back", false, true);
		// Clearing first means a repeated OnLink leaves only one HidePopup handler instead of
		// stacking duplicates.
		closeButton.onClick.Clear();
		closeButton.onClick.Add(new EventDelegate(this, "HidePopup"));

		Locator.Instance.Register(this);
		
		base.OnLink();
	}
	
	public void OnEnable()
	{
		// Runs each time the object becomes active. ShowPopup sets the counter targets before it
		// activates the object, so the coroutine sees the new values.
		this.StartCoroutine(this.RunCounters());	
	}
	
	//Populates and shows the popup
	public void ShowPopup(BoardEntry entry, int place, BoardEntry nextPlace, UserRanks userRanks, UserTrophies trophies, bool isOnline)
	{
		this.m_entry 			= entry;
		this.m_isPlayer 		= Locator.Instance.Locate<GooglePlayLogin>().UserId == entry.m_userId;
		this.m_place 			= place;
		this.m_nextPlaceEntry 	= nextPlace;
		
		// The multiplier shown is never below 1. For example, an m_purchBonus of 0 displays "1".
		this.m_profitMultiplier.text = string.Empty + System.Math.Max(1, entry.m_purchBonus);
		
		// This first timer uses the entry's stored earnings and per-second rate. ChildUpdate then
		// recomputes it every update.
		this.m_overtakeTimerLabel.text = TimeToOvertakeString(this.m_place,
															  nextPlace.m_score,
															  entry.m_startOfWeekEarnings,
															  entry.m_weeklyEarnings,
															  entry.m_pps,
															  true);
		
		// Only one of the two name labels is enabled at a time. Names with Unicode characters go
		// to the separate Unicode label.
		if(ContainsUnicode(entry.m_displayName))
		{
			this.m_playerNameUnicode.enabled 	= true;
			this.m_playerName.enabled 			= false;
			this.m_playerNameUnicode.text 		= entry.m_displayName;
		}
		else 
		{
			this.m_playerNameUnicode.enabled 	= false;
			this.m_playerName.enabled 			= true;
			this.m_playerName.text 				= entry.m_displayName;
		}
		
		// Each earnings label shows the formatted amount on the first line and its denomination on
		// a second line.
		this.m_currentEarningsLabel.text 	= Currency.FormatCurrency(entry.m_weeklyEarnings, true, 8, 3) + "\n" + Currency.GetDenomination(entry.m_weeklyEarnings, 3);
		this.m_startEarningsLabel.text 		= Currency.FormatCurrency(entry.m_startOfWeekEarnings, true, 8, 3)+ "\n" + Currency.GetDenomination(entry.m_startOfWeekEarnings, 3);
		
		this.m_score.text 					= GetScoreValueText(entry.m_score);
		
		// The place is zero-based, so the rank counter shows place + 1. For example, place 0
		// counts up to rank 1.
		this.m_rankCounter.m_counterTarget 		= place+1;
		this.m_trophiesCounter.m_counterStart 	= 0;
		this.m_trophiesCounter.m_counterTarget 	= 0;

		// The trophy counter always animates from 0 up to the trophy count. This overwrites the 0
		// target set just above.
		this.m_trophiesCounter.m_counterTarget	= trophies.m_count;
		
		if(trophies.m_count == 0)
		{
			this.m_trophies.SetActive(false);
		}
		else
		{
			this.m_trophies.SetActive(true);
		}
		
		// Rank history counts only when the data's version is at least 3. The last history entry
		// is shown as the previous rank, so a history of [12, 7] displays 7.
		if(userRanks != null && userRanks.m_rankHistory.Count > 0 && userRanks.m_version >= 3)
		{
			this.m_lastRankValue.text = string.Empty + userRanks.m_rankHistory[userRanks.m_rankHistory.Count-1];
		}
		else
		{
			this.m_lastRankValue.text = "--";
		}
		
		if(userRanks != null && userRanks.m_topRank > 0 && userRanks.m_topRank != int.MaxValue && userRanks.m_version >= 3)
		{
			// The best rank is the lower of the top rank and the last history rank. For example, a
			// top rank of 5 with a last rank of 3 shows 3. With an empty history, the top rank is
			// used alone.
			int bestRank = System.Math.Min(userRanks.m_topRank, userRanks.m_rankHistory.Count > 0 ? userRanks.m_rankHistory[userRanks.m_rankHistory.Count - 1] : userRanks.m_topRank);
			this.m_bestRankValue.text = string.Empty + bestRank;
		}
		else
		{
			this.m_bestRankValue.text = "--";
		}
		
		// The active sprite and its color tween show only when the player is online. When offline,
		// the tween is reset so it starts fresh next time.
		if(isOnline)
		{
			this.m_activeSprite.gameObject.SetActive(true);
			this.m_activeColorTween.enabled = true;
			this.m_activeColorTween.PlayForward();
		}
		else
		{
			this.m_activeSprite.gameObject.SetActive(false);
			this.m_activeColorTween.enabled = false;
			this.m_activeColorTween.ResetToBeginning();
		}
		
		// If the object was inactive, activating it here fires OnEnable and starts RunCounters.
		gameObject.SetActive(true);
		
		Locator.Instance.Locate<SoundController>().PlaySound("UnlocksPopup");
	}
	
	public void HidePopup()
	{
		DeactivateGameObject();
	}
	
	/// <summary>
	/// Starts the rank counter and waits its full duration. Then it walks the list backwards,
	/// starting each counter only if its object is active in the hierarchy, and waits the trophy
	/// duration after every entry, even one it skipped. At the end it moves the rank counter's
	/// start to its target, so the next run counts on from the rank last shown.
	/// </summary>
	private IEnumerator RunCounters()
	{
		Counter[] list = new Counter[]
		{
			this.m_trophiesCounter	
		};
		
		// A single WaitForSeconds is built once and reused for every wait in the loop.
		WaitForSeconds wfs = new WaitForSeconds((float)this.m_trophiesCounter.m_durationSeconds);
		
		this.m_rankCounter.StartCounting();
		
		yield return new WaitForSeconds((float)this.m_rankCounter.m_durationSeconds);

		for(int i = list.Length - 1; i >= 0; i--)
		{
			if(list[i].gameObject.activeInHierarchy)
			{
				list[i].StartCounting();	
			}

			yield return wfs;
		}
		
		this.m_rankCounter.m_counterStart = this.m_rankCounter.m_counterTarget;
		
		yield return 0;
	}
	
	/// <summary>
	/// Both branches recompute the overtake timer and both earnings labels. Only the player's own
	/// entry, when a next place exists, uses the live weekly earnings and total profit per second
	/// from s_gameState. Every other case repeats the values stored on the entry.
	/// </summary>
	public override void ChildUpdate ()
	{
		if(this.m_nextPlaceEntry != null && this.m_isPlayer)
		{
			double profitPerSec = ProgressGameBase.State.TotalProfitPerSec(s_gameState);
			this.m_overtakeTimerLabel.text = TimeToOvertakeString(this.m_place,
																  this.m_nextPlaceEntry.m_score, 
																  this.m_entry.m_startOfWeekEarnings, 
																  s_gameState.WeeklyEarnings,
																  profitPerSec,
																  true);
			
			this.m_currentEarningsLabel.text 	= Currency.FormatCurrency(s_gameState.WeeklyEarnings, true, 8, 3) + "\n" + Currency.GetDenomination(s_gameState.WeeklyEarnings, 3);
			this.m_startEarningsLabel.text 		= Currency.FormatCurrency(this.m_entry.m_startOfWeekEarnings, true, 8, 3) + "\n" + Currency.GetDenomination(this.m_entry.m_startOfWeekEarnings, 3);
		} 
		else
		{
			this.m_overtakeTimerLabel.text = TimeToOvertakeString(this.m_place,
																  this.m_nextPlaceEntry.m_score, 
																  this.m_entry.m_startOfWeekEarnings, 
																  this.m_entry.m_weeklyEarnings,
																  this.m_entry.m_pps,
																  true);
			
			this.m_currentEarningsLabel.text 	= Currency.FormatCurrency(this.m_entry.m_weeklyEarnings, true, 8, 3) + "\n" + Currency.GetDenomination(this.m_entry.m_weeklyEarnings, 3);
			this.m_startEarningsLabel.text 		= Currency.FormatCurrency(this.m_entry.m_startOfWeekEarnings, true, 8, 3) + "\n" + Currency.GetDenomination(this.m_entry.m_startOfWeekEarnings, 3);
		}
	}
}
