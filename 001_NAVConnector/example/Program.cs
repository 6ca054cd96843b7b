using System;
using System.Data;
using NAVConnector;

namespace Example
{
    /// <summary>
    /// Usage: mono Example.exe user [host] [port] [filter]
    /// Prints what the NAV server says of itself and the user, then the causes of absence
    /// (table 5206) that match the filter.
    /// </summary>
    class Program
    {
        static void Main(String[] args)
        {
            if (args.Length == 0)
            {
                Console.WriteLine("Usage: Example.exe user [host] [port] [filter]");
                return;
            }
            NAVData nav = new NAVData(args[0], args.Length > 1 ? args[1] : "localhost", args.Length > 2 ? int.Parse(args[2]) : 7777);
            Console.WriteLine("TestConnection: " + nav._provider.TestConnection());
            Console.WriteLine("CompanyName: " + nav.CompanyName());
            Console.WriteLine("ContextUrl: " + nav.ContextUrl());
            Console.WriteLine("UserID: " + nav.UserID());
            DataSet causes = nav.GetTable(5206, args.Length > 3 ? args[3] : String.Empty);
            if (causes == null || causes.Tables.Count == 0)
                return;
            foreach (DataRow row in causes.Tables[0].Rows)
                Console.WriteLine(String.Join(" | ", row.ItemArray));
        }
    }
}
