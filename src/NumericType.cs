using System;

/// <summary>
/// Allows comparison of the different numeric types avoiding double casting
/// </summary>
public class NumericType : IEquatable<NumericType>
{
    private object value;
    private Type type;

    #region Constructors
    /// <summary>
    /// Non-numeric input throws. The runtime type is captured here; comparisons between two wrappers
    /// of this type cast both sides to it.
    /// </summary>
    public NumericType(object obj)
    {
        if (!Utilities.TypeUtilities.IsNumbericType(obj))
        {
            throw new Exceptions.NumericTypeExpectedException("The type of object in the NumericType constructor must be numeric.");
        }
        this.value = obj;
        this.type = obj.GetType();
    }
    #endregion

    #region Operators
    public static bool operator <(NumericType left, NumericType right)
    {
        object leftObj = left.GetValue();
        object rightObj = right.GetValue();

        // Values of different types are compared as decimals; values of one type are unboxed as it.
        if (left.type != right.type)
            return Convert.ToDecimal(leftObj) < Convert.ToDecimal(rightObj);
        switch (Type.GetTypeCode(left.type))
        {
            case TypeCode.Byte:
                return (byte)leftObj < (byte)rightObj;
            case TypeCode.SByte:
                return (sbyte)leftObj < (sbyte)rightObj;
            case TypeCode.UInt16:
                return (ushort)leftObj < (ushort)rightObj;
            case TypeCode.UInt32:
                return (uint)leftObj < (uint)rightObj;
            case TypeCode.UInt64:
                return (ulong)leftObj < (ulong)rightObj;
            case TypeCode.Int16:
                return (short)leftObj < (short)rightObj;
            case TypeCode.Int32:
                return (int)leftObj < (int)rightObj;
            case TypeCode.Int64:
                return (long)leftObj < (long)rightObj;
            case TypeCode.Decimal:
                return (decimal)leftObj < (decimal)rightObj;
            case TypeCode.Double:
                return (double)leftObj < (double)rightObj;
            case TypeCode.Single:
                return (float)leftObj < (float)rightObj;
            default:
                throw new Exceptions.NumericTypeExpectedException("Please compare valid numeric types.");
        }
    }

    public static bool operator >(NumericType left, NumericType right)
    {
        object leftObj = left.GetValue();
        object rightObj = right.GetValue();

        if (left.type != right.type)
            return Convert.ToDecimal(leftObj) > Convert.ToDecimal(rightObj);
        switch (Type.GetTypeCode(left.type))
        {
            case TypeCode.Byte:
                return (byte)leftObj > (byte)rightObj;
            case TypeCode.SByte:
                return (sbyte)leftObj > (sbyte)rightObj;
            case TypeCode.UInt16:
                return (ushort)leftObj > (ushort)rightObj;
            case TypeCode.UInt32:
                return (uint)leftObj > (uint)rightObj;
            case TypeCode.UInt64:
                return (ulong)leftObj > (ulong)rightObj;
            case TypeCode.Int16:
                return (short)leftObj > (short)rightObj;
            case TypeCode.Int32:
                return (int)leftObj > (int)rightObj;
            case TypeCode.Int64:
                return (long)leftObj > (long)rightObj;
            case TypeCode.Decimal:
                return (decimal)leftObj > (decimal)rightObj;
            case TypeCode.Double:
                return (double)leftObj > (double)rightObj;
            case TypeCode.Single:
                return (float)leftObj > (float)rightObj;
            default:
                throw new Exceptions.NumericTypeExpectedException("Please compare valid numeric types.");
        }
    }

    /// <summary>
    /// Equality comes from ordering: values are equal when neither is greater than the other. Null
    /// equals only null.
    /// </summary>
    public static bool operator ==(NumericType left, NumericType right)
    {
        if (left is null || right is null)
            return left is null && right is null;
        return !(left > right) && !(left < right);
    }

    public static bool operator !=(NumericType left, NumericType right)
    {
        return !(left == right);
    }

    /// <summary>
    /// &lt;= and &gt;= are the negations of &gt; and &lt;.
    /// </summary>
    public static bool operator <=(NumericType left, NumericType right)
    {
        return !(left > right);
    }

    public static bool operator >=(NumericType left, NumericType right)
    {
        return !(left < right);
    }
    #endregion

    #region Methods

    #region IEquatable Implementation
    public bool Equals(NumericType other)
    {
        return this == other;
    }
    #endregion

    #region Overrides
    public override bool Equals(object obj)
    {
        if (obj == null)
        {
            return false;
        }

        if (!(obj is NumericType))
        {
            // A non-NumericType argument is compared against the boxed value, so a wrapped int 5
            // equals int 5 but not long 5.
            return object.Equals(this.GetValue(), obj);
        }

        return this.Equals((NumericType)obj);
    }

    public override int GetHashCode()
    {
        // The hash is taken from the wrapped value, matching Equals for values of the same type.
        return this.GetValue().GetHashCode();
    }

    public override string ToString()
    {
        return this.GetValue().ToString();
    }
    #endregion

    #region Value Accessors
    public object GetValue()
    {
        return this.value;
    }

    /// <summary>
    /// Keep the new value the same type as the original, because comparisons still cast to the type
    /// captured in the constructor.
    /// </summary>
    public void SetValue(object newValue)
    {
        this.value = newValue;
    }
    #endregion

    #endregion    
}
