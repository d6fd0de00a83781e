/*
 * Unity inspector attribute that records a source member name, the value to compare it against,
 * and inverse and hide flags for an editor property drawer to use.
 */
using UnityEngine;

[System.AttributeUsage(
    System.AttributeTargets.Field |
    System.AttributeTargets.Property |
    System.AttributeTargets.Class |
    System.AttributeTargets.Struct)]
public class ConditionalHideAttribute : PropertyAttribute
{
    public string SourceField;
    public bool HideInInspector;
    public bool Inverse;
    public object CompareValue;

    /// <summary>
    /// Picked for non-bool compare values such as enums; a null compareObject is stored as true,
    /// matching the bool overload's default.
    /// </summary>
    public ConditionalHideAttribute(string sourceField, object compareObject, bool inverse = false,
        bool hideInInspector = true)
    {
        SourceField = sourceField;
        HideInInspector = hideInInspector;
        Inverse = inverse;
        if (compareObject == null)
            CompareValue = true;
        else
            CompareValue = compareObject;
    }
    
    /// <summary>
    /// A bool argument binds to this overload rather than the object one.
    /// </summary>
    public ConditionalHideAttribute(string sourceField, bool compareValue = true, bool inverse = false,
        bool hideInInspector = true)
    {
        SourceField = sourceField;
        HideInInspector = hideInInspector;
        Inverse = inverse;
        CompareValue = compareValue;
    }
}
