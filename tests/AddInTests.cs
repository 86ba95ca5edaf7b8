using System;
using System.Linq;
using Evvavex.Core.DAL.Managers;
using Evvavex.Core.Domain;
using Evvavex.Core.Model;
using GalaSoft.MvvmLight.Messaging;
using LorleRix.Helpers;
using LorleRix.Model;
using LorleRix.UIMessages;
using LorleRix.ViewModel;
using Microsoft.Office.Interop.Excel;
using Xunit;

namespace LorleRix.Tests
{
    public class AddInTests
    {
        [Fact]
        public void ActivatingACampaignWorkbookRegistersAndProtectsIt_ClosingReleasesIt()
        {
            int employeeId = TestHost.NewEmployeeId();
            // Builds the default four-sheet layout, with the campaign sheet named after the UID
            // and the employee id written on the Campaign Details sheet, which is what the add-in
            // reads back into PluginManager.EmployeeID.
            Workbook workbook = TestHost.CampaignWorkbook(employeeId, "CAMP-REG");
            TestHost.Excel.ActivateWorkbook(workbook);

            WorkbookMappingData data = TestHost.AddIn.WorkbooksDictionay[workbook];
            Assert.Equal(employeeId, data.PluginManager.EmployeeID);
            Assert.Equal("CAMP-REG", data.CampUID);
            // Task panes are only added, never cleared between tests, so the pane for this
            // workbook is the last one in the collection.
            Assert.Equal("EVVAVEX Excel vtest", TestHost.AddIn.CustomTaskPanes.Last().Title);
            Assert.True(data.TaskPane.Visible);
            Assert.NotNull(Utilities.ReadDocumentProperty(workbook, ThisAddIn.WorkbookCustomPropertyName));
            Assert.True(workbook.ProtectStructure);
            // Only the first three sheets are expected to be protected; the fourth, Notes, is not
            // checked.
            Assert.True(Enumerable.Range(1, 3).All(i => ((Worksheet)workbook.Sheets[i]).ProtectContents));

            // Closing must both drop the dictionary entry and remove the custom document property
            // that activation wrote.
            Assert.True(TestHost.Excel.CloseWorkbook(workbook));
            Assert.False(TestHost.AddIn.WorkbooksDictionay.ContainsKey(workbook));
            Assert.Null(Utilities.ReadDocumentProperty(workbook, ThisAddIn.WorkbookCustomPropertyName));
        }

        [Fact]
        public void OtherLayoutsAndASecondWorkbookOfTheSameCampaignStayUnregistered()
        {
            int employeeId = TestHost.NewEmployeeId();
            // Registers a first workbook for CAMP-TWICE, so the next one for the same campaign and
            // employee is a duplicate.
            TestHost.Register(employeeId, "CAMP-TWICE");
            Workbook second = TestHost.CampaignWorkbook(employeeId, "CAMP-TWICE");
            // Same four-sheet layout as a real campaign, but the first sheet and the UID are named
            // Budget; it is expected to stay unregistered.
            Workbook notCampaign = TestHost.CampaignWorkbook(employeeId, "Budget", "Budget", "DNC", "Campaign Details", "Notes");
            // Lacks the Notes sheet, so it has only three sheets.
            Workbook threeSheets = TestHost.CampaignWorkbook(employeeId, "CAMP-3", "CAMP-3", "DNC", "Campaign Details");

            foreach (Workbook workbook in new[] { second, notCampaign, threeSheets })
            {
                TestHost.Excel.ActivateWorkbook(workbook);
                Assert.False(TestHost.AddIn.WorkbooksDictionay.ContainsKey(workbook));
                // An unregistered workbook also gets no custom property.
                Assert.Null(Utilities.ReadDocumentProperty(workbook, ThisAddIn.WorkbookCustomPropertyName));
            }
        }

        [Fact]
        public void LoginAndLogoutMessagesSwitchTheViews()
        {
            WorkbookMappingData data = TestHost.Register(TestHost.NewEmployeeId(), "CAMP-VIEWS");
            // The same context is set on all four view models, so messages sent with it as the
            // token reach each of them.
            var context = new ViewContext { EmployeeID = data.EmployeeID, CampUID = data.CampUID };
            MainViewModel main = ViewModelLocator.Instance.MainView;
            MainLoginViewModel mainLogin = ViewModelLocator.Instance.MainLoginView;
            CampaignAccessViewModel access = ViewModelLocator.Instance.CampaignAccessView;
            var logout = ViewModelLocator.Instance.LogoutControlView;
            main.ViewContext = context;
            mainLogin.ViewContext = context;
            access.ViewContext = context;
            logout.ViewContext = context;

            // The login view model listens on a string token that joins "MainViewModel_" with the
            // context's text form.
            Messenger.Default.Send(new User { Token = "t", EmployeeId = data.EmployeeID }, "MainViewModel_" + context);
            Assert.True(mainLogin.IsLogIn);
            Assert.Equal("CAMP-VIEWS", access.CompaignId);

            // A new ViewContext with equal values is used as the token, so the assertion below
            // also checks that tokens match by value rather than by instance.
            Messenger.Default.Send(new ActivityMessage { IsActive = true, Message = "Syncing" }, new ViewContext { EmployeeID = data.EmployeeID, CampUID = data.CampUID });
            Assert.Equal("Syncing", main.ActivityMessage);
            Messenger.Default.Send(new LoginMessage(), context);
            Assert.True(main.TabPanelVisiblity);
            Assert.False(main.MainLoginControlVisiblity);

            // Logging out has to reset the views, the login view model and the PluginManager,
            // which loses its UserInfo.
            logout.LogoutCommand.Execute(null);
            Assert.True(main.MainLoginControlVisiblity);
            Assert.False(main.TabPanelVisiblity);
            Assert.True(mainLogin.IsLogOut);
            Assert.True(data.PluginManager.IsLogOut);
            Assert.Null(data.PluginManager.UserInfo);
        }

        [Fact]
        public void HomeAndLqpViewModelsLoadTheCampaignFromTheLocalDatabase()
        {
            WorkbookMappingData data = TestHost.Register(TestHost.NewEmployeeId(), "CAMP-HOME");
            // Here campaigner_target feeds TodayTarget. Contacted comes out as 10 contacts minus 4
            // not contacted, which is 6.
            var stored = new campaign { id = 7, campaign_UID = "CAMP-HOME", campaign_name = "Home", campaigner_target = 40, weekly_target = 200, number_of_contacts = 10, not_contacted = 4 };
            stored.lqps.Add(new lqp { id = 3, decision_makers = "CTO/VP Sales", region = "EU/US" });
            new CampaignManager().SaveAll(data.PluginManager.ConnectionString, new[] { stored }.AsQueryable());
            var context = new ViewContext { EmployeeID = data.EmployeeID, CampUID = data.CampUID };

            var home = ViewModelLocator.Instance.HomeView;
            home.ViewContext = context;
            Assert.Equal(40, home.CurrentCampaign.TodayTarget);
            Assert.Equal(200, home.CurrentCampaign.WeeklyTarget);
            Assert.Equal(6, home.CurrentCampaign.Contacted);

            var lqp = new LqpViewModel(context);
            // Slashes in the stored lqp fields are shown as commas, so "CTO/VP Sales" becomes
            // "CTO,VP Sales".
            Assert.Equal("CTO,VP Sales", lqp.DecisonMaker);
            Assert.Equal("EU,US", lqp.Region);
            // Building an LqpViewModel for the context is expected to make it the home view's
            // LqpView.
            Assert.Same(lqp, home.LqpView);

            stored.weekly_target = 250;
            new CampaignManager().SaveAll(data.PluginManager.ConnectionString, new[] { stored }.AsQueryable());
            // The home view keeps its loaded campaign until an UpdateUIMessage for its context
            // makes it reload the new weekly target of 250.
            Messenger.Default.Send(new UpdateUIMessage(), context);
            Assert.Equal(250, home.CurrentCampaign.WeeklyTarget);
        }

        [Fact]
        public void UtilitiesFillTheSheetWithThisWeeksContactsAndSortThemByLastContact()
        {
            WorkbookMappingData data = TestHost.Register(TestHost.NewEmployeeId(), "CAMP-FILL");
            Worksheet sheet = data.CAMPSheetWrapper.GetSheet();
            var contacts = new ContactManager();
            // C-OLD is thirty days old, so it falls outside the current week; only C-NEW should be
            // copied to the sheet.
            contacts.SaveAll(data.PluginManager.ConnectionString, "CAMP-FILL", new[]
            {
                new contact { contact_UID = "C-OLD", email = "old@acme.example", created_at = DateTime.UtcNow.AddDays(-30), updated_at = DateTime.UtcNow.AddDays(-30) },
                new contact { contact_UID = "C-NEW", email = "new@acme.example", first_name = "Nina", created_at = DateTime.UtcNow, updated_at = DateTime.UtcNow }
            });

            Utilities.SetProtection(sheet, false);
            Utilities.AddCampaignHeaderRow(sheet);
            Utilities.AddDatafromDBtoExcel(sheet, Utilities.GetWeekStartDateInString(), Utilities.GetWeekEndDateInString());
            // The header goes in row 2 and data starts in row 3. Column 45 holds the contact UID
            // and column 1 the first name.
            Assert.Equal("Contact UID", sheet.Cells[2, 45].Value2);
            Assert.Equal("Nina", sheet.Cells[3, 1].Value2);
            Assert.Equal("C-NEW", sheet.Cells[3, 45].Value2);
            Assert.Null(sheet.Cells[4, 45].Value2);

            // Fills in dates: C-NEW gets March 05 in column 29; C-LATER gets March 01 there and
            // March 20 in column 31; C-NEVER gets no date; C-EARLY gets February 10.
            sheet.Cells[3, 29].Value2 = "March 05, 2026";
            sheet.Cells[4, 45].Value2 = "C-LATER";
            sheet.Cells[4, 29].Value2 = "March 01, 2026";
            sheet.Cells[4, 31].Value2 = "March 20, 2026";
            sheet.Cells[5, 45].Value2 = "C-NEVER";
            sheet.Cells[6, 45].Value2 = "C-EARLY";
            sheet.Cells[6, 29].Value2 = "February 10, 2026";
            Utilities.SortContactsBasedOnLastContactDate(sheet);
            // The expected order is ascending. C-LATER sorts after C-NEW's March 05, so its March
            // 20 in column 31 counts rather than its March 01. C-NEVER, with no date, comes last.
            Assert.Equal(new object[] { "C-EARLY", "C-NEW", "C-LATER", "C-NEVER" }, Enumerable.Range(3, 4).Select(r => sheet.Cells[r, 45].Value2).ToArray());
            // Column 49 is expected to be empty after the sort.
            Assert.Null(sheet.Cells[3, 49].Value2);

            Utilities.SetCampaignContactsSheetAutoFilter(sheet, true);
            Utilities.SetProtection(sheet, true);
            Assert.True(sheet.AutoFilterMode);
            Assert.True(sheet.ProtectContents);

            // A stored follow-up day is shown as that day on a machine east of UTC too.
            string zone = Environment.GetEnvironmentVariable("TZ");
            // TZ takes effect only after ClearCachedData drops the cached local zone. The finally
            // block restores both, so later tests see the original zone again.
            Environment.SetEnvironmentVariable("TZ", "Asia/Tokyo");
            TimeZoneInfo.ClearCachedData();
            try
            {
                Assert.Equal(string.Format("{0:MMMM dd, yyyy}", new DateTime(2026, 3, 5)), Utilities.FormatDate("2026-03-05"));
            }
            finally
            {
                Environment.SetEnvironmentVariable("TZ", zone);
                TimeZoneInfo.ClearCachedData();
            }
        }
    }
}
