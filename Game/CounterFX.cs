/*
 * Plays a fly-to-target counter effect. StartCounter records the old and new totals and, after
 * m_timeDelay through a scheduled task, sets how many particles to spawn, capped by
 * m_maxSpawnCount. Each ChildUpdate spawns particles along m_spawnCurve under the UI root, lifts
 * the target panel's sorting order and counts down the source label. Each particle collision steps
 * the shown value toward the new total, reports the step through m_onUpdateValue and bounces the
 * target sprite. Deactivation cancels a pending wait and restores the saved panel order.
 */
using UnityEngine;
using System;
using GameUtils;

public class CounterFX : ProgressGameBase {
	public UnityEngine.Object m_particlePrefab;
	public GameObject m_spawnLocation;
	public GameObject m_attractor;
	public AnimationCurve m_spawnCurve = AnimationCurve.EaseInOut(0,0,1,1);
	public int m_maxSpawnCount;
	public TweenScale m_targetSpriteBounceTween;
	public UIPanel m_targetPanel;
	public float m_timeDelay;
	public float m_spawnDuration = 3f;
	public float m_particleTimeToLive = 2f;
	public bool m_spawnAtOnce;
	/// <summary>
	/// Lower bound of the interpolation the collisions step through.
	/// </summary>
	int m_currentValueMinusValueToAdd = 0;
	/// <summary>
	/// Upper bound; the last collision lands exactly on it.
	/// </summary>
	int m_currentValuePlusValueToAdd = 0;
	int m_currentValue = 0;
	public UILabel m_countSourceLabel;
	public UILabel m_countDestinationLabel;

	public GetPreviousValue m_getActualValueLessAmountToAdd;
	public GetCurrentValue m_getActualValue;
	public OnUpdateValue m_onUpdateValue;
	public OnCounterDeactivate m_onDeactivating;

	int m_collisionCount;
	bool m_doSpawn = false;
	int m_spawnAmount = 0;
	int m_spawnedCount = 0;
	float m_elapsed = 0;
	GameObject m_uiRoot;
	/// <summary>
	/// Holds the target panel's own order while it is raised; it is restored only when m_sortSaved
	/// is set.
	/// </summary>
	int m_shopSortSave = 120;
	int m_valueToAdd = 0;

	TimerTask m_wait;

	bool m_sortSaved = false;

	public bool m_destroyOnFinish = false;

	public bool m_started;
	public bool m_running;
	int m_particleID = -1;

	public delegate int GetPreviousValue();
	public delegate int GetCurrentValue();
	public delegate void OnUpdateValue(int value);
	public delegate void OnCounterDeactivate();

	
	protected override void OnLink(){
		base.OnLink();
	}

	/// <summary>
	/// Copies only the listed fields; m_onDeactivating, the value getters and m_destroyOnFinish
	/// keep their own values.
	/// </summary>
	public void ConfigureCounter(CounterFX copy) {
		m_targetPanel = copy.m_targetPanel;
		m_particlePrefab = copy.m_particlePrefab;
		m_targetSpriteBounceTween = copy.m_targetSpriteBounceTween;
		m_countSourceLabel = copy.m_countSourceLabel;
		m_countDestinationLabel = copy.m_countDestinationLabel;

		m_attractor = copy.m_attractor;
		m_spawnLocation = copy.m_spawnLocation;

		m_onUpdateValue = copy.m_onUpdateValue;

		m_timeDelay = copy.m_timeDelay;
		m_particleTimeToLive = copy.m_particleTimeToLive;
		m_spawnAtOnce = copy.m_spawnAtOnce;
		m_spawnDuration = copy.m_spawnDuration;
		m_maxSpawnCount = copy.m_maxSpawnCount;
	}

	[ContextMenu("Test Spawn Particles")]
	protected void TestSpawnParticles(){
		// Uses m_maxSpawnCount as the amount, so the test spawns the full cap.
		int count = m_maxSpawnCount;
		m_collisionCount = 0;
		m_spawnedCount = 0;
		m_spawnAmount = Math.Min(m_maxSpawnCount, count);
		m_doSpawn = (count > 0);

		m_wait = null;
		m_collisionCount = 0;
	}

	public void StartCounter(int oldAmount, int newAmount){
		m_started = true;
		m_running = true;
		m_currentValueMinusValueToAdd = oldAmount;
		m_currentValuePlusValueToAdd = newAmount;
		// A drop in value clamps to 0, so no particles spawn.
		m_valueToAdd = Math.Max(0, newAmount - oldAmount);
		m_currentValue = oldAmount;
		m_collisionCount = 0;
		// The delayed callback sets m_spawnAmount, which is what makes ChildUpdate start spawning;
		// for example, old 10, new 35 and a max of 20 spawn 20 particles.
		m_wait = Scheduler.ScheduleTask(DateTime.Now + TimeSpan.FromSeconds(m_timeDelay), DateTime.Now, 0 , null, (d,timer)=> {
			m_collisionCount = 0;
			m_spawnedCount = 0;
			m_spawnAmount = Math.Min(m_maxSpawnCount, m_valueToAdd);
			m_doSpawn = (m_valueToAdd > 0);
			m_wait = null;
		});
	}

	public void SetMaxValue(int value){
	}

	public void DestroyOnFinish(bool doDestroy = false){
		m_destroyOnFinish = doDestroy;
	}
	
	public override void ChildStart(){
		base.ChildStart();
		m_uiRoot = NGUITools.GetRoot(gameObject);
	}

	public override void ActivateGameObject(){
		base.ActivateGameObject();
		m_sortSaved = false;
	}

	public override void DeactivateGameObject (){
		if (m_onDeactivating != null) {
			// Cleared before the listener is told, so no further value updates reach it
			// afterwards.
			m_onUpdateValue = null;
			m_onDeactivating();
		}
		if (m_wait != null && !m_wait.Complete) {
			m_wait.Canceled = true;
		}
		if ( m_sortSaved && m_targetPanel != null) {
			m_targetPanel.sortingOrder = m_shopSortSave;
		}
		base.DeactivateGameObject();
	}

	public override void ChildUpdate(){
		// Spawning and counting continue until every spawned particle has collided.
		if (m_collisionCount < m_spawnAmount && m_spawnAmount > 0) {
			m_running = true;
			if( !m_sortSaved && m_targetPanel != null) {
				m_sortSaved = true;
				m_shopSortSave = m_targetPanel.sortingOrder;
				// Draws the target panel one order above the panel that contains this counter.
				m_targetPanel.sortingOrder = GetComponentInParent<UIPanel>().sortingOrder+1;
			}
			m_elapsed += Time.deltaTime;
			float elapsedPercent = m_elapsed/m_spawnDuration;
			// For example, with 20 particles, a 3 s duration and 1.5 s elapsed, the ease curve
			// gives 0.5, so 10 should exist by now.
			float particlesToSpawn = m_spawnAtOnce? m_spawnAmount : m_spawnCurve.Evaluate(Mathf.Max(0,elapsedPercent)) * m_spawnAmount;
			if (m_spawnedCount < particlesToSpawn) {
				UnityEngine.Random.InitState((int)DateTime.Now.Ticks);
				// Spawns until the count reaches or passes the fractional target, so a target of
				// 10.3 results in 11.
				while ((particlesToSpawn - m_spawnedCount) > 0) {
					m_spawnedCount++;
					GameObject particle = Instantiate(m_particlePrefab) as GameObject;
					particle.name = name + "_particle " + m_spawnedCount;
					m_uiRoot.transform.SetParentTransform(particle.transform);
					if( m_spawnLocation != null){
						particle.transform.position = m_spawnLocation.transform.position;
					}
					if(m_countSourceLabel != null){
						// Shows how many particles remain to be spawned.
						m_countSourceLabel.text = string.Empty + Mathf.Max(0, m_spawnAmount - m_spawnedCount);
					}
					CollisionListener colLstnr = particle.FindChild("Collider").GetComponent<CollisionListener>();
					m_particleID = colLstnr.GetId();

					GameObject attractor = particle.FindChild("Attractor");
					if( m_attractor != null && attractor != null) {
						attractor.transform.position = m_attractor.transform.position;
					}
					Destroy(particle, m_particleTimeToLive);
					colLstnr.m_onCollisionCallback.Add((int id)=>{
						m_collisionCount++;
						int oldValue = m_currentValue;
						// For example, old 10, new 35 and 20 particles: the first hit gives 11.25,
						// which rounds up to 12, and the fourth gives 15.
						m_currentValue = (int)Mathf.Ceil(Mathf.Lerp(m_currentValueMinusValueToAdd, m_currentValuePlusValueToAdd, (float)m_collisionCount / m_spawnAmount));

						if(m_countDestinationLabel != null){
							m_countDestinationLabel.text = string.Empty + m_currentValue;
						}
						if( m_onUpdateValue != null){
							// Reports at least 1 per hit, even when rounding leaves the shown
							// value unchanged.
							m_onUpdateValue(Math.Max(1, m_currentValue - oldValue));
						}
						m_targetSpriteBounceTween.ResetToBeginning();
						m_targetSpriteBounceTween.PlayForward();
						colLstnr.enabled = false;
					});
				}
			}
		} else {
			// Resetting elapsed lets the next run start its curve from zero.
			m_elapsed = 0;
			m_spawnAmount = 0;
			m_running = false;
		}
	}

	public void OnDisable(){
		DeactivateGameObject();
		if (m_destroyOnFinish) {
			// Removes only this component; the game object stays.
			Destroy(this);
		}
	}
}
