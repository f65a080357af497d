using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

/// <summary>
/// Big numbers as text: a mantissa and a denomination word per power of 1000 ("1.234" "Billion"). Numbers under
/// 1000^threshold are written out whole (with a "$" for dollars) and take no word.
/// </summary>
public static class Currency
{
    /// <summary> One word per power of 1000: index 0 is units, 1 thousand, 2 million, up to centillion. </summary>
    public static List<string> m_denominations = Denominations();

    private static List<string> Denominations()
    {
        var list = new List<string> { "", "Thousand", "Million", "Billion", "Trillion", "Quadrillion", "Quintillion", "Sextillion", "Septillion", "Octillion", "Nonillion" };
        string[] units = { "", "Un", "Duo", "Tre", "Quattuor", "Quin", "Sex", "Septen", "Octo", "Novem" };
        string[] tens = { "decillion", "vigintillion", "trigintillion", "quadragintillion", "quinquagintillion", "sexagintillion", "septuagintillion", "octogintillion", "nonagintillion" };
        foreach (string ten in tens)
        {
            foreach (string unit in units)
            {
                string word = unit + ten;
                list.Add(char.ToUpper(word[0]) + word.Substring(1));
            }
        }
        list.Add("Centillion");
        return list;
    }

    private static int Group(double value, int threshold)
    {
        double abs = Math.Abs(value);
        int group = abs < 1000 ? 0 : Math.Min((int)Math.Floor(Math.Log10(abs) / 3), m_denominations.Count - 1);
        return group < threshold ? 0 : group;
    }

    /// <summary> The mantissa, with up to three decimals inside places digits; cents only under 1000. </summary>
    public static string Value(double value, bool isDollars = true, int places = 8, int threshold = 3)
    {
        int group = Group(value, threshold);
        double mantissa = value / Math.Pow(1000, group);
        int digits = Math.Abs(mantissa) < 1 ? 1 : (int)Math.Floor(Math.Log10(Math.Abs(mantissa))) + 1;
        int decimals = group > 0 ? Math.Max(0, Math.Min(3, places - digits)) : Math.Abs(mantissa) < 1000 && mantissa != Math.Floor(mantissa) ? 2 : 0;
        string text = mantissa.ToString("#,0." + new string('0', decimals), CultureInfo.InvariantCulture).TrimEnd('.');
        return (isDollars ? "$" : "") + text;
    }

    public static string FormatCurrency(double value, bool isDollars = true, int places = 8, int threshold = 3)
    {
        return Value(value, isDollars, places, threshold);
    }

    public static string GetDenomination(double value, int threshold = 3)
    {
        return m_denominations[Group(value, threshold)];
    }

    public static void Value8PlacesAndDenominationThreshold2(double value, bool isDollars, ref StringBuilder sb)
    {
        sb.Append(Value(value, isDollars, 8, 2));
        string denomination = GetDenomination(value, 2);
        if (denomination.Length > 0)
        {
            sb.Append(' ').Append(denomination);
        }
    }
}
