/*
 * Checks IdleNumber's number and time readouts. The style tests set the shared static
 * GlobalData.Numberstyle and put it back to the suffix style afterwards, so later tests that
 * assume that style see the usual readout.
 */
using Xunit;

public class IdleNumberTests
{
    [Fact]
    public void SuffixStyleShowsUpToTwoDecimalsThenAThousandsSuffix()
    {
        GlobalData.Numberstyle = GlobalData.NUMBER_STYLE_SUFFIX;
        Assert.Equal("40", IdleNumber.StringVersionA(40));
        Assert.Equal("1.4", IdleNumber.StringVersionA(1.4));
        Assert.Equal("1.46", IdleNumber.StringVersionA(1.456));
        Assert.Equal("999", IdleNumber.StringVersionA(999));
        Assert.Equal("1K", IdleNumber.StringVersionA(1000));
        Assert.Equal("12.35K", IdleNumber.StringVersionA(12346));
        Assert.Equal("1.5M", IdleNumber.StringVersionA(1500000));
        Assert.Equal("2B", IdleNumber.StringVersionA(2e9));
        Assert.Equal("-1.5K", IdleNumber.StringVersionA(-1500));
    }

    [Fact]
    public void ARoundedMantissaCarriesToTheNextSuffixOrPower()
    {
        GlobalData.Numberstyle = GlobalData.NUMBER_STYLE_SUFFIX;
        // 999999 rounds to 1000.00K at two decimals, which carries into the next suffix as 1M
        // rather than printing 1000K; likewise 99999 is 9.9999e4, which rounds up and carries to
        // 1e5.
        Assert.Equal("1M", IdleNumber.StringVersionA(999999));
        GlobalData.Numberstyle = GlobalData.NUMBER_STYLE_SCIENTIFIC;
        Assert.Equal("1e5", IdleNumber.StringVersionA(99999));
        GlobalData.Numberstyle = GlobalData.NUMBER_STYLE_SUFFIX;
    }

    [Fact]
    public void ScientificStyleWritesAMantissaAndAPowerOfTen()
    {
        GlobalData.Numberstyle = GlobalData.NUMBER_STYLE_SCIENTIFIC;
        Assert.Equal("40", IdleNumber.StringVersionA(40));
        Assert.Equal("1.23e4", IdleNumber.StringVersionA(12345));
        Assert.Equal("1.5e6", IdleNumber.StringVersionA(1500000));
        GlobalData.Numberstyle = GlobalData.NUMBER_STYLE_SUFFIX;
        // Even under the suffix style, 1e36 is expected in power-of-ten form.
        Assert.Equal("1e36", IdleNumber.StringVersionA(1e36));
    }

    [Fact]
    public void CombatReadoutShowsWholeHitPoints()
    {
        GlobalData.Numberstyle = GlobalData.NUMBER_STYLE_SUFFIX;
        // StringVersionC drops the fraction rather than rounding: 9.6 reads 9 and 18.7 reads 18.
        Assert.Equal("9", IdleNumber.StringVersionC(9.6));
        Assert.Equal("18", IdleNumber.StringVersionC(18.7));
        Assert.Equal("1.5K", IdleNumber.StringVersionC(1500));
    }

    [Fact]
    public void TimeReadsAsSecondsMinutesOrHours()
    {
        Assert.Equal("30", IdleNumber.FormatTime(30));
        // FormatTime also truncates, so 29.9 reads 29, and a negative time is expected to read 0.
        Assert.Equal("29", IdleNumber.FormatTime(29.9));
        Assert.Equal("1:05", IdleNumber.FormatTime(65));
        Assert.Equal("1:02:03", IdleNumber.FormatTime(3723));
        Assert.Equal("0", IdleNumber.FormatTime(-4));
    }
}
