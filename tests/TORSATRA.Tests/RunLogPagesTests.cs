/*
 * Drives the admin create, list, edit, details and delete pages of seven run-log, run-condition
 * and error-data row types through the running site, signed in as the fixture's admin. Each test
 * first calls Seed for a fresh set of parent rows. CrudAsync then posts the forms over HTTP and
 * reads the stored row back through the site's own database context after every save. Stored
 * values and expected values are both flattened by S into "|"-joined strings, so any posted
 * DateTime must round-trip exactly through the "s" format that Form writes. Two more tests check
 * how parent dropdowns are preselected on the edit form and on a failed create.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using TORSATRA.Data;
using Xunit;

namespace TORSATRA.Tests
{
    /// <summary>The admin pages of workflow run logs, run conditions and error data.</summary>
    [Collection("site")]
    public class RunLogPagesTests
    {
        /// <summary>
        /// D1 has whole minutes and no fractional seconds, so it survives the "s" format without
        /// loss. D2 is one minute later and D3 two hours later. The edit steps move an end time
        /// from D2 to D3, so an edit that ignored that field would fail the compare.
        /// </summary>
        private static readonly DateTime D1 = new DateTime(2024, 3, 1, 10, 20, 0), D2 = D1.AddMinutes(1), D3 = D1.AddHours(2);
        /// <summary>
        /// Every class in the "site" collection shares this fixture, so all of them see the same
        /// site and the same database.
        /// </summary>
        private readonly SiteFixture _site;

        public RunLogPagesTests(SiteFixture site)
        {
            _site = site;
        }

        /// <summary>
        /// Ids of the rows Seed inserts, which the forms pick as parents. Run, RunStep, DbRun and
        /// PageRun are long and the rest int, matching the key properties they are copied from.
        /// </summary>
        private sealed class Parents
        {
            public string Tag;
            public int Step, Cond, Db, Cmd, Page;
            public long Run, RunStep, DbRun, PageRun;
        }

        /// <summary>Inserts one of each parent row the forms pick from.</summary>
        private Parents Seed() => _site.Db(db =>
        {
            // The tag is the first 10 hex characters of a new GUID. It goes into names and into
            // the fields the find lambdas search on, so Single matches only this test's row even
            // though the database is shared.
            var tag = Guid.NewGuid().ToString("N").Substring(0, 10);
            var flow = new WorkFlow { Name = "flow-" + tag, CreateDate = D1 };
            var step = new WorkFlowDetails { CurrentWorkFlow = flow, Name = "step-" + tag, WorkFlowTypeId = 1 };
            var run = new WorkFlowRunLog { CurrentWorkFlow = flow, CreateDate = D1 };
            var runStep = new WorkFlowRunLogDetails { CurrentWorkFlowRunLog = run, CurrentWorkFlowDetails = step };
            var cond = new WorkFlowDetailsCondition { CurrentWorkFlowDetails = step, FalseConditionMessage = "cond-" + tag };
            var dbo = new DatabaseObject { Name = "db-" + tag };
            var cmd = new Command { CommandName = "cmd-" + tag, CommandTypeId = 1, CurrentDatabaseObject = dbo };
            var dbRun = new DatabaseRunLog { CurrentDatabaseObject = dbo, CurrentCommand = cmd, CurrentWorkFlowRunLog = run };
            var page = new ShoppingPage { Name = "page-" + tag, IsActive = true };
            // Only the leaf rows are added. EF Core also tracks the flow, the run, the database
            // object and the command, because they are reachable through navigation properties,
            // and inserts them in the same save.
            db.AddRange(step, runStep, cond, dbRun, page);
            db.SaveChanges();
            // This row is linked by foreign-key ids rather than navigations. Those ids exist only
            // after the first SaveChanges assigns keys, so a second save is needed.
            var pageRun = new ShoppingPageRunLog { ShoppingPageId = page.ShoppingPageId, WorkFlowRunLogId = run.WorkFlowRunLogId };
            db.Add(pageRun);
            db.SaveChanges();
            return new Parents
            {
                Tag = tag, Step = step.WorkFlowDetailsId, Cond = cond.WorkFlowDetailsConditionId, Db = dbo.DatabaseObjectId,
                Cmd = cmd.CommandId, Page = page.ShoppingPageId, Run = run.WorkFlowRunLogId, RunStep = runStep.WorkFlowRunLogDetailsId,
                DbRun = dbRun.DatabaseRunLogId, PageRun = pageRun.ShoppingPageRunLogId,
            };
        });

        /// <summary>
        /// Arguments alternate name, value, name, value. An odd count makes pairs[i + 1] throw. A
        /// repeated name keeps the last value. DateTime is written as yyyy-MM-ddTHH:mm:ss, and
        /// everything else goes through Convert.ToString, so true is posted as "True" and null as
        /// an empty string.
        /// </summary>
        private static Dictionary<string, string> Form(params object[] pairs)
        {
            var form = new Dictionary<string, string>();
            for (var i = 0; i < pairs.Length; i += 2)
            {
                form[(string)pairs[i]] = pairs[i + 1] is DateTime d ? d.ToString("s") : Convert.ToString(pairs[i + 1]);
            }
            return form;
        }

        /// <summary>
        /// Null elements join as empty strings, so null and "" compare equal. Booleans render as
        /// "True" or "False" on both sides of each compare.
        /// </summary>
        private static string S(params object[] values) => string.Join("|", values);

        /// <summary>
        /// Creates a row through the form, finds it in the list, edits it and deletes it, checking the
        /// stored values after each save.
        /// </summary>
        private async Task CrudAsync<T>(string ctl, string key, string list, Func<TORSATRADbContext, object> find, Func<T, object[]> values,
            Dictionary<string, string> create, object[] created, Dictionary<string, string> edit, object[] edited) where T : class
        {
            var client = await _site.SignInAsync();
            var createForm = await client.GetStringAsync($"/{ctl}/Create");
            // The create page must render an input for every field about to be posted, so a field
            // missing from the view fails here instead of silently not binding.
            Assert.All(create.Keys, f => Assert.Contains($"name=\"{f}\"", createForm));
            // A redirect marks a successful save. When validation fails, the site shows the form
            // again with 200 instead.
            Assert.Equal(HttpStatusCode.Redirect, (await client.PostFormAsync($"/{ctl}/Create", $"/{ctl}/Create", create)).StatusCode);
            // find returns object so that int and long keys both pass straight to Find<T>.
            var id = _site.Db(find);
            // Each call opens a fresh scope and context, so it reads committed data rather than a
            // tracked copy. It returns null once the row is gone, which the final delete check
            // relies on.
            string Stored() => _site.Db(db => db.Find<T>(id) is T row ? S(values(row)) : null);
            Assert.Equal(S(created), Stored());
            // list is appended to the controller path: "" for the default index page, or a query
            // string.
            Assert.Contains($"/{ctl}/Details/{id}\"", await client.GetStringAsync($"/{ctl}{list}"));

            var editForm = await client.GetStringAsync($"/{ctl}/Edit/{id}");
            // The field check runs before the key is added, so the edit page is not required to
            // show an input named after the key.
            Assert.All(edit.Keys, f => Assert.Contains($"name=\"{f}\"", editForm));
            // This writes the key into the caller's dictionary, so that dictionary is changed by
            // the call.
            edit[key] = id.ToString();
            Assert.Equal(HttpStatusCode.Redirect, (await client.PostFormAsync($"/{ctl}/Edit/{id}", $"/{ctl}/Edit/{id}", edit)).StatusCode);
            Assert.Equal(S(edited), Stored());
            Assert.Equal(HttpStatusCode.OK, (await client.GetAsync($"/{ctl}/Details/{id}")).StatusCode);

            // Only the key is posted to delete.
            var deleted = await client.PostFormAsync($"/{ctl}/Delete/{id}", $"/{ctl}/Delete/{id}", Form(key, id));
            Assert.Equal(HttpStatusCode.Redirect, deleted.StatusCode);
            Assert.Null(Stored());
        }

        [Fact]
        public async Task AdminKeepsWorkFlowDetailsRunConditions()
        {
            var p = Seed();
            // The edit changes FalseConditionMessage to "no-" plus the tag, so find only has to
            // work straight after the create. That is the only point where it runs.
            await CrudAsync<WorkFlowDetailsRunCondition>("WorkFlowDetailsRunConditions", "WorkFlowDetailsRunConditionId", "",
                db => db.WorkFlowDetailsRunConditions.Single(x => x.FalseConditionMessage == p.Tag).WorkFlowDetailsRunConditionId,
                x => new object[] { x.WorkFlowDetailsConditionId, x.WorkFlowRunLogDetailsId, x.Result, x.FalseConditionMessage, x.BeforeCheckCondtionCall, x.AfterCheckCondtionCall },
                Form("WorkFlowDetailsConditionId", p.Cond, "WorkFlowRunLogDetailsId", p.RunStep, "Result", true, "FalseConditionMessage", p.Tag, "BeforeCheckCondtionCall", D1, "AfterCheckCondtionCall", D2),
                new object[] { p.Cond, p.RunStep, true, p.Tag, D1, D2 },
                Form("WorkFlowDetailsConditionId", p.Cond, "WorkFlowRunLogDetailsId", p.RunStep, "Result", false, "FalseConditionMessage", "no-" + p.Tag, "BeforeCheckCondtionCall", D1, "AfterCheckCondtionCall", D3),
                new object[] { p.Cond, p.RunStep, false, "no-" + p.Tag, D1, D3 });
        }

        [Fact]
        public async Task AdminKeepsWorkflowErrorDatas()
        {
            var p = Seed();
            // DateAdded is never posted. Only whether it is set gets compared, and it is expected
            // to be true after both create and edit, so the site must fill it and the edit must
            // keep it.
            await CrudAsync<WorkflowErrorData>("WorkflowErrorDatas", "WorkflowErrorDataId", "",
                db => db.WorkflowErrorDatas.Single(x => x.ResultParamName == p.Tag).WorkflowErrorDataId,
                x => new object[] { x.WorkflowDetailId, x.ResultParamName, x.ResultParamName2, x.ResultParamName3, x.ResultParamName4, x.DateAdded != null },
                Form("WorkflowDetailId", p.Step, "ResultParamName", p.Tag, "ResultParamName2", "r2", "ResultParamName3", "r3", "ResultParamName4", "r4"),
                new object[] { p.Step, p.Tag, "r2", "r3", "r4", true },
                Form("WorkflowDetailId", p.Step, "ResultParamName", "e-" + p.Tag, "ResultParamName2", "e2", "ResultParamName3", "e3", "ResultParamName4", "e4"),
                new object[] { p.Step, "e-" + p.Tag, "e2", "e3", "e4", true });
        }

        [Fact]
        public async Task AdminKeepsDatabaseRunLogsWithTheirResponseDate()
        {
            var p = Seed();
            // Seed already put one DatabaseRunLog under p.Run. Taking the highest id under that
            // run selects the row the form created, provided ids grow with each insert.
            await CrudAsync<DatabaseRunLog>("DatabaseRunLogs", "DatabaseRunLogId", "",
                db => db.DatabaseRunLogs.Where(x => x.WorkFlowRunLogId == p.Run).Max(x => x.DatabaseRunLogId),
                x => new object[] { x.DatabaseId, x.CommandId, x.CreateDate, x.ResponseDate, x.WorkFlowRunLogId },
                Form("DatabaseId", p.Db, "CommandId", p.Cmd, "CreateDate", D1, "ResponseDate", D2, "WorkFlowRunLogId", p.Run),
                new object[] { p.Db, p.Cmd, D1, D2, p.Run },
                Form("DatabaseId", p.Db, "CommandId", p.Cmd, "CreateDate", D1, "ResponseDate", D3, "WorkFlowRunLogId", p.Run),
                new object[] { p.Db, p.Cmd, D1, D3, p.Run });
        }

        [Fact]
        public async Task AdminKeepsDatabaseRunLogDetailsWithTheirStepLog()
        {
            var p = Seed();
            // InputData stays equal to the tag through the edit, while CommandTypeId moves from 2
            // to 3. The list page is fetched with "?getall=true".
            await CrudAsync<DatabaseRunLogDetails>("DatabaseRunLogDetails", "DatabaseRunLogDetailsId", "?getall=true",
                db => db.DatabaseRunLogDetailses.Single(x => x.InputData == p.Tag).DatabaseRunLogDetailsId,
                x => new object[] { x.DatabaseRunLogId, x.CommandTypeId, x.WorkFlowRunLogDetailsId, x.InputData, x.ResultData, x.Status },
                Form("DatabaseRunLogId", p.DbRun, "CommandTypeId", 2, "WorkFlowRunLogDetailsId", p.RunStep, "InputData", p.Tag, "ResultData", "out", "Status", "ok"),
                new object[] { p.DbRun, 2, p.RunStep, p.Tag, "out", "ok" },
                Form("DatabaseRunLogId", p.DbRun, "CommandTypeId", 3, "WorkFlowRunLogDetailsId", p.RunStep, "InputData", p.Tag, "ResultData", "out2", "Status", "done"),
                new object[] { p.DbRun, 3, p.RunStep, p.Tag, "out2", "done" });
        }

        [Fact]
        public async Task AdminKeepsShoppingPageRunLogs()
        {
            var p = Seed();
            // As with database run logs, Seed's own ShoppingPageRunLog sits under p.Run, so the
            // highest id picks the row the form created.
            await CrudAsync<ShoppingPageRunLog>("ShoppingPageRunLogs", "ShoppingPageRunLogId", "",
                db => db.ShoppingPageRunLogs.Where(x => x.WorkFlowRunLogId == p.Run).Max(x => x.ShoppingPageRunLogId),
                x => new object[] { x.ShoppingPageId, x.CreateDate, x.ResponseDate, x.WorkFlowRunLogId },
                Form("ShoppingPageId", p.Page, "CreateDate", D1, "ResponseDate", D2, "WorkFlowRunLogId", p.Run),
                new object[] { p.Page, D1, D2, p.Run },
                Form("ShoppingPageId", p.Page, "CreateDate", D1, "ResponseDate", D3, "WorkFlowRunLogId", p.Run),
                new object[] { p.Page, D1, D3, p.Run });
        }

        [Fact]
        public async Task AdminKeepsShoppingPageRunLogDetails()
        {
            var p = Seed();
            await CrudAsync<ShoppingPageRunLogDetails>("ShoppingPageRunLogDetails", "ShoppingPageRunLogDetailsId", "",
                db => db.ShoppingPageRunLogDetailses.Single(x => x.InputData == p.Tag).ShoppingPageRunLogDetailsId,
                x => new object[] { x.ShoppingPageRunLogId, x.ShoppingPageId, x.WorkFlowRunLogDetailsId, x.InputData, x.ResultData, x.Status, x.BeforeCallShoppingPage, x.AfterCallShoppingPage },
                Form("ShoppingPageRunLogId", p.PageRun, "ShoppingPageId", p.Page, "WorkFlowRunLogDetailsId", p.RunStep, "InputData", p.Tag, "ResultData", "out", "Status", "ok", "BeforeCallShoppingPage", D1, "AfterCallShoppingPage", D2),
                new object[] { p.PageRun, p.Page, p.RunStep, p.Tag, "out", "ok", D1, D2 },
                Form("ShoppingPageRunLogId", p.PageRun, "ShoppingPageId", p.Page, "WorkFlowRunLogDetailsId", p.RunStep, "InputData", p.Tag, "ResultData", "out2", "Status", "done", "BeforeCallShoppingPage", D1, "AfterCallShoppingPage", D3),
                new object[] { p.PageRun, p.Page, p.RunStep, p.Tag, "out2", "done", D1, D3 });
        }

        [Fact]
        public async Task AdminKeepsWorkFlowRunLogDetails()
        {
            var p = Seed();
            // Seed's run step has no UserIdRunner, so searching by the tag matches only the row
            // the form created.
            await CrudAsync<WorkFlowRunLogDetails>("WorkFlowRunLogDetails", "WorkFlowRunLogDetailsId", "",
                db => db.WorkFlowRunLogDetailses.Single(x => x.UserIdRunner == p.Tag).WorkFlowRunLogDetailsId,
                x => new object[] { x.WorkFlowRunLogId, x.WorkFlowDetailsId, x.CreateDate, x.UserIdRunner, x.ResposeDate },
                Form("WorkFlowRunLogId", p.Run, "WorkFlowDetailsId", p.Step, "CreateDate", D1, "UserIdRunner", p.Tag, "ResposeDate", D2),
                new object[] { p.Run, p.Step, D1, p.Tag, D2 },
                Form("WorkFlowRunLogId", p.Run, "WorkFlowDetailsId", p.Step, "CreateDate", D1, "UserIdRunner", "e-" + p.Tag, "ResposeDate", D3),
                new object[] { p.Run, p.Step, D1, "e-" + p.Tag, D3 });
        }

        [Fact]
        public async Task ShoppingPageDetailWithoutStepLogIsNotGivenOneByItsOwnId()
        {
            // A detail row with no step log whose own id equals a step log's id: its edit form must
            // preselect no step log, or saving the form as shown links the row to that step log.
            var id = _site.Db(db =>
            {
                // Both rows carry only a marker value, leaving every other link empty.
                var row = new ShoppingPageRunLogDetails { Status = "own-id" };
                var step = new WorkFlowRunLogDetails { UserIdRunner = "own-id" };
                db.AddRange(row, step);
                db.SaveChanges();
                // Keep inserting into whichever table has the lower id until the two identities
                // meet, with at most 500 inserts. For example, with row id 7 and step id 4, three
                // step inserts give 5, 6 and 7, and the loop stops.
                for (var i = 0; i < 500 && row.ShoppingPageRunLogDetailsId != step.WorkFlowRunLogDetailsId; i++)
                {
                    if (row.ShoppingPageRunLogDetailsId < step.WorkFlowRunLogDetailsId)
                        db.Add(row = new ShoppingPageRunLogDetails { Status = "own-id" });
                    else
                        db.Add(step = new WorkFlowRunLogDetails { UserIdRunner = "own-id" });
                    db.SaveChanges();
                }
                // If the ids have not met within 500 inserts, the test fails here rather than
                // checking the wrong case.
                Assert.Equal(row.ShoppingPageRunLogDetailsId, step.WorkFlowRunLogDetailsId);
                return row.ShoppingPageRunLogDetailsId;
            });
            var client = await _site.SignInAsync();
            var form = await client.GetStringAsync($"/ShoppingPageRunLogDetails/Edit/{id}");
            // This first proves that the dropdown really offers a step log whose id equals the
            // row's own id.
            Assert.Contains($"<option value=\"{id}\">{id}</option>", form);
            // No option of any kind may be preselected, because this row has no step log.
            Assert.DoesNotContain("selected=\"selected\"", form);
        }

        /// <summary>
        /// Each case gives a controller, the parent field to pick, and a field that receives a
        /// value the site must reject.
        /// </summary>
        [Theory]
        [InlineData("WorkFlowDetailsRunConditions", "WorkFlowRunLogDetailsId", "BeforeCheckCondtionCall")]
        [InlineData("WorkflowErrorDatas", "WorkflowDetailId", "ResultParamName")]
        [InlineData("DatabaseRunLogs", "WorkFlowRunLogId", "CreateDate")]
        [InlineData("DatabaseRunLogDetails", "WorkFlowRunLogDetailsId", "DatabaseRunLogId")]
        [InlineData("ShoppingPageRunLogs", "WorkFlowRunLogId", "ShoppingPageId")]
        [InlineData("ShoppingPageRunLogDetails", "WorkFlowRunLogDetailsId", "AfterCallShoppingPage")]
        [InlineData("WorkFlowRunLogDetails", "WorkFlowRunLogId", "ResposeDate")]
        public async Task InvalidCreateShowsTheFormAgainWithTheChosenParent(string ctl, string pick, string badField)
        {
            var p = Seed();
            // WorkflowDetailId maps to the seeded step and WorkFlowRunLogId to the seeded run.
            // Every other pick, which is WorkFlowRunLogDetailsId in the cases above, maps to the
            // seeded run step.
            var chosen = pick == "WorkflowDetailId" ? p.Step : pick == "WorkFlowRunLogId" ? p.Run : p.RunStep;
            // ResultParamName gets a 4001-character string. Every other bad field gets text that
            // cannot bind as a number or a date.
            var bad = badField == "ResultParamName" ? new string('x', 4001) : "not-a-value";
            var client = await _site.SignInAsync();
            var response = await client.PostFormAsync($"/{ctl}/Create", $"/{ctl}/Create", Form(pick, chosen, badField, bad));
            // 200 instead of a redirect shows that the form came back rather than being saved.
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            // The match depends on the exact attribute order, selected before value, as the site
            // renders it.
            Assert.Contains($"<option selected=\"selected\" value=\"{chosen}\">", await response.Content.ReadAsStringAsync());
        }
    }
}
