/*
 * Runs the mobile host from a second WebApplicationFactory while the shared fixture's RestWeb host
 * creates users, courses and exams. A learner made through RestWeb signs in through RestMobile,
 * and the returned token is then used against both hosts. Each test tags its data with a fresh
 * GUID prefix so runs don't collide in the shared database. Results are checked both from API
 * replies and by reading tables directly through a new Elvevo_Cloud_BaseContext.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc.Testing;
using Newtonsoft.Json.Linq;
using Xunit;
using Elvevo.Cloud.Comm;
using Elvevo.Cloud.Data.Context;
using static Elvevo.Cloud.Tests.RestWebFixture;

namespace Elvevo.Cloud.Tests
{
    /// <summary>
    /// J15: RestMobile, built from its own Program and Startup beside RestWeb, on the same SQLite file.
    /// </summary>
    [Collection("RestWeb")]
    public class MobileTests
    {
        private readonly RestWebFixture fx;
        /// <summary>
        /// Static, so one mobile host serves every test in the class.
        /// </summary>
        private static readonly WebApplicationFactory<RestMobile.Program> mobile = new WebApplicationFactory<RestMobile.Program>();

        public MobileTests(RestWebFixture fixture)
        {
            fx = fixture;
        }

        /// <summary>
        /// Creates a learner in the seed organization through the admin RestWeb client, storing the
        /// MD5 hash of "pw". The create reply is not read, so the UserId is then looked up by email
        /// in the database. Single throws if the email is absent or duplicated, so each tag must be
        /// unique per call.
        /// </summary>
        private async Task<(Guid id, string email)> NewLearner(string tag)
        {
            var email = "mob-" + tag + "@x.test";
            await Post(await fx.Admin(), "/api/User/SynchrDataByModel", new { Email = email, FullName = "Mobile", Pwd = Utils.MD5("pw"), RoleId = Elvevo_Cloud_BaseContext.SeedLearnerRoleId, OrganizaId });
            using (var context = new Elvevo_Cloud_BaseContext())
                return (context.MC_User.Single(u => u.Email == email).UserId, email);
        }

        /// <summary>
        /// Uses a fresh mobile client each time. The X-Real-IP header supplies the address the
        /// sign-in test later expects to find in LoginIp. Email and pwd are inserted into the query
        /// string as they are, so they must not contain characters such as &amp; or +.
        /// </summary>
        private static async Task<JObject> SignIn(string email, string pwd)
        {
            var client = mobile.CreateClient();
            client.DefaultRequestHeaders.Add("X-Real-IP", "10.1.2.3");
            return await Get(client, $"/api/User/GetUserByLogin?email={email}&pwd={pwd}");
        }

        [Fact]
        public async Task SignIn_ReturnsUserAndTokenAndRecordsLogin_RefusesWrongPassword()
        {
            var tag = Guid.NewGuid().ToString("N").Substring(0, 8);
            var (id, email) = await NewLearner(tag);
            // An empty password gets 209 and a wrong hash gets 212.
            Assert.Equal(209, (int)(await SignIn(email, ""))["Code"]);
            Assert.Equal(212, (int)(await SignIn(email, Utils.MD5("bad")))["Code"]);
            var login = await SignIn(email, Utils.MD5("pw"));
            Assert.Equal("Mobile", (string)login["JsonValue"]["FullName"]);

            var rest = fx.Factory.CreateClient();
            // The token the mobile sign-in returns in Flag is also accepted by the RestWeb host.
            rest.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", (string)login["Flag"]);
            Assert.Equal(email, (string)(await Get(rest, "/api/User/GetUserInfo"))["JsonValue"]["Email"]);
            // The test does not assume LoginIp is stored by the time sign-in replies. It polls up
            // to 50 times at 100 ms, about five seconds, before failing.
            for (int i = 0; i < 50; i++)
            {
                using (var context = new Elvevo_Cloud_BaseContext())
                {
                    if (context.MC_User.Single(u => u.UserId == id).LoginIp == "10.1.2.3")
                        return;
                }
                await Task.Delay(100);
            }
            Assert.Fail("the login IP was not stored");
        }

        [Fact]
        public async Task WithItsToken_ALearnerStudiesACourse_TakesAnExam_ChangesPassword()
        {
            var admin = await fx.Admin();
            var tag = Guid.NewGuid().ToString("N").Substring(0, 8);
            var (id, email) = await NewLearner(tag);
            var (course, chapters) = await CourseTests.NewCourse(admin, "mob" + tag);
            var token = (string)(await SignIn(email, Utils.MD5("pw")))["Flag"];
            var client = mobile.CreateClient();
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);

            // Before the learner is granted the course, the list call gets 212. A wrong course
            // password gets 202, 1234 gets 200, and after that state 0 lists the course.
            Assert.Equal(212, (int)(await Get(client, "/api/Course/GetDataListByUserPage?state=0&pageIndex=1&pageSize=10"))["Code"]);
            Assert.Equal(202, (int)(await Get(client, $"/api/Course/VerifiEmpowerByUser?courseId={course}&password=1"))["Code"]);
            Assert.Equal(200, (int)(await Get(client, $"/api/Course/VerifiEmpowerByUser?courseId={course}&password=1234"))["Code"]);
            var list = await Get(client, "/api/Course/GetDataListByUserPage?state=0&pageIndex=1&pageSize=10");
            Assert.Equal("永久有效课程", (string)list["JsonValue"][0]["ExtenKey6"]);
            // A state of 99 still gets 212 even though state 0 now lists the course.
            Assert.Equal(212, (int)(await Get(client, "/api/Course/GetDataListByUserPage?state=99&pageIndex=1&pageSize=10"))["Code"]);

            var opened = await Get(client, $"/api/Course/GetDataByUser?courseId={course}");
            // Opening the course returns the course record id in JsonValue.ExtenKey1. Flag is a
            // JSON array of chapters, and each chapter's ExtenKey1 is itself a JSON string listing
            // its wares, hence the second parse.
            var recordId = (string)opened["JsonValue"]["ExtenKey1"];
            var cw = JArray.Parse((string)opened["Flag"])[0];
            var cwList = JArray.Parse((string)cw["ExtenKey1"]);
            Assert.Equal(200, (int)(await Get(client, "/api/Ware/GetDataById?wareId=" + cwList[0]["WareId"]))["Code"]);
            // Reports 30 as the duration for the first ware of the first chapter. After that, the
            // learner's ware-record listing for this course record reports a count of "1" in Flag.
            Assert.Equal(200, (int)(await Post(client, "/api/WareRecord/UpdateDuration", new { CourseRecordId = recordId, CourseId = course, ChapterId = cw["ChapterId"], ChapterWareId = cwList[0]["ChapterWareId"], WareId = cwList[0]["WareId"], Duration = 30 }))["Code"]);
            Assert.Equal("1", (string)(await Get(client, $"/api/WareRecord/GetDataByUser?courseRecordId={recordId}&pageIndex=1&pageSize=10"))["Flag"]);
            // Another learner's report does not reach this learner's record.
            var other = mobile.CreateClient();
            // A second learner, tagged tag + "o", signs in on its own mobile client.
            other.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", (string)(await SignIn((await NewLearner(tag + "o")).email, Utils.MD5("pw")))["Flag"]);
            // This report sends the first learner's record id, omits WareId and is expected to get
            // 211.
            Assert.Equal(211, (int)(await Post(other, "/api/WareRecord/UpdateDuration", new { CourseRecordId = recordId, CourseId = course, ChapterId = cw["ChapterId"], ChapterWareId = cwList[0]["ChapterWareId"], Duration = 30 }))["Code"]);
            // Reopening the course shows recordId in ExtenKey2, so the learner's record is still
            // the same one.
            Assert.Equal(recordId, (string)(await Get(client, $"/api/Course/GetDataByUser?courseId={course}"))["JsonValue"]["ExtenKey2"]);

            // The reply's Flag holds the new exam id, which later calls use.
            var exam = (string)(await Post(admin, "/api/Exam/SynchrDataByModel", new { Name = "mob" + tag, PaperType = 1, Password = 77, JoinCount = 1, FractionPass = 1 }))["Flag"];
            var question = Guid.NewGuid();
            // A single question of Type 1 with items A and B joined by ||, and the answer A, is
            // linked to the exam at 5 points.
            await Post(admin, "/api/Question/SynchrDataByModel", new { QuestionId = question, Type = 1, Context = "mob" + tag, Items = "A||B", Solution = "A" });
            await Post(admin, "/api/ExamQuestion/SynchrDataByList", new[] { new { ExamId = exam, QuestionId = question, Score = 5 } });
            Assert.Equal(200, (int)(await Get(client, $"/api/Exam/VerifiEmpowerByUser?examId={exam}&password=77"))["Code"]);
            Assert.Equal("1", (string)(await Get(client, $"/api/Exam/GetDataListByUserPage?keyWord=mob{tag}&pageIndex=1&pageSize=10"))["Flag"]);
            var paper = JArray.Parse((string)(await Get(client, $"/api/Exam/GetDataByUser?examId={exam}"))["Flag"]);
            // The paper the learner sees has Solution blanked.
            Assert.Equal("", (string)paper[0]["Solution"]);
            // ExtenKey1 carries the exam id and ExtenKey2 the chosen answer. Because the learner
            // is new, Single finds exactly one exam record, and it should hold the full 5 points.
            Assert.Equal(200, (int)(await Post(client, "/api/Exam/SubmitExamByUser", new[] { new { QuestionId = question, ExtenKey1 = exam, ExtenKey2 = "A" } }))["Code"]);
            using (var context = new Elvevo_Cloud_BaseContext())
                Assert.Equal(5, context.MC_ExamRecord.Single(r => r.UserId == id).Score);

            // A wrong old password gets 201, the right one gets 200, and the new hash then signs
            // in.
            Assert.Equal(201, (int)(await Get(client, $"/api/User/UpdatePwd?oldPwd=x&newPwd={Utils.MD5("new")}"))["Code"]);
            Assert.Equal(200, (int)(await Get(client, $"/api/User/UpdatePwd?oldPwd={Utils.MD5("pw")}&newPwd={Utils.MD5("new")}"))["Code"]);
            Assert.Equal(200, (int)(await SignIn(email, Utils.MD5("new")))["Code"]);
        }
    }
}
