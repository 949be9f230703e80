/*
 * Sorts boxed values into numeric and non-numeric by the TypeCode of their runtime type.
 */
using System;

namespace Utilities
{
    public static class TypeUtilities
    {
        // True for a boxed built-in number (integers, float, double, decimal); false for null, enums and anything else.
        public static bool IsNumbericType(object obj)
        {
            // Enums are rejected first because Type.GetTypeCode of an enum gives its underlying
            // integer's code, so a boxed enum would otherwise match an integer case.
            if (obj == null || obj is Enum)
                return false;

            switch (Type.GetTypeCode(obj.GetType()))
            {
                case TypeCode.Byte:
                case TypeCode.SByte:
                case TypeCode.UInt16:
                case TypeCode.UInt32:
                case TypeCode.UInt64:
                case TypeCode.Int16:
                case TypeCode.Int32:
                case TypeCode.Int64:
                case TypeCode.Decimal:
                case TypeCode.Double:
                case TypeCode.Single:
                    return true;
                default:
                    return false;
            }
        }
    }
}
