/*
 * Extension method that turns an enum value into the text of its DescriptionAttribute by
 * reflection, falling back to the value's name.
 */
using System.Reflection;
using System;

public static class EnumUtils {
    /// <summary>
    /// 获取枚举描述值
    /// </summary>
    /// <param name="en"></param>
    /// <returns></returns>
    public static string GetEnumDes(this Enum en)
    {
        Type type = en.GetType(); //获取类型
        MemberInfo[] memInfos = type.GetMember(en.ToString());//获取成员
        if (memInfos != null && memInfos.Length > 0)
        {
            object[] attrs = memInfos[0].GetCustomAttributes(typeof(DescriptionAttribute),
        false);//获取描述属性
            if (attrs != null && attrs.Length > 0)
            {
                return ((DescriptionAttribute)attrs[0]).Description;//返回当前描述
            }
        }
        // Reached when no member has this name, as with an undefined or combined flags value, or
        // when the member carries no DescriptionAttribute.
        return en.ToString();
    }
}
