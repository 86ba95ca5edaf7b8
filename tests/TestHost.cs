using System;
using System.Collections.Generic;
using System.IO;
using Evvavex.Core.BusinessLogic;
using LorleRix;
using LorleRix.BusinessLogic;
using LorleRix.Model;
using Microsoft.Office.Interop.Excel;
using Microsoft.Office.Tools.Excel;
using PluginService;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace LorleRix.Tests
{
    /// <summary>
    /// Does Excel's part once per test run: one stand-in Excel with the add-in loaded as the
    /// runtime loads it, and the plugin service stand-in on the port of the test config.
    /// </summary>
    internal static class TestHost
    {
        public static readonly Application Excel;
        public static readonly ThisAddIn AddIn;
        private static PluginServiceHost _service;
        private static int _nextEmployeeId = 5000;

        static TestHost()
        {
            string folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "testdb");
            if (Directory.Exists(folder))
            {
                Directory.Delete(folder, true);
            }
            Excel = new Application();
            AddIn = new ThisAddIn(new StandInApplicationFactory(), Excel);
            AddIn.Load();
        }

        /// <summary>
        /// A fresh employee id, so each test has its own local database.
        /// </summary>
        public static int NewEmployeeId()
        {
            return _nextEmployeeId++;
        }

        public static Workbook CampaignWorkbook(int employeeId, string campUID, params string[] sheetNames)
        {
            Workbook workbook = Excel.CreateWorkbook(campUID + ".xlsx", sheetNames.Length > 0 ? sheetNames : new[] { campUID, "DNC", "Campaign Details", "Notes" });
            var details = (Worksheet)workbook.Sheets[3];
            details.Cells[1, 1].Value2 = "Campaign Details";
            details.Cells[4, 1].Value2 = "Employee ID";
            details.Cells[4, 2].Value2 = (double)employeeId;
            return workbook;
        }

        /// <summary>
        /// Opens and activates a campaign workbook and returns what the add-in registered for it.
        /// </summary>
        public static WorkbookMappingData Register(int employeeId, string campUID)
        {
            Workbook workbook = CampaignWorkbook(employeeId, campUID);
            Excel.ActivateWorkbook(workbook);
            return AddIn.WorkbooksDictionay[workbook];
        }

        /// <summary>
        /// An UpdateAndSyncManager bound to the workbook's employee and campaign, as UpdateAndSync
        /// binds it. Under Mono that call goes no further than the sheet scan, whose body names a
        /// WPF message box.
        /// </summary>
        public static UpdateAndSyncManager SyncManagerFor(WorkbookMappingData data)
        {
            var manager = new UpdateAndSyncManager();
            manager.UpdateAndSync(data.EmployeeID, data.CampUID);
            return manager;
        }

        public static void StartService()
        {
            if (_service == null)
            {
                _service = new PluginServiceHost(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "sample-data.json"), 47651);
                _service.Start();
            }
        }

        /// <summary>
        /// A campaign sheet row as UpdateAndSyncManager reads it: column names to trimmed text.
        /// </summary>
        public static Dictionary<string, object> Row(string email, params string[] overrides)
        {
            var row = new Dictionary<string, object>();
            foreach (string name in Evvavex.Core.Helpers.Utility.GetColumnNames())
            {
                row[name] = name == "AlternateEmail" ? null : name == "Revenue" || name == "TeamSize" || name == "BedCount" || name == "Aum" ? "10" : name + " value";
            }
            row["Email"] = email;
            for (int i = 0; i + 1 < overrides.Length; i += 2)
            {
                row[overrides[i]] = overrides[i + 1];
            }
            row["Contact_UID"] = null;
            return row;
        }

        public static void SaveRows(PluginManager pluginManager, params Dictionary<string, object>[] rows)
        {
            var tracker = new Dictionary<int, Dictionary<string, object>>();
            for (int i = 0; i < rows.Length; i++)
            {
                tracker.Add(i + 3, rows[i]);
            }
            pluginManager.ConvertLocalExcelDatatoContactAndSave(tracker);
        }
    }
}
