using System;

/// <summary>
/// Number formats for the UI. Called statically and as extension methods on int and double.
/// </summary>
public static class TextSupport
{
	/// <summary>
	/// Whole number with thousands separators: 1234567.8 gives "1,234,568".
	/// </summary>
	public static string ToCommaString(this double value)
	{
		return value.ToString("#,##0");
	}

	public static string ToCommaString(this int value)
	{
		return value.ToString("#,##0");
	}

	/// <summary>
	/// Short form for large amounts: below 1000 the whole number, then thousands steps with up to
	/// two decimals and a unit, K, M, B, T and then aa, ab, ... : 1234567 gives "1.23M".
	/// </summary>
	public static string ToFormatString(this double value)
	{
		int unit = 0;
		while (Math.Abs(value) >= 1000 && unit < 4 + 26 * 26)
		{
			value /= 1000;
			unit++;
		}

		if (unit == 0)
			return value.ToString("0");

		// Truncated, not rounded, so 999.999K never shows as "1000K"; the division's float error is
		// rounded off first, so 1140 shows "1.14K", not "1.13K".
		value = Math.Truncate(Math.Round(value * 100, 9)) / 100;
		return value.ToString("0.##") + GetUnit(unit);
	}

	static string GetUnit(int unit)
	{
		switch (unit)
		{
		case 1:
			return "K";
		case 2:
			return "M";
		case 3:
			return "B";
		case 4:
			return "T";
		}
		unit -= 5;
		return ((char)('a' + unit / 26)).ToString() + (char)('a' + unit % 26);
	}
}
