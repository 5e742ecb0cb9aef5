/*
 * Evaluates one IL-style arithmetic, bitwise, shift or comparison opcode, chosen by its Emit
 * opcode name, on boxed stack operands and returns a new operand. Binary bitwise operations first
 * pick a common type code with ResolveBinaryTypeCode. The comparison opcodes share Compare, whose
 * caller passes a fallback result for pairs that no typed branch handles. Shifts, negation and
 * complement switch only on the first operand's type code. Any opcode or type code the switches do
 * not handle throws InvalidOperationException.
 */
using System;
using System.Reflection.Emit;

public partial class ValueAccessors
{
    // Evaluates one operation on its operands; neg and not use left alone.

    public Operand Evaluate(OpCode opCode, Operand left, Operand right)
    {
        // The match is on OpCode.Name, so only these exact lowercase names are handled, and every
        // other name reaches the default case.
        switch (opCode.Name)
        {
            // The two booleans follow the opcode suffix: .ovf sets the first and .un sets the
            // second, so "sub.ovf.un" passes true, true.
            case "sub": return this.Subtract(left, right, false, false);
            case "sub.ovf": return this.Subtract(left, right, true, false);
            case "sub.ovf.un": return this.Subtract(left, right, true, true);
            case "mul": return this.Multiply(left, right, false, false);
            case "mul.ovf": return this.Multiply(left, right, true, false);
            case "mul.ovf.un": return this.Multiply(left, right, true, true);
            case "div": return this.Divide(left, right, false);
            case "div.un": return this.Divide(left, right, true);
            case "rem": return this.Remainder(left, right, false);
            case "rem.un": return this.Remainder(left, right, true);
            case "and": return this.And(left, right);
            case "or": return this.Or(left, right);
            case "xor": return this.Xor(left, right);
            // Unary opcodes ignore right, so a caller may pass any value, including null, there.
            case "not": return this.OnesComplement(left);
            case "neg": return this.Negate(left);
            case "shl": return this.ShiftLeft(left, right);
            case "shr": return this.ShiftRight(left, right, false);
            case "shr.un": return this.ShiftRight(left, right, true);
            // A comparison gives 1 or 0. The .un forms count a pair that cannot be ordered as
            // true, and ceq counts it unequal.
            case "ceq": return new Int32Value(this.Compare(left, right, false, 1) == 0 ? 1 : 0);
            // The fallback argument is chosen so that an undecided pair gives false here and true
            // for the .un forms. For example, two distinct non-null objects give cgt 0, but cgt.un
            // 1 because the fallback of 1 equals the value it tests for.
            case "cgt": return new Int32Value(this.Compare(left, right, false, 0) == 1 ? 1 : 0);
            case "cgt.un": return new Int32Value(this.Compare(left, right, true, 1) == 1 ? 1 : 0);
            case "clt": return new Int32Value(this.Compare(left, right, false, 0) == -1 ? 1 : 0);
            case "clt.un": return new Int32Value(this.Compare(left, right, true, -1) == -1 ? 1 : 0);
            // Names handled elsewhere, such as "add", reach this case and throw.
            default:
                throw new InvalidOperationException();
        }
    }

    // Bitwise exclusive or

    private Operand Xor(Operand f, Operand s)
    {
        // A pair that resolves to UInt32, UInt64 or Object is not matched by any case and throws,
        // so an Int32 paired with a pointer-width operand is rejected.
        switch (ResolveBinaryTypeCode(f, s))
        {
            case TypeCode.Int32:
                {
                    var a = f.ToInt32();
                    var b = s.ToInt32();

                    var r = a ^ b;
                    return new Int32Value(r);
                }
            case TypeCode.Int64:
                {
                    var a = f.ToInt64();
                    var b = s.ToInt64();

                    var r = a ^ b;
                    return new Int64Value(r);
                }
            // No bits are combined for floating operands: the result depends only on pointer size,
            // giving NaN in a 4-byte process and 0 otherwise.
            case TypeCode.Single:
                {
                    var r = IntPtr.Size == 4 ? float.NaN : 0f;
                    return new FloatValue(r);
                }
            case TypeCode.Double:
                {
                    var r = IntPtr.Size == 4 ? double.NaN : 0d;
                    return new DoubleValue(r);
                }
            default:
                throw new InvalidOperationException();
        }
    }

    // Bitwise or

    private Operand Or(Operand f, Operand s)
    {
        // This uses the same type resolution and the same per-width cases as Xor, with | in place
        // of ^.
        switch (ResolveBinaryTypeCode(f, s))
        {
            case TypeCode.Int32:
                {
                    var a = f.ToInt32();
                    var b = s.ToInt32();

                    var r = a | b;
                    return new Int32Value(r);
                }
            case TypeCode.Int64:
                {
                    var a = f.ToInt64();
                    var b = s.ToInt64();

                    var r = a | b;
                    return new Int64Value(r);
                }
            // As in Xor, a floating pair yields NaN or 0 depending on IntPtr.Size, not on the
            // operand values.
            case TypeCode.Single:
                {
                    var r = IntPtr.Size == 4 ? float.NaN : 0f;
                    return new FloatValue(r);
                }
            case TypeCode.Double:
                {
                    var r = IntPtr.Size == 4 ? double.NaN : 0d;
                    return new DoubleValue(r);
                }
            default:
                throw new InvalidOperationException();
        }
    }

    /// <summary>
    /// Performs a bitwise and, following the same type rules as Or and Xor. Int32 and Int64 are
    /// computed directly, floats give a size-dependent constant, and other codes throw.
    /// </summary>
    private Operand And(Operand f, Operand s)
    {
        switch (ResolveBinaryTypeCode(f, s))
        {
            case TypeCode.Int32:
                {
                    var a = f.ToInt32();
                    var b = s.ToInt32();

                    var r = a & b;
                    return new Int32Value(r);
                }
            case TypeCode.Int64:
                {
                    var a = f.ToInt64();
                    var b = s.ToInt64();

                    var r = a & b;
                    return new Int64Value(r);
                }
            // The floating result is again NaN on a 4-byte pointer size and 0 otherwise.
            case TypeCode.Single:
                {
                    var r = IntPtr.Size == 4 ? float.NaN : 0f;
                    return new FloatValue(r);
                }
            case TypeCode.Double:
                {
                    var r = IntPtr.Size == 4 ? double.NaN : 0d;
                    return new DoubleValue(r);
                }
            default:
                throw new InvalidOperationException();
        }
    }

    // comparison

    private int Compare(Operand f, Operand s, bool a, int r) // a = unsigned, r = result when no common type applies
    {
        // The checks below run in a fixed order, so the widest category either operand has decides
        // how both are converted. For example, Int32 with Double compares as doubles.
        var ft = f.GetTypeCode();
        var st = s.GetTypeCode();

        if (ft == TypeCode.Object || st == TypeCode.Object)
        {
            var j = f.GetValue();
            var d = s.GetValue();

            // Equal values, including both null, compare as 0. Two distinct non-null values leave
            // r at the caller's fallback.
            if (j == d)
            {
                return 0;
            }

            // A null value sorts below any non-null one: a null right operand gives 1 and a null
            // left operand gives -1.
            if (d == null)
            {
                return 1;
            }

            if (j == null)
            {
                return -1;
            }
        }
        else if (ft == TypeCode.Double || st == TypeCode.Double)
        {
            // The comparison uses double.CompareTo, so NaN sorts below every number and equals
            // another NaN instead of being unordered.
            var j = f.ToDouble();
            var d = s.ToDouble();
            r = j.CompareTo(d);
        }
        else if (ft == TypeCode.Single || st == TypeCode.Single)
        {
            var j = f.ToSingle();
            var d = s.ToSingle();
            r = j.CompareTo(d);
        }
        else if (ft == TypeCode.Int64 || st == TypeCode.Int64)
        {
            if (a)
            {
                // In unsigned mode the bits are reinterpreted. For example, -1 becomes
                // ulong.MaxValue and compares greater than 1, so clt.un on (-1, 1) yields 0.
                ulong j = f.ToUInt64();
                ulong d = s.ToUInt64();
                r = j.CompareTo(d);
            }
            else
            {
                var j = f.ToInt64();
                var d = s.ToInt64();
                r = j.CompareTo(d);
            }
        }
        else if (ft == TypeCode.Int32 || st == TypeCode.Int32)
        {
            if (a)
            {
                // Same reinterpretation at 32 bits: -1 becomes uint.MaxValue, 4294967295.
                uint j = f.ToUInt32();
                uint d = s.ToUInt32();
                r = j.CompareTo(d);
            }
            else
            {
                var j = f.ToInt32();
                var d = s.ToInt32();
                r = j.CompareTo(d);
            }
        }

        // CompareTo only promises a sign, so r is clamped to 1, 0 or -1. This lets Evaluate test
        // with == 1 and == -1; for example, 5 becomes 1.
        if (r >= 1)
        {
            r = 0 + 1;
        }

        if (r <= -1)
        {
            r = -1;
        }
        return r;
    }

    // The type code that a binary operation runs at, in the order that Compare uses

    private TypeCode ResolveBinaryTypeCode(Operand f, Operand s)
    {
        var ft = f.GetTypeCode();
        var st = s.GetTypeCode();

        // Matching codes return unchanged, so two UInt32 or two Object operands keep their own
        // code.
        if (ft == st)
        {
            return ft;
        }

        // Object leads, so that the operations' default cases throw.
        if (ft == TypeCode.Object || st == TypeCode.Object)
        {
            return TypeCode.Object;
        }

        // Floating codes win over all integer ones, with Double ahead of Single, so Single with
        // Int64 resolves to Single.
        if (ft == TypeCode.Double || st == TypeCode.Double)
        {
            return TypeCode.Double;
        }

        if (ft == TypeCode.Single || st == TypeCode.Single)
        {
            return TypeCode.Single;
        }

        // A pointer carries UInt32 or UInt64, its width.
        if (ft == TypeCode.UInt32 || ft == TypeCode.UInt64)
        {
            // The first operand's unsigned code is checked before the second's, so UInt32 on the
            // left with UInt64 on the right resolves to UInt32.
            return ft;
        }

        if (st == TypeCode.UInt32 || st == TypeCode.UInt64)
        {
            return st;
        }

        if (ft == TypeCode.Int64 || st == TypeCode.Int64)
        {
            return TypeCode.Int64;
        }

        // Int32 is the fallback for any remaining mix, including codes not listed above.
        return TypeCode.Int32;
    }

    // Bitwise complement

    private Operand OnesComplement(Operand f)
    {
        // Only integer operands are complemented, so floats and objects throw. For example, ~0
        // gives -1.
        switch (f.GetTypeCode())
        {
            case TypeCode.Int32:
                {
                    var a = f.ToInt32();
                    var b = ~a;
                    return new Int32Value(b);
                }
            case TypeCode.Int64:
                {
                    var a = f.ToInt64();
                    var b = ~a;
                    return new Int64Value(b);
                }
        }

        throw new InvalidOperationException();
    }

    // Arithmetic negation

    private Operand Negate(Operand f)
    {
        switch (f.GetTypeCode())
        {
            case TypeCode.Int32:
                {
                    var a = f.ToInt32();
                    // When arithmetic is unchecked, negating int.MinValue wraps back to
                    // int.MinValue, and the same holds for long.MinValue below.
                    var b = -a;
                    return new Int32Value(b);
                }
            case TypeCode.Int64:
                {
                    var a = f.ToInt64();
                    var b = -a;
                    return new Int64Value(b);
                }
            case TypeCode.Double:
                {
                    var a = f.ToDouble();
                    var r = -a;
                    return new DoubleValue(r);
                }
            case TypeCode.Single:
                {
                    var a = f.ToSingle();
                    var r = -a;
                    return new FloatValue(r);
                }
        }

        throw new InvalidOperationException();
    }

    // Right shift, logical when unsigned

    private Operand ShiftRight(Operand f, Operand s, bool isUnsigned)
    {
        {
            switch (f.GetTypeCode())
            {
                case TypeCode.Int32:
                    {
                        if (isUnsigned)
                        {
                            // Reading the value as uint makes >> fill with zeros. For example, -8
                            // shifted by 1 gives 2147483644, while the signed branch gives -4.
                            var p = f.ToUInt32();
                            // The count is masked to its low 5 bits, so a count of 33 shifts by 1.
                            // The second operand's type is never resolved and is always read with
                            // ToInt32.
                            var n = s.ToInt32() & 0x1F;
                            var ret = (int)(p >> n);
                            return new Int32Value(ret);
                        }
                        else
                        {
                            var a = f.ToInt32();
                            var y = a >> (s.ToInt32() & 0x1F);
                            return new Int32Value(y);
                        }
                    }
                case TypeCode.Int64:
                    {
                        if (isUnsigned)
                        {
                            var p = f.ToUInt64();
                            // 64-bit shifts mask the count to 6 bits, so a count of 65 shifts by
                            // 1.
                            var n = s.ToInt32() & 0x3F;
                            return new Int64Value((long)(p >> n));
                        }
                        else
                        {
                            var a = f.ToInt64();
                            var z = a >> (s.ToInt32() & 0x3F);
                            return new Int64Value(z);
                        }
                    }
            }
        }

        throw new InvalidOperationException();
    }

    // Left shift

    private Operand ShiftLeft(Operand f, Operand s)
    {
        switch (f.GetTypeCode())
        {
            case TypeCode.Int32:
                {
                    var a = f.ToInt32();
                    var b = s.ToInt32();
                    // Only the first operand's type picks the width; the count is masked to 0 to
                    // 31, so shifting 1 by 32 gives 1.
                    return new Int32Value(a << (b & 0x1F));
                }
            case TypeCode.Int64:
                {
                    var a = f.ToInt64();
                    // The count is read as Int32 even for a 64-bit value and masked to 0 to 63.
                    var b = s.ToInt32();
                    return new Int64Value(a << (b & 0x3F));
                }
        }

        throw new InvalidOperationException();
    }
}
