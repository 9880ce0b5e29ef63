/*
 * Inserts two members under a per-run company code, then lists that company's members matching the
 * second phone and prints the count and each row. The inserts must run before the query, and the
 * query must return a row, because the first row's Id drives the detail lookup.
 */
using System;
using System.Data;
using CydeDex.DAL;
using CydeDex.Model;
using Newtonsoft.Json.Linq;

namespace CydeDex.Example
{
    /// <summary>
    /// Adds two members of one company, lists the one whose phone matches, and prints its portrait.
    /// </summary>
    internal static class Program
    {
        private static void Main()
        {
            Member members = DALFactory<Member>.Instance;
            // HHmmss gives six digits, so 14:05:09 yields EXAMPLE140509, and the same time of day
            // on another day repeats the code.
            string comCode = "EXAMPLE" + DateTime.Now.ToString("HHmmss");
            foreach (string phone in new[] { "13800000001", "13900000002" })
            {
                // Substring(7) keeps the last four digits, so the names end in 0001 and 0002.
                members.Insert(new MemberInfo
                {
                    CompanyCode = comCode, Phone = phone, RealName = "会员" + phone.Substring(7), Status = 1,
                    DateAdded = DateTime.Now, TotalOrderMoney = 100m, TotalOrderCount = 2
                });
            }

            DataSet list = members.MemberList(new JObject { { "Keys", "13900000002" } }, comCode, out int totalPages, out int totalRows);
            Console.WriteLine("Members of " + comCode + " matching 13900000002: " + totalRows);
            foreach (DataRow row in list.Tables[0].Rows)
            {
                Console.WriteLine("  " + row["Id"] + " " + row["RealName"] + " " + row["Phone"]);
            }

            // With no matching rows, Rows[0] throws before the detail is printed.
            int id = Convert.ToInt32(list.Tables[0].Rows[0]["Id"]);
            Console.WriteLine("Portrait of member " + id + ":");
            Console.WriteLine(members.MemberInfo(id, 0).ToString());
        }
    }
}
