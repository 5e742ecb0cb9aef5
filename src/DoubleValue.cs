/*
 * Wraps a double as an Operand that reports TypeCode.Double. Its conversions are plain unchecked
 * C# casts, so integer targets truncate toward zero: 2.9 gives 2.
 */
using System;

public class DoubleValue : Operand
{
    private readonly double value;

    public DoubleValue(double value)
    {
        this.value = value;
    }

    public override TypeCode GetTypeCode()
    {
        return TypeCode.Double;
    }

    public override object GetValue()
    {
        return this.value;
    }

    /// <summary>
    /// In an unchecked cast, values out of the target's range, NaN included, give an unspecified
    /// result.
    /// </summary>
    public override int ToInt32()
    {
        return (int)this.value;
    }

    public override long ToInt64()
    {
        return (long)this.value;
    }

    public override uint ToUInt32()
    {
        return (uint)this.value;
    }

    public override ulong ToUInt64()
    {
        return (ulong)this.value;
    }

    public override float ToSingle()
    {
        return (float)this.value;
    }

    public override double ToDouble()
    {
        // Normalize is not overridden, so the base version returns this instance unchanged.
        return this.value;
    }
}
