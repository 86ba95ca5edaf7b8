/*
 * Keeps a campaign's contact worksheet in Excel, a local SQLite database and the remote campaign
 * service in step, and checks single-cell edits. UpdateDb and UpdateAndSync are the two sync entry
 * points. Each stores the employee id and campaign UID in _empID and _campID, and the private
 * helpers use those fields to look up the worksheet and PluginManager, so the helpers rely on one
 * of the two having run first. UpdateDb pulls server data into the database; UpdateAndSync also
 * reads new trailing sheet rows, pushes local changes, then saves and validates those rows. Both
 * re-render the sheet through UpdateExcel(List) and reformat it with sheetAlignment.
 * UpdateExcel(row, column, ...) writes one edited cell to the database or puts back the stored
 * value, and UpdateDncInExcel rebuilds the DNC sheet from the database.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using Microsoft.Office.Interop.Excel;
using Evvavex.Core;
using Evvavex.Core.BusinessLogic;
using Evvavex.Core.Domain;
using Evvavex.Core.DAL.Managers;
using Evvavex.Core.DAL.Interfaces.Managers;
using Evvavex.Core.JSON;
using Evvavex.Core.Services;
using Evvavex.Core.Services.Interfaces;
using System.Data.SQLite;
using System.Windows.Media;
using LorleRix.Helpers;
using System.Drawing;
using Evvavex.Core.Helpers;
using MessageBox = System.Windows.MessageBox;
using GalaSoft.MvvmLight.Messaging;
using LorleRix.UIMessages;
using LorleRix.Model;
using LorleRix.Extensions;

using log4net;
namespace LorleRix.BusinessLogic
{
    /// <summary>
    /// Holds no data of its own besides the ids of the current sync. The caller's worksheet and
    /// PluginManager are always looked up again through Utilities with those ids.
    /// </summary>
    public class UpdateAndSyncManager
    {
        /// <summary>
        /// Stored as a double but cast to int on every lookup, so any fractional part is dropped.
        /// Set by UpdateDb and UpdateAndSync and read by the helpers that take no ids.
        /// </summary>
        private double _empID;
        /// <summary>
        /// Campaign UID for the current sync. It pairs with _empID to pick the worksheet and
        /// PluginManager.
        /// </summary>
        private string _campID;

        /// <summary>
        /// One log4net logger for the class. Every caught exception in this class is written
        /// through it at Info level.
        /// </summary>
        private static readonly ILog logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Refreshes the database from the server and redraws the sheet. It fetches the campaigns
        /// and this campaign's contacts, attaches the contacts to the matching campaign, and saves
        /// everything. It then updates contact statuses and local UIDs, renders the contacts,
        /// rewrites the DNC sheet and applies the sheet formatting.
        /// </summary>
        public void UpdateDb(double employeeId, string campID)
        {
            try
            {
                // These fields must be set before any helper runs, because UpdateExcel(List) and
                // the other helpers read them instead of taking parameters.
                _empID = employeeId;
                _campID = campID;


                // The worksheet and wrapper are created once here; UpdateExcel(List) and
                // sheetAlignment later fetch or wrap the same sheet again with the same ids.
                Worksheet activeWorksheet = Utilities.GetWorksheet((int)_empID, _campID);

                var activeSheetWrapper = new ActiveSheetWrapper(activeWorksheet, (int)_empID, _campID);




                // Unfilter any filters previously applied by user 
                if (activeWorksheet.AutoFilter != null)
                {
                    // UpdateActivityText shows progress text for each phase through the sheet
                    // wrapper.
                    activeSheetWrapper.UpdateActivityText("Removing Filter");
                    // Turning AutoFilterMode off removes the user's filter, so the whole block of
                    // rows is visible before it is rewritten.
                    activeWorksheet.AutoFilterMode = false;
                }

                // Remove hidden columns or rows that are there which were hidden by user  
                activeWorksheet.Columns.Hidden = false;
                // Unhiding every row and column here means no user-hidden data stays out of view
                // after the redraw.
                activeWorksheet.Rows.Hidden = false;

                activeSheetWrapper.UpdateActivityText("Updating and Syncing");
                // A new CampaignService is created per call; it holds nothing between syncs in
                // this class.
                ICampaignService campService = new CampaignService();




                // The PluginManager supplies the campaign UID, employee id, last sync time, token
                // and connection string used below.
                PluginManager pluginManager = Utilities.GetPluginManager((int)_empID, _campID);


                // Fetch contacts from server 
                List<campaign> campaigns = campService.FetchCampains(pluginManager);
                // Passes LastSyncDateTime and true as arguments; ParallelSyncContacts makes the
                // same call with false.
                List<contact> contactsFromServer = campService.FetchCampainContacts(pluginManager.CampUID, pluginManager.EmployeeID, pluginManager.LastSyncDateTime, true, pluginManager.UserInfo.Token);


                // Contacts are attached only when both lists are non-empty. Otherwise the
                // campaigns are saved as fetched, without these contacts.
                if (campaigns != null && campaigns.Count > 0 && contactsFromServer != null && contactsFromServer.Count > 0)
                {
                    // Picks the campaign whose campaign_UID equals the PluginManager's CampUID. If
                    // none matches, the fetched contacts are not added anywhere.
                    var campaign = campaigns.Where(t => t.campaign_UID == pluginManager.CampUID).FirstOrDefault();
                    if (campaign != null)
                    {

                        // AddRange appends to the contacts the campaign already carries, so they
                        // are saved together by SaveAll.
                        campaign.contacts.AddRange(contactsFromServer);

                    }
                }

                // SaveAll runs whether or not contacts were attached, with the whole campaign list
                // as a queryable.
                new CampaignManager().SaveAll(pluginManager.ConnectionString, campaigns.AsQueryable<campaign>());

                // Drops the reference to the fetched list before the render data is loaded.
                contactsFromServer = null;

                // Status updates and local UIDs are brought up to date before GetDataToRender
                // reads the database, so the render reflects them.
                pluginManager.UpdateContactStatusToLocalDB((int)_empID, _campID);
                pluginManager.UpdateLocalUID();
                // GetDataToRender sets the row order of the sheet; UpdateExcel(List) relies on
                // that order matching its own campaign_contacts query.
                List<contact> contactsToRender = (from c in new ContactManager().GetDataToRender(pluginManager.ConnectionString) select c).ToList<contact>();

                int contactsCount = contactsToRender.Count;

                logger.Info("MMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMM");
                logger.Info("Contacts to render count : " + contactsCount);
                logger.Info("MMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMM");



                // With no contacts the sheet body is left as it was, but the DNC sheet and
                // formatting below still run.
                if (contactsToRender != null && contactsCount > 0)
                {
                    UpdateExcel(contactsToRender);
                }

                // Rewrites the DNC sheet from the database; UpdateAndSync does not make this call.
                UpdateDncInExcel(_empID, _campID);
                contactsToRender = null;
                // Formatting runs last so it covers any rows UpdateExcel(List) has just written.
                sheetAlignment(activeWorksheet, _empID, _campID);
            }


            catch (Exception ex)
            {
                // A failed sync is recorded on the PluginManager through SyncedProperly = false,
                // after which the exception is logged.
                Utilities.GetPluginManager((int)_empID, _campID).SyncedProperly = false;
                logger.Info("Exception in UpdateAndSyncManager Calss UpdateDb method : \r\n" + ex);
            }

        }
        /// <summary>
        /// Two-way sync. It first collects the trailing sheet rows that have no Contact UID as new
        /// contacts. It then pushes local database changes to the server and pulls contacts changed
        /// elsewhere. The new rows are saved and, if any contact is still without a Contact UID,
        /// validated. Finally it renders the sheet, updates the campaign and applies soft deletes.
        /// The numbered step comments below give the order.
        /// </summary>
        public void UpdateAndSync(double employeeId, string campUId)
        {
            try
            {
                _empID = employeeId;
                _campID = campUId;
                // These two lines set the shared ids that GetUnsyncdRows, ParallelSyncContacts,
                // ValidateData and the other helpers read.
                Worksheet activeWorksheet = Utilities.GetWorksheet((int)_empID, _campID);
                // Cells read through UsedRange are addressed from its top-left corner, so the row
                // numbers from GetUnsyncdRows match sheet rows only while the used range starts at
                // A1.
                Range usedRange = activeWorksheet.UsedRange;
                var activeSheetWrapper = new ActiveSheetWrapper(activeWorksheet, (int)_empID, _campID);
                activeSheetWrapper.UpdateActivityText("Syncing Data to server ");

                // Remove Filters   
                if (activeWorksheet.AutoFilter != null)
                {
                    activeSheetWrapper.UpdateActivityText("Removing Filter");
                    activeWorksheet.AutoFilterMode = false;
                }

                // Remove hidden columns or rows that are there which were hidden by user  
                activeWorksheet.Columns.Hidden = false;
                activeWorksheet.Rows.Hidden = false;

                // The names are paired with sheet columns by position: name 0 goes with column 1,
                // name 1 with column 2, and so on.
                List<string> excelColumnNames = Evvavex.Core.Helpers.Utility.GetColumnNames();

                // Row numbers come back bottom-up, for example [10, 9] when rows 9 and 10 are the
                // new ones.
                List<int> unsyncdRowsList = GetUnsyncdRows();

                // Maps a sheet row number to that row's non-empty fields, keyed by the column
                // names from GetColumnNames.
                var excelTracker = new Dictionary<int, Dictionary<string, object>>();



                // Each pass reads one new row cell by cell across the named columns.
                for (int unsyncRow = 0; unsyncRow < unsyncdRowsList.Count(); unsyncRow++)
                {
                    var contactData = new Dictionary<string, object>();

                    // currentColumn is the zero-based index into excelColumnNames and always
                    // equals indexer - 1.
                    int currentColumn = 0;


                    // indexer is the one-based Excel column number, running from 1 to the number
                    // of names.
                    for (int indexer = 1; indexer <= excelColumnNames.Count; ++indexer)
                    {
                        // cellValue is dynamic: it starts as the Range and is replaced by the
                        // cell's text, or null when the cell is blank.
                        dynamic cellValue = (Range)usedRange.Cells[unsyncdRowsList[unsyncRow], indexer];
                        cellValue = cellValue.Value2 != null ? cellValue.Value2.ToString() : null;
                        string key = excelColumnNames[currentColumn];

                        // A blank AlternateEmail becomes "", which the checks below still treat as
                        // empty, so it is left out of contactData like any other blank cell.
                        if (key == "AlternateEmail")
                        {
                            if (string.IsNullOrEmpty(cellValue))
                            {
                                cellValue = "";
                            }
                        }

                        if (!string.IsNullOrEmpty(cellValue))
                        {
                            // Trimming happens before the next emptiness check, so a cell holding
                            // only spaces ends up empty and is skipped.
                            cellValue = cellValue.Trim();

                            if (key == "Email" || key == "AlternateEmail")
                            {
                                cellValue = cellValue.ToString().ToLower();
                            }
                        }

                        if (!string.IsNullOrEmpty(cellValue))
                        {
                            // Only non-empty values are added, so a row's dictionary may lack some
                            // column names.
                            contactData.Add(key, cellValue);
                        }

                        currentColumn++;
                    }

                    // A row with every named cell blank is not tracked at all.
                    if (contactData.Count > 0)
                    {
                        // Column 45 is the Contact UID column checked by GetUnsyncdRows. Because
                        // that method picks rows where this cell is empty, the value read here is
                        // normally null.
                        dynamic localUid = (Range)usedRange.Cells[unsyncdRowsList[unsyncRow], 45];
                        localUid = localUid.Value2 != null ? localUid.Value2.ToString() : null;

                        // The Contact_UID key is added for every tracked row, with null when the
                        // cell is blank.
                        contactData.Add("Contact_UID", localUid == null ? null : localUid);

                        // Each sheet row appears once in unsyncdRowsList, so Add never meets a
                        // duplicate key here.
                        excelTracker.Add(unsyncdRowsList[unsyncRow], contactData);
                    }
                }


                // get the plugin manager instance, which is used to get campaign service, contact service and dnc services 
                PluginManager pluginManager = Utilities.GetPluginManager((int)_empID, _campID);


                // Step 1 : Get the updated data from Local DB
                var dataToSync = pluginManager.getUpdatedDataFromLocalDB();


                // The server push is skipped when the database has no updated data.
                if (dataToSync.Count > 0)
                {
                    // Step 2: Sync the updated data to server
                    pluginManager.SyncLocalUpdatedDataToServer(dataToSync);
                }
                // Step : 3 Fetch the data which are updated by second user to excel from server and dump to local database.

                ParallelSyncContacts();

                // Step : 4 update the local uid 

                pluginManager.UpdateLocalUID();

                // setp 5 : save all the data to database again (new records and clicked values)

                if (excelTracker.Count > 0)
                {

                    // New rows are saved only when at least one non-blank new row was read from
                    // the sheet.
                    SaveDataToLocalDB(excelTracker);

                    // UpdateLocalUID is called a second time so that it also covers the rows just
                    // saved.
                    pluginManager.UpdateLocalUID();

                    // checkNewRows is true when any non-deleted contact still lacks a contact_UID.
                    // Only then are the rows validated and the unsynced data requested.
                    if (checkNewRows())
                    {
                        ValidateData();
                        pluginManager.getUnsyncedDataFromLocalDB();
                    }
                }

                // Step : 6 Update contact clicks to campign_contact
                pluginManager.UpdateContactStatusToLocalDB((int)_empID, _campID);


                // Setp : 8 Exclude the deleted rows from the render contacts

                var contactsToRender = new List<contact>();

                // Reads the render set after all database changes above, so the sheet shows the
                // merged state.
                contactsToRender = (from c in new ContactManager().GetDataToRender(pluginManager.ConnectionString) select c).ToList<contact>();

                if (contactsToRender != null && contactsToRender.Count > 0)
                {
                    // UpdateExcel(List) overwrites the whole body from row 3, including the new
                    // rows read at the start.
                    UpdateExcel(contactsToRender);
                }

                // Step 9 : update campaign info in local DB
                UpdateCampaign();
                // Soft deletes are applied after the render and campaign update.
                pluginManager.UpdateSoftDelete();

                // Empties the render list once the sheet has been written.
                contactsToRender.Clear();

                // Sheet formatting is applied after the data and colours have been written.
                sheetAlignment(activeWorksheet, _empID, _campID);


            }
            catch (Exception ex)
            {
                // Any failure in the steps above lands here, marks the PluginManager as not synced
                // and logs the exception.
                Utilities.GetPluginManager((int)_empID, _campID).SyncedProperly = false;
                logger.Info("Exception in UpdateAndSyncManager Calss UpdateAndSync method : \r\n" + ex);
            }

        }

        /// <summary>
        /// Refreshes the campaign through the PluginManager and then tells the UI to refresh. The
        /// message goes out with a ViewContext token built from CampUID and EmployeeID, so only
        /// recipients registered with an equal token receive it. Failures are only logged and do
        /// not change SyncedProperly.
        /// </summary>
        private void UpdateCampaign()
        {
            try
            {
                PluginManager pluginManager = Utilities.GetPluginManager((int)_empID, _campID);
                pluginManager.UpdateCampaign();
                Messenger.Default.Send(new UpdateUIMessage(), new ViewContext { CampUID = pluginManager.CampUID, EmployeeID = pluginManager.EmployeeID });

            }
            catch (Exception ex)
            {
                logger.Info("Exception in UpdateAndSyncManager Calss UpdateCampaign method : \r\n" + ex);
            }

        }

        /// <summary>
        /// Finds the new rows at the bottom of the sheet. It reads A1 to column AV (48 columns) up
        /// to the last used row as a one-based object[,]. It then walks upward from the last row
        /// and collects rows whose column 45 (Contact UID) is empty, stopping at the first row that
        /// has a value. For example, if the last row is 10, rows 10 and 9 have no UID and row 8 has
        /// one, it returns [10, 9]; a blank row above row 8 is not picked up. On error it returns
        /// null.
        /// </summary>
        private List<int> GetUnsyncdRows()
        {
            try
            {
                List<int> rowsList = new List<int>();
                Worksheet worksheet = Utilities.GetWorksheet((int)_empID, _campID);
                Range usedRange = worksheet.UsedRange;
                int rangeLength = usedRange.Count;

                logger.Info("Range Count : " + rangeLength);
                // xlCellTypeLastCell gives the bottom-right cell Excel regards as used; its Row is
                // the last row read.
                Range currCell = worksheet.Cells.SpecialCells(XlCellType.xlCellTypeLastCell, Type.Missing);
                var pluginManager = Utilities.GetActivePluginManager();

                int lastRowIndex = currCell.Row;
                int lastUsedColumn = currCell.Column;

                logger.Info("Last Row :" + lastRowIndex);
                logger.Info("Last Column : " + lastUsedColumn);
                // AV is column 48, so each array row holds all 48 data columns and items[row, 45]
                // is column AS.
                string lastcellref = "A1: AV" + lastRowIndex;
                Range range = worksheet.Range[lastcellref, Type.Missing];


                // Reading a multi-cell range's Value yields a one-based two-dimensional array,
                // which is why row and column indexes start at 1.
                object[,] items = (object[,])range.Value[Type.Missing];


                // we need to run the rows from bottom to up
                logger.Info("XXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXX Unsync contacts Start XXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXX");

                // Row 2 is the table header row, so its column 45 should read "Contact UID".
                string contactUidHeader = items[2, 45].ToString();
                // A different header is logged and shown in a message box, but the scan still goes
                // on.
                if (contactUidHeader != "Contact UID")
                {
                    logger.Info("45th column name in excel sheet : " + contactUidHeader);
                    MessageBox.Show(contactUidHeader);
                }



                // The loop stops at row 2 at the latest, because the header cell there is not
                // null.
                for (int row = items.GetLength(0); row >= 2; row--)
                {
                    if (items[row, 45] == null)
                    {
                        //these values are from excel sheet
                        logger.Info(row + " Name :  " + items[row, 1] + " Email :" + items[row, 3]);
                        rowsList.Add(row);

                    }
                    else
                    {
                        logger.Info(" Contact_UID :  " + items[row, 45]);
                        // Stops at the first synced row, so only the block of new rows after the
                        // last synced row counts.
                        break;
                    }


                }
                logger.Info("XXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXX Unsync contacts End XXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXX");

                logger.Info("################# Unsynced Rows Count : " + rowsList.Count());

                return rowsList;


            }
            catch (Exception ex)
            {
                logger.Info("Exception in UpdateAndSyncManager Calss GetUnsyncdRows method : \r\n" + ex);
                Utilities.GetPluginManager((int)_empID, _campID).SyncedProperly = false;
                // Returns null after logging and marking the sync as failed.
                return null;

            }



        }


        /// <summary>
        /// Returns the PluginManager's ValidateDNC result for the given values; callers treat true
        /// as the value being on the DNC list. Arguments not named by the caller are passed as
        /// empty strings.
        /// </summary>
        public bool passValuesTODNcCheck(int empId, string campID, string email = "", string alternate_email = "", string website = "", string company_name = "")
        {
            var pluginManager = Utilities.GetPluginManager(empId, campID);

            var isDnced = pluginManager.ValidateDNC(email, alternate_email, website, company_name);
            if (isDnced)
                return true;

            return false;
        }


        /// <summary>
        /// Checks one edited cell and either stores it or undoes it. It acts only on rows with a
        /// Contact UID in column 45; rows without one are left for the next sync. The sheet column
        /// is mapped to a database column through GetDBColumnNames, and the stored value is fetched
        /// first so it can be put back. Email and alternate_email must be well formed, unused and
        /// not on the DNC list; website and company_name are checked against the DNC list; an empty
        /// value is accepted only for alternate_email.
        /// </summary>
        internal void UpdateExcel(int row, int column, int empId, string campID)
        {
            try
            {
                var worksheet = Utilities.GetWorksheet(empId, campID);
                var pluginManager = Utilities.GetPluginManager(empId, campID);
                // Column 45 holds the Contact UID that ties the sheet row to a database contact.
                var uId = (string)(worksheet.Cells[row, 45] as Range).Value;

                var columns = Evvavex.Core.Helpers.Utility.GetDBColumnNames();

                if (uId != null)
                {
                    // column is one-based, so sheet column 1 maps to index 0 of the database
                    // column list.
                    var columnName = columns[column - 1];
                    // beforeVal is read before any check, so a rejected edit can be put back from
                    // the database.
                    var beforeVal = pluginManager.getContactValueByContactUID(columnName, uId);

                    object cellValue = (worksheet.Cells[row, column] as Range).Value;


                    // variables used for cell validations
                    bool toReturn = false;
                    string passMessage = string.Empty;




                    if (cellValue != null && cellValue.ToString() != "")
                    {
                        // Cell validation for emails and website dnc check
                        if (columnName == "email")
                        {
                            // emailstr keeps the text as typed for the message, while the
                            // lower-cased, trimmed value is what gets checked and stored.
                            string emailstr = cellValue.ToString();

                            if (Evvavex.Core.Helpers.Utility.IsValidEmail(emailstr))
                            {
                                cellValue = cellValue.ToString().ToLower().Trim();
                                // An address already present in the database rejects the edit
                                // before the DNC check is made.
                                if (pluginManager.CheckEmailInDB(cellValue.ToString()))
                                {
                                    passMessage = "Email already exists : " + emailstr;
                                    toReturn = true;

                                }
                                // The DNC check runs only when the address is not a duplicate, so
                                // passMessage reports the first failing rule.
                                if (!toReturn)
                                {
                                    toReturn = passValuesTODNcCheck(empId, campID, email: cellValue.ToString());
                                    if (toReturn)
                                    {
                                        passMessage = "Email is in DNC : " + cellValue.ToString();
                                    }



                                }
                            }
                            else
                            {

                                // A malformed address is rejected without any database or DNC
                                // lookup.
                                passMessage = "Email not valid : " + emailstr;
                                toReturn = true;
                            }


                        }

                        // Follows the same order as email: format, then duplicate, then DNC.
                        if (columnName == "alternate_email")
                        {


                            if (Evvavex.Core.Helpers.Utility.IsValidEmail(cellValue.ToString()))
                            {
                                cellValue = cellValue.ToString().ToLower().Trim();
                                if (pluginManager.CheckEmailInDB(cellValue.ToString()))
                                {
                                    passMessage = "Alternate email already exists : " + cellValue;
                                    toReturn = true;

                                }

                                if (!toReturn)
                                {
                                    toReturn = passValuesTODNcCheck(empId, campID, alternate_email: cellValue.ToString());
                                    if (toReturn)
                                    {
                                        passMessage = "Alternate Email is in DNC : " + cellValue.ToString();
                                    }


                                }

                            }
                            else
                            {
                                passMessage = "Alternate email is not valid :  " + cellValue;
                                toReturn = true;
                            }
                        }

                        // Website and company name are checked only against the DNC list; neither
                        // has a format rule here.
                        if (columnName == "website")
                        {
                            toReturn = passValuesTODNcCheck(empId, campID, website: cellValue.ToString());
                            if (toReturn)
                            {
                                passMessage = "Website is in DNC : " + cellValue.ToString();
                            }
                        }

                        if (columnName == "company_name")
                        {
                            toReturn = passValuesTODNcCheck(empId, campID, company_name: cellValue.ToString());
                            if (toReturn)
                            {
                                passMessage = "Company name is in DNC : " + cellValue.ToString();
                            }
                        }


                    }
                    else
                    {
                        // Clearing the alternate email is allowed and is stored as an empty
                        // string.
                        if (columnName == "alternate_email")
                        {
                            cellValue = "";
                            toReturn = false;
                        }
                        else
                        {
                            // Clearing any other mapped column is rejected; for example an emptied
                            // city cell gives "city value should not be empty".
                            passMessage = columnName + " value should not be empty ";
                            toReturn = true;
                        }
                    }

                    if (!toReturn)
                    {
                        // Accepted values are trimmed and written to the single column of the
                        // contact with this UID.
                        pluginManager.UpdateSingleColumnToContact(columnName, cellValue.ToString().Trim(), uId);
                    }
                    else
                    {
                        // The user is told why the edit was refused before the old value is
                        // restored.
                        MessageBox.Show(passMessage, "Update cell value error!", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                        // The cell is addressed through UsedRange, which matches sheet coordinates
                        // while the used range starts at A1.
                        Range usedRange = worksheet.UsedRange;
                        (usedRange.Cells[row, column] as Range).Value2 = beforeVal;
                    }


                }
            }
            catch (Exception ex)
            {
                logger.Info("Exception in UpdateAndSyncManager Calss UpdateExcel method : \r\n" + ex);
            }

        }

        /// <summary>
        /// Hands the rows collected by UpdateAndSync to the PluginManager, which turns them into
        /// contacts and saves them. Exceptions are not caught here and go up to UpdateAndSync's
        /// catch block.
        /// </summary>
        private void SaveDataToLocalDB(Dictionary<int, Dictionary<string, object>> excelTracker)
        {
            var pluginManager = Utilities.GetPluginManager((int)_empID, _campID);
            pluginManager.ConvertLocalExcelDatatoContactAndSave(excelTracker);

        }

        /// <summary>
        /// Collects the ids of contacts that fail any of several SQL checks and passes them to
        /// UpdateValididty as one comma-separated list. The null, number, email-format and DNC
        /// checks look only at contacts with no contact_UID and is_valid = 1. The duplicate and
        /// cross-email checks scan every valid contact. An id that fails more than one check
        /// appears more than once in the list.
        /// </summary>
        public void ValidateData()
        {
            try
            {
                var pluginManager = Utilities.GetPluginManager((int)_empID, _campID);
                List<string> idQuries = new List<string>();

                // Flags new valid contacts where any listed field is null; alternate_email is not
                // in the list, so a missing alternate address is allowed.
                var valQuery3 = @"select id from contacts where (first_name is null or last_name is null or email is null or title is null or company_name is  null or vertical is null or website is null or company_source is null or contact_source is null or domain1 is null or domain2 is null or address is null or city is null or state is null or zip is null or country is null or contact_number is null or fax_number is null or department is null or founded_year is null or type is null or specialties is null  or revenue is null or team_size is null or bed_count is null or aum is null) and contact_UID is null and is_valid = 1 ; ";
                idQuries.AddRange(pluginManager.DBValidateQuries(valQuery3));

                // Flags numeric fields that differ from their own decimal cast. For example,
                // SQLite casts 'abc' to 0, and 'abc' IS NOT 0 is true, so the row is flagged. A
                // null field casts to null and is not flagged here, as the null check above covers
                // it.
                var valQuery5 = @"SELECT id FROM contacts WHERE  ((CAST(revenue as decimal) is NOT revenue) or (CAST(team_size as decimal) is NOT team_size) or (CAST(bed_count as decimal) is NOT bed_count)  or  (CAST(aum as decimal) is NOT aum) ) and contact_UID is null  and is_valid = 1 ; ";
                idQuries.AddRange(pluginManager.DBValidateQuries(valQuery5));

                var valQuery4 = @"SELECT id FROM contacts WHERE ((email NOT LIKE '%_@__%.__%') or (alternate_email != '' and alternate_email NOT LIKE '%_@__%.__%') ) and contact_UID is null  and is_valid = 1 ; ";
                idQuries.AddRange(pluginManager.DBValidateQuries(valQuery4));

                // Returns every valid contact whose email is shared with another contact, ordered
                // by email and id; GetDuplicateIds decides which of these ids are kept.
                var duplicateQuery1 = @"select  o.id, o.email from contacts o inner join(SELECT email, COUNT(*) AS dupeCount FROM contacts  GROUP BY email HAVING COUNT(*) > 1) oc on o.email = oc.email where is_valid = 1  order by o.email,id; ";
                idQuries.AddRange(pluginManager.GetDuplicateIds(duplicateQuery1));

                // Same duplicate search for alternate_email, ignoring empty values so that blank
                // alternates are not counted as duplicates of each other.
                var duplicateQuery2 = @"select  o.id, o.alternate_email from contacts o inner join(SELECT alternate_email, COUNT(*) AS dupeCount FROM contacts  GROUP BY alternate_email HAVING COUNT(*) > 1) oc on o.alternate_email = oc.alternate_email where o.is_valid = 1 and  oc.alternate_email != '' order by o.alternate_email,id; ";
                idQuries.AddRange(pluginManager.GetDuplicateIds(duplicateQuery2));

                // Pairs each valid contact's email with any contact whose alternate_email equals
                // it, including a contact whose two addresses are the same; CrossEmailValidation
                // picks the ids from these pairs.
                var crossEmailQuery = @"select o.id, o.email,oc.id as ocid,oc.alternate_email  from contacts o inner  join (SELECT id, alternate_email FROM contacts  where alternate_email != '') oc on o.email = oc.alternate_email where is_valid = 1  order by o.email,oc.id; ";
                idQuries.AddRange(pluginManager.CrossEmailValidation(crossEmailQuery));


                var dncvalidation = @"select cont.id, cont.email,cont.website,cont.company_name,substr(cont.email, instr(cont.email, '@') + 1) as email_domain,substr(cont.alternate_email, instr(cont.alternate_email, '@') + 1) as alternate_email_domain, substr(substr(cont.website,(case instr(cont.website, '//') WHEN 0 THEN case instr(cont.website, 'www.') when 0 then 0  else 5 END ELSE  instr(cont.website, '//') + 2 + ( case instr(cont.website, 'www.') when 0 then 0 else 4 END ) END), 35), 1, ( CASE instr(substr(cont.website, instr(cont.website, '//') + 2, 35), '/') WHEN 0 THEN length(cont.website) else instr(substr(cont.website, instr(cont.website, '//') + 2, 35), '/') - 1  END) ) AS web_domain from contacts as cont where exists(select 1 from dnc as d where cont.email = d.email or cont.company_name = d.company_name or cont.website = d.website or email_domain = d.website_domain or alternate_email_domain = d.website_domain or web_domain = d.website_domain) and cont.contact_UID is null  and cont.is_valid = 1 ; ";
                idQuries.AddRange(pluginManager.DBValidateQuries(dncvalidation));

                // With no failing ids, UpdateValididty is not called.
                if (idQuries.Count > 0)
                {
                    var ids = string.Join(",", idQuries);

                    pluginManager.UpdateValididty(ids);
                }
            }
            catch (Exception ex)
            {
                logger.Info("Exception in UpdateAndSyncManager Calss ValidateData method : \r\n" + ex);
            }

        }

        public void ExcelColumnNames()
        {
        }
        /// <summary>
        /// True when any contact has a null contact_UID and soft_delete of 0. It loads every
        /// contact through GetAll and filters in memory. Returns false when the lookup throws.
        /// </summary>
        public bool checkNewRows()
        {
            try
            {
                var pluginManager = Utilities.GetPluginManager((int)_empID, _campID);
                List<contact> contacts = (from c in new ContactManager().GetAll(pluginManager.ConnectionString) where c.contact_UID == null && c.soft_delete == 0 select c).ToList<contact>();
                bool returnStatus = false;
                if (contacts.Count > 0)
                {

                    returnStatus = true;
                }

                return returnStatus;



            }
            catch (Exception ex)
            {
                logger.Info("Exception in UpdateAndSyncManager Calss checkNewRows method : \r\n" + ex);
                return false;


            }


        }

        /// <summary>
        /// Pulls contacts changed on the server since the last sync and splits them by whether a
        /// local contact already has the same contact_UID. For example, with three server contacts
        /// of which one UID exists locally, two go to contactsToWrite and one to duplicateContacts.
        /// Both lists go to SaveDataToDb. Nothing runs when UserInfo is null, and errors are
        /// reported to BugsnagManager and logged without changing SyncedProperly.
        /// </summary>
        public void ParallelSyncContacts()
        {
            try
            {
                ICampaignService campService = new CampaignService();
                PluginManager pluginManager = Utilities.GetPluginManager((int)_empID, _campID);

                if (pluginManager.UserInfo != null)
                {
                    // Passes false as the fourth argument, where UpdateDb passes true.
                    var contactsFromServer = campService.FetchCampainContacts(pluginManager.CampUID, pluginManager.EmployeeID, pluginManager.LastSyncDateTime, false, pluginManager.UserInfo.Token);

                    ContactManager cm = new ContactManager();
                    // Local contacts are loaded once for this campaign and then searched in memory
                    // for each server contact.
                    List<contact> localContacts = (from c in cm.GetAll(pluginManager.ConnectionString, pluginManager.CampUID) select c).ToList<contact>();
                    List<contact> duplicateContacts = new List<contact>();
                    List<contact> contactsToWrite = new List<contact>();
                    if (contactsFromServer != null && contactsFromServer.Count > 0)
                    {
                        foreach (contact item in contactsFromServer)
                        {
                            contact localContact = (from t in localContacts where t.contact_UID == item.contact_UID select t).FirstOrDefault();
                            if (localContact != null)
                            {
                                duplicateContacts.Add(item);
                            }
                            else
                            {
                                contactsToWrite.Add(item);
                            }

                        }

                        // Both branches make the same SaveDataToDb call, so found duplicates do
                        // not change what is passed.
                        if (duplicateContacts.Count > 0)
                        {
                            pluginManager.SaveDataToDb(contactsToWrite.AsQueryable<contact>(), duplicateContacts.AsQueryable<contact>());
                        }
                        else
                        {
                            pluginManager.SaveDataToDb(contactsToWrite.AsQueryable<contact>(), duplicateContacts.AsQueryable<contact>());
                        }
                        contactsToWrite = null;


                        contactsFromServer = null;

                    }
                    else
                    {
                        logger.Info("There are no parllel contacts from other system to sync");
                    }
                }

            }
            catch (Exception ex)
            {
                BugsnagManager.Instance.Notify(ex);
                logger.Info("Exception in UpdateAndSyncManager Calss ParallelSyncContacts method : \r\n" + ex);

            }


        }


        /// <summary>
        /// Renders contacts into rows 3 onward of the sheet, 48 columns wide. Contact fields fill
        /// array columns 0-26 and 44-47, and campaign_contacts data fills 27-43 from a second query
        /// whose row order must match the contact list. Runs of consecutive contacts with the same
        /// background colour are grouped so each run is coloured as one range. The block is then
        /// sorted by column 47 (created date) and column 45 (Contact UID). Any failure marks the
        /// sync as failed and shows an error box.
        /// </summary>
        private void UpdateExcel(List<contact> contacts)
        {
            var pluginManager = Utilities.GetPluginManager((int)_empID, _campID);
            try
            {
                logger.Info("Contacts to Render count : " + contacts.Count);

                if (contacts != null && contacts.Count > 0)
                {
                    Worksheet activeWorksheet = Utilities.GetWorksheet((int)_empID, _campID);
                    Range oRng = activeWorksheet.UsedRange;
                    // Rows 1 and 2 are the campaign and table headers, so data starts at row 3.
                    int currentRow = 3;
                    // The sheet is unprotected so the writes below succeed; this method does not
                    // protect it again.
                    activeWorksheet.Unprotect();
                    var activeSheetWrapper = new ActiveSheetWrapper(activeWorksheet, (int)_empID, _campID);
                    activeSheetWrapper.UpdateActivityText("Formating Excel Data");

                    //Unfilter any filters previously applied by user
                    if (activeWorksheet.AutoFilter != null)
                    {
                        activeSheetWrapper.UpdateActivityText("Removing Filter");
                        activeWorksheet.AutoFilterMode = false;
                    }

                    //Remove hidden columns or rows that are there which were hidden by user 
                    activeWorksheet.Columns.Hidden = false;
                    activeWorksheet.Rows.Hidden = false;

                    int totRows = contacts.Count;



                    // Zero-based array with one row per contact and 48 columns; array column k
                    // becomes sheet column k + 1.
                    object[,] items = new object[totRows, 48];

                    // Keyed by group number; each entry holds min and max sheet rows plus the
                    // background and font colours of one run.
                    var colorDict = new Dictionary<int, Dictionary<string, string>>();

                    // counter counts groups opened so far, and j is the key of the group currently
                    // open.
                    int counter = 0;
                    int j = 0;
                    // Starts empty so the first contact always opens group 0.
                    string previousColorcode = string.Empty;

                    int rowNumber = 0;

                    foreach (contact eachContact in contacts)
                    {
                        items[rowNumber, 0] = eachContact.first_name;
                        items[rowNumber, 1] = eachContact.last_name;
                        items[rowNumber, 2] = eachContact.email;
                        items[rowNumber, 3] = eachContact.alternate_email;
                        items[rowNumber, 4] = eachContact.title;
                        items[rowNumber, 5] = eachContact.department;
                        items[rowNumber, 6] = eachContact.contact_number;
                        items[rowNumber, 7] = eachContact.fax_number;
                        items[rowNumber, 8] = eachContact.website;
                        items[rowNumber, 9] = eachContact.company_name;
                        items[rowNumber, 10] = eachContact.revenue;
                        items[rowNumber, 11] = eachContact.team_size;
                        items[rowNumber, 12] = eachContact.bed_count;
                        items[rowNumber, 13] = eachContact.aum;
                        items[rowNumber, 14] = eachContact.type;
                        items[rowNumber, 15] = eachContact.specialties;
                        items[rowNumber, 16] = eachContact.vertical;
                        items[rowNumber, 17] = eachContact.domain1;
                        items[rowNumber, 18] = eachContact.domain2;
                        items[rowNumber, 19] = eachContact.founded_year;
                        items[rowNumber, 20] = eachContact.company_source;
                        items[rowNumber, 21] = eachContact.contact_source;
                        items[rowNumber, 22] = eachContact.address;
                        items[rowNumber, 23] = eachContact.city;
                        items[rowNumber, 24] = eachContact.state;
                        items[rowNumber, 25] = eachContact.zip;
                        items[rowNumber, 26] = eachContact.country;
                        // 27-43 are tracking columns.
                        items[rowNumber, 44] = eachContact.contact_UID;
                        // Array column 44 is sheet column 45, the Contact UID column read by
                        // GetUnsyncdRows and UpdateExcel(row, column, ...).
                        items[rowNumber, 45] = eachContact.local_UID;
                        items[rowNumber, 46] = Utilities.FormatDateTime(eachContact.created_at.ToString()); 
                        items[rowNumber, 47] = Utilities.FormatDateTime(eachContact.updated_at.ToString());

                        // color_code is expected as background|font. A value without a '|' throws
                        // at colorData[1], which ends in the catch block.
                        var colorCode = eachContact.color_code;
                        var colorData = colorCode.Split('|');

                        // A new group opens only when the background part changes from the
                        // previous contact. So A, A, B gives group 0 for rows 3-4 and group 1
                        // starting at row 5.
                        if (previousColorcode != colorData[0])
                        {
                            previousColorcode = colorData[0];

                            //Skip the header columns to get the current row
                            var startingRow = rowNumber + 3;

                            // Closing the previous group at the row before this one keeps groups
                            // contiguous and non-overlapping.
                            if (counter > 0)
                            {
                                colorDict[j].Add("max", (startingRow - 1).ToString());
                                j++;
                            }
                            counter++;
                            colorDict.Add(j, new Dictionary<string, string>());
                            colorDict[j].Add("min", startingRow.ToString());
                            colorDict[j].Add("background_color", colorData[0]);
                            colorDict[j].Add("font_color", colorData[1]);
                        }


                        rowNumber++;
                    }

                    // Converts the contact count to the last sheet row: 10 contacts fill rows 3 to
                    // 12.
                    totRows += 2;
                    // The last open group always ends at the last data row; with A, A, B this sets
                    // group 1 to max row 5.
                    colorDict[j].Add("max", totRows.ToString());

                    logger.Info("XXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXX");
                    logger.Info("////////////////////////////////////// Contacts count : " + contacts.Count);

                    // The connection is disposed by the using block; the finally below also closes
                    // it if it is still open.
                    using (var con = new SQLiteConnection(pluginManager.ConnectionString))
                    {
                        try
                        {
                            // The query is ordered by color_code, then id, and filters on
                            // soft_delete = 0. This order has to match GetDataToRender, because row
                            // rI here fills columns 27-43 of the contact at array row rI.
                            string campQuery = "SELECT  campcont.lead_status, ifnull(campcont.inital_contact,'') as inital_contact,ifnull(campcont.first_followup, '') as first_followup,ifnull(campcont.second_followup, '') as second_followup,ifnull(campcont.third_followup, '') as third_followup,ifnull(campcont.fourth_followup, '') as fourth_followup,ifnull(campcont.fifth_followup,'') as fifth_followup,ifnull(campcont.sixth_followup,'') as sixth_followup,ifnull(campcont.seventh_followup,'') as seventh_followup,ifnull(campcont.eighth_followup,'') as eighth_followup ,ifnull(campcont.ninth_followup,'') as ninth_followup,ifnull(campcont.tenth_followup,'') as tenth_followup,ifnull(campcont.eleventh_followup,'') as eleventh_followup,ifnull(campcont.bounce, '') as bounce ,ifnull(campcont.first_reponse, '') as first_reponse,ifnull(campcont.second_reponse,'') as second_reponse, ifnull(campcont.draft_UID, '') as draft_UID from contacts as cont left join campaign_contacts as campcont on cont.id = campcont.contact_id where cont.soft_delete = 0  order by cont.color_code, cont.id  ; ";

                            logger.Info("Campaign contact query : " + campQuery);

                            con.Open();
                            SQLiteCommand myComm = new SQLiteCommand(campQuery, con);
                            var myReader = myComm.ExecuteReader();
                            var rI = 0;

                            logger.Info("XXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXX");

                            while (myReader.Read())
                            {
                                //get key by value 
                                var leadStatusDict = Utilities.evvavexLeadsStatusDict();
                                string leadstatus = null;

                                // The dictionary's values are the stored statuses; the matching
                                // entry's key is what the sheet shows.
                                var leadStatusEntry = leadStatusDict.Where(p => p.Value == myReader["lead_status"].ToString()).FirstOrDefault();

                                // If no value matches, FirstOrDefault yields a default pair and
                                // the cell gets that pair's default key.
                                leadstatus = leadStatusEntry.Key;
                                // rI counts query rows and must stay below the contact count. If
                                // the query returns more rows, the write throws and the inner
                                // catch leaves the remaining status columns empty.
                                items[rI, 27] = leadstatus;
                                items[rI, 28] = Utilities.FormatDate(myReader["inital_contact"].ToString());
                                items[rI, 29] = Utilities.FormatDate(myReader["first_followup"].ToString());
                                items[rI, 30] = Utilities.FormatDate(myReader["second_followup"].ToString());
                                items[rI, 31] = Utilities.FormatDate(myReader["third_followup"].ToString());
                                items[rI, 32] = Utilities.FormatDate(myReader["fourth_followup"].ToString());
                                items[rI, 33] = Utilities.FormatDate(myReader["fifth_followup"].ToString());
                                items[rI, 34] = Utilities.FormatDate(myReader["sixth_followup"].ToString());
                                items[rI, 35] = Utilities.FormatDate(myReader["seventh_followup"].ToString());
                                items[rI, 36] = Utilities.FormatDate(myReader["eighth_followup"].ToString());
                                items[rI, 37] = Utilities.FormatDate(myReader["ninth_followup"].ToString());
                                items[rI, 38] = Utilities.FormatDate(myReader["tenth_followup"].ToString());
                                items[rI, 39] = Utilities.FormatDate(myReader["eleventh_followup"].ToString());
                                items[rI, 40] = Utilities.FormatDate(myReader["bounce"].ToString());
                                // Response and draft columns are copied as text without date
                                // formatting.
                                items[rI, 41] = myReader["first_reponse"].ToString();
                                items[rI, 42] = myReader["second_reponse"].ToString();
                                items[rI, 43] = myReader["draft_UID"].ToString();
                                rI++;
                            }
                            logger.Info("MMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMM");
                            logger.Info("Campaing contacts count : " + rI);
                            logger.Info("MMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMM");

                            myReader.Close();
                            con.Close();
                        }
                        catch (Exception ex)
                        {
                            logger.Info("Exception occured while binding follow up dates\r\n" + ex);
                            // A failure here marks the sync as failed, but the contact data
                            // already in the array is still written to the sheet below.
                            pluginManager.SyncedProperly = false;
                        }
                        finally
                        {
                            if (con.State == ConnectionState.Open)
                            {
                                con.Close();
                            }
                        }


                    }




                    activeSheetWrapper.UpdateActivityText("Updating Excel sheet");

                    // Spans rows 3 to the last data row and columns 1 to 48, the same shape as
                    // items.
                    oRng = activeWorksheet.Range[activeWorksheet.Cells[currentRow, 1], activeWorksheet.Cells[totRows, 48]];
                    oRng.Value = items;
                    // Every row is reset to white fill, grey borders and black text before the
                    // group colours are laid over it.
                    oRng.Interior.Color = System.Drawing.Color.White;
                    oRng.Borders.Color = System.Drawing.Color.Gray;
                    oRng.Font.Color = System.Drawing.Color.Black;


                    activeSheetWrapper.UpdateActivityText("Updating Colors Please wait");

                    logger.Info("Updateing color code started :" + DateTime.UtcNow);

                    // Update color code
                    var activeSheetcolr = Utilities.GetWorksheet((int)_empID, _campID);
                    // Each group's row span is coloured from the stored strings through
                    // ColorTranslator.FromHtml, for example "#FFFFFF" for white.
                    foreach (KeyValuePair<int, Dictionary<string, string>> valuePairs in colorDict)
                    {
                        var startingRow = Convert.ToInt32(valuePairs.Value["min"]);
                        var endingRow = Convert.ToInt32(valuePairs.Value["max"]);

                        var backgoundColor = valuePairs.Value["background_color"];
                        var fontcolor = valuePairs.Value["font_color"];


                        var startingCell = activeWorksheet.Cells[startingRow, 1];
                        var endingCell = activeWorksheet.Cells[endingRow, 48];

                        oRng = activeWorksheet.Range[startingCell, endingCell];

                        oRng.Interior.Color = ColorTranslator.FromHtml(backgoundColor);
                        oRng.Font.Color = ColorTranslator.FromHtml(fontcolor);
                    }

                    logger.Info("Color code update end :" + DateTime.UtcNow);

                    // completed color code

                    var sortingStartCell = activeSheetcolr.Cells[3, 1];
                    var sortingEndCell = activeSheetcolr.Cells[totRows, 48];

                    oRng = activeSheetcolr.Range[sortingStartCell, sortingEndCell];

                    // Because the range starts at column 1, its column 47 is the sheet's created
                    // date and column 45 the Contact UID, both ascending; xlNo treats the first
                    // row as data.
                    oRng.Sort(
                                oRng.Columns[47, System.Type.Missing],
                                XlSortOrder.xlAscending,
                                oRng.Columns[45, System.Type.Missing],
                                System.Type.Missing,
                                XlSortOrder.xlAscending,
                                System.Type.Missing, XlSortOrder.xlAscending,
                                XlYesNoGuess.xlNo,
                                System.Type.Missing, System.Type.Missing,
                                XlSortOrientation.xlSortColumns,
                                XlSortMethod.xlPinYin,
                                XlSortDataOption.xlSortNormal,
                                XlSortDataOption.xlSortNormal,
                                XlSortDataOption.xlSortNormal);
                }
            }
            catch (Exception ex)
            {
                logger.Info("Exception in UpdateAndSyncManager Calss UpdateExcel(Render) method : \r\n" + ex);
                pluginManager.SyncedProperly = false;

                // The error box mentions colour codes, but any failure in this method leads here.
                MessageBox.Show("Color codes not updated properly please re sync again", "Sync Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }

        }



        /// <summary>
        /// Rebuilds the DNC sheet from the local database. It deletes every row from row 2 down,
        /// which keeps the header in row 1. It then reloads the campaign's DNC entries into
        /// pluginManager.DNCsList and writes contact name, company, email and website to columns
        /// A-D starting at row 2. It uses its own parameters rather than _empID and _campID.
        /// </summary>
        public void UpdateDncInExcel(double employee_id, string campID)
        {

            try
            {

                var pluginManager = Utilities.GetPluginManager((int)employee_id, campID);
                Worksheet activeWorksheet = Utilities.GetDncWorksheet(pluginManager.EmployeeID, pluginManager.CampUID);

                activeWorksheet.Unprotect();
                var startRow = 2;
                // Rows.Count is the total row count of the worksheet, not the used rows, so the
                // delete covers the whole area below the header.
                var endrow = activeWorksheet.Rows.Count;

                var startCell = "A" + startRow.ToString();
                var endCell = "A" + endrow.ToString();

                activeWorksheet.Range[startCell, endCell].EntireRow.Delete(XlDirection.xlUp);



                IDncManager dncManager = new DncManager();
                // The list is stored on the PluginManager as well as being written to the sheet.
                pluginManager.DNCsList =  dncManager.GetAll(pluginManager.ConnectionString,campID).ToJSONdnc();


                if (pluginManager.DNCsList != null)
                {
                    var dCount = pluginManager.DNCsList.Count;
                    object[,] dncItems = new object[dCount, 4];
                    int dRow = 0;
                    var dnc = pluginManager.DNCsList;
                    foreach (JsonDnc dObj in dnc)
                    {
                        dncItems[dRow, 0] = dObj.contact_name;
                        dncItems[dRow, 1] = dObj.company_name;
                        dncItems[dRow, 2] = dObj.email;
                        dncItems[dRow, 3] = dObj.website;
                        dRow++;
                    }
                    var startsRow = 2;
                    // Adding one turns the entry count into the last sheet row: five entries fill
                    // rows 2 to 6.
                    dCount += 1;  //to handle header lines count on top of response.
                    var dstartCell = (Range)activeWorksheet.Cells[startsRow, 1];
                    var dendCell = (Range)activeWorksheet.Cells[dCount, 4];

                    Range dRng = activeWorksheet.Range[dstartCell, dendCell];
                    // With zero entries nothing is written, but the sheet is still protected.
                    if (dRow > 0)
                        dRng.Value2 = dncItems;

                    // Protection is restored only when DNCsList is not null; otherwise the sheet
                    // stays unprotected after the unprotect above.
                    activeWorksheet.Protect();
                }


            }
            catch (Exception ex)
            {
                logger.Info("Exception in UpdateAndSyncManager Calss UpdateDncInExcel(Render) method : \r\n" + ex);
            }
        }


        /// <summary>
        /// Refreshes the DNC data through the PluginManager for this campaign and then rewrites the
        /// DNC sheet from the database. Errors are logged only.
        /// </summary>
        public void UpdateDNCs(double employeeId, string campID)
        {
            try
            {
                PluginManager pluginManager = Utilities.GetPluginManager((int)employeeId, campID);
                pluginManager.UpdateDNCs(campID);
                UpdateDncInExcel(employeeId, campID);

            }
            catch (Exception ex)
            {
                logger.Info("Exception in UpdateAndSyncManager Calss UpdateDNCs method : \r\n" + ex);
            }
            
        }



        /// <summary>
        /// Static formatting pass shared by both sync paths. Its order matters: every row is first
        /// set to height 13, centred, with Arial 10 on the used range. The first two used-range
        /// rows are then raised to 25 with continuous borders, and row 2 gets a light grey fill.
        /// Hyperlinks are cleared across the sheet. Errors are logged only.
        /// </summary>
        public static void sheetAlignment(Worksheet sheet, double employeeId, string campUID)
        {
            try
            {
                var activeSheetWrapper = new ActiveSheetWrapper(sheet, (int)employeeId, campUID);
                activeSheetWrapper.UpdateActivityText("Formating Sheet");

                Range usedRange = sheet.UsedRange;
                usedRange.Font.Name = "Arial";
                usedRange.Font.Size = 10;
                // Wrap text and row height are set on all sheet rows, not only the used range.
                sheet.Rows.WrapText = true;
                sheet.Rows.RowHeight = 13;
                sheet.Cells.HorizontalAlignment = XlHAlign.xlHAlignCenter;

                // Campaign  header style
                Range campaignHeaderRow = (Range)(usedRange.Rows[1]);
                campaignHeaderRow.HorizontalAlignment = XlHAlign.xlHAlignCenter;
                campaignHeaderRow.VerticalAlignment = XlHAlign.xlHAlignCenter;
                campaignHeaderRow.Rows.RowHeight = 25;
                campaignHeaderRow.Borders.LineStyle = XlLineStyle.xlContinuous;
                campaignHeaderRow.Font.Bold = false;

                // Table header style row 2
                Range tableHeaderRow = (Range)(usedRange.Rows[2]);
                tableHeaderRow.HorizontalAlignment = XlHAlign.xlHAlignCenter;
                tableHeaderRow.VerticalAlignment = XlHAlign.xlHAlignCenter;
                tableHeaderRow.Rows.RowHeight = 25;
                tableHeaderRow.Borders.LineStyle = XlLineStyle.xlContinuous;
                tableHeaderRow.Font.Bold = false;
                tableHeaderRow.Interior.Color = System.Drawing.Color.LightGray;

                // ClearHyperlinks removes links but keeps the cell text.
                sheet.Cells.ClearHyperlinks();
            }

            catch (Exception ex)
            {
                logger.Info("Exception in UpdateAndSyncManager Calss sheetAlignment method : \r\n" + ex);
            }
        }



        /// <summary>
        /// True when the database holds any contact at all, including soft-deleted and synced ones,
        /// unlike checkNewRows. It has no try/catch, so lookup errors reach the caller.
        /// </summary>
        public bool checkContactsCount(double employeeId, string campUId)
        {
            PluginManager pluginManager = Utilities.GetPluginManager((int)employeeId, campUId);
            List<contact> contacts = new List<contact>();
            contacts = (from c in new ContactManager().GetAll(pluginManager.ConnectionString) select c).ToList<contact>();
            bool returnStatus = false;
            if (contacts != null && contacts.Count > 0)
            {

                returnStatus = true;
            }

            return returnStatus;

        }

    }
}
