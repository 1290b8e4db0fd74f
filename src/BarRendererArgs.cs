/*
 * Holds the range, current value and optional fill and outline colours for drawing a progress bar
 * in a cell, and turns the value into a fraction of the range. The value is clamped into [minimum,
 * maximum] only when it is set, so call SetRange before SetValue. The public minimum and maximum
 * fields can also be written directly, which skips the ordering that SetRange applies.
 */
using System;
using System.Diagnostics;
using System.Drawing;


/// <summary>
/// Аргументы для отрисовки панелей покраски ячеек
/// </summary>
internal sealed class BarRendererArgs : QuataVik.FlexibleTreeView.Themes.ControlRenderers.Base.ControlRendererArgs
{
	#region Members ---------------------------------------------------------------------------------

	// Минимальное значение индекса ProgressBar-а
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public int minimum;

	// Максимальное значение индекса ProgressBar-а
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public int maximum;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private int mValue;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private Color? mFillColor;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private Color? mOutlineColor;

	public int GetValue()
	{
		return mValue;
	}
	public void SetValue(int value)
	{
		// Clamps low first, then high. With range 0..100, SetValue(150) stores 100 and
		// SetValue(-5) stores 0. If minimum exceeds maximum because the fields were written
		// directly, the stored value is maximum.
		value = System.Math.Max(minimum, value);
		value = System.Math.Min(maximum, value);

		mValue = value;
	}

	/// <summary>
	/// Цвет заливки ProgressBar-а
	/// </summary>
	public Color? GetFillColor()
	{
		return mFillColor;
	}
	public void SetFillColor(Color? color)
	{
		mFillColor = color;
	}

	/// <summary>
	/// Цвет контура ProgressBar-а
	/// </summary>
	public Color? GetOutlineColor()
	{
		return mOutlineColor;
	}
	public void SetOutlineColor(Color? color)
	{
		mOutlineColor = color;
	}
	#endregion

	#region Methods ---------------------------------------------------------------------------------

	public void SetRange(int min, int max)
	{
		// Orders the pair so minimum ≤ maximum: SetRange(10, 3) gives minimum 3 and maximum 10.
		// The stored value is not re-clamped, so an earlier value may now lie outside the new
		// range.
		minimum = System.Math.Min(min, max);
		maximum = System.Math.Max(minimum, max);
	}


	public float GetPercentage()
	{
		// With range 20..120 and value 70, the result is 50 / 100 = 0.5. A zero-width range
		// returns 0 rather than dividing by zero. Results above 1 are capped at 1, but a value
		// below minimum gives a negative fraction.
		int range = maximum - minimum;
		if (range == 0)
		{
			return 0;
		}
		float percentage = (float)(GetValue() - minimum) / (float)range;
		if (percentage > 1f)
		{
			return 1f;
		}
		return percentage;
	}
	#endregion
}
