/*
 * Ties Excel workbooks of one layout to per-workbook add-in state: activating a workbook with a
 * campaign sheet, a DNC sheet and a "Campaign Details" sheet protects it, opens a task pane and
 * records its wrappers in a dictionary. Entries are keyed by a GUID written into a custom document
 * property, so lookups depend on that property existing. The property is added before the entry,
 * and on close it is deleted only after the entry and pane are removed. Cell edits on registered
 * workbooks are handed to the update-and-sync logic with the workbook's employee ID and campaign
 * UID.
 */
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Excel;
using Microsoft.Office.Tools;
using LorleRix.Helpers;
using LorleRix.Model;
using LorleRix.ViewHost;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Xml.Linq;
using Evvavex.Core.BusinessLogic;
using System.Reflection;
using Evvavex.Core.Helpers;
using static LorleRix.Helpers.Utilities;
using System.Windows.Forms;

namespace LorleRix
{
    public sealed partial class ThisAddIn
    {
        #region private members

        private static readonly log4net.ILog logger = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Treats two workbooks as equal when their identifier properties hold the same string, so
        /// the dictionary matches workbooks by that value rather than by the COM object reference.
        /// </summary>
        private class WorkbookCustomPropertyComparer : IEqualityComparer<Workbook>
        {
            public bool Equals(Workbook x, Workbook y)
            {
                try
                {
                    // A missing property or a null workbook throws here, and the catch turns that
                    // into "not equal", so an unmarked workbook never matches any key.
                    return x.CustomDocumentProperties[WorkbookCustomPropertyName].Value.ToString() == y.CustomDocumentProperties[WorkbookCustomPropertyName].Value.ToString();
                }
                catch (Exception e)
                {
                    logger.Info("Exception in ThisAddIn Calss Equals method : \r\n" + e);
                    return false;
                }
            }

            public int GetHashCode(Workbook obj)
            {
                try
                {
                    // Workbooks without the property all hash to the empty-string hash; they share
                    // a bucket, but Equals still keeps them apart.
                    return obj.CustomDocumentProperties[WorkbookCustomPropertyName].Value.ToString().GetHashCode();
                }
                catch (Exception)
                {
                    return string.Empty.GetHashCode();
                }
            }
        }
        #endregion

        #region properties

        /// <summary>
        /// Name of the custom document property that holds each registered workbook's GUID key.
        /// </summary>
        public static readonly string WorkbookCustomPropertyName = "LorleRixWbUniqueIdentifier";

        /// <summary>
        /// Read from app settings; shown in the task pane title.
        /// </summary>
        string PluginVersion = ConfigurationManager.AppSettings["PluginVersion"];

        /// <summary>
        /// Maps each registered workbook to its sheet wrappers, task pane and IDs.
        /// </summary>
        private Dictionary<Workbook, WorkbookMappingData> _workbooksDictionay = new Dictionary<Workbook, WorkbookMappingData>(new WorkbookCustomPropertyComparer());

        public Dictionary<Workbook, WorkbookMappingData> WorkbooksDictionay
        {
            get { return _workbooksDictionay; }
            private set { _workbooksDictionay = value; }
        }

        #endregion

        #region private methods

        /// <summary>
        /// Unregisters a closing workbook; Cancel is never set, so the close always proceeds.
        /// </summary>
        private void Application_WorkbookBeforeClose(Workbook Wb, ref bool Cancel)
        {
            try
            {
                if (WorkbooksDictionay.ContainsKey(Wb))
                {
                    // The entry is still in the dictionary here, so the lookup can find it; the
                    // pane is removed from the add-in's collection before the entry is dropped.
                    CustomTaskPanes.Remove(WorkbooksDictionay[Wb].TaskPane);
                    WorkbooksDictionay.Remove(Wb);
                    // Deleted last because the dictionary lookups above need the property to match
                    // the key.
                    CheckAndRemoveCustomProperty(Wb);
                }
            }
            catch (Exception ex)
            {
                logger.Info("Exception in ThisAddIn Calss Application_WorkbookBeforeClose method : \r\n" + ex);
            }
        }

        /// <summary>
        /// Deletes the identifier property when it is present; any failure is logged and ignored.
        /// </summary>
        private void CheckAndRemoveCustomProperty(Workbook Wb)
        {
            try
            {
                DocumentProperties properties;
                properties = (DocumentProperties)Wb.CustomDocumentProperties;
                if (Utilities.ReadDocumentProperty(Wb, WorkbookCustomPropertyName) != null)
                    properties[WorkbookCustomPropertyName].Delete();
            }
            catch (Exception ex)
            {
                logger.Info("Exception in ThisAddIn Calss CheckAndRemoveCustomProperty method : \r\n" + ex);
            }
        }

        /// <summary>
        /// Registers a workbook on activation when its sheets match the expected layout and it is
        /// not already registered.
        /// </summary>
        private void Application_WorkbookActivate(Workbook Wb)
        {

            try
            {
                Logger.Setup();
                logger.Info("Application_WorkbookActivate : ");
                Sheets objSheets = Wb.Sheets;
                logger.Info("XXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXX Workbook Loadded XXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXX");

                logger.Info("Workbook : " + Wb.Name);
                logger.Info("Workbook Sheets Count : " + objSheets.Count);
                int sheetIndex = 1;
                // Casting each sheet to Worksheet throws for a chart sheet; the outer catch then
                // logs it and the workbook stays unregistered.
                foreach (Worksheet item in Wb.Sheets)
                {
                    logger.Info("Sheet " + sheetIndex + " :" + item.Name);
                    sheetIndex++;
                }

                // Requires exactly four sheets: the first name contains "CAMP", and the second and
                // third names must equal "DNC" and "Campaign Details". The fourth is not checked.
                if (objSheets.Count == 4)//1=CAMP,2=DNC,3=Campaign Details
                {
                    if (((Worksheet)objSheets[1]).Name.Contains("CAMP"))
                    {
                        if (((Worksheet)objSheets[2]).Name.Equals("DNC"))
                        {
                            if (((Worksheet)objSheets[3]).Name.Equals("Campaign Details"))
                            {
                                if (!WorkbooksDictionay.ContainsKey(Wb))
                                {
                                    Range range = ((Worksheet)objSheets[3]).UsedRange;
                                    // Reads row 4, column 2 of the details sheet's used range,
                                    // which is relative to that range, not to the sheet. Value2
                                    // 12345.0 becomes 12345; text or an empty cell makes the cast
                                    // throw and the workbook is not registered.
                                    int empID = (int)(double)((range.Cells[4, 2] as Range).Value2);
                                    string campUid = ((Worksheet)objSheets[1]).Name;
                                    // If an already registered workbook reports a Match for the
                                    // same employee and campaign, this one is left without a key,
                                    // pane or protection.
                                    foreach (var data in WorkbooksDictionay.Values)
                                    {
                                        if (data.Match(empID, campUid))
                                        {
                                            return;
                                        }
                                    }
                                    // Clears any existing identifier, for example one carried by a
                                    // copy of a registered file, so the new GUID gives this
                                    // workbook its own dictionary key.
                                    CheckAndRemoveCustomProperty(Wb);

                                    DocumentProperties properties;
                                    properties = (DocumentProperties)Wb.CustomDocumentProperties;
                                    properties.Add(WorkbookCustomPropertyName, false,
                                                   MsoDocProperties.msoPropertyTypeString, Guid.NewGuid().ToString());
                                    ((_Worksheet)objSheets[2]).Protect();
                                    ((_Worksheet)objSheets[3]).Protect();
                                    Range usedRange = ((Worksheet)objSheets[1]).UsedRange;
                                    // Cell at row 3, column 1 of the used range. Freezing panes
                                    // there keeps the rows above it in view.
                                    var cell = usedRange.Cells[3, 1] as Range;

                                    try
                                    {
                                        // Activation and freezing happen before the campaign sheet
                                        // is protected; a failure is logged and setup goes on.
                                        cell.Activate();
                                        cell.Application.ActiveWindow.FreezePanes = true;
                                    }
                                    catch (Exception ex)
                                    {
                                        logger.Error(ex.Message, ex);
                                    }

                                    ((_Worksheet)objSheets[1]).Protect();

                                    logger.Info(string.Format("EmployeeID : {0}", empID));
                                    logger.Info(string.Format("CampUID : {0}", campUid));
                                    var pluginManager = new PluginManager(empID, campUid);
                                    var campShetWrapper = new ActiveSheetWrapper(pluginManager, ((Worksheet)objSheets[1]));

                                    var dncShetWrapper = new ActiveSheetWrapper((Worksheet)objSheets[2], empID, campUid);

                                    var viewContext = new ViewContext { EmployeeID = empID, CampUID = campUid };
                                    var mlHostControl = new MainLoginHostControl(viewContext);
                                    // The title is "EVVAVEX Excel v" followed by the configured
                                    // version; a missing setting leaves just the prefix.
                                    var customTaskPane = CustomTaskPanes.Add(mlHostControl, "EVVAVEX Excel v" + PluginVersion);
                                    customTaskPane.Width = Utilities.TaskPaneWidth;
                                    // Keeps the user from moving the pane to another dock
                                    // position.
                                    customTaskPane.DockPositionRestrict = MsoCTPDockPositionRestrict.msoCTPDockPositionRestrictNoChange;
                                    customTaskPane.Visible = true;
                                    // The second argument locks the workbook structure, so sheets
                                    // cannot be added, removed or renamed.
                                    Wb.Protect("<workbook-password>", true, Type.Missing);

                                    // Added last, so an exception anywhere above leaves the
                                    // workbook out of the dictionary.
                                    WorkbooksDictionay.Add(Wb, new WorkbookMappingData
                                    {
                                        CAMPSheetWrapper = campShetWrapper,
                                        DNCSheetWrapper = dncShetWrapper,
                                        TaskPane = customTaskPane,
                                        EmployeeID = empID,
                                        CampUID = campUid,
                                        PluginManager = pluginManager
                                    });
                                }
                            }
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                logger.Info("Exception in ThisAddIn Calss Application_WorkbookActivate method : \r\n" + ex);
            }
        }

        #region Unwanted

        /// <summary>
        /// Returns the value at row 4, column 2 of the used range only when that range has exactly
        /// four rows. Any other row count, or a value that does not parse as an int, gives 0.
        /// </summary>
        int GetEmployeID(Worksheet worksheet)
        {
            try
            {
                Range usedRange = worksheet.UsedRange;
                if (usedRange.Rows.Count == 4)
                {
                    Range cell = usedRange.Cells[4, 2];
                    int employID = int.Parse(cell.Value2.ToString());

                    return employID;
                }
                else
                    return 0;
            }
            catch (Exception ex)
            {
                logger.Info("Exception in ThisAddIn Calss GetEmployeID method : \r\n" + ex);
                return 0;
            }
        }
        #endregion

        /// <summary>
        /// Subscribes the activate, close and change handlers on the Excel application.
        /// </summary>
        private void ThisAddIn_Startup(object sender, EventArgs e)
        {
            try
            {
                Application.WorkbookActivate += Application_WorkbookActivate;
                Application.WorkbookBeforeClose += Application_WorkbookBeforeClose;
                Application.SheetChange += Application_SheetChange;
            }
            catch (Exception ex)
            {
                logger.Info("Exception in ThisAddIn Calss ThisAddIn_Startup method : \r\n" + ex);
            }
        }

        /// <summary>
        /// An edit on a registered workbook's campaign sheet is checked cell by cell.
        /// </summary>
        private void Application_SheetChange(object Sh, Range Target)
        {
            try
            {
                // A null result means the sheet does not belong to a registered workbook, so the
                // edit is ignored.
                WorkbookMappingData data = GetMappingData(Sh);
                if (data != null)
                {
                    // Row and Column give the top-left cell of the changed range, so a multi-cell
                    // edit is passed on as that one cell. A new manager is created for each
                    // change.
                    new LorleRix.BusinessLogic.UpdateAndSyncManager().UpdateExcel(Target.Row, Target.Column, data.EmployeeID, data.CampUID);
                }
            }
            catch (Exception ex)
            {
                logger.Info("Exception in ThisAddIn Calss Application_SheetChange method : \r\n" + ex);
            }
        }

        private void ThisAddIn_Shutdown(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Connects the startup and shutdown handlers; the shutdown handler does nothing.
        /// </summary>
        private void InternalStartup()
        {
            try
            {
                Startup += new EventHandler(ThisAddIn_Startup);
                Shutdown += new EventHandler(ThisAddIn_Shutdown);
            }
            catch (Exception ex)
            {
                Logger.Setup();
                logger.Info("Exception in ThisAddIn Calss InternalStartup method : \r\n" + ex);
            }
        }

        #endregion
    }
}
