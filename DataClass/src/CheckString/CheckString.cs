using System;
using System.Threading;

namespace DataClass.CheckString
{
    public class CheckString
    {
        static int sequence;

        /// <summary>
        /// The time to the millisecond and a running number, so no two calls give the same order number.
        /// </summary>
        public static string GenerateOrderNumber()
        {
            int next = Interlocked.Increment(ref sequence) % 10000;
            return DateTime.Now.ToString("yyyyMMddHHmmssfff") + next.ToString("D4");
        }
    }
}
