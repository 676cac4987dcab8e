/*
 * Converts an int into enum type T after checking it with Enum.IsDefined. One method throws on an
 * undefined value, and the other returns the caller's fallback text instead.
 */
namespace Common.NetStandard.Utils.ConvertUtils {
    using System;

    public class EnumHelper {

        public static T ParseEnumOrThrow<T>(int value) where T : struct, Enum {
            // Only single declared values pass this check. A combination of flags that has no
            // named member of its own is rejected.
            if (!Enum.IsDefined(typeof(T), value)) {
                throw new InvalidOperationException(string.Format("Invalid value of {0}: {1}", typeof(T).Name, value));
            }
            return (T)(object)value;
        }

        public static string GetEnumNameOrDefault<T>(int value, string defaultText) where T : struct, Enum {
            if (!Enum.IsDefined(typeof(T), value)) {
                return defaultText;
            }
            return ((T)(object)value).ToString();
        }

    }
}
