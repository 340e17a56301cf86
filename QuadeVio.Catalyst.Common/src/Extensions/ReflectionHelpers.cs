/*
 * Finds a field by name on a type or on any of its base types, walking up the inheritance chain
 * one level per recursive call.
 */
using System;
using System.Reflection;

namespace QuadeVio.Catalyst.Extensions
{
    public static class ReflectionHelpers
    {
        /// <summary>
        /// Gets FieldInfo by arbitrary name
        /// </summary>
        /// <param name="objType"></param>
        /// <param name="fieldName"></param>
        /// <param name="isFirstTypeChecked"></param>
        /// <returns></returns>
        public static FieldInfo GetFieldInfo(this Type objType, string fieldName, bool isFirstTypeChecked = true)
        {
            // GetDeclaredField sees only fields declared on this exact type, of any accessibility,
            // so inherited fields need the walk below.
            FieldInfo fieldInfo = objType.GetTypeInfo().GetDeclaredField(fieldName);

            if (fieldInfo == null && objType.GetTypeInfo().BaseType != null)
            {
                // Recursive calls pass false, so only the outermost call can throw; a field
                // declared two levels up is found on the second recursion.
                fieldInfo = objType.GetTypeInfo().BaseType.GetFieldInfo(fieldName, false);
            }

            // Thrown only when no type in the chain declares the field; passing isFirstTypeChecked
            // as false returns null instead.
            if (fieldInfo == null && isFirstTypeChecked)
            {
                throw new MissingMemberException(string.Format("Field {0}.{1} could not be found with the following", objType.GetTypeInfo().FullName, fieldName));
            }

            return fieldInfo;
        }
    }
}
