/*
 * Holds any object value behind the ValueBase contract and exposes it through both the Value
 * property and plain get and set methods.
 */
using System.Runtime.CompilerServices;

internal sealed class ObjectCell : ValueBase
{
	private object cellValue;

	public object GetValue()
	{
		return cellValue;
	}

	public void SetValue(object value)
	{
		cellValue = value;
	}

	public override object Value
	{
		get
		{
			return GetValue();
		}
		set
		{
			SetValue(value);
		}
	}

	/// <summary>
	/// Passes source.aew() into aex and copies the value. It returns this so that calls can chain.
	/// Clone does the same into a new cell and shares the same object reference.
	/// </summary>
	public override ValueBase CopyFrom(ValueBase source)
	{
		aex(source.aew());
		SetValue(source.Value);
		return this;
	}

	public override ValueBase Clone()
	{
		ObjectCell clone = new ObjectCell();
		clone.SetValue(cellValue);
		clone.aex(aew());
		return clone;
	}
}
