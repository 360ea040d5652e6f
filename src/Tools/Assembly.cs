using System;
using System.Collections.Generic;
using System.Linq;

namespace Tools
{
    public class Assembly
    {
        /// <summary>
        /// Every concrete class in T's assembly that descends from T, at any depth.
        /// </summary>
        public List<Type> GetSubclassListThroughHierarchy<T>()
        {
            return typeof(T).Assembly.GetTypes()
                .Where(type => type.IsSubclassOf(typeof(T)) && !type.IsAbstract)
                .ToList();
        }
    }
}
