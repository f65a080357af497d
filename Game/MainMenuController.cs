/*
 * Registers itself with the Locator when linked and keeps the unlock-all asset. Each update calls
 * SignleBonusDisplayCheck when the game state reports that everything is unlocked, and does
 * nothing once m_atEnd is set.
 */
using System.Collections.Generic;
using UnityEngine;

public class MainMenuController : ProgressGameBase
{
	public AssetUnlock m_unlockAllAsset;

	private List<ProgressController> m_progressControllers;

	private int m_levelIndex;

	private int m_nextUpgradeIndex;

	private int m_nextUpgradeLevel;

	private int m_frame;

	private bool m_atEnd;

	protected override void OnLink()
	{
		m_unlockAllAsset = GetUnlockAllAsset();
		Locator.Instance.Register(this);
	}

	public override void ChildAwake()
	{
		base.ChildAwake();
	}

	public override void ChildStart()
	{
		base.ChildStart();
	}

	public override void ChildUpdate()
	{
		if (m_atEnd)
		{
			return;
		}
		// The unlock check runs only every fifth frame to spread its cost.
		if (m_frame++ % 5 == 0)
		{
			m_frame = 0;
			if (s_gameState.CheckForAllUnlock())
			{
				SignleBonusDisplayCheck();
			}
		}
	}
}
