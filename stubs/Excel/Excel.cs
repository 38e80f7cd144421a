// Stand-in for Microsoft Excel through Microsoft.Office.Interop.Excel: records the workbook it is asked to open on stdout.
using System;
using System.IO;

namespace Microsoft.Office.Interop.Excel
{
    public class Application
    {
        public Application()
        {
            Workbooks = new Workbooks();
        }

        public bool Visible { get; set; }

        public Workbooks Workbooks { get; }
    }

    public class Workbooks
    {
        /// <summary>
        /// Excel opens a new workbook from the file as a template; here one line names the file and
        /// its size at that moment.
        /// </summary>
        public void Add(object template)
        {
            string path = Convert.ToString(template);
            long size = File.Exists(path) ? new FileInfo(path).Length : -1;
            Console.WriteLine("Excel: Workbooks.Add '{0}' ({1} bytes)", path, size);
        }
    }
}
