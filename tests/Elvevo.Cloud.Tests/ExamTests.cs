/*
 * Exercises the question bank, collected questions, exam setup, sitting an exam, marking and the
 * per-learner grant state over HTTP, with a few checks read straight from the data context or the
 * core classes. Bank seeds a new category with one single, one multiple and one essay question,
 * Exam turns a list of fixed questions into an exam with an optional user grant, and Paper and
 * Submit carry a learner through one sitting. GrantState reads the state the learner's exam list
 * reports, which tests compare before and after sittings. Names carry a random Tag so keyword
 * searches only see the test's own rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Xunit;
using Elvevo.Cloud.Core;
using Elvevo.Cloud.Data.Context;
using Elvevo.Cloud.Entity.Models;

namespace Elvevo.Cloud.Tests
{
    [Collection("RestWeb")]
    public class ExamTests
    {
        private readonly RestWebFixture fx;
        public ExamTests(RestWebFixture fx) { this.fx = fx; }

        /// <summary>
        /// Same 8-hex-digit suffix as in CourseTests, taken from a hyphen-free GUID.
        /// </summary>
        private static string Tag() => Guid.NewGuid().ToString("N").Substring(0, 8);

        /// <summary>
        /// Inserts the learner straight into the fixture company with the seeded learner role and
        /// RoleType 4; AsLearner then builds a client with the same id, role type, organisation and
        /// role.
        /// </summary>
        private static async Task<Guid> NewLearner(string name, Guid organizaId)
        {
            var user = new MC_User { UserId = Guid.NewGuid(), CompanyId = RestWebFixture.CompanyId, RoleId = Elvevo_Cloud_BaseContext.SeedLearnerRoleId, OrganizaId = organizaId, Email = name + "@t.test", Pwd = "x", FullName = name, RoleType = 4, CreateTime = DateTime.Now, UpdateTime = DateTime.Now };
            using (var context = new Elvevo_Cloud_BaseContext())
            {
                context.MC_User.Add(user);
                await context.SaveChangesAsync();
            }
            return user.UserId;
        }

        private Task<HttpClient> AsLearner(Guid userId, Guid organizaId) => fx.ClientAs(userId, 4, organizaId, Elvevo_Cloud_BaseContext.SeedLearnerRoleId);

        /// <summary>
        /// A bank in a new category: single (solution A), multiple (solution A,B), essay; returns their ids by type.
        /// </summary>
        private static async Task<(Guid category, Dictionary<int, Guid> ids)> Bank(HttpClient admin, string tag)
        {
            // A new random category per call means the category holds only these three questions,
            // which the strategy draws and counts rely on.
            var category = Guid.NewGuid();
            // Each tuple is (Type, Items, Solution): type 1 single with options A||B and answer A,
            // type 2 multiple with A||B||C and answer A,B, type 5 essay with no options and
            // reference text. Contexts are wrapped in <p>, and the collected list returns them
            // without it.
            var list = new[] { (1, "A||B", "A"), (2, "A||B||C", "A,B"), (5, "", "reference") }
                .Select(q => new { CategoryId = category, Type = q.Item1, Context = "<p>" + tag + " type " + q.Item1 + "</p>", Items = q.Item2, Solution = q.Item3 });
            Assert.Equal(200, (int)(await RestWebFixture.Post(admin, "/api/Question/SynchrDataByBatch", list))["Code"]);
            var page = await RestWebFixture.Get(admin, "/api/Question/GetDataListByPage?categoryId=" + category + "&pageIndex=1&pageSize=10");
            // Keyed by Type, so ids[1], ids[2] and ids[5] name the single, multiple and essay
            // question; ToDictionary would throw if a type repeated.
            return (category, page["JsonValue"].ToDictionary(q => (int)q["Type"], q => (Guid)q["QuestionId"]));
        }

        private static async Task<Guid> Exam(HttpClient admin, object exam, Guid learner, params (Guid id, int score)[] fixedQuestions)
        {
            // Flag carries the new exam id. Fixed questions take their Sort from their position i,
            // so they reach the paper in the order passed.
            var examId = Guid.Parse((string)(await RestWebFixture.Post(admin, "/api/Exam/SynchrDataByModel", exam))["Flag"]);
            if (fixedQuestions.Length > 0)
                await RestWebFixture.Post(admin, "/api/ExamQuestion/SynchrDataByList", fixedQuestions.Select((q, i) => new { ExamId = examId, QuestionId = q.id, Score = q.score, Sort = i }));
            // Guid.Empty skips the grant, for tests that reach the exam by password or grant an
            // organisation themselves.
            if (learner != Guid.Empty)
                await RestWebFixture.Post(admin, "/api/ExamEmpower/SynchrDataByList", new[] { new { ExamId = examId, ObjectId = learner, Type = 1 } });
            return examId;
        }

        private static async Task<JArray> Paper(HttpClient client, Guid examId)
        {
            var res = await RestWebFixture.Get(client, "/api/Exam/GetDataByUser?examId=" + examId);
            // Any code other than 200 yields null, so tests can assert that no paper is handed
            // out.
            return res["Code"].Value<int>() == 200 ? JArray.Parse((string)res["Flag"]) : null;
        }

        /// <summary>
        /// Each answer goes back with the paper's own QuestionId and ExtenKey1, which holds the
        /// exam id as the hand-built entries show; the answer delegate picks the reply from the
        /// question Type.
        /// </summary>
        private static Task<JObject> Submit(HttpClient client, JArray paper, Func<int, string> answer) =>
            RestWebFixture.Post(client, "/api/Exam/SubmitExamByUser", paper.Select(q => new { QuestionId = (Guid)q["QuestionId"], ExtenKey1 = (string)q["ExtenKey1"], ExtenKey2 = answer((int)q["Type"]) }));

        /// <summary>
        /// ExtenKey1 of the first matching exam; the tests expect 1 while sittings remain, 2 after
        /// a failed make-up exam, and 3 once the sittings are used up or the make-up is passed.
        /// </summary>
        private static async Task<string> GrantState(HttpClient learner, string name)
        {
            var res = await RestWebFixture.Get(learner, "/api/Exam/GetDataListByUserPage?keyWord=" + name + "&pageIndex=1&pageSize=10");
            return (string)res["JsonValue"][0]["ExtenKey1"];
        }

        [Fact]
        public async Task J11_QuestionBankAndCollect()
        {
            var admin = await fx.Admin();
            var tag = Tag();
            var (category, ids) = await Bank(admin, tag);
            Assert.Equal(3, ids.Count);
            // A question with neither category nor Context is refused with 209.
            Assert.Equal(209, (int)(await RestWebFixture.Post(admin, "/api/Question/SynchrDataByModel", new { Type = 1 }))["Code"]);
            Assert.Equal(200, (int)(await RestWebFixture.Post(admin, "/api/Question/SynchrDataByModel", new { CategoryId = category, Type = 3, Context = tag + " judge", Solution = "A" }))["Code"]);
            var found = await RestWebFixture.Get(admin, "/api/Question/GetDataListByPage?keyWord=" + tag + " judge&pageIndex=1&pageSize=10");
            Assert.Equal("1", (string)found["Flag"]);
            Assert.Equal(200, (int)(await RestWebFixture.Get(admin, "/api/Question/DeleteDataById?strIds=" + found["JsonValue"][0]["QuestionId"]))["Code"]);
            // After the delete, the category is back to its three Bank questions.
            Assert.Equal("3", (string)(await RestWebFixture.Get(admin, "/api/Question/GetDataListByPage?categoryId=" + category + "&pageIndex=1&pageSize=10"))["Flag"]);

            var learner = await AsLearner(await NewLearner("qc" + tag, RestWebFixture.OrganizaId), RestWebFixture.OrganizaId);
            Assert.Equal(200, (int)(await RestWebFixture.Post(learner, "/api/QuestionCollect/SynchrDataByModel", new { QuestionId = ids[5] }))["Code"]);
            var collected = await RestWebFixture.Get(learner, "/api/QuestionCollect/GetDataListByUserPage?keyWord=" + tag + "&pageIndex=1&pageSize=10");
            Assert.Equal(tag + " type 5", (string)collected["JsonValue"][0]["Context"]);
            Assert.Equal("reference", (string)collected["JsonValue"][0]["Solution"]);
            // The collected row's ExtenKey1 holds the id DeleteDataById takes, after which the
            // learner's collection is empty (212).
            Assert.Equal(200, (int)(await RestWebFixture.Get(learner, "/api/QuestionCollect/DeleteDataById?strIds=" + collected["JsonValue"][0]["ExtenKey1"]))["Code"]);
            Assert.Equal(212, (int)(await RestWebFixture.Get(learner, "/api/QuestionCollect/GetDataListByUserPage?pageIndex=1&pageSize=10"))["Code"]);
        }

        [Fact]
        public async Task J12_ExamAdmin()
        {
            var admin = await fx.Admin();
            var tag = Tag();
            var (category, ids) = await Bank(admin, tag);
            var learnerName = "ea" + tag;
            var learner = await NewLearner(learnerName, RestWebFixture.OrganizaId);
            // An exam without Name is refused with 209.
            Assert.Equal(209, (int)(await RestWebFixture.Post(admin, "/api/Exam/SynchrDataByModel", new { PaperType = 1 }))["Code"]);
            var examId = await Exam(admin, new { Name = "exam " + tag, PaperType = 3 }, learner, (ids[1], 50));
            Assert.Equal(200, (int)(await RestWebFixture.Post(admin, "/api/Strategy/SynchrDataByModel", new { ExamId = examId, CategoryId = category, Type = 2, Count = 1, Score = 50 }))["Code"]);

            Assert.Equal("1", (string)(await RestWebFixture.Get(admin, "/api/Exam/GetDataListByPage?keyWord=exam " + tag + "&pageIndex=1&pageSize=10"))["Flag"]);
            Assert.Equal("0", (string)(await RestWebFixture.Get(admin, "/api/Exam/GetDataTotalByPage?keyWord=exam " + tag + "&pageIndex=1&pageSize=10"))["JsonValue"][0]["ExtenKey1"]);
            var fixedList = await RestWebFixture.Get(admin, "/api/ExamQuestion/GetDataListByPage?examId=" + examId + "&keyWord=" + tag + "&pageIndex=1&pageSize=10");
            Assert.Equal(ids[1], (Guid)fixedList["JsonValue"][0]["QuestionId"]);
            // The strategy list is searched with the category id as keyword; Type comes back as
            // the string 2.
            var strategy = (await RestWebFixture.Get(admin, "/api/Strategy/GetDataListByPage?examId=" + examId + "&keyWord=" + category + "&pageIndex=1&pageSize=10"))["JsonValue"][0];
            Assert.Equal("2", (string)strategy["Type"]);
            // Another company's administrator neither changes nor deletes the strategy.
            var other = await fx.ClientAs(Guid.NewGuid(), 1, companyId: Guid.NewGuid());
            // Role 1 in a new company; SynchrDataByModel, SynchrDataByList and DeleteDataById are
            // each refused with 211, and the re-read strategy keeps Type 2.
            var changed = new { StrategyId = strategy["StrategyId"], ExamId = examId, CategoryId = category, Type = 1, Count = 9, Score = 1 };
            Assert.Equal(211, (int)(await RestWebFixture.Post(other, "/api/Strategy/SynchrDataByModel", changed))["Code"]);
            Assert.Equal(211, (int)(await RestWebFixture.Post(other, "/api/Strategy/SynchrDataByList", new[] { changed }))["Code"]);
            Assert.Equal(211, (int)(await RestWebFixture.Get(other, "/api/Strategy/DeleteDataById?strIds=" + strategy["StrategyId"]))["Code"]);
            Assert.Equal("2", (string)(await RestWebFixture.Get(admin, "/api/Strategy/GetDataListByPage?examId=" + examId + "&keyWord=" + category + "&pageIndex=1&pageSize=10"))["JsonValue"][0]["Type"]);
            var grants = await RestWebFixture.Get(admin, "/api/ExamEmpower/GetDataListByPage?examId=" + examId + "&keyWord=" + learnerName + "&pageIndex=1&pageSize=10");
            // ExtenKey1 of a grant row carries the granted learner's name.
            Assert.Equal(learnerName, (string)grants["JsonValue"][0]["ExtenKey1"]);

            Assert.Equal(200, (int)(await RestWebFixture.Get(admin, "/api/Exam/DeleteDataById?strIds=" + examId))["Code"]);
            Assert.Equal(212, (int)(await RestWebFixture.Get(admin, "/api/Exam/GetDataListByPage?keyWord=exam " + tag + "&pageIndex=1&pageSize=10"))["Code"]);
        }

        /// <summary>
        /// Sits a password exam: hidden until verified, a paper of two fixed questions plus one
        /// drawn by strategy, solutions withheld, and no second sitting under JoinCount 1.
        /// </summary>
        [Fact]
        public async Task J13_TakeExam()
        {
            var admin = await fx.Admin();
            var tag = Tag();
            var (category, ids) = await Bank(admin, tag);
            // No grant is made, so access comes only from the password 1234.
            var examId = await Exam(admin, new { Name = "take " + tag, PaperType = 3, Password = 1234, JoinCount = 1 }, Guid.Empty, (ids[1], 50), (ids[5], 30));
            await RestWebFixture.Post(admin, "/api/Strategy/SynchrDataByModel", new { ExamId = examId, CategoryId = category, Type = 2, Count = 1, Score = 20 });
            var userId = await NewLearner("tk" + tag, RestWebFixture.OrganizaId);
            var learner = await AsLearner(userId, RestWebFixture.OrganizaId);

            Assert.Equal(212, (int)(await RestWebFixture.Get(learner, "/api/Exam/GetDataListByUserPage?keyWord=" + tag + "&pageIndex=1&pageSize=10"))["Code"]);
            Assert.Null(await Paper(learner, examId));
            Assert.Equal(202, (int)(await RestWebFixture.Get(learner, "/api/Exam/VerifiEmpowerByUser?examId=" + examId + "&password=1"))["Code"]);
            Assert.Equal(200, (int)(await RestWebFixture.Get(learner, "/api/Exam/VerifiEmpowerByUser?examId=" + examId + "&password=1234"))["Code"]);
            Assert.Equal("1", await GrantState(learner, tag));

            var paper = await Paper(learner, examId);
            // Fixed questions come in their Sort order, then the strategy draw: Type 2 Count 1 in
            // this category can only pick the Bank multiple question ids[2].
            Assert.Equal(new[] { ids[1], ids[5], ids[2] }, paper.Select(q => (Guid)q["QuestionId"]));
            // Solutions are blanked on the paper; the essay's Items is empty while the single
            // keeps A||B.
            Assert.All(paper, q => Assert.Equal("", (string)q["Solution"]));
            Assert.Equal("", (string)paper[1]["Items"]);
            Assert.Equal("A||B", (string)paper[0]["Items"]);
            // The single is answered A, the multiple B and the essay with text.
            Assert.Equal(200, (int)(await Submit(learner, paper, t => t == 1 ? "A" : t == 2 ? "B" : "essay")).Value<int>("Code"));
            // With JoinCount 1 used up, state 3 and no paper; the admin's prv=1 preview still
            // succeeds.
            Assert.Equal("3", await GrantState(learner, tag));
            Assert.Null(await Paper(learner, examId));
            Assert.Equal(200, (int)(await RestWebFixture.Get(admin, "/api/Exam/GetDataByUser?prv=1&examId=" + examId))["Code"]);
        }

        [Fact]
        public async Task J14_RecordsAndMarking()
        {
            var admin = await fx.Admin();
            var tag = Tag();
            var (_, ids) = await Bank(admin, tag);
            var name = "mk" + tag;
            var userId = await NewLearner(name, RestWebFixture.OrganizaId);
            var learner = await AsLearner(userId, RestWebFixture.OrganizaId);
            // A fixed single worth 40 and an essay worth 60; FractionPass 60 and Credit 5 decide
            // the outcome after marking, and JoinCount 2 leaves a sitting for later.
            var examId = await Exam(admin, new { Name = "mark " + tag, PaperType = 1, FractionPass = 60, Credit = 5, JoinCount = 2, IsSelet = true }, userId, (ids[1], 40), (ids[5], 60));
            await Submit(learner, await Paper(learner, examId), t => t == 1 ? "A" : "my essay");

            var mine = await RestWebFixture.Get(learner, "/api/ExamRecord/GetDataListByUserPage?keyWord=" + tag + "&pageIndex=1&pageSize=10");
            // Right after submitting only the single is scored, so Score 40 and State 1 until the
            // essay is marked.
            Assert.Equal(1, (int)mine["JsonValue"][0]["State"]);
            Assert.Equal(40, (int)mine["JsonValue"][0]["Score"]);
            var records = await RestWebFixture.Get(admin, "/api/ExamRecord/GetDataListByPage?examId=" + examId + "&keyWord=" + name + "&state=1&pageIndex=1&pageSize=10");
            var recordId = (string)records["JsonValue"][0]["ExamRecordId"];
            var marking = JArray.Parse((string)(await RestWebFixture.Get(admin, "/api/ExamRecord/GetDataByMark?examRecordId=" + recordId))["Flag"]);
            // ExtenKey2 reads 1 for the auto-scored single and 0 for the unmarked essay, whose
            // ExtenKey1 holds the learner's answer beside the reference Solution.
            Assert.Equal(new[] { "1", "0" }, marking.Select(q => (string)q["ExtenKey2"]));
            Assert.Equal("my essay", (string)marking[1]["ExtenKey1"]);
            Assert.Equal("reference", (string)marking[1]["Solution"]);
            // The essay is marked by setting ExtenKey2 to 1, ExtenKey3 to its score 60 and
            // ExtenKey5 to a remark, then the whole array is posted back.
            marking[1]["ExtenKey2"] = "1";
            marking[1]["ExtenKey3"] = "60";
            marking[1]["ExtenKey5"] = "good";
            Assert.Equal(200, (int)(await RestWebFixture.Post(admin, "/api/ExamRecord/SubmitMarkExamRecordByUser", marking))["Code"]);

            var shown = await RestWebFixture.Get(learner, "/api/ExamRecord/GetDataByUser?examRecordId=" + recordId);
            // 40 + 60 gives Score 100, which passes FractionPass 60; State becomes 2 and ExtenKey4
            // shows Credit 5, which is also added to the user row.
            Assert.Equal((100, true, 2, "5"), ((int)shown["JsonValue"]["Score"], (bool)shown["JsonValue"]["IsPass"], (int)shown["JsonValue"]["State"], (string)shown["JsonValue"]["ExtenKey4"]));
            // Once marked, the learner's view shows solutions again, and the essay carries the
            // remark.
            Assert.Equal("A", (string)JArray.Parse((string)shown["Flag"])[0]["Solution"]);
            Assert.Equal(("good", "reference"), ((string)JArray.Parse((string)shown["Flag"])[1]["ExtenKey5"], (string)JArray.Parse((string)shown["Flag"])[1]["Solution"]));
            using (var context = new Elvevo_Cloud_BaseContext())
                Assert.Equal(5, context.MC_User.Single(u => u.UserId == userId).Credit);
            // The core totals for this user read 1 and 1 after the one marked sitting.
            var total = await new MC_ExamRecordCore().GetExamRecordTotalByUserAsync(RestWebFixture.CompanyId, userId);
            Assert.Equal(("1", "1"), (total.ExtenKey1, total.ExtenKey2));
            // JoinCount 2: one sitting leaves another
            Assert.Equal("1", await GrantState(learner, tag));
        }

        /// <summary>
        /// PaperType 2 draws per strategy from the category's questions of the strategy Type,
        /// leaving out the fixed one, up to Count; an all-objective paper is scored on submit.
        /// </summary>
        [Fact]
        public async Task RandomPaperDrawsPerStrategyAndObjectivePaperIsScoredAtOnce()
        {
            var admin = await fx.Admin();
            var tag = Tag();
            var (category, ids) = await Bank(admin, tag);
            var (_, more) = await Bank(admin, tag + "b");
            var userId = await NewLearner("rd" + tag, RestWebFixture.OrganizaId);
            var learner = await AsLearner(userId, RestWebFixture.OrganizaId);
            // A second single question with answer B joins the category, so the strategy has
            // exactly one question left once the fixed ids[1] is left out.
            await RestWebFixture.Post(admin, "/api/Question/SynchrDataByModel", new { CategoryId = category, Type = 1, Context = tag + " single2", Items = "A||B", Solution = "B" });
            var examId = await Exam(admin, new { Name = "rand " + tag, PaperType = 2, FractionPass = 10, Credit = 3 }, userId, (ids[1], 50));
            await RestWebFixture.Post(admin, "/api/Strategy/SynchrDataByModel", new { ExamId = examId, CategoryId = category, Type = 1, Count = 5, Score = 10 });

            // only the category's single questions, without the fixed one, at most Count
            var paper = await Paper(learner, examId);
            Assert.Equal(new[] { tag + " single2" }, paper.Select(q => (string)q["Context"]));
            // Count 5 finds only single2, and its ExtenKey4 shows the strategy Score 10.
            Assert.Equal("10", (string)paper[0]["ExtenKey4"]);

            // right answer scores at once; the unanswered question leaves no record
            paper.Add(JObject.FromObject(new { QuestionId = more[2], ExtenKey1 = examId.ToString(), Type = 2 }));
            // A question from the other bank is appended and answered null; the single is answered
            // with lower-case b and a trailing space, accepted as B, and the submit still
            // succeeds.
            Assert.Equal(200, (int)(await Submit(learner, paper, t => t == 1 ? "b " : null))["Code"]);
            var record = (await RestWebFixture.Get(learner, "/api/ExamRecord/GetDataListByUserPage?keyWord=rand " + tag + "&pageIndex=1&pageSize=10"))["JsonValue"][0];
            // Score 10 meets FractionPass 10, so the record is passed with State 2 and no marking
            // step, one answered and one right, and Credit 3 reaches the user.
            Assert.Equal((10, 1, 1, 0, 2, true), ((int)record["Score"], (int)record["AnswerCount"], (int)record["PassCount"], (int)record["ErrorCount"], (int)record["State"], (bool)record["IsPass"]));
            using (var context = new Elvevo_Cloud_BaseContext())
                Assert.Equal(3, context.MC_User.Single(u => u.UserId == userId).Credit);
        }

        [Fact]
        public async Task GrantStateFollowsJoinCountMakeUpAndOrganisation()
        {
            var admin = await fx.Admin();
            var tag = Tag();
            var (_, ids) = await Bank(admin, tag);
            var organizaId = Guid.NewGuid();
            var userId = await NewLearner("gs" + tag, organizaId);
            var learner = await AsLearner(userId, organizaId);
            // Sit builds an exam of the single question worth 100, grants it to the organisation
            // (Type 2) or to the learner (Type 1), and submits the given answer for every
            // question.
            async Task<Guid> Sit(string name, object exam, string answer, Guid grantee)
            {
                var examId = await Exam(admin, exam, Guid.Empty, (ids[1], 100));
                await RestWebFixture.Post(admin, "/api/ExamEmpower/SynchrDataByList", new[] { new { ExamId = examId, ObjectId = grantee, Type = grantee == organizaId ? 2 : 1 } });
                Assert.Equal(200, (int)(await Submit(learner, await Paper(learner, examId), t => answer))["Code"]);
                return examId;
            }
            // granted to the organisation: the sitting gives the learner an own grant, which then rules
            var once = await Sit("one" + tag, new { Name = "one" + tag, JoinCount = 1, PaperType = 1 }, "A", organizaId);
            // Granted through the organisation with JoinCount 1, the one sitting leads to state 3,
            // no paper, and 211 for a further submit.
            Assert.Equal("3", await GrantState(learner, "one" + tag));
            Assert.Null(await Paper(learner, once));
            Assert.Equal(211, (int)(await RestWebFixture.Post(learner, "/api/Exam/SubmitExamByUser", new[] { new { QuestionId = ids[1], ExtenKey1 = once.ToString(), ExtenKey2 = "A" } }))["Code"]);
            // JoinCount 0 leaves state 1 after a sitting.
            await Sit("free" + tag, new { Name = "free" + tag, JoinCount = 0, PaperType = 1 }, "A", userId);
            Assert.Equal("1", await GrantState(learner, "free" + tag));
            // With IsMakeUp and FractionPass 100, answering B fails and gives state 2; answering A
            // on the next exam passes and gives 3.
            await Sit("makeup" + tag, new { Name = "makeup" + tag, IsMakeUp = true, FractionPass = 100, PaperType = 1 }, "B", userId);
            Assert.Equal("2", await GrantState(learner, "makeup" + tag));
            await Sit("passed" + tag, new { Name = "passed" + tag, IsMakeUp = true, FractionPass = 100, PaperType = 1 }, "A", userId);
            Assert.Equal("3", await GrantState(learner, "passed" + tag));
        }
    }
}
