using System;
using System.Linq;
using Evvavex.Core.BusinessLogic;
using Evvavex.Core.DAL.Managers;
using Evvavex.Core.DAL.Util;
using Evvavex.Core.Model;
using Evvavex.Core.Services;
using LorleRix.BusinessLogic;
using LorleRix.Model;
using Microsoft.Office.Interop.Excel;
using Xunit;

namespace LorleRix.Tests
{
    public class ServiceTests
    {
        public ServiceTests()
        {
            TestHost.StartService();
        }

        [Fact]
        public void SignInChecksPasswordsAccessCodesAndEmployeeTypes()
        {
            var users = new UserService();
            // Arguments 0 and null are passed as they stand; ann gets employee id 1001 from the
            // sample data.
            User ann = users.Login("ann@sales.example", "ann-pass-1", 0, null);
            Assert.Equal(1001, ann.EmployeeId);
            Assert.Null(users.Login("ann@sales.example", "wrong", 0, null));

            dynamic accepted = users.IsValidAccessCode("CAMP-1001", "ACCESS-1001", ann.EmployeeId, ann.Token);
            // The reply's is_valid field is read as a string and then converted to a boolean.
            Assert.True(Convert.ToBoolean((string)accepted.is_valid));
            dynamic refused = users.IsValidAccessCode("CAMP-1001", "ACCESS-9999", ann.EmployeeId, ann.Token);
            Assert.False(Convert.ToBoolean((string)refused.is_valid));
            Assert.Equal("Access code is not valid", (string)refused.message);

            // The first argument is the employee id being checked; 1001 matches ann's type and
            // 1002 does not.
            Assert.True(users.IsValidEmployeeType(1001, ann.EmployeeId));
            Assert.False(users.IsValidEmployeeType(1002, ann.EmployeeId));
        }

        [Fact]
        public void UpdateDNCsRefreshesTheLocalListAndRewritesTheDncSheet()
        {
            WorkbookMappingData data = TestHost.Register(1001, "CAMP-1001");
            data.PluginManager.UserInfo = new UserService().Login("ann@sales.example", "ann-pass-1", 0, null);
            Worksheet dncSheet = data.DNCSheetWrapper.GetSheet();
            // A header in row 1 and a stale value in row 7 show that the refresh keeps the header
            // and clears old rows below the new data.
            dncSheet.Cells[1, 1].Value2 = "Contact Name";
            dncSheet.Cells[7, 1].Value2 = "stale row";

            new UpdateAndSyncManager().UpdateDNCs(1001, "CAMP-1001");

            // The sample data holds three DNC entries for CAMP-1001. They are written from row 2,
            // with name in column 1, company in column 2 and email in column 3.
            Assert.Equal(3, new DncManager().GetAll(data.PluginManager.ConnectionString, "CAMP-1001").Count());
            Assert.Equal("Contact Name", dncSheet.Cells[1, 1].Value2);
            Assert.Equal("Olivia Park", dncSheet.Cells[2, 1].Value2);
            Assert.Equal("Initech", dncSheet.Cells[3, 2].Value2);
            Assert.Equal("peter@umbrella.example", dncSheet.Cells[4, 3].Value2);
            Assert.Null(dncSheet.Cells[7, 1].Value2);
            Assert.True(dncSheet.ProtectContents);
        }

        [Fact]
        public void AFirstSignInStoresTheCampaignsDncListForTheDncCheck()
        {
            WorkbookMappingData data = TestHost.Register(TestHost.NewEmployeeId(), "CAMP-1001");
            data.PluginManager.UserInfo = new UserService().Login("ann@sales.example", "ann-pass-1", 0, null);
            var manager = new UpdateAndSyncManager();

            manager.UpdateDb(data.EmployeeID, data.CampUID);

            Assert.Equal(3, new DncManager().GetAll(data.PluginManager.ConnectionString, "CAMP-1001").Count());
            Assert.True(manager.passValuesTODNcCheck(data.EmployeeID, data.CampUID, "peter@umbrella.example", "", "", ""));
        }

        [Fact]
        public void TheLocalCopyStaysInStepWithTheService()
        {
            WorkbookMappingData data = TestHost.Register(TestHost.NewEmployeeId(), "CAMP-1001");
            PluginManager pluginManager = data.PluginManager;
            pluginManager.UserInfo = new UserService().Login("ann@sales.example", "ann-pass-1", 0, null);
            UpdateAndSyncManager manager = TestHost.SyncManagerFor(data);

            manager.ParallelSyncContacts();
            pluginManager.UpdateContactStatusToLocalDB(1001, "CAMP-1001");
            // The pull brings six contacts, and the status update then gives C-1 a lead status of
            // 2 through the campaign_contacts join.
            Assert.Equal(6, new ContactManager().GetAll(pluginManager.ConnectionString).Count());
            Assert.Equal("2", Database.Scalar(pluginManager.ConnectionString,
                "SELECT lead_status FROM campaign_contacts cc JOIN contacts c ON c.id = cc.contact_id WHERE c.contact_UID = @uid", "@uid", "C-1"));

            // One valid row and one with a malformed email are added. The steps that follow assign
            // UIDs, validate, push the unsynced rows, and then push a single-field change to C-2.
            TestHost.SaveRows(pluginManager, TestHost.Row("new.lead@contoso.example"), TestHost.Row("broken"));
            pluginManager.UpdateLocalUID();
            manager.ValidateData();
            pluginManager.getUnsyncedDataFromLocalDB();
            pluginManager.UpdateSingleColumnToContact("title", "CEO", "C-2");
            pluginManager.SyncLocalUpdatedDataToServer(pluginManager.getUpdatedDataFromLocalDB());
            // Once pushed, no updated rows remain.
            Assert.Empty(pluginManager.getUpdatedDataFromLocalDB());
            var local = new ContactManager().GetAll(pluginManager.ConnectionString).ToDictionary(c => c.email);
            Assert.StartsWith("C-", local["new.lead@contoso.example"].contact_UID);
            // The service gave the valid lead a "C-" UID; the invalid row kept a null UID.
            Assert.Null(local["broken"].contact_UID);

            // Fetching as employee 1002 shows that the new lead and the CEO title reached the
            // service, not only the local copy.
            var seenByOthers = new CampaignService().FetchCampainContacts("CAMP-1001", 1002, DateTime.MinValue, false, pluginManager.Token).ToDictionary(c => c.contact_UID);
            Assert.Equal("new.lead@contoso.example", seenByOthers[local["new.lead@contoso.example"].contact_UID].email);
            Assert.Equal("CEO", seenByOthers["C-2"].title);

            pluginManager.UpdateCampaign();
            var campaign = new CampaignManager().GetByCampaignId(pluginManager.ConnectionString, "CAMP-1001");
            // After the push, the campaign reports seven contacts, one more than the six pulled.
            Assert.Equal(7, campaign.number_of_contacts);
            Assert.Equal("CTO/VP Sales", campaign.lqps.Single().decision_makers);
        }
    }
}
