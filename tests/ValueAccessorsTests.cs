/*
 * xUnit tests that pin down how ValueAccessors.Evaluate handles each opcode: the result's type
 * code, unsigned readings of negative integers, truncation and wraparound, and which inputs throw.
 * Each case passes two operands through Run, or null as the right one for unary opcodes. It then
 * checks the result with AssertValue or Assert.Throws.
 */
using System;
using System.Reflection;
using System.Reflection.Emit;
using Xunit;

public class ValueAccessorsTests
{
    /// <summary>
    /// xUnit makes a new test-class instance for each Fact, so no state carries between tests.
    /// </summary>
    private readonly ValueAccessors accessors = new ValueAccessors();

    private Operand Run(OpCode opCode, Operand left, Operand right)
    {
        return this.accessors.Evaluate(opCode, left, right);
    }

    /// <summary>
    /// Assert.Equal on boxed values compares with Equals, so the CLR type must match too: -5 would
    /// not equal -5L.
    /// </summary>
    private static void AssertValue(TypeCode typeCode, object value, Operand result)
    {
        Assert.Equal(typeCode, result.GetTypeCode());
        Assert.Equal(value, result.GetValue());
    }

    [Fact]
    public unsafe void Subtract()
    {
        AssertValue(TypeCode.Int32, -1, Run(OpCodes.Sub, new Int32Value(1), new Int32Value(2)));
        // Unsigned 1 - 2 falls below zero, so the checked form is expected to throw.
        Assert.Throws<OverflowException>(() => Run(OpCodes.Sub_Ovf_Un, new Int32Value(1), new Int32Value(2)));
        AssertValue(TypeCode.Int64, -5L, Run(OpCodes.Sub, new Int64Value(5), new Int32Value(10)));
        AssertValue(TypeCode.Double, 0.5, Run(OpCodes.Sub, new DoubleValue(2.5), new Int32Value(2)));
        // The Int32 -1 is read as 4294967295, giving 0 - 4294967295, and no OverflowException is
        // expected for a double result.
        AssertValue(TypeCode.Double, -4294967295d, Run(OpCodes.Sub_Ovf_Un, new DoubleValue(0), new Int32Value(-1)));

        var pointer = new PointerValue(Pointer.Box((void*)0x1000, typeof(byte*)), typeof(byte*));
        // 0x1000 - 0x10 = 0xFF0, and the result stays a PointerValue with its declared type.
        var moved = (PointerValue)Run(OpCodes.Sub, pointer, new Int32Value(0x10));
        Assert.Equal(0xFF0UL, moved.ToUInt64());
        Assert.Equal(typeof(byte*), moved.GetDeclaredType());
    }

    [Fact]
    public void Multiply()
    {
        AssertValue(TypeCode.Int32, 42, Run(OpCodes.Mul, new Int32Value(6), new Int32Value(7)));
        // 2147483647 * 2 = 4294967294, which is past the Int32 range.
        Assert.Throws<OverflowException>(() => Run(OpCodes.Mul_Ovf, new Int32Value(int.MaxValue), new Int32Value(2)));
        AssertValue(TypeCode.Double, 3.0, Run(OpCodes.Mul, new DoubleValue(1.5), new Int32Value(2)));
        AssertValue(TypeCode.Single, 3f, Run(OpCodes.Mul, new FloatValue(1.5f), new FloatValue(2f)));
    }

    [Fact]
    public void Divide()
    {
        // -3.5 truncates toward zero, to -3.
        AssertValue(TypeCode.Int32, -3, Run(OpCodes.Div, new Int32Value(-7), new Int32Value(2)));
        AssertValue(TypeCode.Int32, 2147483647, Run(OpCodes.Div_Un, new Int32Value(-2), new Int32Value(2)));
        Assert.Throws<DivideByZeroException>(() => Run(OpCodes.Div, new Int32Value(1), new Int32Value(0)));
    }

    [Fact]
    public void Remainder()
    {
        AssertValue(TypeCode.Int32, -1, Run(OpCodes.Rem, new Int32Value(-7), new Int32Value(3)));
        // -1 read as unsigned is 18446744073709551615, and that mod 10 is 5.
        AssertValue(TypeCode.Int64, 5L, Run(OpCodes.Rem_Un, new Int64Value(-1), new Int64Value(10)));
        // Floating operands are expected to be rejected by Rem.
        Assert.Throws<InvalidOperationException>(() => Run(OpCodes.Rem, new FloatValue(7), new FloatValue(3)));
    }

    [Fact]
    public void Bitwise()
    {
        AssertValue(TypeCode.Int32, 0b1000, Run(OpCodes.And, new Int32Value(0b1100), new Int32Value(0b1010)));
        AssertValue(TypeCode.Int32, 0b1110, Run(OpCodes.Or, new Int32Value(0b1100), new Int32Value(0b1010)));
        AssertValue(TypeCode.Int32, 0b0110, Run(OpCodes.Xor, new Int32Value(0b1100), new Int32Value(0b1010)));
        AssertValue(TypeCode.Int64, 1L << 40, Run(OpCodes.And, new Int64Value(3L << 40), new Int64Value(5L << 40)));
        AssertValue(TypeCode.Int64, 3L << 40, Run(OpCodes.Or, new Int64Value(1L << 40), new Int64Value(2L << 40)));
        // MaxValue and MinValue share no set bits, so XOR sets all 64 bits, which reads as -1.
        AssertValue(TypeCode.Int64, -1L, Run(OpCodes.Xor, new Int64Value(long.MaxValue), new Int64Value(long.MinValue)));
    }

    [Fact]
    public void NegateAndComplement()
    {
        // -int.MinValue does not fit and wraps back to int.MinValue.
        AssertValue(TypeCode.Int32, int.MinValue, Run(OpCodes.Neg, new Int32Value(int.MinValue), null));
        AssertValue(TypeCode.Int32, -1, Run(OpCodes.Not, new Int32Value(0), null));
        Assert.Throws<InvalidOperationException>(() => Run(OpCodes.Not, new DoubleValue(1), null));
    }

    [Fact]
    public void Shifts()
    {
        // The shift count is masked to 5 bits: 33 & 31 = 1, so 1 << 1 = 2.
        AssertValue(TypeCode.Int32, 2, Run(OpCodes.Shl, new Int32Value(1), new Int32Value(33)));
        AssertValue(TypeCode.Int32, -4, Run(OpCodes.Shr, new Int32Value(-8), new Int32Value(1)));
        // 0xFFFFFFF8 shifted logically right by 1 gives 0x7FFFFFFC.
        AssertValue(TypeCode.Int32, 2147483644, Run(OpCodes.Shr_Un, new Int32Value(-8), new Int32Value(1)));
        // A 64-bit count is masked to 6 bits: 65 & 63 = 1.
        AssertValue(TypeCode.Int64, 2L, Run(OpCodes.Shl, new Int64Value(1), new Int64Value(65)));
    }

    [Fact]
    public void Compare()
    {
        // Comparisons yield Int32 1 or 0 rather than a bool.
        AssertValue(TypeCode.Int32, 1, Run(OpCodes.Clt, new Int32Value(-1), new Int32Value(1)));
        AssertValue(TypeCode.Int32, 0, Run(OpCodes.Clt_Un, new Int32Value(-1), new Int32Value(1)));
        AssertValue(TypeCode.Int32, 1, Run(OpCodes.Clt, new Int32Value(1), new DoubleValue(1.5)));
        // In the unsigned compare, a non-null reference is expected to rank above null.
        AssertValue(TypeCode.Int32, 1, Run(OpCodes.Cgt_Un, new ObjectValue("x"), new ObjectValue(null)));
        // Two distinct objects are expected to compare unequal.
        AssertValue(TypeCode.Int32, 0, Run(OpCodes.Ceq, new ObjectValue(new object()), new ObjectValue(new object())));
    }

    [Fact]
    public void UnsupportedOperandsAndOpcodesThrow()
    {
        Assert.Throws<InvalidOperationException>(() => Run(OpCodes.Sub, new ObjectValue("x"), new Int32Value(1)));
        // Add is expected to throw, since it is not among the opcodes handled.
        Assert.Throws<InvalidOperationException>(() => Run(OpCodes.Add, new Int32Value(1), new Int32Value(1)));
    }
}
