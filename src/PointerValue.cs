using System;
using System.Reflection;

// An unmanaged pointer, held as the System.Reflection.Pointer that Pointer.Box made. Its
// conversions read the address.
public class PointerValue : Operand
{
    private readonly object boxed;
    private readonly Type declaredType;

    public PointerValue(object boxed, Type declaredType)
    {
        this.boxed = boxed;
        this.declaredType = declaredType;
    }

    public Type GetDeclaredType()
    {
        return this.declaredType;
    }

    // The pointer's width: UInt32 in a 32-bit process, UInt64 in a 64-bit one.
    public override TypeCode GetTypeCode()
    {
        return IntPtr.Size == 4 ? TypeCode.UInt32 : TypeCode.UInt64;
    }

    public override object GetValue()
    {
        return this.boxed;
    }

    private unsafe ulong Address()
    {
        return (ulong)Pointer.Unbox(this.boxed);
    }

    public override int ToInt32()
    {
        return (int)this.Address();
    }

    public override long ToInt64()
    {
        return (long)this.Address();
    }

    public override uint ToUInt32()
    {
        return (uint)this.Address();
    }

    public override ulong ToUInt64()
    {
        return this.Address();
    }

    public override float ToSingle()
    {
        return this.Address();
    }

    public override double ToDouble()
    {
        return this.Address();
    }
}
