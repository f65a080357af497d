/*
 * Derives upgrade multipliers from the upgrade and manager assets that Init loads, so Init must
 * run first. GetUpgradeMultiplier multiplies together the bonuses of every matching upgrade that
 * costs less than the given funds. GraphMultiplierProgression walks the same matching upgrades and
 * plots the multiplier's exponent against each cost exponent. For costs above exponent 25, it
 * rewrites each upgrade's bonus so the running exponent is steered toward a line of slope kSlope,
 * with random spread.
 */
using System;
using GameUtils;
using Debug = UnityEngine.Debug;
using UnityEngine;


public class UpgradeProgression
{
    AssetUpgrades m_upgrades = null;
    AssetUpgrades m_miners = null;
    static ProgressGameBase.State s_visState = null;

	const int kHist = 5;
    /// <summary>
    /// This factor scales (1, kSlope) to unit length; kSlope is about 0.0248.
    /// </summary>
    static readonly double kSlopeMagInv = 1 / Math.Sqrt(1 + (kSlope * kSlope));

	static readonly Vector2 kSlopeVec = new Vector2((float)(1 * kSlopeMagInv), (float)(kSlope * kSlopeMagInv));
	/// <summary>
	/// This is a unit vector perpendicular to the slope line, used to tell which side of the line a
	/// point lies on.
	/// </summary>
	static readonly Vector2 kPerpSlopeVec = new Vector2((float)(-kSlope * kSlopeMagInv), (float)(1 * kSlopeMagInv));

	Scienmetic[] m_bonusHist = new Scienmetic[kHist];
    Scienmetic m_histStart = new Scienmetic();

    public Vector2 m_bonusSlope = kSlopeVec;

	float m_slopeRange = 0.2f;
	const double kSlope = 32.0 / 1290.0;

    public UpgradeProgression()
    {
	}

	public void Init(ProgressGameBase.State gameState)
	{
		s_visState = gameState; m_upgrades = ProgressGameBase.GetUpgradesAsset();
		m_miners = ProgressGameBase.GetManagerAsset();
		for (int i = 0; i < kHist; ++i)
		{
			m_bonusHist[i] = SciConst.Zero;
		}
	}

	public void GetUpgradeMultiplier(Scienmetic funds, string mineId, UpgradeModel.BonusType bonusType, UpgradeModel.UpgradeCategory category, ref Scienmetic multiplier)
	{
		Scienmetic cost = new Scienmetic();
		Scienmetic costInv = new Scienmetic();
		multiplier.Set(1, 0);
        m_histStart = multiplier;
		AssetUpgrades assetUpgrades = (category == UpgradeModel.UpgradeCategory.MANAGER ? m_miners : m_upgrades);
		for (int i = 0; i < assetUpgrades.AssetData.Count; ++i) {
			UpgradeModel model = assetUpgrades.AssetData [i];
			// An upgrade matches when its id is this mine or "all", and its bonus type and
			// category are both the requested ones.
			if( (model.m_id != mineId && model.m_id != "all") || model.m_bonusType != bonusType || model.GetCategory() != category )
				continue;

			cost.FromBase10(model.m_costBase, model.m_costExp);
			double bonusValue = model.m_bonusMult;
			// The comparison is strict, so an upgrade costing exactly the funds adds no bonus.
			if( cost < funds )
			{
				costInv.FromDecimal(bonusValue);
				Scienmetic.opMult(multiplier, costInv, ref multiplier);
			}
		}
	}

	public void GraphMultiplierProgression(DebugGraphs.DebugGraph graph, string mineId,  UpgradeModel.BonusType bonusType, UpgradeModel.UpgradeCategory category)
	{
		Scienmetic cost = new Scienmetic();
		Scienmetic costInv = new Scienmetic();
		Scienmetic multiplier = new Scienmetic(1, 0);
        m_histStart = multiplier;   

		AssetUpgrades assetUpgrades = (category == UpgradeModel.UpgradeCategory.MANAGER ? m_miners : m_upgrades);
		int upgradeIndex = 0;
		for (int i = 0; i < assetUpgrades.AssetData.Count; ++i) {
			UpgradeModel model = assetUpgrades.AssetData [i];
			if ((model.m_id != mineId && model.m_id != "all") || model.m_bonusType != bonusType || model.GetCategory() != category)
				continue;
		
			cost.FromBase10(model.m_costBase, model.m_costExp);

            // The graph's x value is the cost exponent, truncated to an int.
            upgradeIndex = (int)cost.m_exp;
            if (upgradeIndex > 25)
            {
                // The target height is index times kSlope; for example, index 40 gives about 0.99.
                m_bonusSlope = BonusProgressionSteering(new Vector2(upgradeIndex, (float)multiplier.m_exp), 
                                                        new Vector2(upgradeIndex, upgradeIndex * (float)kSlope));

                // The steered y is split into an integer exponent and the first decimal digit used
                // as a value. For example, 3.47 gives exponent 3 and value 4.
                costInv.m_exp = Math.Truncate(m_bonusSlope.y);
                double fexp = m_bonusSlope.y - costInv.m_exp;
                costInv.m_value = Math.Truncate(fexp * 10);


                costInv.FromBase10(costInv.m_value, costInv.m_exp);
                // Dividing the target by the running multiplier gives the factor this upgrade must
                // supply.
                Scienmetic.opDiv(costInv, multiplier, ref costInv);

                // The factor is rounded up and is never below 2. It overwrites the bonus in the
                // asset data, so later calls use the new value.
                model.m_bonusMult = Math.Max(2, Math.Ceiling(costInv.ToDecimal()));
            }

            if (upgradeIndex % kHist == 0)
            {
                m_histStart = multiplier;
            }

            costInv.FromDecimal(model.m_bonusMult);
            Scienmetic.opMult(multiplier, costInv, ref multiplier); // match multiplication by game...

         
            // The plotted point is the multiplier's exponent after this upgrade's bonus is
            // applied.
            graph.AddValue(new Vector2(upgradeIndex, (float)multiplier.m_exp ));
		}
	}

	// updates current value based on the movement of another value 

	private Vector2 BonusProgressionSteering(Vector2 currentDirection,
		             Vector2 target)
	{
        // The sign of this dot product shows which side of the slope line the current point is on.
        // The spin below is given the opposite sign, with a magnitude of up to 10 × m_slopeRange,
        // which is 2.
        float dotCurrDirToPerp = Vector2.Dot(kPerpSlopeVec, currentDirection);
        // return perp based on side of current
        float dotTargetMainDir = dotCurrDirToPerp >= 0 ? -1f : 1f;

        float spin = dotTargetMainDir * UnityEngine.Random.Range(0f, 10f * m_slopeRange);
		float targetPerpDot = target.y - currentDirection.y;

		Vector2 wander = new Vector2(1f, targetPerpDot + spin);
       
		// The result is x + 1 and target.y + spin. For example, current (30, 0.5) with target (30,
		// 0.744) gives (31, 0.744 + spin).
		return currentDirection + wander;
	}
}
