/*
 * Attribute holding one description string, set once by the constructor and returned unchanged by
 * the read-only Description property.
 */
using System;

/// <summary>
/// 枚举的描述特性类
/// </summary>
public class DescriptionAttribute : Attribute
{
    private string m_strDescription;

    public DescriptionAttribute(string strPrinterName)
    {
        m_strDescription = strPrinterName;
    }

    public string Description
    {
        get { return m_strDescription; }
    }
}
