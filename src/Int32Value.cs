/*
 * Wraps an int as an Operand that reports TypeCode.Int32. The widening conversions keep the sign,
 * the unsigned ones reinterpret the bits, and Normalize gives the unsigned reading as a wider
 * value.
 */
using System;

public class Int32Value : Operand
{
    private readonly int value;

    public Int32Value(int value)
    {
        this.value = value;
    }

    public override TypeCode GetTypeCode()
    {
        return TypeCode.Int32;
    }

    public override object GetValue()
    {
        return this.value;
    }

    public override int ToInt32()
    {
        return this.value;
    }

    public override long ToInt64()
    {
        return this.value;
    }

    public override uint ToUInt32()
    {
        // Reinterprets the bits, so -8 gives 4294967288.
        return (uint)this.value;
    }

    public override ulong ToUInt64()
    {
        // Sign-extends first, so -1 gives 18446744073709551615, not 4294967295.
        return (ulong)this.value;
    }

    public override float ToSingle()
    {
        return this.value;
    }

    public override double ToDouble()
    {
        return this.value;
    }

    // -1 reads as 4294967295.
    public override Operand Normalize()
    {
        // Every uint fits in a long, so the result is always non-negative.
        return new Int64Value((uint)this.value);
    }
}
