/*
 * Runs a threaded progress-game simulation that searches a graph of game-state tiles.
 * SimulationControllerBase builds a starting state from content stats, wraps it in a root Tile and
 * PlannerNode, and on a worker thread repeatedly expands and re-sorts an open list through virtual
 * hooks whose base versions stop after one pass. Each pass copies the leading node's stats into
 * volatile fields and a message string, which Update pushes to a label when a message counter
 * changes. Tile and PlannerNode both sort in descending order of their scores.
 */
using UnityEngine;
using System.Collections;
using System.Threading;
using System.Collections.Generic;
using GameUtils;
using System;

/// <summary>
/// Wraps a Tile for the planner, sharing the tile's state object and snapshotting its progress
/// counters and elapsed game time when constructed.
/// </summary>
public class PlannerNode : System.IComparable
{
	public Tile m_tile;
	public ProgressGameBase.State m_state;
	public PlannerNode m_parent;

	/// <summary>
	/// CompareTo orders nodes by m_heuristicCost alone.
	/// </summary>
	public double m_heuristicCost = 1;
	public double m_givenCost = 1;
	public double m_finalCost = 2;

	public double m_unlockProgress;
	public double m_upgradeProgress;
	public double m_managerUpgradeProgress;
	public double m_investorUpgradeProgress;
	public int m_totalResets;
	public double m_totalProgress;
	public double m_investorsOwned;
	public double m_lifeTimeEarnings;
	public Double m_timePassed;
	public string m_timeStamp = "0:0:0";
	public double m_timePurchasedSec;
	public double m_lastTimePurchasedSec;
	public double m_purchseTimeDeltaSec;

	private bool m_scoreDirty = true;
	private static bool s_tsvRowHeaderWritten = false;

	public PlannerNode( Tile tile )
	{
		m_tile = tile;
		m_state = tile.m_state;
		CalculateScore();
	}

	public void CalculateScore()
	{
		// The dirty flag is private and is cleared here with nothing in this class setting it
		// again, so only the first call copies stats; later state changes are not reflected.
		if( m_scoreDirty )
		{
			SetupStats();
			SetTimeStats();
			
			m_scoreDirty = false;
		}
	}

	public void SetupStats()
	{
		m_unlockProgress = m_state.m_unlockProgress;
		m_upgradeProgress = m_state.m_upgradeProgress;
		m_managerUpgradeProgress = m_state.m_managerUpgradeProgress;
		m_investorUpgradeProgress = m_state.m_investorUpgradeProgress;
		m_totalProgress = m_state.m_totalUpgradeProgress;
		m_investorsOwned = m_state.Investors;
		m_lifeTimeEarnings = m_state.m_lifetimeEarnings;
		m_totalResets = (int)m_state.m_resets;
	}

	public void SetTimeStats()
	{
		TimeSpan time = TimeSpan.FromSeconds( m_tile.m_gameTimeStamp );

		m_timePassed = m_tile.m_gameTimeStamp;
		// Hours excludes whole days and the parts are not zero-padded, so 93784 s (1 day 2 h 3 min
		// 4 s) gives "2:3:4".
		m_timeStamp = time.Hours.ToString() + ":"  + time.Minutes.ToString() + ":" + time.Seconds.ToString();
	}

	
	
	public int CompareTo( object obj )
	{
		// obj must be a PlannerNode; any other type leaves other null and the field access throws.
		PlannerNode other = obj as PlannerNode;

		// These are flipped because we want the closest to a completed sim sorted to the begining 
		if( m_heuristicCost > other.m_heuristicCost )
		{
			return -1;
		}
		else if( m_heuristicCost < other.m_heuristicCost )
		{
			return 1;
		}
		
		return 0;
	}

	public List<string> CreateTSVRows()
	{
		List<string> tsvRows = new List<string>();

		Dictionary<string, ProgressController.PCState>.ValueCollection collection = m_state.m_progressControllerState.Values;
		
		foreach( ProgressController.PCState state in collection )
		{
			// The flag is static and shared by every PlannerNode, so only the first entry written
			// by any node asks for a header.
			tsvRows.Add( state.CreateTSVEntry( !s_tsvRowHeaderWritten ) );
			s_tsvRowHeaderWritten = true;
		}

		return tsvRows;
	}
}

// This is the base class for a simulation
public class SimulationControllerBase : ProgressGameBase
{
	/// <summary>
	/// One play-schedule segment whose m_totalIterations is the running total at its end, so it
	/// covers the m_iterations indices just before that total.
	/// </summary>
	[System.Serializable]
	public class Iteration
	{
		
		public int m_iterations;
		public double m_timeStep;
		public string m_playTime;
		public int m_totalIterations;
		public string m_totalTime;

		
		/// <summary>
		/// Returns the first segment whose half-open range [total - iterations, total) holds
		/// samplerIter, or null; with 10 iterations and a total of 30 it covers 20 to 29.
		/// </summary>
		public static Iteration FindSample( System.Collections.Generic.List< Iteration > iterList, int samplerIter )
		{
			foreach( Iteration iter in iterList )
			{
				int startIter = iter.m_totalIterations - iter.m_iterations;
				
				if( samplerIter >= startIter &&
				   samplerIter < iter.m_totalIterations )
				{
					return iter;
				}
			}
			
			return null;
		}
	}
	
	public UILabel m_outputLabel;
	
	public string[] m_mineProgressStatsArr = new string[ 10 ]; 
	public volatile string m_mineProgressStats;
	
	/// <summary>
	/// These volatile display fields are written by UpdateProgress on the worker thread and read
	/// when DisplayProgress builds the label text.
	/// </summary>
	public volatile float m_totalPercentComplete;
	public volatile float m_unlocksPercentComplete;
	public volatile float m_upgradesPercentComplete;
	public volatile float m_managersPercentComplete;
	public volatile float m_investorsPercentComplete;
	public volatile float m_resets;
	public volatile float m_daysPlayed;
	public volatile float m_hoursPlayed;
	public volatile float m_minutesPlayed;
	public volatile int m_totalResets;
	public volatile float m_buyRate;
	public volatile float m_completion;
	public volatile string m_timeToComplete;
	
	public int				m_workerThreadCount = 2;
	public double			m_timeStepMin = 30;			// in seconds
	public double			m_timeStepMax = ( 60 * 60 * 8 );
	public double 			m_dailyFrequency = 1;
	public double			m_gameTimeFrameDays = (365 * 1.5);	// 1.5 years
	public double			m_iterationsInGraph = 1440; // 24 hours * 60 mintes = 1440 minutes
	public AnimationCurve   m_dailyCurve = AnimationCurve.Linear( 0, 1, 1, 0 );
	
	public string 			m_spreadSheetName = "progressgame_data";
	
	public volatile string 	m_minesOwned = "0";
	public volatile string 	m_funds = "0";
	public volatile string 	m_investorsAvailable = "0";
	public long				m_realTimeStart;
	public long 			m_realRunTimeTicks;
	public volatile string 	m_lifetimeEarnings = "0";
	public volatile string 	m_investors = "0";
	public volatile string 	m_investorBonusStr = "0";
	public volatile string	m_status;
	
	/// <summary>
	/// Fixed seed so runs repeat the same random sequence; StartSimulation reseeds it with the same
	/// value each run.
	/// </summary>
	protected System.Random m_timeRng = new System.Random( 8 );
	protected double		m_currentGameTime;
	protected string		m_tsvOutputString;
	protected string 		m_tsvOutputPath = "./";
	
	public List< Iteration > m_playSchedule = new List< Iteration >();
	
	public TimeSpan m_realRunTime;
	public int 		m_iterationCount;
	public uint		m_iterationCountLimit;
	
	protected Thread 	m_workerThread;
	
	protected volatile bool 	m_startingSimulation;
	protected volatile bool 	m_abortSimulation;
	protected int				m_unlocks;
	protected int				m_maxUnlocks;
	private int					m_upgradesIndex;
	private int					m_manUpgradesIndex;
	private int					m_invUpgradesIndex;
	
	protected Queue< string >	m_uiOuput;
	protected object			m_queueLock;
	/// <summary>
	/// m_uiMessage holds the latest full label text and m_uiMessageCount counts publications;
	/// Update compares the count with m_uiLastMessageCount to detect a new message.
	/// </summary>
	protected string			m_uiMessage = string.Empty;
	protected long				m_uiMessageCount = 0;
	protected long				m_uiLastMessageCount = 0;
	protected double			m_gameTimeStepSeconds = 30f;
	
	// For TSV Outputs
	private static bool s_tsvRowHeaderWritten = false;
	
	// config testing
	public double 				m_goldBonusIntervalSec = 7200f * 60f;
	
	// Caching 
	public bool m_cacheResults = true;
	public bool m_writeReport = true;
	public int m_reportFreq = 10;
	
	// Cache Burst Writing
	public bool m_cacheBurstWrite = true;
	public int m_mbPerCacheLine = 266;
	public int m_maxCacheItemCount = 1024*512; // Max cache item count, when writing in burst mode
	public int m_bytesPerCacheItem = 2000; // Max bytes per cache item, when writing in burst mode
	public bool m_keepInMemory = true;
	
	public double GameTimeStepSeconds { get { return m_gameTimeStepSeconds; } }
	
	public bool ThreadRunning { get { return ( m_workerThread != null && m_workerThread.IsAlive ); } }

	// Find reference to components
	protected override void OnLink()
	{
		// Runs on every StartSimulation: finds the output label under this object and the scene's
		// ContentStats, prepares its stats data and registers it with the Locator.
		m_outputLabel = JALDALIXUtil.FindGameObject<UILabel>( gameObject, "progress label" );
		
		ContentStats stats = GameObject.Find( "ContentStats" ).GetComponent< ContentStats >();
		stats.Link();
		stats.SetupStatsData();
		
		Locator.Instance.Register( stats );
	}
	
	[ContextMenu( "StopSimulation" )]
	public void StopSimulation()
	{
		// Only raises a flag; the worker loop in DoSimulation checks it once per pass, so the
		// current pass completes before the thread stops.
		m_abortSimulation = true;
	}
	
	public bool IsAborting()
	{
		return m_abortSimulation;
	}
	
	public bool IsStarting()
	{
		return m_startingSimulation;
	}
	
	[ContextMenu( "StartSimulation" )]
	public void StartSimulation()
	{
		// Stays true while the UI pump, counters and content stats are set up and the thread is
		// started, which IsStarting reports.
		m_startingSimulation = true;
		
		// Reset UI pump
		m_uiOuput = new Queue<string>();
		m_queueLock = new object();
		m_uiMessage = string.Empty;
		m_uiMessageCount = 0;
		
		OnLink();
		ResetCounters();
		
		if( ProgressGameBase.s_contentStats == null )
		{
			ProgressGameBase.s_contentStats = GameObject.Find( "ContentStats" ).GetComponent< ContentStats >();
		}
		
		m_timeRng = new System.Random( 8 );
		
		ProgressGameBase.State outputState = new ProgressGameBase.State();
		
		m_workerThread = new Thread( DoSimulation );
		m_workerThread.Start();
		
		m_startingSimulation = false;
	}
	
	void Update()
	{
		// NOTE - we no longer read the state of simulation variable here
		// the simulation ui was cripling performance on hugely delayed queue
		if( m_uiLastMessageCount != m_uiMessageCount )
		{
			// The count acts as a version number: the label is refreshed only when it differs from
			// the last version seen, so an unchanged message costs no label update.
			Interlocked.Exchange( ref m_uiLastMessageCount, m_uiMessageCount );
			
			string output = string.Empty;
			Interlocked.Exchange( ref output, m_uiMessage );
			
			m_outputLabel.text = output;
		}
		
		long runTicks = 0;
		// Converts the ticks published by UpdateProgress into m_realRunTime, which DisplayProgress
		// formats into the label text.
		Interlocked.Exchange( ref runTicks, m_realRunTimeTicks );
		m_realRunTime = TimeSpan.FromTicks( runTicks );
	}
	
	[ContextMenu( "Set TSV Output Directory" )]
	public void SetTSVOutputPath()
	{
	}
	
	public virtual void DoSimulation()
	{
		// Builds one controller state per configured mine, keyed by mine id; every model id needs
		// an unlock entry or the dictionary lookup throws.
		ProgressGameBase.State outputState = new ProgressGameBase.State();
		foreach( MineConfigModel model in ProgressGameBase.s_contentStats.m_progressBars.AssetData )
		{
			ProgressController.PCState pcState = new ProgressController.PCState();
			pcState.SetUnlockData( ProgressGameBase.s_contentStats.m_unlockDictionary[ model.m_id ] );
			pcState.SetProgressId( model.m_id );
			pcState.SetConfig( model , ref outputState );
			pcState.UpdateProfitPerSec();
			outputState.m_progressControllerState.Add( model.m_id, pcState );
		}
		// The run starts owning one of mine "0", so a config without that id throws
		// KeyNotFoundException here.
		outputState.m_progressControllerState[ "0" ].m_numberOwned = 1;
		
		// Tile Graph Descent
		Tile initialTile = new Tile( outputState );
		
		Dictionary< Tile, PlannerNode > nodes = new Dictionary< Tile, PlannerNode >();
		
		PlannerNode node = new PlannerNode( initialTile );
		
		// visitedNodes is the same dictionary object as nodes, not a copy.
		Dictionary< Tile, PlannerNode > visitedNodes = nodes;
		visitedNodes[ initialTile ] = node;
		
		// Stack of next moves assuming we pick the best
		List< PlannerNode > openList = new List< PlannerNode >();
		openList.Add( node );
		
		// Cleared here, so a StopSimulation call made before this point does not stop the new run.
		m_abortSimulation = false;
		PlannerNode current = openList[ 0 ];
		while( !m_abortSimulation )
		{
			UpdateProgress( current );
			
			// Attempt to Descend
			if( !ProcessSimulation( ref openList ) )
			{
				// A false return ends the search; the base ProcessSimulation always returns false,
				// so without an override the loop makes one pass.
				break;
			}
			 
			// ProcessStimulation uses current as its enqueue position, but we want to use the tip of the stack as the action branch
			PostProcessSort( ref openList );
			// Overrides must leave openList non-empty, since the next pass reports openList[0].
			current = openList[ 0 ];
		}
		
		// Get the final state
		UpdateProgress( current );
		DisplayProgress();
		
		// Reset after the loop so IsAborting reads false once the thread has finished.
		m_abortSimulation = false;
	}

	// Descend into children of goal
	protected virtual bool ProcessSimulation( ref List< PlannerNode > openList )
	{
		return false;
	}

	protected virtual void PostProcessSort( ref List< PlannerNode > openList )
	{
		// nothing to do
	}
	
	protected virtual void UpdateProgress( PlannerNode current )
	{
		long ticks = System.DateTime.Now.Ticks - m_realTimeStart;
		Interlocked.Exchange( ref m_realRunTimeTicks, ticks );
		
		// Funds are shown as a power of ten: 999 gives log10(1000) = 3, shown as "$10^3"; adding 1
		// keeps zero funds at 10^0.
		m_funds = "$10^"+System.Math.Log10( 1 + current.m_tile.m_state.Funds );
		m_minesOwned = current.m_tile.m_minesOwned.ToString();
		m_totalPercentComplete = (float)current.m_totalProgress;
		m_unlocksPercentComplete = (float)current.m_unlockProgress;
		m_upgradesPercentComplete = (float)current.m_upgradeProgress;
		m_managersPercentComplete = (float)current.m_managerUpgradeProgress;
		m_investorsPercentComplete = (float)current.m_investorUpgradeProgress;
		
		TimeSpan time = TimeSpan.FromSeconds( current.m_timePassed );
		m_daysPlayed = time.Days;
		m_hoursPlayed = time.Hours;
		m_minutesPlayed = time.Minutes;
			
		m_investorsAvailable = InvestorsController.NewInvestorsClaimable( current.m_tile.m_state ).ToString( "E" );
		m_investors = current.m_investorsOwned.ToString( "E" );
		m_investorBonusStr = current.m_state.InvestorBonus.ToString( "E" ) + " from ( " +
								current.m_state.Investors.ToString( "E" ) + " * " +
								InvestorsController.CalculateBonusPerentage( current.m_tile.m_state ) + ")";
		m_lifetimeEarnings = current.m_lifeTimeEarnings.ToString( "E" );
		m_buyRate = (float)current.m_tile.m_buyRate;
		
		// Seconds to hours, so 7200 s becomes 2, then formatted by Currency with an upper-cased
		// denomination suffix.
		double hoursToComplete = current.m_tile.m_timeToComplete / (3600.0);
		m_timeToComplete = Currency.Value(hoursToComplete, false, 5, 3) + " " + Currency.GetDenomination(hoursToComplete, 2).ToUpper();
		
		// The counter indexes m_mineProgressStatsArr, which holds ten slots.
		int counter = 0;
		foreach( ProgressController.PCState state in current.m_state.m_progressControllerState.Values )
		{
			// The owned count is shown as "E" when m_fundsLeft is zero; each line ends in a
			// newline so the concatenation below stacks them.
			m_mineProgressStatsArr[ counter ] = "Mine" + counter + 
				":\t" + ( state.m_fundsLeft != 0 ? state.m_numberOwned.ToString() : "E" ) +
				"\tProg " + ( 100.0f * state.TotalProgress() ).ToString( "f1" ) +
				"  PPS " + ( state.m_profitPerSec ).ToString( "e1" ) +
				"  PB " + ( state.m_profitBonus ).ToString( "e1" ) +
				"  TB " + ( state.m_timeBonus ).ToString( "e1" ) +
				"  TTC " + state.m_secondsToComplete.ToString( "e1" ) + "\n";
			counter++;
		}
		m_mineProgressStats = string.Concat( m_mineProgressStatsArr );
	}
	
	protected void DisplayProgress( string prefix = "", string postfix = "" )
	{
		// With no label, no message is published and Update has nothing new to show.
		if( m_outputLabel != null )
		{
			string output = prefix + "----------------------------------\nReal Time: H:" + m_realRunTime.Hours + 
						"M:" + m_realRunTime.Minutes + "S:" + m_realRunTime.Seconds + "\n" +
						"Completion Stats:\n" + 
						"Funds: " + m_funds + 
						"\nMines Owned: " + m_minesOwned +
						"\nBuy Rate: " + m_buyRate +
						"\nHours To Complete: " + m_timeToComplete + 
						"\n" +
						m_mineProgressStats +
						"Investor Available: " + m_investorsAvailable +
						"\nTotal Game Completion: " + m_totalPercentComplete * 100.0f + "%" +
						"\nUnlock LevelUp: " + m_unlocksPercentComplete *100.0f + "%" +
						"\nUpgrades: " + m_upgradesPercentComplete * 100.0f + "%" + 
						"\nManagers: " + m_managersPercentComplete * 100.0f + "%" +
						"\nInvestor: " + m_investorsPercentComplete * 100.0f + "%" + 
						"\nInvestorBonus: " + m_investorBonusStr + "" +
									"\n------------------" +
						"\nPlay Session Stats" +
						"\nLifetime Earnings: " + m_lifetimeEarnings +
						"\nInvestors Acquired: " + m_investors +
						"\nInvestor Resets: " + m_resets +
						"\nDays Played: " + m_daysPlayed +
						"\nHours Played: " + m_hoursPlayed +
						"\nMinutes Played: " + m_minutesPlayed +
						"\n" + postfix;
			
			// The text is stored before the count is incremented, so when Update sees the new
			// count the matching text is already in place.
			Interlocked.Exchange< string >( ref m_uiMessage, output );
			Interlocked.Increment( ref m_uiMessageCount );
		}
	}
	
	protected virtual void ResetCounters()
	{
		// Clears the static mine-cost total on ProgressGameBase.State and gives the stats array a
		// fresh ten slots.
		ProgressGameBase.State.s_costOfAllMines = 0;
		m_mineProgressStatsArr = new string[10];

		// members in the monobehvoir
		m_investorsAvailable = "0";
		m_daysPlayed = 0;
		m_hoursPlayed = 0;
		m_minutesPlayed = 0;
		m_investorBonusStr = "0";
		
		m_buyRate = 0;
		m_timeToComplete = string.Empty;
		m_totalPercentComplete = 0.0f;
		m_unlocksPercentComplete = 0.0f;
		m_upgradesPercentComplete = 0.0f;
		m_managersPercentComplete = 0.0f;
		m_investorsPercentComplete = 0.0f;
		m_lifetimeEarnings = "0";
		m_investors = "0";
		m_investorBonusStr = "0";
		m_resets = 0;
		
		m_totalResets = 0;
		m_buyRate = 0;
		
		m_realTimeStart = System.DateTime.Now.Ticks;
		m_realRunTime = TimeSpan.FromSeconds( 0 );
	}
	
	/// <summary>
	/// Unlike PlannerNode.CreateTSVRows, this passes the header flag to every entry, so writeHeader
	/// true asks each mine's entry for a header.
	/// </summary>
	public static List< string > CreateTSVRows( ProgressGameBase.State gameState, bool writeHeader = false )
	{
		List< string > tsvRows = new List<string>();
		
		Dictionary< string, ProgressController.PCState >.
		ValueCollection collection = gameState.m_progressControllerState.Values;
		
		foreach( ProgressController.PCState state in collection )
		{
			tsvRows.Add( state.CreateTSVEntry( writeHeader ) );
		}
		
		return tsvRows;
	}

}

/// <summary>
/// Cacheable node in the state graph holding one game state, its parent handle and child ids, and
/// the cost, profit and progress figures computed at construction.
/// </summary>
[System.Serializable]
public class Tile : System.IComparable, ILRUCacheItem
{
	public ProgressGameBase.State m_state;
	public uint m_parentHandle;
	public Tile m_parentRef;
	[System.NonSerialized]
	private List< Tile > m_childTiles = new List< Tile >();
	public List< uint > m_childIds = new List< uint >(); //from child
	
	public uint m_edgeMinId;
	public uint m_edgeMaxId;
	public uint m_depth;
	public bool m_childrenGenerated = false;
	public double m_gameTimeStamp;
	
	public int m_upgradesIndex;
	public int m_manUpgradesIndex;
	public int m_invUpgradesIndex;
	
	public double m_progress;
	public double m_buyAmount;
	public double m_buyRate;
	public double m_buyAmountSum;
	public double m_startTimeToComplete = double.MaxValue;
	public double m_timeToComplete = double.MaxValue;
	public double m_minTimeToComplete = double.MaxValue;
	public double m_timeToCompleteDelta;
	public double m_totalPPS;
	public double m_maxTotalPPS;
	public double m_lastGoldUpgradeTime = 0;
	
	public int m_minesOwned = 0;
	public Dictionary< string, int > m_minesOwnedByType = new Dictionary<string, int>();
	
	/// <summary>
	/// The BuyMine values match the mine ids "0" to "9", which MineIDToType relies on.
	/// </summary>
	public enum Type : int
	{
		Start = -2,
		Mine = -1,
		BuyMine0 = 0,
		BuyMine1 = 1,
		BuyMine2 = 2,
		BuyMine3 = 3,
		BuyMine4 = 4,
		BuyMine5 = 5,
		BuyMine6 = 6,
		BuyMine7 = 7,
		BuyMine8 = 8,
		BuyMine9 = 9,
		BuyUpgrade = 10,
		BuyManagerUpgrade = 11,
		BuyInvestorUpgrade = 12,
		DoInvestorReset = 13,
		Wait = 14,
		Invalid = 15
	}
	
	public Type m_type = Type.Start;
	
	// GRAPH CACHE BASE MEMBER
	public uint m_tileId;
	private uint m_elevationId;
	
	public Tile(){}

	// Use this for root node only
	public Tile( ProgressGameBase.State state )
	{
		// Root tile: id, depth and time stamp stay zero, m_maxTotalPPS starts at this tile's own
		// profit rate and m_minTimeToComplete stays at double.MaxValue.
		m_state = state;
		
		CalculateMinesOwned();
		m_progress = CalculateProgress( null );
	}
	
	// Use this for decendant nodes
	public Tile( Type type, double gameTimeStepSeconds, ProgressGameBase.State state, Tile parentTile, uint depth = 0 )
	{
		m_type = type;
		m_state = state;
		// Takes the parent's current tile id, so the parent must have its cache handle set before
		// children are built.
		m_parentHandle = parentTile.m_tileId;
		m_gameTimeStamp = parentTile.m_gameTimeStamp + gameTimeStepSeconds;
		SetIndexTracking = parentTile;
		CalculateMinesOwned();
		
		m_progress = CalculateProgress( parentTile );
		m_depth = depth;
		m_lastGoldUpgradeTime = parentTile.m_lastGoldUpgradeTime;
	}
	
	public static Type MineIDToType( string id )
	{
		// Only the exact strings "0" to "9" map to a buy type; "10", " 1" or null return Invalid.
		if( id == "0" )
			return Type.BuyMine0;
		else if( id == "1" )
			return Type.BuyMine1;
		else if( id == "2" )
			return Type.BuyMine2;
		else if( id == "3" )
			return Type.BuyMine3;
		else if( id == "4" )
			return Type.BuyMine4; 
		else if( id == "5" )
			return Type.BuyMine5;
		else if( id == "6" )
			return Type.BuyMine6;
		else if( id == "7" )
			return Type.BuyMine7;
		else if( id == "8" )
			return Type.BuyMine8;
		else if( id == "9" )
			return Type.BuyMine9;
		else
			return Type.Invalid;
	}
	
	//////////// Implement Cacheability for Disk IO and Cache Pressure Reduction ////////////
	public long GetCacheHandle()
	{
		return m_tileId;
	}
	
	public void SetCacheHandle( long handle )
	{
		// Handles are stored as 32-bit ids; the cast keeps only the low 32 bits of larger values,
		// since C# casts are unchecked by default.
		m_tileId = (uint)handle;
	}
	
	public long GetSortId()
	{
		return m_elevationId;
	}
	
	public void SetSortId( long elevation )
	{
		m_elevationId = (uint)elevation;
	}
	
	public List< Tile > GetChildTile()
	{
		return m_childTiles;
	}
	////////////////////////////////////////
	
	public Tile SetIndexTracking
	{
		set
		{
			m_upgradesIndex = value.m_upgradesIndex;
			m_manUpgradesIndex = value.m_manUpgradesIndex;
			m_invUpgradesIndex = value.m_invUpgradesIndex;
		}
	}
	
	// Cost is the primary metric for generating progress, but it also should be a metric
	// for minimizing the number of moves.
	private double CalculateProgress( Tile parent ) 
	{ 
		// Refreshes the state first, since the cost, profit and progress fields read below come
		// from it.
		m_state.CalculateProgress();
		
		// Must calculate these after UpdateContext
		double cost = ProgressGameBase.State.CostOfAllMines( m_state );
		m_totalPPS = ProgressGameBase.State.TotalProfitPerSec( m_state );
		m_startTimeToComplete = (cost/1);
		// Profit below 1 counts as 1, so a cost of 1e6 at 500 per second gives 2000 seconds, and
		// zero profit gives a time equal to the cost.
		m_timeToComplete = Math.Min( double.MaxValue, (cost/Math.Max( 1, Math.Max(1, m_totalPPS) )) );
		
		if( parent != null )
		{
			m_maxTotalPPS = Math.Max( parent.m_maxTotalPPS, m_totalPPS );
			m_minTimeToComplete = Math.Min( parent.m_minTimeToComplete, m_timeToComplete );
			// Running extremes along the path: the highest profit rate and the lowest time so far;
			// the delta is zero or negative and measures how much this tile improved the best
			// time.
			m_timeToCompleteDelta = m_minTimeToComplete - parent.m_minTimeToComplete;
		}
		else
		{
			m_maxTotalPPS = m_totalPPS;
		}
		
		// At 2000 s, 5400/2000 = 2.7 scales unlock progress; unlock 0.5 and the other three at 0.2
		// give (1.35 + 1.5 * 0.6) / 4 = 0.5625. Each reset adds a full 1, so resets outrank any
		// progress gain, and investor progress divided by 1e40 only splits near-ties. A time of 0
		// makes the ratio positive infinity.
		double fullMetric = Math.Max( 1, 5400/m_timeToComplete);
		double progessMetric = (fullMetric * m_state.m_unlockProgress + 1.5 * (m_state.m_upgradeProgress +
			m_state.m_managerUpgradeProgress + m_state.m_investorUpgradeProgress)) / 4;
		return m_state.m_resets + progessMetric + (m_state.m_investorProgress/1e40);
	}
	
	private void CalculateMinesOwned()
	{
		m_minesOwned = 0;
		// Cleared first because the per-type Add throws on an id that is already present; two
		// states with the same progress id also throw.
		m_minesOwnedByType.Clear();
		
		Dictionary< string, ProgressController.PCState >.ValueCollection collection = m_state.m_progressControllerState.Values;
		
		foreach( ProgressController.PCState state in collection )
		{
			m_minesOwned += (int)state.m_numberOwned;
			m_minesOwnedByType.Add( state.m_progressId, (int)state.m_numberOwned );
		}
	}
	
	public static string CreateTSVEntry< T >( T data, List< string > exclusions )
	{
		string output = string.Empty;
		// GetFields returns only public fields, instance and static, so private fields such as
		// m_childTiles never appear and the public static s_exclusions must be listed to be
		// skipped.
		System.Reflection.FieldInfo[] fields = data.GetType().GetFields();
		
		if( fields != null )
		{
			for( int itr = fields.Length, index = 0; index < itr; ++index )
			{
				if( exclusions.Contains( fields[ index ].Name ) )
				{
					continue;
				}
				
				// Each value is followed by a tab, so a row ends with a tab before the newline; a
				// null value becomes an empty string.
				output += string.Empty + fields[ index ].GetValue( data ) + "\t";
			}
			
			output += "\n";
		}
		
		return output;
	}
	
	public static string GetTSVRowHeader< T >( List< string > exclusions )
	{	
		string output = string.Empty;
		// Uses the static type T rather than the runtime type, so header and rows line up only
		// when data's runtime type is T.
		System.Reflection.FieldInfo[] fields = typeof(T).GetFields();
		
		if( fields != null )
		{
			for( int itr = fields.Length, index = 0; index < itr; ++index )
			{
				if( exclusions.Contains( fields[ index ].Name ) )
				{
					continue;
				}
				
				// Strips every "m_" and "s_" from the name, so m_buyRate becomes buyRate.
				output += fields[ index ].Name.Replace("m_", string.Empty ).Replace("s_", string.Empty ) + "\t";
			}
			
			output += "\n";
		}
		
		return output;
	}

	public void UpdateBuyRate( double bought, LRUCache<Tile> tileCache )
	{
		Tile parent = tileCache.GetItem( m_parentHandle );
		UpdateBuyRate( bought, parent );
	}
	
	public void UpdateBuyRate( double bought, Tile parent )
	{
		m_buyAmount = bought;
		// Purchases per second of game time since the parent: 10 at 60 s and then 40 at 90 s give
		// (40-10)/30 = 1; equal time stamps divide by zero and give infinity or NaN.
		m_buyRate = (m_buyAmount-parent.m_buyAmount) / (m_gameTimeStamp - parent.m_gameTimeStamp);
		m_buyAmountSum = m_buyAmount + parent.m_buyAmount;
	}
	
	public int CompareTo( object objay )
	{
		// objay must be a Tile, otherwise other is null and the comparison throws.
		Tile other = objay as Tile;
		
		// Flipped because we want the biggest to the begining of the list
		if( m_progress > other.m_progress )
		{
			return -1;
		}
		else if( m_progress < other.m_progress )
		{
			return 1;
		}
		
		return 0;
	}

	[System.NonSerialized]
	public static List< string > s_exclusions = new List<string>
	{ 
		"m_state", 
		"m_childIds", 
		"s_exclusions",
		"m_minesOwnedByType", 
		"m_lastGoldUpgradeTime" 
	};
}

public class AchievementController : ProgressGameBase
{
}
