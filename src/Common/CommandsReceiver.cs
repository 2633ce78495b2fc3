/*
 * Reads an optional typed argument from a command's argument array, turning any missing or
 * unconvertible value into the type's default.
 */
using System;
using Newtonsoft.Json;
using POPsServiceClient;

namespace POPsAPI.Common
{
    public class CommandsReceiver : ICommandReceiver
    {
        /// <summary>
        /// An index past the end, a null array or any conversion error returns default(T).
        /// Nullable&lt;T&gt; targets are converted to their underlying type, so "5" with T int?
        /// gives 5, and enums are parsed from the value's text. A null element gives null for
        /// reference or nullable T, and for other value types the failed unboxing is caught and
        /// default is returned.
        /// </summary>
        public T GetOptionalCommandData<T>(object[] commandData, int index, bool useJsonDeseriallizer = false)
        {
            try
            {
                if (commandData.Length > index)
                {
                    Type type = typeof(T);
                    if (type.IsGenericType && type.GetGenericTypeDefinition().Equals(typeof(Nullable<>)))
                    {
                        type = Nullable.GetUnderlyingType(type);
                    }
                    if (commandData[index] == null)
                        return (T)((object)null);
                    if (!useJsonDeseriallizer)
                    {
                        if (type.IsEnum)
                            return (T)Enum.Parse(type, commandData[index].ToString());

                        return (T)Convert.ChangeType(commandData[index], type);
                    }
                    else
                    {
                        return JsonConvert.DeserializeObject<T>(commandData[index].ToString());
                    }
                }
                else
                    return default(T);
            }
            catch
            {
                return default(T);
            }
        }
    }
}
