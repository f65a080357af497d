using System;

/// <summary>
/// One upgrade, manager or investor upgrade: for mine m_id ("all": every mine) it multiplies profit or speed, cuts
/// costs by a percentage, or adds to the profit multiplier; a manager also makes its mine work by itself. It costs
/// m_costBase * 10^m_costExp, in funds or (investor upgrades) in investors.
/// </summary>
[Serializable]
public class UpgradeModel
{
    public enum UpgradeModelType
    {
        Cash,
        Manager,
        Investor
    }

    public enum UpgradeCategory
    {
        UPGRADE,
        MANAGER,
        INVESTOR
    }

    public enum BonusType
    {
        Profit,
        Time,
        Cost,
        Add
    }

    public string m_id;
    public string m_uniqueId;
    public UpgradeModelType m_type;
    public BonusType m_bonusType;
    public double m_bonusMult;
    public double m_costBase;
    public double m_costExp;
    public double m_groupId;
    public string m_title;

    public UpgradeCategory GetCategory()
    {
        return m_type == UpgradeModelType.Manager ? UpgradeCategory.MANAGER : m_type == UpgradeModelType.Investor ? UpgradeCategory.INVESTOR : UpgradeCategory.UPGRADE;
    }

    public double GetCost()
    {
        return m_costBase * Math.Pow(10, m_costExp);
    }
}
