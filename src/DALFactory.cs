/*
 * Hands out data-access objects by type: each read of Instance calls Reflect<T>.Create with T's
 * own class name, its namespace and true, and returns what that call gives back.
 */
using System.Data.SqlClient;
using CydeDex.utility;

namespace CydeDex.DAL
{
    /// <summary>
	/// 使用方法：<para/>
	/// DALFactory&lt;T&gt;.Instance
	/// </summary>
    public class DALFactory<T> where T : class //(1) 泛型化，并且声明该类型为类类型
    {
        /// <summary>
        /// (2) 调用该属性即可获取数据访问类对象
        /// </summary>
        public static T Instance
        {
            get
            {
                //此处使用反射
                return Reflect<T>.Create(typeof(T).Name, typeof(T).Namespace, true);
            }
        }
    }
}
