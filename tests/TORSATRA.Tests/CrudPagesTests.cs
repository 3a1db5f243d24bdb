/*
 * Drives the admin CRUD pages end to end over HTTP with a signed-in client, then checks the
 * outcome in the returned HTML and directly in the database through the fixture's Db helper. Each
 * test adds a fresh random fragment to the names it creates, so it can find its own rows by name
 * among rows left by other tests. The lookup pages run one create, list, edit, delete cycle, with
 * the new id scraped from the list page. The other tests cover what the pages do on the side:
 * seeded rows that refuse deletion, a voucher type mirrored as a product type, parameters built
 * from web service samples, step defaults, and step ordering.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using TORSATRA.Data;
using Xunit;

namespace TORSATRA.Tests
{
    /// <summary>
    /// Tests in the "site" collection run one at a time under xUnit's collection rules, so a test
    /// here never overlaps another in the same collection, but the database may already hold their
    /// rows.
    /// </summary>
    [Collection("site")]
    public class CrudPagesTests
    {
        private readonly SiteFixture _site;

        public CrudPagesTests(SiteFixture site)
        {
            _site = site;
        }

        /// <summary>
        /// Eight hex characters from a new GUID, appended to created names so each test finds
        /// exactly its own rows; the Single() lookups below would throw if a name were reused.
        /// </summary>
        private static string Tag() => Guid.NewGuid().ToString("N").Substring(0, 8);

        /// <summary>Form fields from name/value pairs; a name may repeat (arrays).</summary>
        private static List<KeyValuePair<string, string>> F(params string[] nameValues) =>
            Enumerable.Range(0, nameValues.Length / 2).Select(i => new KeyValuePair<string, string>(nameValues[2 * i], nameValues[2 * i + 1])).ToList();

        /// <summary>Posts a form from its own page and expects the redirect of a saved form.</summary>
        private static async Task Save(HttpClient client, string page, List<KeyValuePair<string, string>> fields) =>
            Assert.Equal(HttpStatusCode.Redirect, (await client.PostFormAsync(page, page, fields)).StatusCode);

        /// <summary>
        /// Each row gives a controller, its key field and one or two text fields; for RoutConfigs
        /// the second field gets the value plus "-2", so after the edit it reads value-e-2.
        /// </summary>
        [Theory]
        [InlineData("RoutConfigs", "RoutConfigId", "FromUrl", "ToUrl")]
        [InlineData("WebServiceTypes", "WebServiceTypeId", "Title", null)]
        [InlineData("WebServiceMethodTypes", "WebServiceMethodTypeId", "Title", null)]
        [InlineData("TransactionTypes", "TransactionTypeId", "Title", null)]
        public async Task LookupPagesCreateListEditAndDelete(string controller, string key, string field, string field2)
        {
            var client = await _site.SignInAsync();
            var value = "/v-" + Tag();
            List<KeyValuePair<string, string>> Fields(string v) => field2 == null ? F(field, v) : F(field, v, field2, v + "-2");
            await Save(client, $"/{controller}/Create", Fields(value));

            // The id is the first Edit link after the table cell that ends with the value;
            // Singleline lets .*? cross line breaks, and the lazy match stops at that row's own
            // link, e.g. "/v-1a2b3c4d</td>" followed by "/WebServiceTypes/Edit/17" gives "17".
            var list = await client.GetStringAsync($"/{controller}?getall=true");
            var id = Regex.Match(list, Regex.Escape(value) + "</td>.*?/" + controller + "/Edit/(\\d+)", RegexOptions.Singleline).Groups[1].Value;
            // An empty group means the value or its Edit link is not on the list page.
            Assert.NotEqual("", id);

            // The edit form sends the key ahead of the suffixed fields, and the Details page must
            // then show the new value.
            await Save(client, $"/{controller}/Edit/{id}", F(key, id).Concat(Fields(value + "-e")).ToList());
            Assert.Contains(value + "-e", await client.GetStringAsync($"/{controller}/Details/{id}"));

            await Save(client, $"/{controller}/Delete/{id}", F(key, id));
            // Once deleted, Details must answer 404 instead of rendering a missing row.
            Assert.Equal(HttpStatusCode.NotFound, (await client.GetAsync($"/{controller}/Details/{id}")).StatusCode);
        }

        [Fact]
        public async Task SeededTransactionTypesCannotBeDeleted()
        {
            var client = await _site.SignInAsync();
            // Even a GET of the delete page for seeded id 6 must answer 404.
            Assert.Equal(HttpStatusCode.NotFound, (await client.GetAsync("/TransactionTypes/Delete/6")).StatusCode);
            // The Delete page has no form to take, since it answers 404, so the form comes from
            // the Create page and is posted to Delete/6, which must refuse it with 404.
            var posted = await client.PostFormAsync("/TransactionTypes/Create", "/TransactionTypes/Delete/6", F("TransactionTypeId", "6"));
            Assert.Equal(HttpStatusCode.NotFound, posted.StatusCode);
            // The refused post must leave the row in the database.
            Assert.True(_site.Db(db => db.TransactionTypes.Any(t => t.TransactionTypeId == 6)));
            // The closing quote ties the match to id 6 exactly, so links such as Delete/60 do not
            // count.
            Assert.DoesNotContain("/TransactionTypes/Delete/6\"", await client.GetStringAsync("/TransactionTypes?getall=true"));
        }

        [Fact]
        public async Task VoucherTypeKeepsAProductTypeOfTheSameIdAndTitle()
        {
            var client = await _site.SignInAsync();
            // Creating a voucher type must also create a product type with the same id and title,
            // which is why Find(id) on product types works below.
            var title = "ووچر-" + Tag();
            // Id 0 is posted for a new voucher type.
            await Save(client, "/VoucherTypes/Create", F("VoucherTypeId", "0", "Title", title, "OrderNumber", "3", "IsActive", "true"));
            var id = _site.Db(db => db.VoucherTypes.Single(v => v.Title == title).VoucherTypeId);
            Assert.Equal(title, _site.Db(db => db.TransactionProductTypes.Find(id).Title));
            Assert.Contains(title, await client.GetStringAsync("/VoucherTypes"));

            // The edit changes all three voucher fields, and the new title must reach the product
            // type as well.
            await Save(client, $"/VoucherTypes/Edit/{id}", F("VoucherTypeId", id.ToString(), "Title", title + "-e", "OrderNumber", "4", "IsActive", "false"));
            var (voucherType, productType) = _site.Db(db => (db.VoucherTypes.Find(id), db.TransactionProductTypes.Find(id)));
            Assert.Equal((title + "-e", 4, false, title + "-e"), (voucherType.Title, voucherType.OrderNumber, voucherType.IsActive, productType.Title));

            // Only the voucher type's removal is checked after the delete.
            await Save(client, $"/VoucherTypes/Delete/{id}", F("VoucherTypeId", id.ToString()));
            Assert.False(_site.Db(db => db.VoucherTypes.Any(v => v.VoucherTypeId == id)));
        }

        /// <summary>
        /// Creates a method through its form with the given type id and samples, then reads back
        /// the new id and the parameters the server built, ordered by parameter id because the
        /// tests compare them by position.
        /// </summary>
        private async Task<(int id, List<(string name, int? type, bool input)> parameters)> CreateMethod(HttpClient client, string type, string input, string output)
        {
            var name = "m-" + Tag();
            await Save(client, "/WebServiceMethods/Create", F("MethodName", name, "Url", "http://127.0.0.1/x",
                "WebServiceMethodTypeId", type, "InputTextSample", input, "OutputTextSample", output, "NeedToBase64", "false"));
            return _site.Db(db =>
            {
                var id = db.WebServiceMethods.Single(m => m.MethodName == name).WebServiceMethodId;
                // AsEnumerable moves the tuple projection into memory, since expression trees
                // cannot hold tuple literals.
                return (id, db.WebServiceParams.Where(p => p.WebServiceMethodId == id).OrderBy(p => p.WebServiceParamId).AsEnumerable()
                    .Select(p => (p.ParamName, p.ParamTypeId, p.IsInput)).ToList());
            });
        }

        [Fact]
        public async Task WebServiceMethodCreateTurnsSampleMarkersIntoParameters()
        {
            var client = await _site.SignInAsync();
            // A # marker gives type 1 and a $ marker type 2, inputs come from the input sample and
            // outputs from the output sample; #notFirst, which comes after a key and colon, yields
            // no parameter.
            var (id, parameters) = await CreateMethod(client, "2", "{#amount, $mobile, \"x\":#notFirst}", "{#code,$message}");
            Assert.Equal(new List<(string, int?, bool)> { ("amount", 1, true), ("mobile", 2, true), ("code", 1, false), ("message", 2, false) }, parameters);
            Assert.Contains("/WebServiceMethods/Details/" + id, await client.GetStringAsync("/WebServiceMethods"));

            await Save(client, $"/WebServiceMethods/Edit/{id}", F("WebServiceMethodId", id.ToString(), "MethodName", "renamed-" + id,
                "WebServiceMethodTypeId", "2", "InputTextSample", "{#other}", "NeedToBase64", "true"));
            Assert.Contains("renamed-" + id, await client.GetStringAsync($"/WebServiceMethods/Details/{id}"));
            // Still four parameters: editing the sample to {#other} does not rebuild them.
            Assert.Equal(4, _site.Db(db => db.WebServiceParams.Count(p => p.WebServiceMethodId == id)));

            // Deleting the method takes its parameters with it.
            await Save(client, $"/WebServiceMethods/Delete/{id}", F("WebServiceMethodId", id.ToString()));
            Assert.False(_site.Db(db => db.WebServiceMethods.Any(m => m.WebServiceMethodId == id) || db.WebServiceParams.Any(p => p.WebServiceMethodId == id)));
        }

        [Fact]
        public async Task XmlMethodTypesSplitTheInputOnAngleBracketsAndKeepTheMarker()
        {
            var client = await _site.SignInAsync();
            // With type 8 the input is split on angle brackets and the names keep their # or $
            // prefix, while the braced #ok in the output comes back as plain ok.
            var (_, parameters) = await CreateMethod(client, "8", "<r><a>#id</a><b>$name</b></r>", "<r>{#ok}</r>");
            Assert.Equal(new List<(string, int?, bool)> { ("#id", 1, true), ("$name", 2, true), ("ok", 1, false) }, parameters);
        }

        /// <summary>
        /// Seeds a workflow, a type-2 method with inputs a (type 1) and b (type 2) plus an output,
        /// and a command with its own database object, input p and non-input r, then returns their
        /// ids.
        /// </summary>
        private (int workflow, int method, int[] methodInputs, int command, int commandInput) Workflow(string tag) => _site.Db(db =>
        {
            var workflow = new WorkFlow { Name = "wf-" + tag };
            var method = new WebServiceMethod { MethodName = "wm-" + tag, WebServiceMethodTypeId = 2 };
            var inputs = new[] { new WebServiceParam { ParamName = "a", IsInput = true, ParamTypeId = 1 }, new WebServiceParam { ParamName = "b", IsInput = true, ParamTypeId = 2 } };
            // The "out" parameter leaves IsInput unset, so only a and b count as inputs later.
            method.WebServiceParams = inputs.Append(new WebServiceParam { ParamName = "out", ParamTypeId = 1 }).ToList();
            var commandInput = new CommandParameter { Name = "p", IsInput = true, CommandParamterTypeId = 1 };
            var command = new Command
            {
                CommandName = "cmd-" + tag, CommandTypeId = 1,
                CurrentDatabaseObject = new DatabaseObject { Name = "db-" + tag, ConnectionString = "x" },
                CommandParameters = new List<CommandParameter> { commandInput, new CommandParameter { Name = "r", CommandParamterTypeId = 1 } },
            };
            db.AddRange(workflow, method, command);
            // SaveChanges fills in the generated ids on the tracked entities, so they are read
            // only after it.
            db.SaveChanges();
            return (workflow.WorkFlowId, method.WebServiceMethodId, inputs.Select(p => p.WebServiceParamId).ToArray(), command.CommandId, commandInput.CommandParameterId);
        });

        /// <summary>What the step forms' script gets from LoadCombos: the kind and the offered parameters.</summary>
        private static async Task<(string type, JsonElement[] items)> LoadCombos(HttpClient client, int method, int command, int step)
        {
            // The tests pass 0 for whichever of method, command or step is not in play, e.g.
            // method with command 0 and step 0 for a step not yet saved.
            var response = await client.PostAsync("/WorkFlowDetails/LoadCombos", new FormUrlEncodedContent(F(
                "WebServiceMethodId", method.ToString(), "CommandId", command.ToString(), "WorkFlowDetailsId", step.ToString())));
            var json = JsonDocument.Parse(await response.Content.ReadAsStringAsync()).RootElement;
            // secondType names the kind of step and secondCollections holds the offered parameter
            // objects.
            return (json.GetProperty("secondType").GetString(), json.GetProperty("secondCollections").EnumerateArray().ToArray());
        }

        /// <summary>
        /// Single() throws unless exactly one step carries the name, which the tagged names ensure.
        /// </summary>
        private int StepId(string name) => _site.Db(db => db.WorkFlowDetailses.Single(s => s.Name == name).WorkFlowDetailsId);

        [Fact]
        public async Task StepFormsOfferInputParametersAndSaveTheirDefaults()
        {
            var client = await _site.SignInAsync();
            var tag = Tag();
            var (workflow, method, inputs, command, commandInput) = Workflow(tag);
            // The create page must reference LoadCombos in its markup.
            Assert.Contains("/WorkFlowDetails/LoadCombos", await client.GetStringAsync("/WorkFlowDetails/Create"));
            var (type, items) = await LoadCombos(client, method, 0, 0);
            Assert.Equal("webservice", type);
            // Only the two inputs are offered, without the output, and in descending id order:
            // inputs.Reverse() is [b, a].
            Assert.Equal(inputs.Reverse(), items.Select(p => p.GetProperty("webServiceParamId").GetInt32()));

            var name = "step-" + tag;
            // The repeated webservices and webservices_ids fields pair up by position: an empty
            // value for b (inputs[1]) and "va" for a (inputs[0]).
            await Save(client, "/WorkFlowDetails/Create", F("WorkFlowId", workflow.ToString(), "Name", name, "WorkFlowTypeId", "2", "WebServiceMethodId", method.ToString(),
                "webservices", "", "webservices_ids", inputs[1].ToString(), "webservices", "va", "webservices_ids", inputs[0].ToString()));
            var id = StepId(name);
            Assert.Contains(name, await client.GetStringAsync("/WorkFlowDetails?getall=true"));
            // Read back in the same [b, a] order, b's empty value comes out as JSON null and a's
            // as "va".
            Assert.Equal(new[] { null, "va" }, (await LoadCombos(client, method, 0, id)).items.Select(p => p.GetProperty("defaultValue").GetString()));

            // Switching the step to a command replaces its defaults with the command's.
            Assert.Contains("/WorkFlowDetails/LoadCombos", await client.GetStringAsync($"/WorkFlowDetails/Edit/{id}"));
            (type, items) = await LoadCombos(client, 0, command, id);
            // For the command only its input p is offered, not r, and the kind is "database".
            Assert.Equal(("database", commandInput), (type, items.Single().GetProperty("commandParameterId").GetInt32()));
            await Save(client, $"/WorkFlowDetails/Edit/{id}", F("WorkFlowDetailsId", id.ToString(), "WorkFlowId", workflow.ToString(),
                "Name", name, "WorkFlowTypeId", "4", "CommandId", command.ToString(), "commands", "vc", "commands_ids", commandInput.ToString()));
            // Single() also proves the web service defaults are gone: exactly one default row
            // remains, holding the command parameter and no web service parameter.
            var stored = _site.Db(db => db.WorkFlowDetailsDefaultParameters.Where(d => d.WorkFlowDetailsId == id).Select(d => new { d.CommandParameterId, d.WebServiceParameterId, d.Value }).Single());
            Assert.Equal((commandInput, null, "vc"), (stored.CommandParameterId, stored.WebServiceParameterId, stored.Value));

            // Deleting the step takes its defaults with it.
            await Save(client, $"/WorkFlowDetails/Delete/{id}", F("WorkFlowDetailsId", id.ToString()));
            Assert.False(_site.Db(db => db.WorkFlowDetailses.Any(s => s.WorkFlowDetailsId == id) || db.WorkFlowDetailsDefaultParameters.Any(d => d.WorkFlowDetailsId == id)));
        }

        [Fact]
        public async Task StepOrderFollowsTheChainOfPreviousSteps()
        {
            var client = await _site.SignInAsync();
            var tag = Tag();
            var workflow = _site.Db(db => { var w = new WorkFlow { Name = "wf-" + tag }; db.Add(w); db.SaveChanges(); return w.WorkFlowId; }).ToString();
            // Maps step letters to ids; the empty key maps to an empty string so the first step
            // posts no previous step.
            var ids = new Dictionary<string, string> { [""] = "" };
            // A step not yet in ids posts WorkFlowDetailsId 0, and every step uses type 3 and
            // names its previous step through ids.
            async Task Step(string step, string before, string page) => await Save(client, page, F("WorkFlowDetailsId", ids.GetValueOrDefault(step, "0"),
                "WorkFlowId", workflow, "Name", step + tag, "WorkFlowTypeId", "3", "BeforeWorkFlowDetailsId", ids[before]));
            foreach (var (step, before) in new[] { ("A", ""), ("B", "A"), ("C", "B") })
            {
                await Step(step, before, "/WorkFlowDetails/Create");
                // Each new id is read back by its tagged name so the next step can name it as its
                // previous step.
                ids[step] = StepId(step + tag).ToString();
            }
            // OrderInWorkFlow of A, B and C, always in that order.
            int?[] Orders() => _site.Db(db => "ABC".Select(step => db.WorkFlowDetailses.Find(int.Parse(ids[step.ToString()])).OrderInWorkFlow).ToArray());
            Assert.Equal(new int?[] { 1, 2, 3 }, Orders());

            // Re-chained to A -> C -> B through the edit page; in between, B and C both follow A and the older, B, is taken.
            await Step("C", "A", "/WorkFlowDetails/Edit/" + ids["C"]);
            // C is no longer reachable from the chain A -> B, so its order is null.
            Assert.Equal(new int?[] { 1, 2, null }, Orders());
            await Step("B", "C", "/WorkFlowDetails/Edit/" + ids["B"]);
            // The chain is now A -> C -> B, giving A 1, C 2, B 3, which reads 1, 3, 2 in A, B, C
            // order.
            Assert.Equal(new int?[] { 1, 3, 2 }, Orders());
        }
    }
}
