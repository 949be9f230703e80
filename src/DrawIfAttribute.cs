using System;
using UnityEngine;

/// <summary>
/// This attribute allows you to show data in the inspector only if a certain condition is met.
/// You can use it in multiple ways
/// Making sure a certain integer is between 0 and 50 **[DrawIf("integer", 0, ComparisonType.GreaterThan)] [DrawIf("integer", 50, ComparisonType.SmallerThan)]**
/// Show another boolean, but only if the preceding bool is set to true **[DrawIf("firstBool", true, ComparisonType.Equals)]**
/// </summary>
[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = true)]
public class DrawIfAttribute : PropertyAttribute
{
    #region Properties      
    /// <summary>
    /// Only draw the field in the inspector if the condition is met.
    /// </summary>
    public string comparedPropertyName { get; private set; }
    /// <summary>
    /// What value the other member will be compared against. This allows you to do things like
    /// Display an enum's dropdown only if you choose a specific option
    /// or
    /// Display a numeric slider only when the first bool is checked
    /// </summary>
    public object comparedValue { get; private set; }
    /// <summary>
    /// The type of comparison the Decorator will make.
    /// </summary>
    public ComparisonType comparisonType { get; private set; }
    /// <summary> 
    /// What to do if the comparison returns false, whether to show the value greyed out or not show it at all.
    /// </summary>
    public DisablingType disablingType { get; private set; }
    #endregion

    #region Contructor     
    /// <summary>
    /// Only draw the field in the inspector if the condition is met. Supports bools, enums and numeric types.
    /// </summary>
    public DrawIfAttribute(string comparedPropertyName, object comparedValue, ComparisonType comparisonType, DisablingType disablingType = DisablingType.DontDraw)
    {
        // AllowMultiple lets several DrawIf conditions stack on one field, as in the range example
        // above. comparedValue keeps whatever type the caller passed: a bool, an enum member, or a
        // number such as 0 or 50. disablingType defaults to DontDraw, which hides the field
        // instead of greying it out.
        this.comparedPropertyName = comparedPropertyName;
        this.comparedValue = comparedValue;
        this.comparisonType = comparisonType;
        this.disablingType = disablingType;
    }
    #endregion
}
