/*
 * Fills total and available physical memory, in bytes, from the Linux /proc/meminfo file. It
 * returns the same instance, so the call can be chained on a new object.
 */
using System;
using System.IO;

namespace Elvevo.Cloud.Comm
{
    /// <summary>
    /// 内存信息（字节），读取 /proc/meminfo
    /// </summary>
    public class MemoryInfo
    {
        public long dwTotalPhys { get; set; }
        public long dwCurrentMemorySize { get; set; }

        public MemoryInfo GetMemoryInfo()
        {
            foreach (var line in File.ReadAllLines("/proc/meminfo"))
            {
                // A line such as "MemTotal:   16384 kB" splits into MemTotal, 16384 and kB. The
                // value is in kibibytes, so multiplying by 1024 gives 16777216 bytes.
                var parts = line.Split(new[] { ' ', ':' }, StringSplitOptions.RemoveEmptyEntries);
                if (parts[0] == "MemTotal")
                    dwTotalPhys = long.Parse(parts[1]) * 1024;
                else if (parts[0] == "MemAvailable")
                    dwCurrentMemorySize = long.Parse(parts[1]) * 1024;
            }
            return this;
        }
    }
}
