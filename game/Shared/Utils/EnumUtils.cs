/*
 * Thin generic wrappers over System.Enum for listing, parsing and counting the values of an enum
 * type T.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Welvalin.Shared.Utils
{
    public class EnumUtils
    {
        public static IEnumerable<T> GetValues<T>()
        {
            return Enum.GetValues(typeof(T)).Cast<T>();
        }

        /// <summary>
        /// Используется для запарсивания строки вида Enum.Name, который должен быть в вашей перечислении, в ссылку на
        /// такой же enum.
        /// Вы опредеяете, какого типа должно получится перечисление при помощи параметра.
        /// </summary>
        public static T ParseEnum<T>(string value)
        {
            // Matches member names without regard to case, and throws if no member matches or if T
            // is not an enum.
            return (T) Enum.Parse(typeof(T), value, true);
        }

        /// <summary>
        /// Возвращает количество вариантов в переданном Enum.
        /// </summary>
        public static int Count<T>()
        {
            // Gives the same number as the count of items GetValues yields.
            return Enum.GetValues(typeof(T)).Length;
        }
    }
}
