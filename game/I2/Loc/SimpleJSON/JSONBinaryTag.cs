/*
 * Type tags for binary JSON nodes, numbered 1 to 7 with no member at 0.
 */
namespace I2.Loc.SimpleJSON
{
    using System;

    public enum JSONBinaryTag
    {
        Array       = 1,
        Class       = 2,
        Value       = 3,
        IntValue    = 4,
        DoubleValue = 5,
        BoolValue   = 6,
        FloatValue  = 7
    }
}
