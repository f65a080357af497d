/*
 * Extension method that reads a dictionary entry as a double and returns defaultValue when the key
 * is absent; unconvertible values throw.
 */
using System;
using System.Collections.Generic;

public static class ModelUtils
{
    public static double ReadDoubleFromDict(this Dictionary<string, object> dict, string key, double defaultValue = 0.0)
    {
        if (dict.ContainsKey(key))
        {
            object val = dict[key];
            return Convert.ToDouble(val);
        }
        return defaultValue;
    }
}
