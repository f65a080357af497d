/*
 * Drives the cash-out popup: each update it turns session earnings into claimable investors,
 * expresses them as a multiple of the investors already held, and shows either a countdown or that
 * multiple on a bar and label. OnLink wires the widgets, click handler and in/out animations. The
 * static helpers share the lazily loaded investor formula and the shared game state. Claiming
 * records the multiple, asks the game state to claim with or without a reset, closes the popup
 * after half a second and logs analytics, while the FundsTo helpers invert the formula to find the
 * earnings needed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using GameUtils;
using UnityEngine;

public class InvestorsController : ProgressGamePopupBase
{
	/// <summary>
	/// Chosen by UpdateClaimsValue: Time while a countdown to the first claimable multiple is
	/// shown, Mult once claiming is allowed; only Mult enables the cash-out button.
	/// </summary>
	public enum ClaimState
	{
		Time,
		Mult
	}

	/// <summary>
	/// Growable char buffer: Set copies a string in, Resize grows capacity to 1.5 times the
	/// requested size, and Clear only resets the counters without freeing the array.
	/// </summary>
	public class StrBuilder
	{
		private int m_size;

		private int m_endIndex;

		private char[] m_chars = new char[0];

		public StrBuilder()
		{
		}

		/// <summary>
		/// Grows only, so a smaller request keeps the current array; the new array starts empty, so
		/// callers needing the old characters must copy them aside first.
		/// </summary>
		public void Reserve(int size)
		{
			if (m_chars.Length < size)
			{
				m_chars = new char[size];
			}
		}

		public void Resize(int size)
		{
			ResizeInternal(size);
		}

		/// <summary>
		/// When capacity falls short, the old characters are copied aside, capacity becomes 1.5
		/// times the size (size 10 reserves 15), and the saved characters are copied back to the
		/// front. doCopy false skips this for callers that overwrite everything.
		/// </summary>
		private void ResizeInternal(int size, bool doCopy = true)
		{
			if (m_chars.Length < size)
			{
				char[] old = null;
				if (doCopy && m_size > 0)
				{
					old = new char[m_chars.Length];
					CopyTo(false, ref old);
				}
				Reserve((int)(size * 1.5f));
				if (doCopy && m_size > 0)
				{
					CopyTo(resize: false, ref old, ref m_chars);
				}
			}
			m_size = size;
		}

		public void Clear()
		{
			m_size = 0;
			m_endIndex = 0;
		}

		public void Set(string str)
		{
			char[] array = str.ToCharArray();
			ResizeInternal(array.Length, doCopy: false);
			CopyTo(resize: false, ref array, ref m_chars);
			// m_endIndex holds the index of the last character, so "abc" gives 2.
			m_endIndex = array.Length - 1;
		}

		public int CopyTo(bool resize, ref char[] chars)
		{
			return CopyTo(resize, ref m_chars, ref chars);
		}

		/// <summary>
		/// Copies the shorter of the two lengths, counted in chars; BlockCopy counts bytes, hence
		/// two per char. With resize set and a longer source, the destination is first replaced by
		/// a new array of the source length.
		/// </summary>
		public int CopyTo(bool resize, ref char[] from, ref char[] to)
		{
			int fromLength = from.Length;
			int toLength = to.Length;
			if (resize && fromLength > toLength)
			{
				to = new char[fromLength];
			}
			int count = Math.Min(toLength, fromLength);
			Buffer.BlockCopy(from, 0, to, 0, 2 * count);
			return count;
		}
	}

	/// <summary>
	/// Share of the progress bar given to the countdown phase; the multiple phase fills the
	/// remaining 0.787.
	/// </summary>
	public const double kRampUpOffset = 0.213;

	/// <summary>
	/// Smallest multiple, just above 1x, at which the claim button turns on.
	/// </summary>
	public const double kMinMultiple = 1.001;

	private static Dictionary<double, double> s_investorToBonus = new Dictionary<double, double>
	{
		{ 0.0, 2.0 },
		{ 1000000.0, 3.0 },
		{ 1000000000.0, 4.0 },
		{ 10000000000.0, 5.0 },
		{ 100000000000.0, 6.0 },
		{ 1000000000000.0, 7.0 },
		{ 10000000000000.0, 8.0 },
		{ 100000000000000.0, 9.0 },
		{ 1E+15, 10.0 },
		{ 1E+18, 20.0 },
		{ 1E+21, 30.0 }
	};

	public UIButton m_cashoutButton;

	public UISprite m_cashoutSlider;

	public UISlider m_progressSlider;

	public UILabel m_progressValueLabel;

	/// <summary>
	/// Taken from the config asset's first entry; static so the static helpers can use it, each
	/// loading it on first use if OnLink has not run yet.
	/// </summary>
	private static InvestorFormulaModel s_investorFormula;

	public bool m_enableAnimatorInOut = true;

	private const double divisor = 1E+15;

	private double m_sliderOffset = ConvertToSliderProgress(1.01, 10.0);

	private double m_resetMultiple = 1.0;

	/// <summary>
	/// Extra session earnings added in NewInvestorsClaimable, set by the context-menu Set methods;
	/// any positive value also forces the Mult state.
	/// </summary>
	private static double s_sessionDbgOffset = 0.0;

	/// <summary>
	/// Shared buffer that CountdownTime clears and refills each time it is called.
	/// </summary>
	private static StringBuilder s_countdownBuffer = new StringBuilder(32);

	private void UpdateAcquiredInvestorLabel()
	{
	}

	protected override void OnLink()
	{
		base.OnLink();
		// Registered so the save fixup in OnPostDeserialized runs after each load.
		PersistenceController.Instance.AddOnPostDeserializeCallback(OnPostDeserialized);
		s_investorFormula = GetInvestorConfigAsset().AssetData[0];
		m_cashoutButton = JALDALIXUtil.FindGameObject<UIButton>(base.gameObject, "Button Jump Claims");
		m_cashoutSlider = JALDALIXUtil.FindGameObject<UISprite>(base.gameObject, "Button Claim Jumpers Back");
		m_progressSlider = JALDALIXUtil.FindGameObject<UISlider>(base.gameObject, "Progress Bar Claims");
		m_progressValueLabel = JALDALIXUtil.FindGameObject<UILabel>(base.gameObject, "Label Progress Claims Value");
		m_cashoutButton.onClick.Clear();
		m_cashoutButton.onClick.Add(new EventDelegate(this, "OnClick_OnClaimInvestors"));
		m_transitionAnims.Clear();
		m_transitionAnims.Add(new TransitionAnimation
		{
			m_type = TransitionAnimation.Type.In,
			m_animator = GetComponent<Animator>(),
			m_animStateName = "popup_claimjumpers_in"
		});
		m_transitionAnims.Add(new TransitionAnimation
		{
			m_type = TransitionAnimation.Type.Out,
			m_animator = GetComponent<Animator>(),
			m_animStateName = "popup_claimjumpers_out"
		});
		m_inAnim = "SwipeIn";
		m_outAnim = "SwipeOut";
		Locator.Instance.Register(this);
	}

	public void OnPostDeserialized()
	{
		// One-time migration: saves older than this version get session earnings set to ten times
		// lifetime earnings, and raising the version stops it repeating.
		if (s_gameState.m_version < Versions.GameState.CLAIM_RESET_FIXUP_0)
		{
			s_gameState.m_version = Versions.GameState.CLAIM_RESET_FIXUP_0;
			s_gameState.m_sessionEarnings = s_gameState.m_lifetimeEarnings * 10.0;
		}
	}

	public void OnBuyNoReset()
	{
		// Spends store currency only when enough is held, then claims while keeping progress.
		if (s_gameState.StoreCurrency >= s_investorFormula.m_noResetCost)
		{
			s_gameState.StoreCurrency -= s_investorFormula.m_noResetCost;
			ClaimInvestorsHelper(doReset: false);
		}
	}

	public void OnEnable()
	{
		UpdateDisplay();
		FirebaseWrapper.LogEvent("CashOut_Open");
	}

	public override void ActivateGameObject()
	{
		base.ActivateGameObject();
	}

	public override void DeactivateGameObject()
	{
		base.DeactivateGameObject();
	}

	[ContextMenu("Set 1x")]
	public void Set1X()
	{
		// The offset equals the session earnings that yield the target multiple, since
		// FundsToXMultiplier adds lifetime earnings that are taken off again here.
		s_sessionDbgOffset = FundsToXMultiplier(1.0) - s_gameState.m_lifetimeEarnings;
	}

	[ContextMenu("Set 2x")]
	public void Set2X()
	{
		s_sessionDbgOffset = FundsToXMultiplier(2.0) - s_gameState.m_lifetimeEarnings;
	}

	[ContextMenu("Set 5x")]
	public void Set5X()
	{
		s_sessionDbgOffset = FundsToXMultiplier(5.0) - s_gameState.m_lifetimeEarnings;
	}

	[ContextMenu("Set 10x")]
	public void Set10X()
	{
		s_sessionDbgOffset = FundsToXMultiplier(10.0) - s_gameState.m_lifetimeEarnings;
	}

	[ContextMenu("Set 99x")]
	public void Set99X()
	{
		s_sessionDbgOffset = FundsToXMultiplier(99.0) - s_gameState.m_lifetimeEarnings;
	}

	/// <summary>
	/// Runs each update; copies the values from UpdateClaimsValue into the button fill, bar and
	/// label, enabling the button only in the Mult state.
	/// </summary>
	public override void ChildUpdate()
	{
		UpdateClaimsValue(out var state, out var text, out var buttonFill, out var sliderValue);
		m_cashoutSlider.fillAmount = buttonFill;
		m_progressSlider.value = sliderValue;
		m_progressValueLabel.text = text;
		if (state == ClaimState.Mult)
		{
			m_cashoutButton.isEnabled = true;
		}
		else
		{
			m_cashoutButton.isEnabled = false;
		}
	}

	/// <summary>
	/// Also stores the claimable investor count in the game state and returns the seconds still
	/// needed, which is 0 in the Mult state. Example with max multiple 10 and multiple 5:
	/// oneXProgress 0.1, sliderProgress 0.5, bar 0.213 + 0.4 / 0.9 * 0.787 ≈ 0.563. In the Time
	/// state the bar rises over the last 48 hours (172800 s): with 86400 s left it reads 0.5 *
	/// 0.213 ≈ 0.107.
	/// </summary>
	public static double UpdateClaimsValue(out ClaimState state, out string text, out float buttonFill, out float sliderValue)
	{
		s_gameState.NewInvestors = NewInvestorsClaimable();
		double maxMultiple = GetMaxMultiple();
		double multiple = CalculateCurrentMultiple(s_gameState);
		double oneXProgress = 1.0 / maxMultiple;
		double progressRange = 1.0 - oneXProgress;
		float sliderProgress = ConvertToSliderProgress(multiple, maxMultiple);
		double secondsLeft = 0.0;
		// Session earnings needed for the 1.001 multiple; FundsToXMultiplier includes lifetime
		// earnings, so they are subtracted.
		double sessionEarningsNeeded = FundsToXMultiplier(kMinMultiple) - s_gameState.m_lifetimeEarnings;
		// The claim is offered once the multiple reaches 1.001, when a debug offset is active, or
		// once session earnings pass the session earnings that yield that multiple.
		if (multiple >= kMinMultiple || s_sessionDbgOffset > 0.0 || s_gameState.SessionEarnings > sessionEarningsNeeded)
		{
			buttonFill = sliderProgress;
			sliderValue = (float)(kRampUpOffset + (sliderProgress - oneXProgress) / progressRange * 0.787);
			text = $"{Math.Max(1.0, multiple):0.00}x";
			state = ClaimState.Mult;
		}
		else
		{
			double profitPerSec = ProgressGameBase.State.TotalProfitPerSec(s_gameState);
			secondsLeft = sessionEarningsNeeded - s_gameState.SessionEarnings;
			// Remaining earnings over income per second gives the wait; zero income is labelled
			// "Infinite" below.
			secondsLeft /= profitPerSec;
			buttonFill = 0f;
			sliderValue = (float)(Math.Max(0.0, 172800.0 - secondsLeft) / 172800.0 * kRampUpOffset);
			if (profitPerSec == 0.0)
			{
				text = "Infinite";
			}
			else
			{
				text = CountdownTime(secondsLeft, ref s_countdownBuffer);
			}
			state = ClaimState.Time;
		}
		return secondsLeft;
	}

	/// <summary>
	/// Splits seconds into whole hours, minutes and seconds, so 3725 gives "1h 2m 5s". Above 180
	/// hours only the hour count is shown, formatted by the currency helper with " hrs".
	/// </summary>
	public static string CountdownTime(double seconds, ref StringBuilder sb)
	{
		double hours = Math.Floor(seconds / 3600.0);
		double minutes = Math.Floor((seconds - hours * 3600.0) / 60.0);
		seconds = Math.Floor(seconds - hours * 3600.0 - minutes * 60.0);
		sb.Length = 0;
		if (hours > 180.0)
		{
			Currency.Value8PlacesAndDenominationThreshold2(hours, isDollars: false, ref sb);
			sb.Append(" hrs");
			return sb.ToString();
		}
		sb.Append(hours);
		sb.Append("h ");
		sb.Append(minutes);
		sb.Append("m ");
		sb.Append(seconds);
		sb.Append("s");
		return sb.ToString();
	}

	/// <summary>
	/// Returns the multiple as a fraction of the max, or 0 below 1x. Past five sixths of the max it
	/// switches to 0.8333 plus multiple/100 of the last sixth, so with max 10 a multiple of 50
	/// gives about 0.917, reaching 1 only at 100x.
	/// </summary>
	public static float ConvertToSliderProgress(double profitMultiple, double maxMultiple)
	{
		double progress = profitMultiple / maxMultiple;
		if (profitMultiple < 1.0)
		{
			return 0f;
		}
		if (progress > 0.833333333333333)
		{
			progress = 0.833333333333333 + profitMultiple / 100.0 * 0.166666666666666;
		}
		return (float)progress;
	}

	public static double GetMaxMultiple()
	{
		if (s_investorFormula == null)
		{
			s_investorFormula = GetInvestorConfigAsset().AssetData[0];
		}
		return s_investorFormula.m_maxMultiplePerSession;
	}

	private double CalculateCurrentMultiple()
	{
		return CalculateCurrentMultiple(s_gameState);
	}

	public static double CalculateCurrentMultiple(ProgressGameBase.State state)
	{
		if (s_investorFormula == null)
		{
			s_investorFormula = GetInvestorConfigAsset().AssetData[0];
		}
		// The multiple is the power of the claimable investors over the power of those held, with
		// held power clamped to at least 1 so a player with no investors still gets a finite
		// value.
		double investorPower = state.Investors * state.InvestorBonus;
		double newInvestorPower = NewInvestorsClaimable(state) * state.InvestorBonus;
		return Math.Max(0.0, newInvestorPower / Math.Max(1.0, investorPower));
	}

	public static double NewInvestorsClaimable(ProgressGameBase.State state)
	{
		if (s_investorFormula == null)
		{
			s_investorFormula = GetInvestorConfigAsset().AssetData[0];
		}
		// Investors grow with the square root of session earnings plus the debug offset over the
		// formula divisor, scaled and floored; a result under 1 counts as none.
		double investors = Math.Floor(s_investorFormula.m_multiplier * Math.Sqrt(Math.Max(0.0, state.SessionEarnings + s_sessionDbgOffset) / s_investorFormula.m_divisor));
		return Math.Max(0.0, investors < 1.0 ? 0.0 : investors);
	}

	/// <summary>
	/// Inverts the investor and multiple formulas: needed investors = multiple * held power /
	/// bonus, earnings = divisor * (investors / multiplier)^2, plus lifetime earnings. Held power
	/// 2, bonus 0.02 and multiple 2 need 200 investors. A zero bonus is first computed and written
	/// back to the state.
	/// </summary>
	public static double FundsToMaxMultiplier(ProgressGameBase.State state, double multiple)
	{
		if (s_investorFormula == null)
		{
			s_investorFormula = GetInvestorConfigAsset().AssetData[0];
		}
		double bonus = state.InvestorBonus;
		if (bonus == 0.0)
		{
			bonus = state.InvestorBonus = CalculateBonusPerentage();
		}
		double investorPower = Math.Max(1.0, state.Investors * bonus);
		double fundsRatio = Math.Pow(investorPower * multiple / (bonus * s_investorFormula.m_multiplier), 2.0);
		return s_investorFormula.m_divisor * fundsRatio + state.m_lifetimeEarnings;
	}

	public static double FundsToMaxMultiplier(ProgressGameBase.State state = null)
	{
		if (s_investorFormula == null)
		{
			s_investorFormula = GetInvestorConfigAsset().AssetData[0];
		}
		return FundsToMaxMultiplier(state ?? s_gameState, s_investorFormula.m_maxMultiplePerSession);
	}

	public static double FundsToXMultiplier(double multX)
	{
		if (s_investorFormula == null)
		{
			s_investorFormula = GetInvestorConfigAsset().AssetData[0];
		}
		return FundsToMaxMultiplier(s_gameState, multX);
	}

	public static double NewInvestorsClaimable()
	{
		return NewInvestorsClaimable(s_gameState);
	}

	public void OnClick_OnClaimInvestors()
	{
		ClaimInvestorsHelper();
	}

	/// <summary>
	/// Starts at 0.02 and walks every bonus entry, keeping the last whose activation magnitude is
	/// at most the whole part of log10 of lifetime earnings; 5e9 gives magnitude 9.
	/// </summary>
	public static double CalculateBonusPerentage(ProgressGameBase.State state = null)
	{
		ProgressGameBase.State current = state ?? s_gameState;
		double bonus = 0.02;
		if (s_investorFormula == null)
		{
			s_investorFormula = GetInvestorConfigAsset().AssetData[0];
		}
		int magnitude = (int)Math.Log10(current.m_lifetimeEarnings);
		for (int i = 0; i < s_investorFormula.m_bonusData.Count; i++)
		{
			if (magnitude >= s_investorFormula.m_bonusData[i].m_activateAtMagnitude)
			{
				bonus = s_investorFormula.m_bonusData[i].m_bonus;
			}
		}
		return bonus;
	}

	private void ClaimInvestorsHelper(bool doReset = true)
	{
		// Taken before ClaimInvestors changes the state it is computed from; LogLevelUp reads it.
		m_resetMultiple = CalculateCurrentMultiple(s_gameState);
		s_gameState.ClaimInvestors(doReset);
		UpdateAcquiredInvestorLabel();
		Locator.Instance.Locate<SoundController>().PlaySound("JumpClaims");
		// A reset claim runs DoClaimInvestors; a no-reset claim only refreshes the progress
		// labels.
		if (doReset)
		{
			DoClaimInvestors();
		}
		else
		{
			UpdateProgressControllerLabels("all");
		}
		UpdateDisplay();
		// Closes the popup half a second after the claim.
		Scheduler.ScheduleTask(DateTime.Now + TimeSpan.FromMilliseconds(500.0), null, BackToMain);
		StartCoroutine(LogLevelUp());
	}

	/// <summary>
	/// Buckets the reset: above 10 logs Reset_&gt;10, below 2 Reset_&lt;2, otherwise the truncated
	/// multiple, so exactly 10 logs Reset_10. The level-up score is the order of magnitude of
	/// lifetime earnings.
	/// </summary>
	private IEnumerator LogLevelUp()
	{
		if (m_resetMultiple > 10.0)
		{
			FirebaseWrapper.LogEvent("Reset_>10");
		}
		else if (m_resetMultiple < 2.0)
		{
			FirebaseWrapper.LogEvent("Reset_<2");
		}
		else
		{
			FirebaseWrapper.LogEvent("Reset_" + (int)m_resetMultiple);
		}
		FirebaseWrapper.LogEvent(Firebase.Analytics.FirebaseAnalytics.EventLevelUp, new Firebase.Analytics.Parameter(Firebase.Analytics.FirebaseAnalytics.ParameterScore, Math.Floor(Math.Log10(Math.Max(1.0, s_gameState.m_lifetimeEarnings)))));
		yield return 0;
	}

	private void BackToMain(object data, GameUtils.ITask timer)
	{
		DeactivateGameObject();
	}

	private void UpdateDisplay()
	{
		UpdateAcquiredInvestorLabel();
	}
}
