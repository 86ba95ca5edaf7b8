/*
 * Links the add-in to Excel workbooks and their campaign data. Lookups find the registered mapping
 * record for a workbook (by active workbook, view context, employee and campaign pair, or campaign
 * sheet) and return its campaign sheet, do-not-contact sheet, plugin manager or IDs. Sheet
 * routines lay out a campaign sheet: the campaign name in A1, 48 headers in row 2 from A to AV,
 * and contacts from row 3, with column AW used only during sorting. Most methods catch their own
 * exceptions, log them and return null, 0, false or nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using log4net;
using Microsoft.Office.Interop.Excel;
using System.Net;
using Microsoft.Office.Core;
using LorleRix.Model;
using Evvavex.Core.BusinessLogic;
using System.Windows.Forms;
using System.Globalization;
using Evvavex.Core.DAL.Managers;
using Evvavex.Core.Domain;

namespace LorleRix.Helpers
{
    /// <summary>
    /// All members are static, so the class is used without creating an instance.
    /// </summary>
    public class Utilities
    {
        static readonly ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Read once, when the class is first used, from the primary screen only, and stored as
        /// text that TaskPaneWidth parses back.
        /// </summary>
        public static String screenWidth = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width.ToString();
        public static String screenHeight = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Height.ToString();
        public static double TaskPaneWidthFactor = 0.22;
        /// <summary>
        /// The width is 22% of the primary screen width, truncated: 1920 × 0.22 = 422.4 gives 422.
        /// It relies on the fields above being set first, which holds because static initialisers
        /// run in declaration order. It is computed once, so a later change to TaskPaneWidthFactor
        /// does not update it.
        /// </summary>
        public static int TaskPaneWidth = (int)(double.Parse(screenWidth) * TaskPaneWidthFactor);
        public static int TimeFreqMin = 2;

        #region Utility Methods

        /// <summary>
        /// Returns a fixed identifier, the same for every workbook and user, not anything read from
        /// the active campaign.
        /// </summary>
        public static string GetCampaignId()
        {
            return "evvavex-sales-videoProduction";
        }
        /// <summary>
        /// get the worksheet that is open and set to the campsheet template
        /// </summary>
        internal static Microsoft.Office.Interop.Excel.Worksheet GetActiveCampaignSheet()
        {
            try
            {
                WorkbookMappingData mappingData = GetActiveMappingData();
                if (mappingData != null)
               {
                    return mappingData.CAMPSheetWrapper.GetSheet();
                }
                else
                {
                    // Unlike the other active-workbook lookups, this one does not return null for
                    // an unregistered workbook. It falls back to whatever sheet is active, and a
                    // failed cast ends in the catch and returns null.
                    return (Microsoft.Office.Interop.Excel.Worksheet)Globals.ThisAddIn.Application.ActiveSheet;
                }
            }
            catch (Exception ex)
            {
                logger.Info("Exception in Utilities Calss GetActiveCampaignSheet method : \r\n" + ex);
                return null;
            }
        }
        internal static Microsoft.Office.Interop.Excel.Worksheet GetCampaignSheet(ViewContext viewContext)
        {
            try
            {   
                // Returns the first registered workbook whose mapping reports a match for the view
                // context. If several match, the order of the dictionary's values decides which
                // one wins.
                WorkbookMappingData mappingData = Globals.ThisAddIn.WorkbooksDictionay.Values.Where(d => d.Match(viewContext)).FirstOrDefault();
                if (mappingData != null)
                {
                    return mappingData.CAMPSheetWrapper.GetSheet();
                }
                else
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                logger.Info("Exception in Utilities Calss GetCampaignSheet method : \r\n" + ex);
                return null;
            }
        }
        internal static ActiveSheetWrapper GetActiveCampaignSheetWrapper()
        {
            try
            {
                WorkbookMappingData mappingData = GetActiveMappingData();
                if (mappingData != null)
                {
                    // Returns the wrapper itself rather than its sheet, so callers get whatever
                    // else the wrapper offers.
                    return mappingData.CAMPSheetWrapper;
                }
                else
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                logger.Info("Exception in Utilities Calss GetActiveCampaignSheetWrapper method : \r\n" + ex);
                return null;
            }
        }
        
        /// <summary>
        /// get the worksheet that is supposed to be an DNC sheet
        /// </summary>
        internal static Microsoft.Office.Interop.Excel.Worksheet GetActiveDNCSheet()
        {
            try
            {
                WorkbookMappingData mappingData = GetActiveMappingData();
                if (mappingData != null)
                {
                    // There is no fallback here: an unregistered active workbook gives null, not
                    // the active sheet.
                    return mappingData.DNCSheetWrapper.GetSheet();
                }
                else
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                logger.Info("Exception in Utilities Calss GetActiveDNCSheet method : \r\n" + ex);
                return null;
            }
        }

        internal static PluginManager GetActivePluginManager()
        {
            try
            {
                WorkbookMappingData mappingData = GetActiveMappingData();
                if (mappingData != null)
                {
                    return mappingData.PluginManager;
                }
                else
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                logger.Info("Exception in Utilities Calss GetActivePluginManager method : \r\n" + ex);
                return null;
            }
        }
        
        internal static PluginManager GetPluginManager(ViewContext viewContext)
        {
            try
            {
                // Uses the same view-context match as GetCampaignSheet, so for a given context
                // both return parts of the same mapping record.
                WorkbookMappingData mappingData = Globals.ThisAddIn.WorkbooksDictionay.Values.Where(d => d.Match(viewContext)).FirstOrDefault();
                if (mappingData != null)
                {
                    return mappingData.PluginManager;
                }
                else
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                logger.Info("Exception in Utilities Calss GetPluginManager method : \r\n" + ex);
                return null;
            }
        }
        /// <summary>
        /// get the worksheet that is supposed to be the Campaign sheet for given EmployeeID and CampaignUID
        /// </summary>
        internal static Microsoft.Office.Interop.Excel.Worksheet GetWorksheet(Int32 empId, String campId)
        {
            try
            {
                // Both the employee ID and the campaign UID must match. String == is ordinal and
                // case-sensitive, so a UID that differs only in case finds nothing.
                WorkbookMappingData mappingData = Globals.ThisAddIn.WorkbooksDictionay.Values.Where(d => d.EmployeeID == empId && d.CampUID == campId).FirstOrDefault();
                if (mappingData != null)
                {
                    return mappingData.CAMPSheetWrapper.GetSheet();
                }
                else
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                logger.Info("Exception in Utilities Calss GetWorksheet method : \r\n" + ex);
                return null;
            }
        }
        internal static Microsoft.Office.Interop.Excel.Worksheet GetDncWorksheet(Int32 empId, String campId)
        {
            try
            {
                // Uses the same employee and campaign match as GetWorksheet but returns the
                // do-not-contact sheet of that workbook.
                WorkbookMappingData mappingData = Globals.ThisAddIn.WorkbooksDictionay.Values.Where(d => d.EmployeeID == empId && d.CampUID == campId).FirstOrDefault();
                if (mappingData != null)
                {
                    return mappingData.DNCSheetWrapper.GetSheet();
                }
                else
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                logger.Info("Exception in Utilities Calss GetDncWorksheet method : \r\n" + ex);
                return null;
            }
        }
        /// <summary>
        /// get the plugin manager instance for current worksheet
        /// </summary>
        internal static Evvavex.Core.BusinessLogic.PluginManager GetPluginManager(int employeeID, String campUID)
        {
            try
            {
                // This overload matches by employee and campaign, while the view-context overload
                // above resolves through Match.
                WorkbookMappingData mappingData = Globals.ThisAddIn.WorkbooksDictionay.Values.Where(d => d.EmployeeID == employeeID && d.CampUID == campUID).FirstOrDefault();
                if (mappingData != null)
                {
                    return mappingData.PluginManager;
                }
                else
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                logger.Info("Exception in Utilities Calss GetPluginManager method : \r\n" + ex);
                return null;
            }
        }
        internal static int GetActiveEmployeeID()
        {
            try
            {
                WorkbookMappingData mappingData = GetActiveMappingData();
                if (mappingData != null)
                {
                    return mappingData.EmployeeID;
                }
                else
                {
                    // Returns 0 when there is no registered active workbook; a caught failure
                    // returns the same value.
                    return 0;
                }
            }
            catch (Exception ex)
            {
                logger.Info("Exception in Utilities Calss GetActiveEmployeeID method : \r\n" + ex);
                return 0;
            }
        }
        internal static string GetActiveCampUID()
        {
            try
            {
                WorkbookMappingData mappingData = GetActiveMappingData();
                if (mappingData != null)
                {
                    return mappingData.CampUID;
                }
                else
                {
                    // Returns null both for an unregistered active workbook and after a caught
                    // failure.
                    return null;
                }
            }
            catch (Exception ex)
            {
                logger.Info("Exception in Utilities Calss GetActiveCampUID method : \r\n" + ex);
                return null;
            }
        }

        private static WorkbookMappingData GetActiveMappingData()
        {
            try
            {
                var activeWorkBook = Globals.ThisAddIn.Application.ActiveWorkbook;
                // Every GetActive method goes through here. The registry is keyed by the Workbook
                // object, so an open but unregistered workbook gives null.
                if (Globals.ThisAddIn.WorkbooksDictionay.ContainsKey(activeWorkBook))
                {
                    return Globals.ThisAddIn.WorkbooksDictionay[activeWorkBook];
                }
                else
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                logger.Info("Exception in Utilities Calss GetActiveMappingData method : \r\n" + ex);
                return null;
            }
        }

        /// <summary>
        /// format datetime text
        /// </summary>
        internal static string FormatDateTime(string dateTime)
        {
            try
            {
                if (!String.IsNullOrEmpty(dateTime))
                {
                    try
                    {
                        // Parses with the current culture. ToUniversalTime treats a text without a
                        // zone as local time, so at UTC+2 a value of 10:30 is shown as 08:30. Text
                        // that fails to parse is returned unchanged, and so are null and empty
                        // input.
                        DateTime result = DateTime.Parse(dateTime).ToUniversalTime();
                        // In a custom format, '/' is the current culture's date separator, so the
                        // output is not fixed to slashes on every machine.
                        return String.Format("{0:MM/dd/yyyy HH:mm}", result);
                    }
                    catch(Exception)
                    { 
                        
                    }
                }
                return dateTime;
            }
            catch (Exception ex)
            {
                logger.Info("Exception in Utilities Calss FormatDateTime method : \r\n" + ex);
                return null;
            }
        }

        internal static string FormatDate(string dateTime)
        {
            try
            {
                if (!String.IsNullOrEmpty(dateTime))
                {
                    try
                    {
                        // Only a value with a zone is shifted to UTC; a date alone stays that day.
                        DateTime result = DateTime.Parse(dateTime, null, System.Globalization.DateTimeStyles.AdjustToUniversal);
                        // MMMM writes the full month name in the current culture. Text that fails
                        // to parse falls through and is returned as given.
                        return String.Format("{0:MMMM dd, yyyy}", result);
                    }
                    catch (Exception)
                    {

                    }
                }
                return dateTime;
            }
            catch (Exception ex)
            {
                logger.Info("Exception in Utilities Calss FormatDate method : \r\n" + ex);
                return null;
            }
        }

        public static bool CheckForInternetConnection()
        {
            try
            {
                bool result = false;
                using (var client = new WebClient())
                {
                    // The test is whether the configured service can be opened. A returned stream
                    // means success and is disposed at once without being read. Any failure, such
                    // as a DNS error or an HTTP error status raising WebException, ends in the
                    // catch and returns false.
                    using (var stream = client.OpenRead(Evvavex.Core.Configuration.CoreSettings.PluginServiceUrl))
                    {
                        result = true;
                    }
                }
                return result;
            }
            catch (Exception ex)
            {
                logger.Info("Exception in Utilities Calss CheckForInternetConnection method : \r\n" + ex);
                return false;
            }
        }

        public static String ReadDocumentProperty(Workbook wb, String propertyName)
        {
            try
            {
                DocumentProperties docProperties = (DocumentProperties)wb.CustomDocumentProperties;
                foreach (DocumentProperty prop in docProperties)
                {
                    // Custom properties are scanned in order, and the first name that matches
                    // exactly (case-sensitive) wins; its value is returned as text. No match gives
                    // null.
                    if (prop.Name == propertyName)
                        return prop.Value.ToString();
                }
                return null;
            }
            catch (Exception ex)
            {
                logger.Info("Exception in Utilities Calss CheckForInternetConnection method : \r\n" + ex);
                return null;
            }
        }

        public static Dictionary<string, string> evvavexLeadsStatusDict()
        {
            // Builds a new dictionary on each call, so callers may change their copy freely. Keys
            // are upper-case labels matched case-sensitively by the default comparer, and values
            // are numeric codes held as strings.
            var csd = new Dictionary<string, string> {
                {"FRESH","0"},
                {"HOT","2"},
                {"NEW","3"},
                {"NEGATIVE","4"},
                {"COLD","5"},
                {"QUALIFIED","6"},
                {"DISQUALIFIED","7"},
                {"ACCEPTED","8"},
                {"REJECTED","9"},
                {"SCHEDULED","10"},
                {"RESCHEDULED","11"},
                {"MEETING DONE","12"},
                {"NO SHOW","13"},
                {"TO BE SCHEDULED","14"},
                {"IGNORE","15"},
                {"UNDER DISPUTE","16"},
                {"DISPUTE RESOLVED","17"},
            };
            return csd;
        }
        #endregion

        #region Sheet Methods

        /// <summary>
        /// Row 2 headers of sheet columns A to AV, in the order UpdateAndSyncManager renders them.
        /// Column 45 must read "Contact UID".
        /// </summary>
        private static readonly string[] CampaignHeaders =
        {
            "First Name", "Last Name", "Email", "Alternate Email", "Title", "Department", "Contact Number", "Fax Number",
            "Website", "Company Name", "Revenue", "Team Size", "Bed Count", "AUM", "Type", "Specialties", "Vertical",
            "Domain 1", "Domain 2", "Founded Year", "Company Source", "Contact Source", "Address", "City", "State", "Zip",
            "Country", "Lead Status", "Initial Contact", "First Followup", "Second Followup", "Third Followup",
            "Fourth Followup", "Fifth Followup", "Sixth Followup", "Seventh Followup", "Eighth Followup", "Ninth Followup",
            "Tenth Followup", "Eleventh Followup", "Bounce", "First Response", "Second Response", "Draft UID",
            "Contact UID", "Local UID", "Created At", "Updated At"
        };

        internal static void SetProtection(Microsoft.Office.Interop.Excel.Worksheet worksheet, bool protect)
        {
            try
            {
                if (protect)
                {
                    // Protect and Unprotect are called without a password, so unprotecting the
                    // sheet never needs one.
                    worksheet.Protect();
                }
                else
                {
                    worksheet.Unprotect();
                }
            }
            catch (Exception ex)
            {
                logger.Info("Exception in Utilities Calss SetProtection method : \r\n" + ex);
            }
        }

        /// <summary>
        /// The filter sits on the column header row 2.
        /// </summary>
        internal static void SetCampaignContactsSheetAutoFilter(Microsoft.Office.Interop.Excel.Worksheet worksheet, bool autoFilter)
        {
            try
            {
                if (!autoFilter)
                {
                    worksheet.AutoFilterMode = false;
                }
                else if (!worksheet.AutoFilterMode)
                {
                    // Range.AutoFilter with no arguments toggles the filter, so it is called only
                    // when no filter is on; calling it on a filtered sheet would remove the
                    // filter. Turning the filter off clears AutoFilterMode wherever the filter
                    // sits.
                    worksheet.Range["A2", "AV2"].AutoFilter();
                }
            }
            catch (Exception ex)
            {
                logger.Info("Exception in Utilities Calss SetCampaignContactsSheetAutoFilter method : \r\n" + ex);
            }
        }

        internal static void SetTextintoExcel(Microsoft.Office.Interop.Excel.Worksheet worksheet, string cell, string text)
        {
            try
            {
                // The cell is an A1-style address and the text replaces whatever the cell held. A
                // bad address is only logged.
                worksheet.Range[cell].Value2 = text;
            }
            catch (Exception ex)
            {
                logger.Info("Exception in Utilities Calss SetTextintoExcel method : \r\n" + ex);
            }
        }

        /// <summary>
        /// Row 1 starts with the campaign's name, row 2 gets the column headers.
        /// </summary>
        internal static void AddCampaignHeaderRow(Microsoft.Office.Interop.Excel.Worksheet worksheet)
        {
            try
            {
                // GetMappingData returns null for an unregistered sheet, so this dereference
                // throws and the catch logs it with nothing written.
                PluginManager pluginManager = GetMappingData(worksheet).PluginManager;
                campaign current = new CampaignManager().GetByCampaignId(pluginManager.ConnectionString, pluginManager.CampUID);
                // If the campaign is not found in the database, A1 shows the campaign UID instead.
                worksheet.Range["A1"].Value2 = current != null ? current.campaign_name : pluginManager.CampUID;
                // Value2 needs a 1 × 48 two-dimensional array so that all headers land in A2 to
                // AV2 in a single write.
                object[,] headers = new object[1, CampaignHeaders.Length];
                for (int column = 0; column < CampaignHeaders.Length; column++)
                {
                    headers[0, column] = CampaignHeaders[column];
                }
                worksheet.Range["A2", "AV2"].Value2 = headers;
            }
            catch (Exception ex)
            {
                logger.Info("Exception in Utilities Calss AddCampaignHeaderRow method : \r\n" + ex);
            }
        }

        /// <summary>
        /// Rewrites the rows from 3 with the live contacts updated between the two dates
        /// (yyyy-MM-dd, both days included), oldest first: the contact fields, Contact UID, Local
        /// UID and the two dates.
        /// </summary>
        internal static void AddDatafromDBtoExcel(Microsoft.Office.Interop.Excel.Worksheet worksheet, string weekStart, string weekEnd)
        {
            try
            {
                PluginManager pluginManager = GetMappingData(worksheet).PluginManager;
                DateTime start = DateTime.Parse(weekStart, CultureInfo.InvariantCulture);
                // The end day is moved forward one day to serve as an exclusive bound. With
                // weekEnd on a Sunday, contacts updated any time that Sunday pass, and the
                // following Monday at midnight does not.
                DateTime end = DateTime.Parse(weekEnd, CultureInfo.InvariantCulture).AddDays(1);
                // Soft-deleted contacts (soft_delete other than 0) are left out, and rows are
                // ordered by creation time with the oldest at row 3.
                List<contact> contacts = new ContactManager().GetAll(pluginManager.ConnectionString)
                    .Where(c => c.soft_delete == 0 && c.updated_at >= start && c.updated_at < end).OrderBy(c => c.created_at).ToList();
                // Earlier rows are removed first, so none stays below the week's rows.
                worksheet.Range["A3", "A" + worksheet.Rows.Count].EntireRow.Delete(XlDirection.xlUp);
                if (contacts.Count > 0)
                {
                    List<string> columns = Evvavex.Core.Helpers.Utility.GetDBColumnNames();
                    object[,] items = new object[contacts.Count, 48];
                    for (int row = 0; row < contacts.Count; row++)
                    {
                        for (int column = 0; column < columns.Count; column++)
                        {
                            // Each cell is read by reflection: the contact property named by
                            // GetDBColumnNames at that position, filled left to right from column
                            // A.
                            items[row, column] = typeof(contact).GetProperty(columns[column]).GetValue(contacts[row]);
                        }
                        // Indexes 44 to 47 (columns AS to AV) are set after the loop, so they hold
                        // the UIDs and formatted dates whatever the reflected columns put there.
                        items[row, 44] = contacts[row].contact_UID;
                        items[row, 45] = contacts[row].local_UID;
                        items[row, 46] = FormatDateTime(contacts[row].created_at.ToString());
                        items[row, 47] = FormatDateTime(contacts[row].updated_at.ToString());
                    }
                    // Rows 3 to count + 2 in columns A to AV are written in one call; with 5
                    // contacts that is A3:AV7. With no contacts, only rows 1 and 2 remain.
                    worksheet.Range[worksheet.Cells[3, 1], worksheet.Cells[contacts.Count + 2, 48]].Value2 = items;
                }
            }
            catch (Exception ex)
            {
                logger.Info("Exception in Utilities Calss AddDatafromDBtoExcel method : \r\n" + ex);
            }
        }

        /// <summary>
        /// Monday of the current week.
        /// </summary>
        internal static string GetWeekStartDateInString()
        {
            DateTime today = DateTime.Today;
            // Counts the days back to Monday. Sunday (0) gives (0 + 6) % 7 = 6, Monday (1) gives 0
            // and Wednesday (3) gives 2. The invariant yyyy-MM-dd output is the format
            // AddDatafromDBtoExcel parses.
            return today.AddDays(-(((int)today.DayOfWeek + 6) % 7)).ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Sunday of the current week.
        /// </summary>
        internal static string GetWeekEndDateInString()
        {
            // Parses the Monday string back and adds six days, so the start and end always fall in
            // the same Monday-to-Sunday week.
            return DateTime.Parse(GetWeekStartDateInString(), CultureInfo.InvariantCulture).AddDays(6).ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Sorts the contact rows from row 3 by their latest date among Initial Contact and the
        /// eleven follow-ups, least recently contacted first; contacts never reached go last. The
        /// key is put in column AW for the sort and cleared after it, so rows keep their colours.
        /// </summary>
        internal static void SortContactsBasedOnLastContactDate(Microsoft.Office.Interop.Excel.Worksheet worksheet)
        {
            try
            {
                Range usedRange = worksheet.UsedRange;
                // UsedRange may begin below row 1, so its first row number is added to its row
                // count to find the last used row.
                int lastRow = usedRange.Row + usedRange.Rows.Count - 1;
                if (lastRow < 4)
                {
                    // Below row 4 there is at most one contact row (row 3), so there is nothing to
                    // sort.
                    return;
                }
                // Columns 29 to 40 (AC to AN) are Initial Contact and the eleven follow-ups.
                // Value2 of a multi-cell range is a 1-based array, which is why the loops start at
                // 1.
                object[,] dates = (object[,])worksheet.Range[worksheet.Cells[3, 29], worksheet.Cells[lastRow, 40]].Value2;
                object[,] keys = new object[lastRow - 2, 1];
                for (int row = 1; row <= lastRow - 2; row++)
                {
                    DateTime? lastContact = null;
                    for (int column = 1; column <= 12; column++)
                    {
                        DateTime date;
                        // Skips empty cells and values that do not parse as dates; the latest
                        // parsed date is kept.
                        if (dates[row, column] != null && DateTime.TryParse(dates[row, column].ToString(), out date) && (lastContact == null || date > lastContact))
                        {
                            lastContact = date;
                        }
                    }
                    // Writes keys as OLE Automation date numbers so Excel sorts them numerically.
                    // A row with no date gets an empty key, and Excel puts empty cells last in an
                    // ascending sort.
                    keys[row - 1, 0] = lastContact.HasValue ? (object)lastContact.Value.ToOADate() : null;
                }
                Range keyRange = worksheet.Range[worksheet.Cells[3, 49], worksheet.Cells[lastRow, 49]];
                keyRange.Value2 = keys;
                // The block spans A to AW so that whole contact rows move with their key. The
                // header argument is xlNo because the block starts at row 3, below the headers.
                Range block = worksheet.Range[worksheet.Cells[3, 1], worksheet.Cells[lastRow, 49]];
                block.Sort(block.Columns[49, System.Type.Missing], XlSortOrder.xlAscending, System.Type.Missing, System.Type.Missing, XlSortOrder.xlAscending,
                    System.Type.Missing, XlSortOrder.xlAscending, XlYesNoGuess.xlNo, System.Type.Missing, System.Type.Missing,
                    XlSortOrientation.xlSortColumns, XlSortMethod.xlPinYin, XlSortDataOption.xlSortNormal, XlSortDataOption.xlSortNormal, XlSortDataOption.xlSortNormal);
                keyRange.Value2 = new object[lastRow - 2, 1];
            }
            catch (Exception ex)
            {
                logger.Info("Exception in Utilities Calss SortContactsBasedOnLastContactDate method : \r\n" + ex);
            }
        }

        /// <summary>
        /// The registered workbook whose campaign sheet this is, null for any other sheet.
        /// </summary>
        internal static WorkbookMappingData GetMappingData(object sheet)
        {
            // Compares by reference, so the sheet must be the very object the wrapper's GetSheet
            // returns. Unlike most methods here, it catches nothing, so an exception from GetSheet
            // reaches the caller.
            return Globals.ThisAddIn.WorkbooksDictionay.Values.FirstOrDefault(d => d.CAMPSheetWrapper.GetSheet() == sheet);
        }
        #endregion



    }
}
