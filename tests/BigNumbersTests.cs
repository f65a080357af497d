/*
 * Checks the Scienmetic number type. Values are kept as a mantissa and a power of ten, so 12000
 * becomes 1.2 with exponent 4 and 0.05 becomes 5 with exponent -2. The tests cover static
 * operations that write into a ref result, comparisons across signs and huge exponents, parsing
 * and printing text, truncation, copying, and fractional powers.
 */
using System;
using GameUtils;
using Xunit;

public class BigNumbersTests
{
    [Fact]
    public void ArithmeticComparisonAndTextRoundTrip()
    {
        var a = new Scienmetic(12000);
        Assert.Equal(1.2, a.m_value, 9);
        Assert.Equal(4, a.m_exp);

        var sum = new Scienmetic();
        Scienmetic.opAdd(new Scienmetic(900000), new Scienmetic(200000), ref sum);
        Assert.Equal(1100000, sum.ToDecimal(), 6);

        var product = new Scienmetic();
        Scienmetic.opMult(a, new Scienmetic(5000), ref product);
        Assert.Equal(6e7, product.ToDecimal(), 6);

        var quotient = new Scienmetic();
        Scienmetic.opDiv(a, new Scienmetic(5000), ref quotient);
        Assert.Equal(2.4, quotient.ToDecimal(), 9);

        // 3.14E+400 lies beyond the range of a double, so this value is checked through
        // comparisons and its text rather than through ToDecimal.
        var huge = new Scienmetic(3.14, 400);
        Assert.True(a < huge && huge > a && a <= huge && huge >= a);
        Assert.True(new Scienmetic(0.05) < new Scienmetic(0.5));
        var negative = new Scienmetic(-5000);
        var hundred = new Scienmetic(100);
        Assert.True(negative < hundred && hundred > negative && negative <= hundred && hundred >= negative);

        var parsed = new Scienmetic();
        parsed.FromString(huge.ToString());
        Assert.Equal("3.14E+400", huge.ToString());
        Assert.True(parsed == huge);
    }

    [Fact]
    public void SmallValuesAndLargeGapsNormalize()
    {
        var small = new Scienmetic(0.05);
        Assert.Equal(5, small.m_value, 9);
        Assert.Equal(-2, small.m_exp);

        var sum = new Scienmetic();
        // The exponents differ by 900, so the smaller term has no effect and the sum keeps 3.14
        // with exponent 400 exactly.
        Scienmetic.opAdd(new Scienmetic(1.123, -500), new Scienmetic(3.14, 400), ref sum);
        Assert.Equal(3.14, sum.m_value, 9);
        Assert.Equal(400, sum.m_exp);

        var difference = new Scienmetic();
        Scienmetic.opSub(new Scienmetic(12000), new Scienmetic(5000000), ref difference);
        Assert.Equal(12000 - 5000000, difference.ToDecimal(), 6);
        Assert.True(difference.LessThanZero());
    }

    [Fact]
    public void ChangedValuesReadBackAndFractionalPowersNormalize()
    {
        var parsed = new Scienmetic(5);
        Assert.Equal(5, parsed.ToDecimal());
        parsed.FromString("2E3");
        Assert.Equal(2000, parsed.ToDecimal());

        var truncated = new Scienmetic(123.456);
        Assert.Equal(123.456, truncated.ToDecimal(), 9);
        truncated.Truncate();
        Assert.Equal(123, truncated.ToDecimal(), 9);

        var copy = new Scienmetic(7);
        Assert.Equal(7, copy.ToDecimal());
        new Scienmetic(4200).CopyTo(ref copy);
        Assert.Equal(4200, copy.ToDecimal(), 9);

        var root = new Scienmetic();
        // The square root of 1000 is about 31.62, which normalizes to a mantissa of about 3.162
        // with exponent 1.
        Scienmetic.opPow(new Scienmetic(1000), 0.5, ref root);
        Assert.Equal(1, root.m_exp);
        Assert.Equal(Math.Sqrt(1000), root.ToDecimal(), 9);
    }
}
