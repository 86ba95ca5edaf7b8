using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace Evvavex.Core.Helpers
{
    /// <summary>
    /// Column lists of the campaign sheet and the e-mail check shared by the add-in and the core.
    /// </summary>
    public static class Utility
    {
        private static readonly string[] ColumnNames =
        {
            "FirstName", "LastName", "Email", "AlternateEmail", "Title", "Department", "ContactNumber",
            "FaxNumber", "Website", "CompanyName", "Revenue", "TeamSize", "BedCount", "Aum", "Type",
            "Specialties", "Vertical", "Domain1", "Domain2", "FoundedYear", "CompanySource",
            "ContactSource", "Address", "City", "State", "Zip", "Country"
        };

        private static readonly string[] DBColumnNames =
        {
            "first_name", "last_name", "email", "alternate_email", "title", "department", "contact_number",
            "fax_number", "website", "company_name", "revenue", "team_size", "bed_count", "aum", "type",
            "specialties", "vertical", "domain1", "domain2", "founded_year", "company_source",
            "contact_source", "address", "city", "state", "zip", "country"
        };

        private static readonly Regex EmailPattern = new Regex(@"^[^@\s]+@[^@\s]+\.[^@\s]{2,}$");

        /// <summary>
        /// Entry i names sheet column i+1 of the contact fields (A to AA).
        /// </summary>
        public static List<string> GetColumnNames()
        {
            return new List<string>(ColumnNames);
        }

        /// <summary>
        /// The contacts table columns in the same sheet order as GetColumnNames.
        /// </summary>
        public static List<string> GetDBColumnNames()
        {
            return new List<string>(DBColumnNames);
        }

        public static bool IsValidEmail(string email)
        {
            return !string.IsNullOrEmpty(email) && EmailPattern.IsMatch(email.Trim());
        }
    }
}
