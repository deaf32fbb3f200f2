using LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.Models.UISettings;
using System;
using System.Linq.Expressions;
using System.Runtime.Serialization;
using System.Linq;
using System.Reflection;
using RENVITEC.InterfaceProvider.Rest.Api.Models.Attributes;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.Models.UISettings
{
    /// <summary>
    /// Class is for gettings names of class/properties. In settings for UI (for example, columns,fiters or data for them).
    /// </summary>
    public static class NamesManager
    {
        #region Public methods

        /// <summary>
        /// Returns name of the property (as string).
        /// It should be used if the anonymous type is used (when all property related info is transfering via web from one .Net app to another).  
        /// </summary>
        public static string GetPropertyNameKey<T>(Expression<Func<T, object>> expression, NameConverter converter)
        {
            var propertyName = "";

            // Direct member access such as x => x.Name, used for reference-typed members.
            if ((expression?.Body as MemberExpression) is { } memberExp)
            {
                var dataMemberAttr = memberExp.Member.GetCustomAttribute<DataMemberAttribute>();

                // The DataMember name wins so keys match the JSON field names; otherwise the CLR
                // name.
                propertyName = string.IsNullOrEmpty(dataMemberAttr?.Name)
                                ? memberExp.Member.Name
                                : dataMemberAttr.Name;
            }
            // if the converstion to object is used in lambda expression
            else if (expression?.Body.NodeType == ExpressionType.Convert)
            {
                var unaryExp = (UnaryExpression)expression.Body;

                var convertedMemberExp = (unaryExp.Operand as MemberExpression);

                var dataMemberAttr = convertedMemberExp?.Member.GetCustomAttribute<DataMemberAttribute>();

                propertyName = string.IsNullOrEmpty(dataMemberAttr?.Name)
                                ? convertedMemberExp?.Member.Name
                                : dataMemberAttr.Name;
            }

            // Anything that is not a member access yields an empty name rather than null.
            propertyName ??= "";

            // With no converter the raw key is returned, e.g. "display_name" for DisplayName.
            return converter is null ? propertyName : converter.Invoke(typeof(T), propertyName);
        }


        /// <summary>
        /// Returns the name of the property as string. Extension method.
        /// </summary>
        public static string GetPropertyNameKey<T>(this T instance, Expression<Func<T, object>> expression, NameConverter converter)
        {
            // The instance serves only to infer T; its value is never read.
            return GetPropertyNameKey(expression, converter);
        }

        /// <summary>
        /// Gets the name key if the member of enumeration type is given.
        /// </summary>
        public static string GetPropertyNameKey(this Enum instance)
        {
            var name = Enum.GetName(instance.GetType(), instance);
            // A value that is not a defined member, such as combined flags, finds no field and
            // falls back to the name.
            var field = instance.GetType().GetField(instance.ToString());
            var attr = field?.GetCustomAttribute<EnumMemberAttribute>();
            // EnumMember value, when set, overrides the member name.
            var key = attr?.Value;
            if (string.IsNullOrEmpty(key))
                key = name;
            return key;
        }

        /// <summary>
        /// Converts enum element name to the name app can recognize.
        /// </summary>
        public static string GetPropertyNameKey(this Enum instance, NameConverter converter)
        {
            // Throws when converter is null, unlike the expression overload.
            return converter.Invoke(instance.GetType(), instance.GetPropertyNameKey());
        }

        /// <summary>
        /// Returns class name.
        /// </summary>
        public static string GetClassNameKey<T> ()
        {
            return GetClassNameKey(typeof(T));
        }

        /// <summary>
        /// Gets provided type name. If the class has an attribute <see cref="DataContractAttribute"/>
        /// with the property Name, this property will be returned.
        /// </summary>
        public static string GetClassNameKey(Type type)
        {
            var dataMemberAttr = type.GetCustomAttribute<DataContractAttribute>();

            // if DataContract attribute is installed we should return its Name
            if (!string.IsNullOrEmpty(dataMemberAttr?.Name))
                return dataMemberAttr.Name;

            // in other case class name will be returned
            return type.Name;
        }



        /// <summary>
        /// Extension method
        /// </summary>
        public static string GetClassNameKey<T>(this T instance)
        {
            // Uses the static type T, not the runtime type of the instance.
            return GetClassNameKey(typeof(T));
        }

        #endregion Public methods
    }
}
