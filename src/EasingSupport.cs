using System;

/// <summary>
/// Sine easing: t is the elapsed time, b the start value, c the change and d the duration.
/// </summary>
public class EasingSupport
{
	/// <summary>
	/// Starts slowly and speeds up: b at t = 0, b + c at t = d.
	/// </summary>
	public static float EaseInSin(float t, float b, float c, float d)
	{
		return -c * (float)Math.Cos(t / d * (Math.PI / 2)) + c + b;
	}

	/// <summary>
	/// Starts fast and slows down: b at t = 0, b + c at t = d.
	/// </summary>
	public static float EaseOutSin(float t, float b, float c, float d)
	{
		return c * (float)Math.Sin(t / d * (Math.PI / 2)) + b;
	}
}
