using System;

/// <summary>
/// One store item: a profit or speed multiplier bought with m_cost gold (for m_hours, or for good at 0), a gold pack
/// or a gold subscription (m_multiplier gold) bought with real money as m_productId.
/// </summary>
[Serializable]
public class ItemModel
{
    public enum ItemType
    {
        Time,
        Profit,
        Gold,
        Subscription
    }

    public ItemType m_type;
    public int m_cost;
    public double m_multiplier;
    public int m_hours;
    public string m_productId;
}
