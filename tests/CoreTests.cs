/*
 * Exercises the local-database side of syncing: validation of new sheet rows, contact counts, the
 * DNC check, re-saving a rejected row, and the login session with its last-sync time. Rows enter
 * through TestHost.SaveRows, which stores them the way they would be read from the campaign sheet.
 * Apart from the UpdateAndSync call inside SyncManagerFor, the service is not contacted.
 */
using System;
using System.Linq;
using Evvavex.Core.BusinessLogic;
using Evvavex.Core.DAL.Managers;
using Evvavex.Core.Domain;
using Evvavex.Core.Events;
using Evvavex.Core.JSON;
using Evvavex.Core.Model;
using LorleRix.BusinessLogic;
using LorleRix.Model;
using Xunit;

namespace LorleRix.Tests
{
    public class CoreTests
    {
        [Fact]
        public void ValidateDataMarksTheNewRowsThatBreakARuleInvalid()
        {
            WorkbookMappingData data = TestHost.Register(TestHost.NewEmployeeId(), "CAMP-VALID");
            PluginManager pluginManager = data.PluginManager;
            new ContactManager().SaveAll(pluginManager.ConnectionString, "CAMP-VALID", new[] { new contact { contact_UID = "C-1", email = "taken@acme.example" } });
            new DncManager().ReplaceAll(pluginManager.ConnectionString, "CAMP-VALID", new[] { new JsonDnc { company_name = "Blocked Co" } });
            // Each row after the first breaks one rule: an empty City, a malformed email, a
            // non-numeric Revenue, a duplicate email, a DNC company, and an alternate email that
            // repeats another row's email.
            TestHost.SaveRows(pluginManager,
                TestHost.Row("good@acme.example"),
                TestHost.Row("missing@acme.example", "City", null),
                TestHost.Row("not-an-email"),
                TestHost.Row("money@acme.example", "Revenue", "12abc"),
                TestHost.Row("taken@acme.example"),
                TestHost.Row("dnc@acme.example", "CompanyName", "Blocked Co"),
                TestHost.Row("cross@acme.example", "AlternateEmail", "good@acme.example"));

            UpdateAndSyncManager manager = TestHost.SyncManagerFor(data);
            Assert.True(manager.checkNewRows());
            manager.ValidateData();

            var valid = new ContactManager().GetAll(pluginManager.ConnectionString).ToLookup(c => c.email, c => c.is_valid);
            Assert.Equal(new long[] { 1 }, valid["good@acme.example"]);
            // The lookup keeps both taken@ contacts in save order; the synced one stays valid (1)
            // and only the new row is marked invalid (0).
            Assert.Equal(new long[] { 1, 0 }, valid["taken@acme.example"]);
            foreach (string email in new[] { "missing@acme.example", "not-an-email", "money@acme.example", "dnc@acme.example", "cross@acme.example" })
            {
                Assert.Equal(new long[] { 0 }, valid[email]);
            }
        }

        [Fact]
        public void ContactCountsAndNewRowsFollowTheLocalDatabase()
        {
            WorkbookMappingData data = TestHost.Register(TestHost.NewEmployeeId(), "CAMP-COUNT");
            UpdateAndSyncManager manager = TestHost.SyncManagerFor(data);
            // Returns false while the campaign has no stored contacts, and true once one exists.
            Assert.False(manager.checkContactsCount(data.EmployeeID, data.CampUID));

            new ContactManager().SaveAll(data.PluginManager.ConnectionString, data.CampUID, new[] { new contact { contact_UID = "C-9", email = "synced@acme.example" } });
            Assert.True(manager.checkContactsCount(data.EmployeeID, data.CampUID));
            // A contact saved with a UID is not a new row; a sheet row saved with Contact_UID null
            // is.
            Assert.False(manager.checkNewRows());

            TestHost.SaveRows(data.PluginManager, TestHost.Row("fresh@acme.example"));
            Assert.True(manager.checkNewRows());
        }

        [Fact]
        public void DncCheckMatchesAddressesDomainsWebsitesAndCompanies()
        {
            WorkbookMappingData data = TestHost.Register(TestHost.NewEmployeeId(), "CAMP-DNC");
            new DncManager().ReplaceAll(data.PluginManager.ConnectionString, data.CampUID, new[]
            {
                new JsonDnc { email = "olivia@globex.example", website = "https://www.globex.example", website_domain = "globex.example" },
                new JsonDnc { company_name = "Initech" }
            });
            var manager = new UpdateAndSyncManager();
            Func<string, string, string, string, bool> dnc = (email, alternate, website, company) =>
                manager.passValuesTODNcCheck(data.EmployeeID, data.CampUID, email, alternate, website, company);

            // Matches ignore letter case. An alternate address on the DNC domain matches. A
            // website matches despite a different scheme, no www and an added path.
            Assert.True(dnc("OLIVIA@globex.example", "", "", ""));
            Assert.True(dnc("", "someone@globex.example", "", ""));
            Assert.True(dnc("", "", "http://globex.example/contact", ""));
            Assert.True(dnc("", "", "", "initech"));
            Assert.False(dnc("ann@northwind.example", "", "https://www.northwind.example", "Northwind"));
            // All-blank input gives no match, even though the DNC entries have blank fields.
            Assert.False(dnc("", "", "", ""));
        }

        [Fact]
        public void ARejectedRowSavedAgainIsCheckedAgainNotDuplicated()
        {
            var pluginManager = new PluginManager(TestHost.NewEmployeeId(), "CAMP-AGAIN");
            TestHost.SaveRows(pluginManager, TestHost.Row("again@acme.example", "City", null));
            contact rejected = new ContactManager().GetAll(pluginManager.ConnectionString).Single();
            // Passes the rejected row's id twice, comma-separated; together with UpdateSoftDelete
            // this hides it from GetDataToRender.
            pluginManager.UpdateValididty(rejected.id + "," + rejected.id);
            pluginManager.UpdateSoftDelete();
            Assert.Empty(new ContactManager().GetDataToRender(pluginManager.ConnectionString));

            TestHost.SaveRows(pluginManager, TestHost.Row("again@acme.example", "City", "Oslo"));
            contact saved = new ContactManager().GetAll(pluginManager.ConnectionString).Single();
            // Saving the same email again reuses the soft-deleted record and revives it, rather
            // than adding a second contact.
            Assert.Equal(rejected.id, saved.id);
            Assert.Equal("Oslo", saved.city);
            Assert.Equal(1, saved.is_valid);
            Assert.Equal(0, saved.soft_delete);
        }

        [Fact]
        public void LoginStartsASessionThatCountsAsSyncedOnceASyncSucceeds()
        {
            var pluginManager = new PluginManager(TestHost.NewEmployeeId(), "CAMP-SESSION");
            // With no sync recorded, "0" is returned, and SaveLastSync turns it into
            // DateTime.MinValue.
            Assert.Equal("0", pluginManager.GetLastSyncTimeFromDB());
            pluginManager.SaveLastSync(pluginManager.GetLastSyncTimeFromDB());
            Assert.Equal(DateTime.MinValue, pluginManager.LastSyncDateTime);
            FirstLoginEvent raised = null;
            pluginManager.OnLogin += (sender, e) => raised = e;
            pluginManager.UserInfo = new User { Token = "token" };

            // Passing false makes the raised FirstLoginEvent report IsValidSheet as false.
            pluginManager.NotifyLogin(false);
            Assert.False(raised.IsValidSheet);
            Assert.True(pluginManager.IsActiveSession());
            pluginManager.SyncStatusInsert("Login Sync", DateTime.UtcNow, DateTime.UtcNow, 0);
            // A sync recorded with status 0 does not mark the session as synced; one with status 1
            // does.
            Assert.False(pluginManager.IsActiveSessionSynced());
            pluginManager.SyncStatusInsert("Manual Sync", DateTime.UtcNow, DateTime.UtcNow, 1);
            Assert.True(pluginManager.IsActiveSessionSynced());

            pluginManager.UpdateLastSyncTime("2026-12-14 10:05");
            pluginManager.SaveLastSync(pluginManager.GetLastSyncTimeFromDB());
            // The stored "2026-12-14 10:05" is read back as 10:05 on that day, with Kind set to
            // Utc.
            Assert.Equal(new DateTime(2026, 12, 14, 10, 5, 0, DateTimeKind.Utc), pluginManager.LastSyncDateTime);
        }
    }
}
