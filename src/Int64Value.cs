/*
 * Wraps a long as an Operand that reports TypeCode.Int64. Narrowing casts keep the low bits, and
 * Normalize moves the unsigned reading into a double.
 */
using System;

public class Int64Value : Operand
{
    private readonly long value;

    public Int64Value(long value)
    {
        this.value = value;
    }

    public override TypeCode GetTypeCode()
    {
        return TypeCode.Int64;
    }

    public override object GetValue()
    {
        return this.value;
    }

    public override int ToInt32()
    {
        // Only the low 32 bits survive, so 1L << 32 gives 0 and 4294967295 gives -1.
        return (int)this.value;
    }

    public override long ToInt64()
    {
        return this.value;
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
        // A float has a 24-bit significand, so large values round: 16777217 becomes 16777216.
        return this.value;
    }

    public override double ToDouble()
    {
        return this.value;
    }

    // -1 reads as 18446744073709551615, which no signed type holds, so a double carries it.
    public override Operand Normalize()
    {
        // A double has a 53-bit significand, so large values round: 2^64 - 1 becomes exactly
        // 18446744073709551616.
        return new DoubleValue((ulong)this.value);
    }
}
