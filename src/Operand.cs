using System;

// A value that the evaluator's operations take and return. Each To... is the plain unchecked
// cast of the held value.
public abstract class Operand
{
    public abstract TypeCode GetTypeCode();

    public abstract object GetValue();

    public abstract int ToInt32();

    public abstract long ToInt64();

    public abstract uint ToUInt32();

    public abstract ulong ToUInt64();

    public abstract float ToSingle();

    public abstract double ToDouble();

    // The operand read as unsigned. Only the integer values change; the others give themselves.
    public virtual Operand Normalize()
    {
        return this;
    }
}
