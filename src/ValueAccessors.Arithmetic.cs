/*
 * Carries out subtraction, multiplication, division and remainder on operands. Each method picks a
 * type code, reads both operands as 32- or 64-bit integers or as float or double, computes in C#
 * and wraps the result in a new value object. Subtract, Multiply and Divide take the type code
 * from ResolveBinaryTypeCode over both operands, while Remainder takes it from the left operand
 * alone. The isUnsigned flag moves integer math to uint or ulong and runs each floating-point
 * operand through Normalize first, and checkOverflow, where present, wraps the integer operation
 * in checked. A type code without a case throws InvalidOperationException.
 */
using System;
using System.Reflection;

public partial class ValueAccessors
{
    /// <summary>
    /// Subtracts right from left; the UInt32 and UInt64 codes are treated as pointer arithmetic,
    /// where the integer difference becomes the raw address of a new PointerValue.
    /// </summary>
    private unsafe Operand Subtract(Operand left, Operand right, bool checkOverflow, bool isUnsigned)
    {
        TypeCode typeCode = this.ResolveBinaryTypeCode(left, right);
        switch (typeCode)
        {
            case TypeCode.Int32: {
                int result;
                // Unsigned subtraction runs on uint and the bits are then stored as int: 3 - 5
                // gives 4294967294, which becomes -2 when unchecked, while checkOverflow makes the
                // same input throw OverflowException because the unsigned result would be
                // negative.
                if (isUnsigned) {
                    uint a = left.ToUInt32();
                    uint b = right.ToUInt32();
                    uint difference = checkOverflow ? checked(a - b) : a - b;
                    result = (int)difference;
                }
                else {
                    int a = left.ToInt32();
                    int b = right.ToInt32();
                    result = checkOverflow ? checked(a - b) : a - b;
                }
                return new Int32Value(result);
            }
            // Same scheme as the Int32 case, on 64-bit values.
            case TypeCode.Int64: {
                long result;
                if (isUnsigned) {
                    ulong a = left.ToUInt64();
                    ulong b = right.ToUInt64();
                    ulong difference = checkOverflow ? checked(a - b) : a - b;
                    result = (long)difference;
                }
                else {
                    long a = left.ToInt64();
                    long b = right.ToInt64();
                    result = checkOverflow ? checked(a - b) : a - b;
                }
                return new Int64Value(result);
            }
            // checkOverflow has no effect on floating point; results out of range become infinity
            // instead of throwing.
            case TypeCode.Single: {
                float a = (isUnsigned ? left.Normalize() : left).ToSingle();
                float b = (isUnsigned ? right.Normalize() : right).ToSingle();
                return new FloatValue(a - b);
            }
            case TypeCode.Double: {
                double a = (isUnsigned ? left.Normalize() : left).ToDouble();
                double b = (isUnsigned ? right.Normalize() : right).ToDouble();
                return new DoubleValue(a - b);
            }
            // The two operands are subtracted as plain integers, signed or unsigned per
            // isUnsigned, and the difference is used directly as the new address; 4104 - 8 yields
            // address 4096.
            case TypeCode.UInt32: {
                int offset;
                if (isUnsigned) {
                    uint a = left.ToUInt32();
                    uint b = right.ToUInt32();
                    uint difference = checkOverflow ? checked(a - b) : a - b;
                    offset = (int)difference;
                }
                else {
                    int a = left.ToInt32();
                    int b = right.ToInt32();
                    offset = checkOverflow ? checked(a - b) : a - b;
                }
                // The declared type comes from whichever operand carries the resolved type code,
                // with left checked first; the cast throws InvalidCastException if that operand is
                // not a PointerValue.
                PointerValue pointer = (PointerValue)(left.GetTypeCode() != typeCode ? right : left);
                void* address = new IntPtr(offset).ToPointer();
                // Pointer.Box wraps the unmanaged address in an object tagged with the declared
                // type so PointerValue can hold it.
                object boxed = Pointer.Box(address, pointer.GetDeclaredType());
                return new PointerValue(boxed, pointer.GetDeclaredType());
            }
            // 64-bit form of the pointer case; the long offset goes through the IntPtr
            // constructor, which throws OverflowException in a 32-bit process when the value does
            // not fit.
            case TypeCode.UInt64: {
                long offset;
                if (isUnsigned) {
                    ulong a = left.ToUInt64();
                    ulong b = right.ToUInt64();
                    ulong difference = checkOverflow ? checked(a - b) : a - b;
                    offset = (long)difference;
                }
                else {
                    long a = left.ToInt64();
                    long b = right.ToInt64();
                    offset = checkOverflow ? checked(a - b) : a - b;
                }
                PointerValue pointer = (PointerValue)(left.GetTypeCode() != typeCode ? right : left);
                void* address = new IntPtr(offset).ToPointer();
                object boxed = Pointer.Box(address, pointer.GetDeclaredType());
                return new PointerValue(boxed, pointer.GetDeclaredType());
            }
            default:
                throw new InvalidOperationException();
        }
    }

    /// <summary>
    /// Multiply has no pointer cases, so operands resolving to UInt32 or UInt64 reach the default
    /// and throw.
    /// </summary>
    private Operand Multiply(Operand left, Operand right, bool checkOverflow, bool isUnsigned)
    {
        TypeCode typeCode = this.ResolveBinaryTypeCode(left, right);
        switch (typeCode)
        {
            case TypeCode.Int32: {
                int result;
                // 65536u * 65536u wraps to 0 when unchecked and throws OverflowException when
                // checkOverflow is set.
                if (isUnsigned) {
                    uint a = left.ToUInt32();
                    uint b = right.ToUInt32();
                    uint product = checkOverflow ? checked(a * b) : a * b;
                    result = (int)product;
                }
                else {
                    int a = left.ToInt32();
                    int b = right.ToInt32();
                    result = checkOverflow ? checked(a * b) : a * b;
                }
                return new Int32Value(result);
            }
            case TypeCode.Int64: {
                long result;
                if (isUnsigned) {
                    ulong a = left.ToUInt64();
                    ulong b = right.ToUInt64();
                    ulong product = checkOverflow ? checked(a * b) : a * b;
                    result = (long)product;
                }
                else {
                    long a = left.ToInt64();
                    long b = right.ToInt64();
                    result = checkOverflow ? checked(a * b) : a * b;
                }
                return new Int64Value(result);
            }
            case TypeCode.Single: {
                float a = (isUnsigned ? left.Normalize() : left).ToSingle();
                float b = (isUnsigned ? right.Normalize() : right).ToSingle();
                return new FloatValue(a * b);
            }
            case TypeCode.Double: {
                double a = (isUnsigned ? left.Normalize() : left).ToDouble();
                double b = (isUnsigned ? right.Normalize() : right).ToDouble();
                return new DoubleValue(a * b);
            }
            default:
                throw new InvalidOperationException();
        }
    }

    /// <summary>
    /// Divide takes no overflow flag; integer division truncates toward zero and throws
    /// DivideByZeroException on a zero divisor.
    /// </summary>
    private Operand Divide(Operand left, Operand right, bool isUnsigned)
    {
        TypeCode typeCode = this.ResolveBinaryTypeCode(left, right);
        switch (typeCode)
        {
            case TypeCode.Int32: {
                int result;
                // The flag changes the result for negative bits: -6 / 2 is -3 signed, but as uint
                // the dividend is 4294967290, giving 2147483645.
                if (isUnsigned) {
                    uint a = left.ToUInt32();
                    uint b = right.ToUInt32();
                    result = (int)(a / b);
                }
                else {
                    int a = left.ToInt32();
                    int b = right.ToInt32();
                    result = a / b;
                }
                return new Int32Value(result);
            }
            case TypeCode.Int64: {
                long result;
                if (isUnsigned) {
                    ulong a = left.ToUInt64();
                    ulong b = right.ToUInt64();
                    result = (long)(a / b);
                }
                else {
                    long a = left.ToInt64();
                    long b = right.ToInt64();
                    result = a / b;
                }
                return new Int64Value(result);
            }
            // Floating-point division by zero does not throw; it yields infinity, or NaN for 0 /
            // 0.
            case TypeCode.Single: {
                float a = (isUnsigned ? left.Normalize() : left).ToSingle();
                float b = (isUnsigned ? right.Normalize() : right).ToSingle();
                return new FloatValue(a / b);
            }
            case TypeCode.Double: {
                double a = (isUnsigned ? left.Normalize() : left).ToDouble();
                double b = (isUnsigned ? right.Normalize() : right).ToDouble();
                return new DoubleValue(a / b);
            }
            default:
                throw new InvalidOperationException();
        }
    }

    /// <summary>
    /// Remainder reads the type code from left only and handles just the two integer widths, so
    /// float or double operands throw InvalidOperationException.
    /// </summary>
    private Operand Remainder(Operand left, Operand right, bool isUnsigned)
    {
        TypeCode typeCode = left.GetTypeCode();
        switch (typeCode)
        {
            case TypeCode.Int32: {
                // C# % keeps the sign of the dividend: -7 % 3 is -1 signed, while the unsigned
                // path reads -7 as 4294967289 and returns 0.
                if (isUnsigned) {
                    uint a = left.ToUInt32();
                    uint b = right.ToUInt32();
                    return new Int32Value((int)(a % b));
                }
                // A zero divisor throws DivideByZeroException on both the signed and unsigned
                // paths.
                int x = left.ToInt32();
                int y = right.ToInt32();
                return new Int32Value(x % y);
            }
            // 64-bit form of the Int32 case, with the same sign rules.
            case TypeCode.Int64: {
                if (isUnsigned) {
                    ulong a = left.ToUInt64();
                    ulong b = right.ToUInt64();
                    return new Int64Value((long)(a % b));
                }
                long x = left.ToInt64();
                long y = right.ToInt64();
                return new Int64Value(x % y);
            }
            default:
                throw new InvalidOperationException();
        }
    }
}
