/*
 * Returns the Description text on an enum member, found by reflection, or the member name when the
 * member has none.
 */
using System;
using System.ComponentModel;
using System.Reflection;

namespace Common
{
    public class TypeHelper
    {
        private static readonly TypeHelper ins = new TypeHelper();

        public static TypeHelper GetIns()
        {
            return ins;
        }

        /// <summary>
        /// 枚举成员的 [Description],没有时为成员名
        /// </summary>
        public string GetDescription<T>(T value)
        {
            // An undefined or combined value has no field with that name, so its ToString text is
            // returned.
            FieldInfo fi = typeof(T).GetField(value.ToString());
            DescriptionAttribute attr = fi == null ? null : (DescriptionAttribute)Attribute.GetCustomAttribute(fi, typeof(DescriptionAttribute));
            return attr != null ? attr.Description : value.ToString();
        }
    }
}
