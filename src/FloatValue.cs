/*
 * Wraps a float as an Operand that reports TypeCode.Single. Each integer conversion is an
 * unchecked cast that truncates toward zero.
 */
using System;

public class FloatValue : Operand
{
    private readonly float value;

    public FloatValue(float value)
    {
        this.value = value;
    }

    public override TypeCode GetTypeCode()
    {
        return TypeCode.Single;
    }

    public override object GetValue()
    {
        return this.value;
    }

    public override int ToInt32()
    {
        // Out-of-range values and NaN give an unspecified result here, as with any unchecked float
        // cast.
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
        return this.value;
    }

    /// <summary>
    /// Widening to double is exact, so 1.5f reads as 1.5.
    /// </summary>
    public override double ToDouble()
    {
        return this.value;
    }
}
