/*
 * Runs a few binary opcodes through ValueAccessors.Evaluate and prints each result's type code and
 * value. It then shows that a signed division by zero surfaces as DivideByZeroException.
 */
using System;
using System.Reflection.Emit;

var accessors = new ValueAccessors();

void Print(string name, Operand result)
{
    Console.WriteLine($"{name}: {result.GetTypeCode()} {result.GetValue()}");
}

Print("sub 1 - 2", accessors.Evaluate(OpCodes.Sub, new Int32Value(1), new Int32Value(2)));
// Read as unsigned, -2 is 4294967294, so halving it gives 2147483647, the value the tests expect.
Print("div.un -2 / 2", accessors.Evaluate(OpCodes.Div_Un, new Int32Value(-2), new Int32Value(2)));
Print("shr.un -8 >> 1", accessors.Evaluate(OpCodes.Shr_Un, new Int32Value(-8), new Int32Value(1)));
// Read as unsigned, -1 is 4294967295, which is not below 1.
Print("clt.un -1 < 1", accessors.Evaluate(OpCodes.Clt_Un, new Int32Value(-1), new Int32Value(1)));

try
{
    accessors.Evaluate(OpCodes.Div, new Int32Value(1), new Int32Value(0));
}
catch (DivideByZeroException e)
{
    Console.WriteLine($"div 1 / 0: {e.Message}");
}
