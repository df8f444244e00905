/*
 * Reads fields from a Parse object, preferring an "android"-prefixed variant of a key and falling
 * back to the plain key. The list reader uses the same lookup and casts each element to the
 * requested type.
 */
using Parse;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace CrossPromotion
{
    public class CrossPromotionsUtils
    {
        public const string OS_PREFIX_KEY = "android";

        public static T GetOsParseField<T>(string key, ParseObject parseObject)
        {
            T noneValue = default(T);

            T fieldValue = noneValue;

            // first try the os dependent key
            parseObject.TryGetValue(OS_PREFIX_KEY + key, out fieldValue);

            // The plain key is also used when the prefixed value equals default(T), so a stored 0
            // or false counts as missing.
            if (fieldValue == null || fieldValue.Equals(noneValue))
            {
                // if the field doesn't exists, try the main one
                parseObject.TryGetValue(key, out fieldValue);
            }

            return fieldValue;
        }

        public static List<T> GetOsParseFieldList<T>(string key, ParseObject parseObject)
        {
            // The raw list goes through the same prefix-then-plain lookup as single fields.
            List<object> objectList = CrossPromotionsUtils.GetOsParseField<List<object>>(key, parseObject);

            if (objectList != null)
            {
                try
                {
                    List<T> castedList = new List<T>();

                    for (int i = 0; i < objectList.Count; ++i)
                    {
                        // If any element has another type, the cast throws, and the whole call
                        // returns null rather than a partial list.
                        castedList.Add((T)objectList[i]);
                    }

                    return castedList;
                }
                catch (Exception)
                {
                    UnityEngine.Debug.LogError("The promotion field list " + key + " is not of the requested type");
                }
                return null;
            }
            // Returned when neither key holds a list.
            return null;
        }
    }
}
