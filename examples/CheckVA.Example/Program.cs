/*
 * Takes the job name from the first argument, checks that enough arguments follow it, runs the
 * matching CheckVA check and prints the string it returns, passing one optional trailing argument
 * as the proxy.
 */
using System;

namespace CheckVA.Example
{
    public class Program
    {
        /// <summary>
        /// 调用 CheckVA 的检查并打印返回
        /// </summary>
        public static void Main(string[] args)
        {
            string job = args.Length > 0 ? args[0] : string.Empty;
            // count is how many arguments the job needs, counting the job name itself; for
            // example, "bank 1001 ShopA POS" gives count 4, which equals args.Length, so it runs
            // with no proxy. An unknown or empty job gives -1 and prints the usage line.
            int count = job == "bank" ? 4 : job == "autopos" ? 5 : job == "white" ? 2 : job == "online" ? 1 : -1;
            if (count < 0 || args.Length < count)
            {
                Console.WriteLine("CheckVA.Example bank NO USERNAME PRODUCT [PROXY] | autopos NO USERNAME PRODUCT QTY [PROXY] | white NO [PROXY] | online [PROXY]");
                return;
            }
            // Only the argument right after the required ones is read, as the proxy; any further
            // arguments are ignored.
            string proxy = args.Length > count ? args[count] : string.Empty;
            // The final else is reached only for "online", because the count check has already
            // rejected unknown jobs.
            if (job == "bank")
                Console.WriteLine(new Bank().CheckBank(args[1], args[2], args[3], proxy));
            else if (job == "autopos")
                Console.WriteLine(new AutoPos().CheckAutoPos(args[1], args[2], args[3], args[4], proxy));
            else if (job == "white")
                Console.WriteLine(new OtherAutoPos().CheckWhite(args[1], proxy));
            else
                Console.WriteLine(Bank.IsConnectNetwork(proxy));
        }
    }
}
