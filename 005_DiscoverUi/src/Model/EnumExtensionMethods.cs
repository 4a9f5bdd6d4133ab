/*
 * Returns an enum value's DescriptionAttribute text, or the member name when it has none. The
 * value must be a single named member, otherwise GetField finds no field and the call throws.
 */
using System;
using System.ComponentModel;

namespace Discover.Ui.Model
{
    public static class EnumExtensionMethods
    {
        public static string GetEnumDescription(this Enum enumValue)
        {
            var attributes = (DescriptionAttribute[])enumValue
                .GetType()
                .GetField(enumValue.ToString())
                .GetCustomAttributes(typeof(DescriptionAttribute), false);

            // return description
            return attributes.Length == 0
                ? enumValue.ToString()
                : attributes[0].Description;
        }
    }
}
