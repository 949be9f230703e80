/// <summary>
/// Three ways to compare two values: equal, greater or smaller.
/// </summary>
public enum ComparisonType
{
    Equals,
    GreaterThan,
    SmallerThan
}
