using System;

// A reference, null included. The operations only order it by null in Compare and never read
// it as a number, so each conversion throws.
public class ObjectValue : Operand
{
    private readonly object value;

    public ObjectValue(object value)
    {
        this.value = value;
    }

    public override TypeCode GetTypeCode()
    {
        return TypeCode.Object;
    }

    public override object GetValue()
    {
        return this.value;
    }

    public override int ToInt32()
    {
        throw new InvalidCastException();
    }

    public override long ToInt64()
    {
        throw new InvalidCastException();
    }

    public override uint ToUInt32()
    {
        throw new InvalidCastException();
    }

    public override ulong ToUInt64()
    {
        throw new InvalidCastException();
    }

    public override float ToSingle()
    {
        throw new InvalidCastException();
    }

    public override double ToDouble()
    {
        throw new InvalidCastException();
    }
}
