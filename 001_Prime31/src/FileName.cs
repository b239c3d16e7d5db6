/*
 * Attribute that pairs a file name string with a System.Type, both set once in the constructor and
 * exposed read-only.
 */
using UnityEngine;

/// <summary>
/// File name attribute.
/// </summary>
public class FileName : System.Attribute
{
    private string _value;
    private System.Type dataType;

    public FileName(string value, System.Type dt)
    {
        _value = value;
        dataType = dt;
    }

    public string Value
    {
        get { return _value; }
    }

    public System.Type Type
    {
        get { return dataType; }
    }
}
