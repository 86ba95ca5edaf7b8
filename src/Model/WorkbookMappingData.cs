/*
 * Groups what belongs to one employee and campaign workbook: two sheet wrappers, the PluginManager
 * and the task pane. Match helpers find an entry by its employee ID and campaign UID pair.
 */
using System.Runtime.CompilerServices;

using Evvavex.Core.Domain;
using Evvavex.Core.BusinessLogic;
using LorleRix.Helpers;

namespace LorleRix.Model
{
    public class WorkbookMappingData 
    {
        public ActiveSheetWrapper CAMPSheetWrapper { get; set; }
        public ActiveSheetWrapper DNCSheetWrapper { get; set; }
        public PluginManager PluginManager { get; set; }
        public Microsoft.Office.Tools.CustomTaskPane TaskPane { get; set; }
        public int EmployeeID { get; set; }
        public string CampUID { get; set; }
      
    }

    public static class WorkbookMappingDataExtensions
    {
        /// <summary>
        /// Both overloads need the IDs and the UIDs to be equal. The string comparison is ordinal
        /// and case-sensitive, so "abc" does not match "ABC". A null viewContext throws.
        /// </summary>
        public static bool Match(this WorkbookMappingData wbMappingData, int employeeID, string campUID)
        {
            return wbMappingData.EmployeeID == employeeID && wbMappingData.CampUID == campUID;
        }
       
        public static bool Match(this WorkbookMappingData wbMappingData, ViewContext viewContext)
        {
            return wbMappingData.EmployeeID == viewContext.EmployeeID && wbMappingData.CampUID == viewContext.CampUID;
        }
    }
}
