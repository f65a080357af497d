/// <summary> What the player can afford of an upgrades asset. </summary>
public static class UpgradeMonitor
{
    private static double Balance(ProgressGameBase.UpgradeCurrency currency)
    {
        return currency == ProgressGameBase.UpgradeCurrency.Cash ? ProgressGameBase.s_gameState.Funds : ProgressGameBase.s_gameState.Investors;
    }

    /// <summary> What "buy all" pays: the upgrades not bought, in order, up to the first the balance cannot cover. </summary>
    public static double GetAffordableUpgradesCost(AssetUpgrades upgrades, ProgressGameBase.UpgradeCurrency currency)
    {
        double balance = Balance(currency), total = 0;
        foreach (UpgradeModel upgrade in upgrades.AssetData)
        {
            if (!ProgressGameBase.s_gameState.GetIsUpgradeUnlocked(upgrade.m_type, upgrade.m_uniqueId))
            {
                if (total + upgrade.GetCost() > balance)
                {
                    break;
                }
                total += upgrade.GetCost();
            }
        }
        return total;
    }

    public static bool CanAffordAtLeastOne(AssetUpgrades upgrades, ProgressGameBase.UpgradeCurrency currency)
    {
        double balance = Balance(currency);
        return upgrades.AssetData.Exists(upgrade => upgrade.GetCost() <= balance && !ProgressGameBase.s_gameState.GetIsUpgradeUnlocked(upgrade.m_type, upgrade.m_uniqueId));
    }
}
