/*
 * Reflection-based extensions that turn an enum value into display text: either its
 * DescriptionAttribute text or its EnumMemberAttribute value, each falling back to the member's
 * declared name.
 */
using System.ComponentModel;
using System.Reflection;
using System.Runtime.Serialization;


namespace LanroLia.Utils
{
    public static class EnumHelper
    {
        public static string GetDescription(this Enum value)
        {
            Type type = value.GetType();
            string name = Enum.GetName(type, value);
            // A value that matches no single named member, such as combined flags or an undefined
            // number, has no name, so the method returns null.
            if (name != null)
            {
                FieldInfo field = type.GetField(name);
                if (field != null)
                    if (Attribute.GetCustomAttribute(field,
                            typeof(DescriptionAttribute)) is DescriptionAttribute attr)
                    {
                        return attr.Description;
                    }
                return name;
            }
            return null;
        }

        public static string GetEnumMemberName(this Enum value)
        {
            string defaultName = Enum.GetName(value.GetType(), value);
            string name = value.GetType().GetField(value.ToString())?.GetCustomAttribute<EnumMemberAttribute>()?.Value;
            // An attribute with an empty value also falls back to the declared name, and an
            // undefined value yields null here as well.
            if (string.IsNullOrEmpty(name))
                name = defaultName;
            return name;
        }
    }
    
    
}
