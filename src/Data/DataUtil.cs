using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Data
{
    public static class DataUtil
    {
        /// <summary>
        /// Builds one T from each child element named rowName. A missing node gives an empty list.
        /// T needs a constructor taking the row's XElement, as the data classes have.
        /// </summary>
        public static List<T> PareseArrayNode<T>(XElement node, string rowName)
        {
            List<T> list = new List<T>();
            if (node != null)
            {
                foreach (XElement row in node.Elements(rowName))
                {
                    list.Add((T)Activator.CreateInstance(typeof(T), row));
                }
            }
            return list;
        }
    }
}
