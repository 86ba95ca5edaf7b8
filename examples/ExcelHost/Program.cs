// The start: does Excel's part on the stand-in from stubs/. It loads the add-in with its own
// configuration file as the VSTO runtime does, opens a campaign workbook, activates it, closes
// it, and prints what a user would see at each step.
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using LorleRix;
using Microsoft.Office.Interop.Excel;
using Microsoft.Office.Tools.Excel;

namespace ExcelHost
{
    public static class Program
    {
        /// <summary>
        /// ExcelHost.exe employeeId campaignUID [pluginServiceUrl]
        /// </summary>
        public static int Main(string[] args)
        {
            // Two arguments are required, and an optional third replaces the service address. Exit
            // code 2 marks bad usage and 0 a finished run.
            if (args.Length < 2)
            {
                Console.WriteLine("usage: ExcelHost.exe <employeeId> <campaignUID containing CAMP> [pluginServiceUrl]");
                return 2;
            }
            string folder = AppDomain.CurrentDomain.BaseDirectory;
            string configFile = Path.Combine(folder, "LorleRix.dll.config");
            if (args.Length > 2)
            {
                // The add-in's settings, with the service address pointed elsewhere.
                XDocument config = XDocument.Load(configFile);
                // First throws if no add element has key PluginServiceUrl. The edited copy goes to
                // LorleRix.run.config, so the shipped LorleRix.dll.config is left unchanged.
                config.Descendants("add").First(e => (string)e.Attribute("key") == "PluginServiceUrl").SetAttributeValue("value", args[2]);
                configFile = Path.Combine(folder, "LorleRix.run.config");
                config.Save(configFile);
            }
            // The add-in gets its own AppDomain so that configuration reads inside it come from
            // configFile rather than from ExcelHost's own config.
            AppDomain addInDomain = AppDomain.CreateDomain("LorleRix", null, new AppDomainSetup { ApplicationBase = folder, ConfigurationFile = configFile });
            // Host derives from MarshalByRefObject, so this is a proxy and Run executes inside the
            // add-in domain.
            var host = (Host)addInDomain.CreateInstanceAndUnwrap(typeof(Host).Assembly.FullName, typeof(Host).FullName);
            // int.Parse throws FormatException on a non-numeric employee id; the campaign UID is
            // passed as given.
            host.Run(int.Parse(args[0]), args[1]);
            return 0;
        }
    }

    public class Host : MarshalByRefObject
    {
        private ThisAddIn _addIn;

        public void Run(int employeeId, string campUID)
        {
            var excel = new Application();
            _addIn = new ThisAddIn(new StandInApplicationFactory(), excel);
            _addIn.Load();
            Console.WriteLine("Add-in loaded; settings from " + AppDomain.CurrentDomain.SetupInformation.ConfigurationFile);

            // The code below reads Sheets[3] as the Campaign Details sheet, the third name passed
            // here; sheet indexes are 1-based.
            Workbook workbook = excel.CreateWorkbook(campUID + ".xlsx", campUID, "DNC", "Campaign Details", "Notes");
            var details = (Worksheet)workbook.Sheets[3];
            details.Cells[1, 1].Value2 = "Campaign Details";
            details.Cells[2, 1].Value2 = "Campaign UID";
            details.Cells[2, 2].Value2 = campUID;
            details.Cells[4, 1].Value2 = "Employee ID";
            // Stored as a double because Excel keeps numeric cell values as doubles in Value2.
            details.Cells[4, 2].Value2 = (double)employeeId;
            Console.WriteLine();
            Console.WriteLine("== Opened " + workbook.Name);
            // The same Print report follows opening, activation and closing, so the three outputs
            // can be compared line by line.
            Print(workbook);

            excel.ActivateWorkbook(workbook);
            Console.WriteLine();
            Console.WriteLine("== Activated " + workbook.Name);
            foreach (var pane in _addIn.CustomTaskPanes)
            {
                Console.WriteLine("Task pane: \"" + pane.Title + "\", width " + pane.Width + ", visible " + pane.Visible);
            }
            Print(workbook);

            excel.CloseWorkbook(workbook);
            Console.WriteLine();
            Console.WriteLine("== Closed " + workbook.Name);
            Print(workbook);
        }

        private void Print(Workbook workbook)
        {
            // Looks up this workbook object itself among the workbooks the add-in holds.
            Console.WriteLine("Held by the add-in: " + (_addIn.WorkbooksDictionay.ContainsKey(workbook) ? "yes" : "no"));
            // Prints (none) when ReadDocumentProperty returns null.
            Console.WriteLine("Workbook tag: " + (LorleRix.Helpers.Utilities.ReadDocumentProperty(workbook, ThisAddIn.WorkbookCustomPropertyName) ?? "(none)"));
            Console.WriteLine("Structure protected: " + workbook.ProtectStructure);
            foreach (Worksheet sheet in workbook.Sheets)
            {
                Console.WriteLine("Sheet \"" + sheet.Name + "\" protected: " + sheet.ProtectContents);
                // UsedRange need not start at A1; the loops index within the range and convert
                // back to sheet coordinates below.
                Range used = sheet.UsedRange;
                for (int row = 1; row <= used.Rows.Count; row++)
                {
                    for (int column = 1; column <= used.Columns.Count; column++)
                    {
                        object value = used.Cells[row, column].Value2;
                        if (value != null)
                        {
                            // used.Row and used.Column give the range's top-left cell. For a range
                            // starting at B2, range cell (1,1) prints as B2.
                            Console.WriteLine("  " + ColumnName(used.Column + column - 1) + (used.Row + row - 1) + " = " + value);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Turns a 1-based column number into letters: 1 is A, 26 is Z, 27 is AA. For 28,
        /// (28-1)%26=1 gives B, then column becomes 27/26=1, which adds A in front, so AB. Zero or
        /// a negative number gives an empty string.
        /// </summary>
        private static string ColumnName(int column)
        {
            string name = "";
            for (; column > 0; column = (column - 1) / 26)
            {
                name = (char)('A' + (column - 1) % 26) + name;
            }
            return name;
        }
    }
}
