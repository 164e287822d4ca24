using System;
using System.Globalization;

/// <summary>
/// The game's number and time texts. Numbers follow GlobalData.Numberstyle.
/// </summary>
public static class IdleNumber
{
    private static readonly string[] Suffixes = { "", "K", "M", "B", "T", "Qa", "Qi", "Sx", "Sp", "Oc", "No", "Dc" };

    /// <summary>
    /// Below 1000 up to two decimals without trailing zeros (1.4 reads "1.4"); above, a suffix per
    /// power of a thousand (12,345 reads "12.35K"), or in the scientific style "1.23e4". Numbers past
    /// the last suffix are always scientific.
    /// </summary>
    public static string StringVersionA(double number)
    {
        if (number < 0)
        {
            return "-" + StringVersionA(-number);
        }
        if (number < 1000 || double.IsInfinity(number) || double.IsNaN(number))
        {
            return Decimals(number);
        }
        int exponent = (int)Math.Floor(Math.Log10(number));
        if (GlobalData.Numberstyle == GlobalData.NUMBER_STYLE_SCIENTIFIC || exponent / 3 >= Suffixes.Length)
        {
            double mantissa = number / Math.Pow(10, exponent);
            if (Math.Round(mantissa, 2) >= 10)
            {
                mantissa /= 10;
                exponent++;
            }
            return Decimals(mantissa) + "e" + exponent;
        }
        int tier = exponent / 3;
        double scaled = number / Math.Pow(1000, tier);
        if (Math.Round(scaled, 2) >= 1000 && tier + 1 < Suffixes.Length)
        {
            scaled /= 1000;
            tier++;
        }
        return Decimals(scaled) + Suffixes[tier];
    }

    /// <summary>
    /// The combat HP readout: whole numbers below 1000, rounded down, else as StringVersionA.
    /// </summary>
    public static string StringVersionC(double number)
    {
        if (number >= 0 && number < 1000)
        {
            return Math.Floor(number).ToString("0", CultureInfo.InvariantCulture);
        }
        return StringVersionA(number);
    }

    /// <summary>
    /// A clock text of whole seconds: "45", "1:05" or "2:03:04". Below zero reads "0".
    /// </summary>
    public static string FormatTime(double seconds)
    {
        long total = seconds > 0 ? (long)Math.Floor(seconds) : 0;
        long hours = total / 3600;
        long minutes = total % 3600 / 60;
        long secs = total % 60;
        if (hours > 0)
        {
            return string.Format(CultureInfo.InvariantCulture, "{0}:{1:00}:{2:00}", hours, minutes, secs);
        }
        if (minutes > 0)
        {
            return string.Format(CultureInfo.InvariantCulture, "{0}:{1:00}", minutes, secs);
        }
        return secs.ToString(CultureInfo.InvariantCulture);
    }

    private static string Decimals(double number)
    {
        return number.ToString("0.##", CultureInfo.InvariantCulture);
    }
}
