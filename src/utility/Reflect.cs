/*
 * Creates an object by full type name from the assembly that defines T, with an optional per-name
 * cache of shared instances.
 */
using System;
using System.Collections.Concurrent;

namespace CydeDex.utility
{
    /// <summary>
    /// 按类型名创建 T 所在程序集中的对象
    /// </summary>
    public static class Reflect<T> where T : class
    {
        /// <summary>
        /// Being a static field of a generic class, there is one cache for each T, keyed by the
        /// full type name.
        /// </summary>
        private static readonly ConcurrentDictionary<string, T> _cache = new ConcurrentDictionary<string, T>();

        /// <summary>
        /// 用无参构造函数创建 nameSpace.name 的实例
        /// </summary>
        /// <param name="name">类名</param>
        /// <param name="nameSpace">命名空间</param>
        /// <param name="cache">true 时每次返回同一个实例</param>
        public static T Create(string name, string nameSpace, bool cache)
        {
            string fullName = nameSpace + "." + name;
            if (cache)
                return _cache.GetOrAdd(fullName, CreateInstance);
            return CreateInstance(fullName);
        }

        private static T CreateInstance(string fullName)
        {
            // Only T's own assembly is searched; throwOnError true makes an unknown name throw
            // instead of returning null.
            Type type = typeof(T).Assembly.GetType(fullName, true);
            // Needs a public parameterless constructor; a type not derived from T fails at this
            // cast with InvalidCastException.
            return (T)Activator.CreateInstance(type);
        }
    }
}
