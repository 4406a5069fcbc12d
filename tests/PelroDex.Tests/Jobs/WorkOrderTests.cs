/*
 * Works through the work-order screens: the list and its filters, editing, new and duplicated
 * orders, email, history, the task queue, task timers and check boxes, checklists, required parts,
 * and failures that raise a corrective order. OpenWorkOrder and OpenTask go from the Dashboard
 * into one order or its first task, and QuickPostTests also uses OpenWorkOrder. ServerData and
 * ServerRow read the server's data file directly. Several tests change the seed through changeSeed
 * before the server starts, so the app sees the change from sign-in on. Server checks come after
 * Synced, or after WaitFor when the result is a read mark rather than a queued record.
 */
using System;
using System.IO;
using System.Linq;
using EvriDor;
using Newtonsoft.Json.Linq;
using PelroDex.DataModel;
using Xunit;

namespace PelroDex.Tests.Jobs
{
    public class WorkOrderTests
    {
        /// <summary>
        /// From the Dashboard: the work-order list, searched for one number, and that order opened.
        /// </summary>
        internal static string OpenWorkOrder(Session s, string number)
        {
            // The Dashboard must be showing: row 1 opens the list, the search narrows it, and row
            // 1 is then the order wanted.
            s.Do("row 1");
            s.Do("type Search " + number);
            s.Do("row 1");
            return s.Do("show");
        }

        /// <summary>
        /// The whole file is parsed so that keys outside tables, such as readMarks, can be read.
        /// </summary>
        static JObject ServerData(Session s)
        {
            return JObject.Parse(File.ReadAllText(s.Server.DataFile));
        }

        /// <summary>
        /// Returns the first row whose key equals id, or null; the long? cast makes a row without
        /// the key compare unequal instead of throwing.
        /// </summary>
        static JObject ServerRow(Session s, string table, string key, long id)
        {
            return s.ServerRows(table).OfType<JObject>().FirstOrDefault(r => (long?)r[key] == id);
        }

        [Fact]
        public void ListRefreshSearchAndOpeningMarksRead()
        {
            using (var s = new Session())
            {
                s.SignIn();
                s.Do("row 1");
                s.Do("tap Refresh");
                var list = s.Do("show");
                Assert.Contains("WO-000101", list);
                Assert.Contains("Urgent", list);
                Assert.Contains("3 Records", list);

                s.Do("tap advanced_options_outline");
                s.Do("tap txtPrioritySearch");
                // Row 2 of the priority lookup narrows the list to Routine, leaving 2 of the 3
                // orders.
                s.Do("row 2");
                s.Do("back");
                var routine = s.Do("show");
                Assert.Contains("2 Records", routine);
                Assert.DoesNotContain("Urgent", routine);
                s.Do("tap advanced_options_filled");
                // Reset clears the priority filter so the text search below runs over all orders.
                s.Do("tap _Reset");
                s.Do("back");

                s.Do("type Search Air handler");
                Assert.Contains("1 Records", s.Do("show"));

                // Before the order is opened, its local record is still unread.
                Assert.False(MIVATIXUtility.SharedDbConnection.QueryForRecords<MIVATIXWorkOrder>().Single(w => w.Id == 10080).WoReadOnDevice);
                s.Do("row 1");
                Assert.Contains("WO-000101", s.Do("show"));
                // Opening the order adds "10065:10080" to the server's readMarks; WaitFor is used
                // because Synced does not cover it.
                Assert.True(s.WaitFor(() => ServerData(s)["readMarks"].Any(m => (string)m == "10065:10080")));
                s.Do("back");
                s.Do("tap Refresh");
                // The refresh brings the read flag back into the local record.
                Assert.True(MIVATIXUtility.SharedDbConnection.QueryForRecords<MIVATIXWorkOrder>().Single(w => w.Id == 10080).WoReadOnDevice);
            }
        }

        [Fact]
        public void EditCallMapBarCodeAndCancel()
        {
            using (var s = new Session(changeSeed: seed =>
            {
                var building = (JObject)seed["tables"]["f_building"][0];
                building["fb_x_coordinate"] = 40.1;
                building["fb_y_coordinate"] = -75.2;
            }))
            {
                s.SignIn();
                OpenWorkOrder(s, "WO-000102");
                s.Do("type txtRequestorPhone 555-0199");
                s.Do("tap txtRequestorPhone");
                s.Do("tap call_white");
                // Tapping the phone field and then call_white asks the phone services to open a
                // tel: URI with the number just typed.
                Assert.Contains(new Uri("tel:555-0199"), s.Phone.Services.OpenedUris);

                Assert.Contains("MIVATIXMapPage", s.Do("tap _Show On Map") + s.Do("show"));
                s.Do("back");
                // The Bar Code page renders the order number as code128 in HTML.
                Assert.Contains("$('#barcode').barcode('WO-000102', 'code128'", s.Do("tap _Bar Code") + s.Do("show"));
                s.Do("back");
                s.Do("tap _Comments");
                s.Do("type general_comments_new_text Washer replaced");
                s.Do("tap _Add Comment");
                s.Do("tap Save");
                Assert.True(s.Synced());
                // 10088 is the server id of WO-000102 in these checks.
                Assert.Equal("555-0199", (string)ServerRow(s, "f_WorkOrder", "wo_pk", 10088)["wo_requestorPhone"]);
                var comments = (string)ServerRow(s, "f_WorkOrder", "wo_pk", 10088)["wo_techComments"];
                // The comment begins with the technician's name and today's date in the current
                // culture's short format, and ends with the text after "--" and a newline.
                Assert.StartsWith("Pat Smith, " + DateTime.Now.ToString("d") + " ", comments);
                Assert.EndsWith("--Washer replaced\n", comments);

                s.Do("row 1");
                Assert.Contains("The work order has been cancelled", s.Do("tap _Cancel WO") + s.Do("show"));
                // No Synced wait comes before this check, so the cancelled status must already be
                // on the server when the message appears.
                Assert.Equal("Cancelled", (string)ServerRow(s, "f_WorkOrder", "wo_pk", 10088)["wo_status"]);
            }
        }

        [Fact]
        public void NewWorkOrderIsValidatedThenNumberedByTheServer()
        {
            using (var s = new Session())
            {
                s.SignIn();
                s.Do("row 1");
                s.Do("tap add_white.png");
                // The unsaved order shows a placeholder number instead of a real one.
                Assert.Contains("* New 1 *", s.Do("show"));
                Assert.Contains("ALERT: Error Saving", s.Do("tap Save"));
                s.Do("answer OK");

                s.Do("type txtLocationID B100-214");
                s.Do("tap ddlItemType");
                s.Do("row 1");
                s.Do("tap _Tasks");
                s.Do("tap add_white.png");
                s.Do("tap txtTaskType");
                s.Do("row 3");
                s.Do("tap txtTask");
                s.Do("row 2");
                // The first Save stores the task and the second saves the order itself.
                s.Do("tap Save");
                s.Do("tap Save");
                Assert.True(s.Synced());

                // The number comes from the server; the phone had only the placeholder.
                var wo = s.ServerRows("f_WorkOrder").OfType<JObject>().Single(r => (string)r["wo_number"] == "WO-000106");
                // The task chosen from the lookups must belong to the new order's pk.
                Assert.Contains(s.ServerRows("f_workOrderTask"), t => (long?)t["woTask_wo_fk"] == (long)wo["wo_pk"] && (long?)t["wotask_ftr_fk"] == 10010);
                // After the sync, the phone's screen also shows the server number.
                Assert.Contains("WO-000106", s.Do("show"));
            }
        }

        [Fact]
        public void LockoutAndGroupItemsTabsWithCheckOffsPushedOnSave()
        {
            using (var s = new Session(changeSeed: seed =>
                seed["tables"]["f_technicianMobilePref"].Single(p => (long)p["clientPrefType_pk"] == 96)["userPref_value"] = "1"))
            {
                s.SignIn();
                // The Lockout tab is missing on WO-000102 and present on WO-000105, so the order
                // itself decides whether the tab appears.
                Assert.DoesNotContain("_Lockout", OpenWorkOrder(s, "WO-000102"));
                s.Do("back");
                // Two backs return to the Dashboard, where OpenWorkOrder has to start.
                s.Do("back");
                Assert.Contains("[_Lockout]", OpenWorkOrder(s, "WO-000105"));
                Assert.Contains("Lock out panel LP-2", s.Do("tap _Lockout") + s.Do("show"));
                var items = s.Do("tap Group Items") + s.Do("show");
                Assert.Contains("FE-214", items);
                Assert.Contains("2 Records", items);

                s.Do("tap _Identity");
                s.Do("type txtRequestor Pat Smith");
                // Saving the edited order also pushes the group-item check-offs.
                s.Do("tap Save");
                Assert.True(s.Synced());
                var checkOffs = s.ServerRows("f_workOrderGroupItemCheckOffList").OfType<JObject>().ToList();
                // The two check-offs are sorted before comparing, because the server file keeps
                // them in no set order.
                Assert.Equal(new long[] { 209002, 209003 }, checkOffs.Select(c => (long)c["wogrpcl_pgl_fk"]).OrderBy(x => x));
                Assert.All(checkOffs, c => Assert.Equal(10065, (long)c["wogrpcl_wk_fk"]));
            }
        }

        [Fact]
        public void DuplicateCopiesTheTasksAndTheServerNumbersTheCopy()
        {
            using (var s = new Session())
            {
                s.SignIn();
                OpenWorkOrder(s, "WO-000101");
                // The copy opens unsaved, marked New, and carries the source order's tasks.
                Assert.Contains("* New *", s.Do("tap Duplicate") + s.Do("show"));
                Assert.Contains("HVAC-FLT", s.Do("tap _Tasks") + s.Do("show"));
                s.Do("tap Save");
                Assert.True(s.Synced());

                // copy_wo_fk points back to source order 10080, and the server gives the copy its
                // own number.
                var copy = s.ServerRows("f_WorkOrder").OfType<JObject>().Single(r => (long?)r["copy_wo_fk"] == 10080);
                Assert.Equal("WO-000106", (string)copy["wo_number"]);
                Assert.Contains(s.ServerRows("f_workOrderTask"), t => (long?)t["woTask_wo_fk"] == (long)copy["wo_pk"]);
            }
        }

        [Fact]
        public void EmailTheRequestorFromTheTemplates()
        {
            using (var s = new Session(changeSeed: seed =>
            {
                var prefs = (JArray)seed["tables"]["f_technicianMobilePref"];
                prefs.Add(new JObject { ["clientPrefType_pk"] = 201001, ["clientPrefType_name"] = "EmailRequestorSubject", ["userPref_value"] = "Work order <<transNbr>>: <<actionreq>>" });
                // Each template uses <<…>> placeholders that are filled from the open order.
                prefs.Add(new JObject { ["clientPrefType_pk"] = 201002, ["clientPrefType_name"] = "EmailRequestorBody", ["userPref_value"] = "Dear <<reqName>>, about your request." });
            }))
            {
                s.SignIn();
                OpenWorkOrder(s, "WO-000102");
                s.Do("tap txtRequestorEmail");
                s.Do("tap email_white");
                var mail = s.Do("show");
                // The subject template "Work order <<transNbr>>: <<actionreq>>" becomes the order
                // number and its requested action.
                Assert.Contains("Subject: Work order WO-000102: Sink in room 215 is leaking", mail);
                Assert.Contains("Dear Jane Doe", mail);

                s.Do("type txtCc boss at example");
                // A Cc with no @ is refused with the Error Saving alert.
                Assert.Contains("ALERT: Error Saving", s.Do("tap Send"));
                s.Do("answer OK");
                s.Do("type txtCc boss@example.org");
                s.Do("tap Send");
                Assert.True(s.Synced());

                // Single requires that exactly one email reached the server.
                var sent = s.ServerRows("f_email").OfType<JObject>().Single();
                Assert.Equal("boss@example.org", (string)sent["EMAIL_CC"]);
                Assert.Equal("Work order WO-000102: Sink in room 215 is leaking", (string)sent["EMAIL_SUBJECT"]);
            }
        }

        [Fact]
        public void HistoryOfTheLastNinetyDaysOrAWiderRange()
        {
            using (var s = new Session())
            {
                s.SignIn();
                s.OpenMenu("Work Order History");
                s.Do("tap Search on Server");
                // The default range finds no completed order.
                Assert.Contains("0 Records", s.Do("show"));
                s.Do("tap advanced_options_outline");
                // An earlier completed-from date widens the range enough to bring back WO-000090.
                s.Do("type txtCompletedDateFromSearch 2023-12-01 00:00");
                s.Do("back");
                s.Do("tap Search on Server");
                Assert.Contains("WO-000090", s.Do("show"));

                s.Do("row 1");
                var detail = s.Do("show");
                Assert.Contains("txtWONumber: WO-000090 (read only)", detail);
                s.Do("tap Tasks");
                s.Do("row 1");
                Assert.Contains("Filters replaced, belt adjusted", s.Do("show"));
            }
        }

        [Fact]
        public void TaskQueueAssignToMyselfSchedulesTheTask()
        {
            using (var s = new Session())
            {
                s.SignIn();
                s.OpenMenu("Task Queue");
                s.Do("tap Refresh");
                Assert.Contains("WO-000103", s.Do("show"));
                s.Do("row 1");
                // Assign to Myself fills the shift and the hours that the schedule row carries.
                s.Do("tap btnAssignToMyself");
                var filled = s.Do("show");
                Assert.Contains("txtShift: DAY", filled);
                Assert.Contains("txtHours: 2", filled);
                s.Do("tap Save");
                Assert.True(s.Synced());

                var schedule = s.ServerRows("f_workorderTaskSchedule").OfType<JObject>().Single(r => (long?)r["wos_woTask_fk"] == 10093);
                Assert.Equal(10065, (long)schedule["wos_wk_fk"]);
                // The pushed duration matches the 2 hours filled in on screen.
                Assert.Equal(2.0, (double)schedule["wosDuration"]);
            }
        }

        /// <summary>
        /// From the Dashboard: the first task of the work order whose text holds the search.
        /// </summary>
        static string OpenTask(Session s, string search)
        {
            // Any text the list search matches works here, such as "Sink" or "Air handler".
            OpenWorkOrder(s, search);
            s.Do("tap _Tasks");
            s.Do("row 1");
            return s.Do("show");
        }

        [Fact]
        public void LaborRequiredUntilTheTimerPostsLaborThenTheTaskFinishes()
        {
            using (var s = new Session(changeSeed: seed =>
            {
                ((JArray)seed["tables"]["f_technicianMobilePref"]).Single(p => (long)p["clientPrefType_pk"] == 1433)["userPref_value"] = "1";
            }))
            {
                s.SignIn();
                Assert.Contains("Labor Required", OpenTask(s, "Sink"));

                s.Do("tap btnTimer");
                // The test reads the app's WO_TIMER directly so it can check it and back-date it.
                var timer = MIVATIXWorkTimer.ForTimerType("WO_TIMER");
                Assert.True(timer.IsRunning());
                Assert.Contains("cannot be completed when a timer is running", s.Do("tap chkCloseTask"));
                s.Do("answer OK");
                // A start 90 minutes back means stopping the timer posts 90 / 60 = 1.5 hours.
                timer.StartDate = DateTime.UtcNow.AddMinutes(-90);
                timer.SaveBusinessObject();
                // Stopping the timer opens the labor detail screen already filled with those
                // hours.
                s.Do("tap btnTimer");
                var labor = s.Do("show");
                Assert.Contains("QuickPost.Labor.DetailScreen", labor);
                Assert.Contains("txtHours: 1.5", labor);
                s.Do("tap Save");

                var task = s.Do("show");
                // Once the labor is saved, the Labor Required notice goes away.
                Assert.DoesNotContain("Labor Required", task);
                Assert.Contains("txtFinishDate: " + DateTime.Now.ToString("d"), s.Do("tap chkFinishTask") + s.Do("show"));
                s.Do("tap Save");
                // The task is saved first and then the order.
                s.Do("tap Save");
                Assert.True(s.Synced());
                Assert.Contains(s.ServerRows("f_workorderLabor"), l => (long?)l["fwor_woTask_fk"] == 10089 && (double)l["fwor_hours"] == 1.5);
                var pushed = ServerRow(s, "f_workOrderTask", "woTask_pk", 10089);
                Assert.NotNull((DateTime?)pushed["woTask_finishDate"]);
                // Finishing sets the finish date only and leaves the completion date empty.
                Assert.Null((DateTime?)pushed["woTask_completionDate"]);
            }
        }

        [Fact]
        public void OpeningATaskWithATickedBoxChangesNothing()
        {
            using (var s = new Session(changeSeed: seed =>
            {
                ((JArray)seed["tables"]["f_workOrderTask"]).Single(t => (long)t["woTask_pk"] == 10089)["woTask_notLocated"] = true;
            }))
            {
                s.SignIn();
                Assert.Contains("[x] chkNotLocated", OpenTask(s, "Sink"));
                // Leaving the untouched task raises no alert, so the seeded ticked box was not
                // treated as a change.
                Assert.DoesNotContain("ALERT", s.Do("back"));
            }
        }

        [Fact]
        public void ALockedCloseKeepsAClosedTasksCompletionDate()
        {
            using (var s = new Session(changeSeed: seed =>
            {
                ((JArray)seed["tables"]["f_technicianMobilePref"]).Single(p => (long)p["clientPrefType_pk"] == 1434)["userPref_value"] = "1";
                // A task closed in the office, on an open work order, while labor is required to close.
                var tasks = (JArray)seed["tables"]["f_workOrderTask"];
                // The cloned task keeps its completion date but moves to order 10088 under the new
                // id 10300.
                var closed = tasks.Single(t => (long)t["woTask_pk"] == 10100).DeepClone();
                closed["woTask_pk"] = 10300;
                closed["woTask_wo_fk"] = 10088;
                tasks.Add(closed);
            }))
            {
                s.SignIn();
                OpenWorkOrder(s, "Sink");
                s.Do("tap _Tasks");
                s.Do("row 1");
                var task = s.Do("show");
                // The seeded completion date shows unchanged, and chkCloseTask stays ticked.
                Assert.Contains("txtCompletion: " + new DateTime(2023, 12, 12).ToString("d"), task);
                Assert.Contains("[x] chkCloseTask", task);
            }
        }

        [Fact]
        public void ChecklistValueAndTaskComment()
        {
            using (var s = new Session())
            {
                s.SignIn();
                OpenTask(s, "Air handler");
                s.Do("tap Checklist");
                s.Do("row 1");
                s.Do("tap ddlPF");
                // Row 2 of the P/F lookup is the value that reaches the server as clr_pass 1.
                s.Do("row 2");
                s.Do("tap Save");
                s.Do("row 2");
                s.Do("type ClrValue 12");
                s.Do("tap Save");
                Assert.Contains("BELT | Desc | Belt tension (mm) | Seq | 2 | P/F | Value | 12", s.Do("show"));

                s.Do("tap Task Comments");
                s.Do("tap add_white.png");
                s.Do("tap txtAction");
                s.Do("row 2");
                s.Do("type txtComment Belt replaced");
                s.Do("tap Save");
                s.Do("tap Save");
                // The three saves store the comment, the task and the order, in that order.
                s.Do("tap Save");
                Assert.True(s.Synced());

                Assert.Equal(1, (int)ServerRow(s, "f_masterCheckResult", "clr_pk", 10084)["clr_pass"]);
                Assert.Equal("12", (string)ServerRow(s, "f_masterCheckResult", "clr_pk", 10085)["clr_value"]);
                // The comment must belong to task 10081, the first task of the air-handler order.
                Assert.Contains(s.ServerRows("f_workorderTaskComment"), c => (string)c["wot_comment"] == "Belt replaced" && (long?)c["wot_wotask_fk"] == 10081);
            }
        }

        [Fact]
        public void RequiredPartsAndTheirAvailability()
        {
            using (var s = new Session())
            {
                s.SignIn();
                OpenTask(s, "Air handler");
                Assert.Contains("2. Replace the filters.", s.Do("tap Task Sheet") + s.Do("show"));
                s.Do("tap _Required Parts");
                Assert.Contains("_Code | FLT-2020 | _Description | Filter 20x20x2 | _Quantity | 2 | Avail_ | _Source | Stock", s.Do("show"));
                s.Do("row 1");
                Assert.Contains("txtPartCode: FLT-2020", s.Do("show"));
                s.Do("back");

                s.Do("tap _Check Availability");
                s.Do("tap warehouse_lookup");
                s.Do("row 2");
                // With the warehouse in row 2 chosen, the availability shows 40 against the 2
                // required.
                s.Do("tap _Show Availability");
                Assert.Contains("_Quantity | 2 | Avail_ | 40 |", s.Do("show"));

                // A part added to a task already on the server carries the technician.
                s.Do("back");
                s.Do("tap add_white.png");
                // The ellipsis opens the part lookup that the FLT search filters.
                s.Do("tap ellipsis");
                s.Do("type SearchEntry FLT");
                s.Do("row 2");
                s.Do("type txtQuantity 3");
                s.Do("tap Save");
                s.Do("tap Save");
                s.Do("tap Save");
                Assert.True(s.Synced());
                // The new part is found by its quantity of 3, which sets it apart from the seeded
                // requirement of 2.
                var added = s.ServerRows("f_workorderrequiredPart").OfType<JObject>().Single(r => (double?)r["woreqpa_quantity"] == 3);
                Assert.Equal(10065, (long?)added["woreqpa_wk_fk"]);
            }
        }

        [Fact]
        public void FailureOnADesignatedTypeRaisesACorrectiveWorkOrder()
        {
            using (var s = new Session())
            {
                s.SignIn();
                OpenTask(s, "Sink");
                s.Do("tap txtFailure");
                // Row 2 of the failure lookup opens the corrective work order screen.
                s.Do("row 2");
                var corrective = s.Do("show");
                Assert.Contains("CorrectiveWorkOrderDetailScreen", corrective);
                Assert.Contains("txtTaskCode: PLB-LEAK", corrective);
                s.Do("tap txtTask");
                s.Do("row 1");
                // With row 1 of the task lookup chosen, Save is refused as having no task.
                Assert.Contains("Cannot save a work order without a task", s.Do("tap Save"));
                s.Do("answer OK");
                s.Do("tap txtTask");
                // PLB-LEAK is tapped by name instead of by row.
                s.Do("tap PLB-LEAK");
                s.Do("tap Save");
                s.Do("tap Save");
                s.Do("tap Save");
                Assert.True(s.Synced());

                // The corrective order takes the next server number, WO-000106.
                var wo = s.ServerRows("f_WorkOrder").OfType<JObject>().Single(r => (string)r["wo_number"] == "WO-000106");
                Assert.Contains(s.ServerRows("f_workOrderTask"), t => (long?)t["woTask_wo_fk"] == (long)wo["wo_pk"] && (long?)t["woTask_fo_fk"] == 10027);
                // The original task 10089 keeps the failure that was chosen for it.
                Assert.Equal(10136, (long)ServerRow(s, "f_workOrderTask", "woTask_pk", 10089)["woTask_fa_fk"]);
            }
        }
    }
}
