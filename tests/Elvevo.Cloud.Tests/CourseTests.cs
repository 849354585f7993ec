/*
 * Drives the course, chapter, ware, chapter-ware, grant, study record, comment, note and notice
 * endpoints end to end over HTTP, reading each reply as a JObject whose Code, Flag and JsonValue
 * the assertions inspect. Rows with no create route here, learners and a course of another
 * company, are written straight through the data context before clients act on them. Every test
 * suffixes its names with Tag so keyword searches only match its own rows in the database the
 * RestWeb collection shares. NewCourse builds the course most tests start from, and Learner adds
 * the users whose clients exercise the per-user rules.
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
using static Elvevo.Cloud.Tests.RestWebFixture;

namespace Elvevo.Cloud.Tests
{
    /// <summary>
    /// J7 course admin, J8 course study, J9 comments and notes, J10 notices.
    /// </summary>
    [Collection("RestWeb")]
    public class CourseTests
    {
        /// <summary>
        /// Shared by every test class in the RestWeb collection; it hands out the admin client and
        /// clients that act as a given user, role, organisation and company.
        /// </summary>
        private readonly RestWebFixture fx;

        public CourseTests(RestWebFixture fixture)
        {
            fx = fixture;
        }

        /// <summary>
        /// The N format gives 32 hex digits without hyphens, so the first 8 are a short random
        /// suffix; it keeps searches such as keyWord={name} from matching rows left by other tests.
        /// </summary>
        private static string Tag() => Guid.NewGuid().ToString("N").Substring(0, 8);

        /// <summary>A learner row (the course record list joins on it) and its client.</summary>
        private async Task<(Guid, HttpClient)> Learner(Guid organizaId, string name)
        {
            var id = Guid.NewGuid();
            // The user is inserted directly into the fixture's CompanyId and the given
            // organisation with the seeded learner role, and the client below is built for the
            // same id, organisation and role, so the caller the API sees matches the stored row.
            using (var context = new Elvevo_Cloud_BaseContext())
            {
                context.MC_User.Add(new MC_User { UserId = id, CompanyId = CompanyId, OrganizaId = organizaId, RoleId = Elvevo_Cloud_BaseContext.SeedLearnerRoleId, Email = name + "@x.test", Pwd = "p", FullName = name, CreateTime = DateTime.Now, UpdateTime = DateTime.Now });
                await context.SaveChangesAsync();
            }
            // ClientAs gets 4 as its second argument, the value ExamTests also stores as RoleType
            // on its learner rows; the grants test passes a fresh organisation here to check
            // organisation grants.
            return (id, await fx.ClientAs(id, 4, organizaId, Elvevo_Cloud_BaseContext.SeedLearnerRoleId));
        }

        /// <summary>A course with two chapters (posted out of order), each holding one chapter-ware of one ware.</summary>
        internal static async Task<(string course, JArray chapters)> NewCourse(HttpClient admin, string name, int limitType = 1)
        {
            // The create reply returns the new course id in Flag. Password 1234 is what the study
            // test must later give to VerifiEmpowerByUser, and LimitType is the only field callers
            // vary.
            var course = (string)(await Post(admin, "/api/Course/SynchrDataByModel", new { Name = name, Duration = 100, Password = 1234, LimitType = limitType, EndNum = 30 }))["Flag"];
            // C2 is posted before C1 so the list read back proves chapters come ordered by Sort,
            // not by insertion: chapters[0] is C1 and chapters[1] is C2, which callers index on.
            Assert.Equal(200, (int)(await Post(admin, "/api/Chapter/SynchrDataByModel", new { Name = "C2", Sort = 2, CourseId = course }))["Code"]);
            Assert.Equal(200, (int)(await Post(admin, "/api/Chapter/SynchrDataByModel", new { Name = "C1", Sort = 1, CourseId = course }))["Code"]);
            var chapters = (JArray)(await Get(admin, "/api/Chapter/GetDataListByCourseId?courseId=" + course))["JsonValue"];
            // The ware create reply carries no id, so the next call finds the ware again by its
            // tagged name; the suffix keeps that search to exactly this ware, and JsonValue[0] is
            // taken unchecked.
            Assert.Equal(200, (int)(await Post(admin, "/api/Ware/SynchrDataByModel", new { Name = name + "-w", Type = 1, Context = "text", Duration = 60 }))["Code"]);
            var ware = (string)(await Get(admin, $"/api/Ware/GetDataListByPage?keyWord={name}-w&pageIndex=1&pageSize=10"))["JsonValue"][0]["WareId"];
            // Both chapters get a chapter-ware named after the chapter plus -cw, such as C1-cw,
            // pointing at the one ware; each reply echoes the course id in Flag.
            foreach (var chapter in chapters)
                Assert.Equal(course, (string)(await Post(admin, "/api/ChapterWare/SynchrDataByModel", new { Name = chapter["Name"] + "-cw", CourseId = course, ChapterId = chapter["ChapterId"], WareId = ware, Duration = 60 }))["Flag"]);
            return (course, chapters);
        }

        /// <summary>
        /// Walks the admin side: list and totals, chapter-ware search, a batch of wares, a user
        /// grant made and removed, and finally deletion of a chapter-ware and then its chapter.
        /// </summary>
        [Fact]
        public async Task CourseAdmin_Course_Chapter_Ware_ChapterWare_Empower()
        {
            var admin = await fx.Admin();
            var name = "J7" + Tag();
            var (course, chapters) = await NewCourse(admin, name);
            Assert.Equal(new[] { "C1", "C2" }, chapters.Select(c => (string)c["Name"]));

            var list = await Get(admin, $"/api/Course/GetDataListByPage?keyWord={name}&pageIndex=1&pageSize=10");
            // Flag of a page reply holds the total match count as a string, here 1 because the
            // tagged name matches one course.
            Assert.Equal("1", (string)list["Flag"]);
            // The totals row for this freshly built course carries "0" in ExtenKey1.
            Assert.Equal("0", (string)(await Get(admin, $"/api/Course/GetDataTotalByPage?keyWord={name}&pageIndex=1&pageSize=10"))["JsonValue"][0]["ExtenKey1"]);
            // chapters[1] is C2 thanks to the Sort order, so the keyword C2-cw together with that
            // chapter id narrows the search to one chapter-ware.
            var cws = await Get(admin, $"/api/ChapterWare/GetDataListByPage?keyWord=C2-cw&chapterId={chapters[1]["ChapterId"]}&pageIndex=1&pageSize=10");
            Assert.Equal("1", (string)cws["Flag"]);
            var ware = await Get(admin, "/api/Ware/GetDataById?wareId=" + cws["JsonValue"][0]["WareId"]);
            Assert.Equal(name + "-w", (string)ware["JsonValue"]["Name"]);

            // The batch endpoint takes its wares as a JSON array string inside the ExtenKey1 of
            // one model; the Type 4 entry's Context of /v.mp4 comes back as its Url, as the
            // assertion below checks.
            var batch = "[{\"Name\":\"" + name + "-b1\",\"Type\":1,\"Context\":\"t\",\"Duration\":5},{\"Name\":\"" + name + "-b2\",\"Type\":4,\"Context\":\"/v.mp4\",\"Duration\":5}]";
            Assert.Equal(200, (int)(await Post(admin, "/api/Ware/SynchrDataByBatch", new { Name = "batch", CategoryId = Guid.NewGuid(), ExtenKey1 = batch }))["Code"]);
            var wares = await Get(admin, $"/api/Ware/GetDataListByPage?keyWord={name}-b&pageIndex=1&pageSize=10");
            Assert.Equal("/v.mp4", (string)wares["JsonValue"].Single(w => (string)w["Name"] == name + "-b2")["Url"]);

            var (learnerId, _) = await Learner(OrganizaId, name);
            // Type 1 grants the course to a single user named by ObjectId; the grants test uses
            // Type 2 with an organisation id instead.
            Assert.Equal(200, (int)(await Post(admin, "/api/CourseEmpower/SynchrDataByList", new[] { new { CourseId = course, ObjectId = learnerId, Type = 1 } }))["Code"]);
            var empowers = await Get(admin, $"/api/CourseEmpower/GetDataListByPage?keyWord={name}&courseId={course}&pageIndex=1&pageSize=10");
            // The grant list, searched by the learner's name, reports that name in ExtenKey1.
            Assert.Equal(name, (string)empowers["JsonValue"][0]["ExtenKey1"]);
            Assert.Equal(200, (int)(await Get(admin, "/api/CourseEmpower/DeleteDataById?strIds=" + empowers["JsonValue"][0]["CourseEmpowerId"]))["Code"]);
            // With the only grant removed the list replies 212, the code these tests expect
            // wherever a list has no rows.
            Assert.Equal(212, (int)(await Get(admin, $"/api/CourseEmpower/GetDataListByPage?courseId={course}&pageIndex=1&pageSize=10"))["Code"]);
            // The chapter-ware goes first, then its chapter C2, leaving C1 as the course's single
            // chapter.
            Assert.Equal(200, (int)(await Get(admin, "/api/ChapterWare/DeleteDataById?strIds=" + cws["JsonValue"][0]["ChapterWareId"]))["Code"]);
            Assert.Equal(200, (int)(await Get(admin, "/api/Chapter/DeleteDataById?strIds=" + chapters[1]["ChapterId"]))["Code"]);
            Assert.Single((JArray)(await Get(admin, "/api/Chapter/GetDataListByCourseId?courseId=" + course))["JsonValue"]);
        }

        /// <summary>
        /// Follows one learner through a password-protected course: hidden before verifying, listed
        /// after, opened to create one study record, credited with time, and counted in the study
        /// centre.
        /// </summary>
        [Fact]
        public async Task CourseStudy_List_Open_RecordTime_Figures()
        {
            var admin = await fx.Admin();
            var name = "J8" + Tag();
            // LimitType 3 is the only difference from the course built in the admin test.
            var (course, _) = await NewCourse(admin, name, 3);
            var (learnerId, learner) = await Learner(OrganizaId, name);
            // No grant exists yet, so before the password check the learner's course list is empty
            // (212).
            Assert.Equal(212, (int)(await Get(learner, $"/api/Course/GetDataListByUserPage?keyWord={name}&pageIndex=1&pageSize=10"))["Code"]);
            // A wrong password gets 202; 1234, set by NewCourse, gets 200, and from then on the
            // course is listed for this learner.
            Assert.Equal(202, (int)(await Get(learner, $"/api/Course/VerifiEmpowerByUser?courseId={course}&password=1"))["Code"]);
            Assert.Equal(200, (int)(await Get(learner, $"/api/Course/VerifiEmpowerByUser?courseId={course}&password=1234"))["Code"]);
            var listed = (await Get(learner, $"/api/Course/GetDataListByUserPage?keyWord={name}&pageIndex=1&pageSize=10"))["JsonValue"][0];
            // No study record exists yet, so ExtenKey2 is null and ExtenKey6 holds the label
            // asserted for that case.
            Assert.Null((string)listed["ExtenKey2"]);
            Assert.Equal("还未加载", (string)listed["ExtenKey6"]);

            // Opening the course returns the record id in JsonValue.ExtenKey1 and, in Flag, the
            // chapters as a JSON string; each chapter's ExtenKey1 is itself a JSON string of its
            // chapter-wares, hence the two JArray.Parse calls. C1-cw comes first because chapters
            // keep their Sort order.
            var first = await Get(learner, "/api/Course/GetDataByUser?courseId=" + course);
            var recordId = (string)first["JsonValue"]["ExtenKey1"];
            var chapters = JArray.Parse((string)first["Flag"]);
            var chapterWare = JArray.Parse((string)chapters[0]["ExtenKey1"])[0];
            Assert.Equal("C1-cw", (string)chapterWare["Name"]);
            // ExtenKey5 begins with today's date in the same yyyy-MM-dd form built here.
            Assert.StartsWith(DateTime.Now.ToString("yyyy-MM-dd"), (string)first["JsonValue"]["ExtenKey5"]);
            // A second open reuses the record: the same id comes back, this time in ExtenKey2.
            var second = await Get(learner, "/api/Course/GetDataByUser?courseId=" + course);
            Assert.Equal(recordId, (string)second["JsonValue"]["ExtenKey2"]);

            // Two reports of 60 each add up: the ware record, the reopened chapter-ware and the
            // course record all show 120 afterwards.
            for (int i = 0; i < 2; i++)
                Assert.Equal(200, (int)(await Post(learner, "/api/WareRecord/UpdateDuration", new { CourseRecordId = recordId, ChapterId = chapters[0]["ChapterId"], ChapterWareId = chapterWare["ChapterWareId"], Duration = 60 }))["Code"]);
            // Another learner's report does not reach this learner's record.
            var (_, other) = await Learner(OrganizaId, name + "o");
            // 211 is what the tests expect when a caller acts on a row that belongs to someone
            // else; the record keeps its 120.
            Assert.Equal(211, (int)(await Post(other, "/api/WareRecord/UpdateDuration", new { CourseRecordId = recordId, ChapterId = chapters[0]["ChapterId"], ChapterWareId = chapterWare["ChapterWareId"], Duration = 60 }))["Code"]);
            var wareRecords = await Get(learner, $"/api/WareRecord/GetDataByUser?courseRecordId={recordId}&keyWord=C1&pageIndex=1&pageSize=10");
            Assert.Equal("1", (string)wareRecords["Flag"]);
            Assert.Equal(120, (int)wareRecords["JsonValue"][0]["Duration"]);
            var reopened = JArray.Parse((string)(await Get(learner, "/api/Course/GetDataByUser?courseId=" + course))["Flag"]);
            // On reopening, each chapter-ware's ExtenKey1 carries the accumulated duration as a
            // string.
            Assert.Equal("120", (string)JArray.Parse((string)reopened[0]["ExtenKey1"])[0]["ExtenKey1"]);

            var records = await Get(admin, $"/api/CourseRecord/GetDataListByPage?keyWord={name}&courseId={course}&pageIndex=1&pageSize=10");
            Assert.Equal("1", (string)records["Flag"]);
            // With 120 reported against the course Duration of 100 set in NewCourse, the record
            // shows Duration 120 and State 2.
            Assert.Equal(120, (int)records["JsonValue"][0]["Duration"]);
            Assert.Equal(2, (int)records["JsonValue"][0]["State"]);
            // Filtering the learner's list with state=2 now finds the course, with the record id
            // in ExtenKey2 and the string iszj in ExtenKey7.
            listed = (await Get(learner, $"/api/Course/GetDataListByUserPage?keyWord={name}&state=2&pageIndex=1&pageSize=10"))["JsonValue"][0];
            Assert.Equal(recordId, (string)listed["ExtenKey2"]);
            Assert.Equal("iszj", (string)listed["ExtenKey7"]);
            // The study-centre totals for this new learner read 1 and 1 in ExtenKey1 and
            // ExtenKey2.
            var home = (await Get(learner, "/api/UserHome/GetUserTotalByStudyCenter"))["JsonValue"];
            Assert.Equal(new[] { "1", "1" }, new[] { (string)home["ExtenKey1"], (string)home["ExtenKey2"] });
        }

        /// <summary>
        /// Posts a comment without Context (209) and with it, replies as admin, checks the delete
        /// labels and deletions, then adds, lists and deletes a note that only its author sees.
        /// </summary>
        [Fact]
        public async Task Comments_Replies_Notes()
        {
            var admin = await fx.Admin();
            var (course, chapters) = await NewCourse(admin, "J9" + Tag());
            var (_, learner) = await Learner(OrganizaId, "J9" + Tag());
            Assert.Equal(209, (int)(await Post(learner, "/api/CourseComment/SynchrDataByModel", new { CourseId = course }))["Code"]);
            Assert.Equal(200, (int)(await Post(learner, "/api/CourseComment/SynchrDataByModel", new { CourseId = course, Context = "good course" }))["Code"]);
            // The admin finds the learner's comment by keyword; its ExtenKey3 label differs from
            // the one on the admin's own reply below, in line with only authors being able to
            // delete.
            var comment = (await Get(admin, $"/api/CourseComment/GetDataListByUserStudyPage?keyWord=good&courseId={course}&pageIndex=1&pageSize=10"))["JsonValue"][0];
            Assert.Equal("不可删除", (string)comment["ExtenKey3"]);
            Assert.Equal(200, (int)(await Post(admin, "/api/CourseCommentReply/SynchrDataByModel", new { CourseId = course, CourseCommentId = comment["CourseCommentId"], Context = "thanks" }))["Code"]);
            var replies = await Get(admin, $"/api/CourseCommentReply/GetDataListByUserStudyPage?keyWord=than&courseCommentId={comment["CourseCommentId"]}&pageIndex=1&pageSize=10");
            Assert.Equal("可删除", (string)replies["JsonValue"][0]["ExtenKey3"]);
            Assert.Equal(200, (int)(await Get(admin, "/api/CourseCommentReply/DeleteDataById?strIds=" + replies["JsonValue"][0]["CourseCommentReplyId"]))["Code"]);
            Assert.Equal(212, (int)(await Get(admin, $"/api/CourseCommentReply/GetDataListByUserStudyPage?courseCommentId={comment["CourseCommentId"]}&pageIndex=1&pageSize=10"))["Code"]);
            // The learner removes its own comment, the same action the stranger in the ownership
            // test is refused.
            Assert.Equal(200, (int)(await Get(learner, "/api/CourseComment/DeleteDataById?strIds=" + comment["CourseCommentId"]))["Code"]);

            // A note needs a chapter and chapter-ware id, so the first chapter's chapter-ware is
            // looked up as admin.
            var cw = (await Get(admin, $"/api/ChapterWare/GetDataListByPage?chapterId={chapters[0]["ChapterId"]}&pageIndex=1&pageSize=10"))["JsonValue"][0];
            Assert.Equal(200, (int)(await Post(learner, "/api/Note/SynchrDataByModel", new { CourseId = course, ChapterId = cw["ChapterId"], ChapterWareId = cw["ChapterWareId"], Context = "my note" }))["Code"]);
            // Notes are listed per caller: the admin, who wrote none, gets an empty list (212)
            // while the learner gets one.
            Assert.Equal(212, (int)(await Get(admin, "/api/Note/GetDataListByUserPage?pageIndex=1&pageSize=10"))["Code"]);
            var notes = await Get(learner, "/api/Note/GetDataListByUserPage?keyWord=my&pageIndex=1&pageSize=10");
            Assert.Equal("1", (string)notes["Flag"]);
            Assert.Equal(200, (int)(await Get(learner, "/api/Note/DeleteDataById?strIds=" + notes["JsonValue"][0]["NoteId"]))["Code"]);
            Assert.Equal(212, (int)(await Get(learner, "/api/Note/GetDataListByUserPage?pageIndex=1&pageSize=10"))["Code"]);
        }

        /// <summary>
        /// A second learner tries to change and delete one author's comment, reply and note, the
        /// author tries to delete a chapter-ware (214, the code for a learner on a manager-only
        /// route), and another company's administrator tries to change or read this company's
        /// chapter, chapter-ware, ware and notice; every row must stay as it was.
        /// </summary>
        [Fact]
        public async Task OtherUsersAndCompanies_RowsAreNotChangedDeletedOrRead()
        {
            var admin = await fx.Admin();
            var name = "OT" + Tag();
            var (course, chapters) = await NewCourse(admin, name);
            var (_, author) = await Learner(OrganizaId, name + "a");
            var (_, stranger) = await Learner(OrganizaId, name + "b");

            // Comments, replies and notes are changed and deleted by their author only.
            await Post(author, "/api/CourseComment/SynchrDataByModel", new { CourseId = course, Context = "mine" });
            // The course is new, so the only comment on it is the author's and JsonValue[0] is
            // that one; the same holds for the reply and for the author's only note.
            var comment = (string)(await Get(author, $"/api/CourseComment/GetDataListByUserStudyPage?courseId={course}&pageIndex=1&pageSize=10"))["JsonValue"][0]["CourseCommentId"];
            await Post(author, "/api/CourseCommentReply/SynchrDataByModel", new { CourseId = course, CourseCommentId = comment, Context = "mine" });
            var reply = (string)(await Get(author, $"/api/CourseCommentReply/GetDataListByUserStudyPage?courseCommentId={comment}&pageIndex=1&pageSize=10"))["JsonValue"][0]["CourseCommentReplyId"];
            var chapter = chapters[0]["ChapterId"];
            var cws = (await Get(admin, $"/api/ChapterWare/GetDataListByPage?chapterId={chapter}&pageIndex=1&pageSize=10"))["JsonValue"][0];
            await Post(author, "/api/Note/SynchrDataByModel", new { CourseId = course, ChapterId = chapter, ChapterWareId = cws["ChapterWareId"], Context = "mine" });
            var note = (string)(await Get(author, "/api/Note/GetDataListByUserPage?pageIndex=1&pageSize=10"))["JsonValue"][0]["NoteId"];
            // Passing the author's row id asks SynchrDataByModel to change that row, which the
            // stranger is refused with 211; the deletes that follow are refused the same way.
            Assert.Equal(211, (int)(await Post(stranger, "/api/CourseComment/SynchrDataByModel", new { CourseCommentId = comment, CourseId = course, Context = "changed" }))["Code"]);
            Assert.Equal(211, (int)(await Post(stranger, "/api/CourseCommentReply/SynchrDataByModel", new { CourseCommentReplyId = reply, CourseCommentId = comment, CourseId = course, Context = "changed" }))["Code"]);
            Assert.Equal(211, (int)(await Post(stranger, "/api/Note/SynchrDataByModel", new { NoteId = note, CourseId = course, ChapterId = chapter, ChapterWareId = cws["ChapterWareId"], Context = "changed" }))["Code"]);
            Assert.Equal(211, (int)(await Get(stranger, "/api/CourseComment/DeleteDataById?strIds=" + comment))["Code"]);
            Assert.Equal(211, (int)(await Get(stranger, "/api/CourseCommentReply/DeleteDataById?strIds=" + reply))["Code"]);
            Assert.Equal(211, (int)(await Get(stranger, "/api/Note/DeleteDataById?strIds=" + note))["Code"]);
            // Reading back as the author shows all three rows still hold mine.
            Assert.Equal("mine", (string)(await Get(author, $"/api/CourseComment/GetDataListByUserStudyPage?courseId={course}&pageIndex=1&pageSize=10"))["JsonValue"][0]["Context"]);
            Assert.Equal("mine", (string)(await Get(author, $"/api/CourseCommentReply/GetDataListByUserStudyPage?courseCommentId={comment}&pageIndex=1&pageSize=10"))["JsonValue"][0]["Context"]);
            Assert.Equal("mine", (string)(await Get(author, "/api/Note/GetDataListByUserPage?pageIndex=1&pageSize=10"))["JsonValue"][0]["Context"]);

            // Chapters, chapter-wares, wares and notices of one company are out of another's reach;
            // chapter-wares are changed by managers only.
            Assert.Equal(214, (int)(await Get(author, "/api/ChapterWare/DeleteDataById?strIds=" + cws["ChapterWareId"]))["Code"]);
            Assert.Equal(200, (int)(await Post(admin, "/api/Notify/SynchrDataByModel", new { Title = name, Context = "body" }))["Code"]);
            // pageSize=2 is enough because the tagged title matches a single notice.
            var notify = (string)(await Get(admin, $"/api/Notify/GetDataListByPage?keyWord={name}&pageIndex=1&pageSize=2"))["JsonValue"][0]["NotifyId"];
            // A fresh user id with 1 as second argument and a new company id acts as the
            // administrator of another company.
            var other = await fx.ClientAs(Guid.NewGuid(), 1, companyId: Guid.NewGuid());
            Assert.Equal(211, (int)(await Post(other, "/api/Chapter/SynchrDataByModel", new { ChapterId = chapter, CourseId = course, Name = "changed" }))["Code"]);
            Assert.Equal(211, (int)(await Post(other, "/api/ChapterWare/SynchrDataByModel", new { ChapterWareId = cws["ChapterWareId"], CourseId = course, ChapterId = chapter, WareId = cws["WareId"], Name = "changed" }))["Code"]);
            Assert.Equal(211, (int)(await Post(other, "/api/Ware/SynchrDataByModel", new { WareId = cws["WareId"], Name = "changed" }))["Code"]);
            Assert.Equal(211, (int)(await Post(other, "/api/Notify/SynchrDataByModel", new { NotifyId = notify, Title = "changed", Context = "body" }))["Code"]);
            Assert.Equal(211, (int)(await Get(other, "/api/Notify/GetDataById?notifyId=" + notify))["Code"]);
            Assert.Equal(211, (int)(await Get(other, "/api/Chapter/DeleteDataById?strIds=" + chapter))["Code"]);
            Assert.Equal(211, (int)(await Get(other, "/api/ChapterWare/DeleteDataById?strIds=" + cws["ChapterWareId"]))["Code"]);
            Assert.Equal(211, (int)(await Get(other, "/api/Ware/DeleteDataById?strIds=" + cws["WareId"]))["Code"]);
            Assert.Equal(211, (int)(await Get(other, "/api/Notify/DeleteDataById?strIds=" + notify))["Code"]);
            // The admin re-reads every row to prove the refused calls changed nothing: the title,
            // both chapter names in Sort order, the ware name and C1-cw.
            Assert.Equal(name, (string)(await Get(admin, "/api/Notify/GetDataById?notifyId=" + notify))["JsonValue"]["Title"]);
            Assert.Equal(new[] { "C1", "C2" }, ((JArray)(await Get(admin, "/api/Chapter/GetDataListByCourseId?courseId=" + course))["JsonValue"]).Select(c => (string)c["Name"]));
            Assert.Equal(name + "-w", (string)(await Get(admin, "/api/Ware/GetDataById?wareId=" + cws["WareId"]))["JsonValue"]["Name"]);
            Assert.Equal("C1-cw", (string)(await Get(admin, $"/api/ChapterWare/GetDataListByPage?chapterId={chapter}&pageIndex=1&pageSize=10"))["JsonValue"][0]["Name"]);
        }

        /// <summary>
        /// Creates three tagged notices, checks that Context is required, pages them newest first,
        /// lets a learner read one by id but not list, and checks that deletion hides it.
        /// </summary>
        [Fact]
        public async Task Notices_Post_List_Get_Delete_Paging()
        {
            var admin = await fx.Admin();
            var tag = "J10" + Tag();
            // The three notices are titled with the tag plus 1, 2 and 3, in that order of
            // creation.
            for (int i = 1; i <= 3; i++)
                Assert.Equal(200, (int)(await Post(admin, "/api/Notify/SynchrDataByModel", new { Title = tag + " " + i, Context = "body" }))["Code"]);
            // Without Context the post is refused with 209, so still only three notices exist.
            Assert.Equal(209, (int)(await Post(admin, "/api/Notify/SynchrDataByModel", new { Title = tag }))["Code"]);
            var page1 = await Get(admin, $"/api/Notify/GetDataListByPage?keyWord={tag}&pageIndex=1&pageSize=2");
            // Flag counts all three matches while pageSize=2 returns two, newest first: titles 3
            // then 2. Page 2 then holds the single remaining notice, titled with 1.
            Assert.Equal("3", (string)page1["Flag"]);
            Assert.Equal(new[] { tag + " 3", tag + " 2" }, page1["JsonValue"].Select(n => (string)n["Title"]));
            var page2 = await Get(admin, $"/api/Notify/GetDataListByPage?keyWord={tag}&pageIndex=2&pageSize=2");
            var id = (string)page2["JsonValue"].Single()["NotifyId"];
            var (_, learner) = await Learner(OrganizaId, tag);
            // A learner listing notices gets 214, yet reading one notice by id succeeds.
            Assert.Equal(214, (int)(await Get(learner, $"/api/Notify/GetDataListByPage?pageIndex=1&pageSize=2"))["Code"]);
            Assert.Equal(tag + " 1", (string)(await Get(learner, "/api/Notify/GetDataById?notifyId=" + id))["JsonValue"]["Title"]);
            Assert.Equal(200, (int)(await Get(admin, "/api/Notify/DeleteDataById?strIds=" + id))["Code"]);
            // Once deleted, reading the notice by id gives 211 and the tagged total drops to 2.
            Assert.Equal(211, (int)(await Get(learner, "/api/Notify/GetDataById?notifyId=" + id))["Code"]);
            Assert.Equal("2", (string)(await Get(admin, $"/api/Notify/GetDataListByPage?keyWord={tag}&pageIndex=1&pageSize=2"))["Flag"]);
        }

        /// <summary>
        /// Grants a course to an organisation rather than a user, checks who sees it, and checks
        /// that a preview with prv=1 leaves no study record while a member's real open makes one.
        /// </summary>
        [Fact]
        public async Task Grants_ReachUserOrOrganisation_PreviewMakesNoRecord()
        {
            var admin = await fx.Admin();
            var name = "GR" + Tag();
            var (course, _) = await NewCourse(admin, name);
            // The fresh organisation holds only the member; the outsider sits in yet another new
            // one, so the Type 2 grant reaches exactly one learner.
            var orgId = Guid.NewGuid();
            var (_, member) = await Learner(orgId, name + "a");
            var (_, outsider) = await Learner(Guid.NewGuid(), name + "b");
            Assert.Equal(200, (int)(await Post(admin, "/api/CourseEmpower/SynchrDataByList", new[] { new { CourseId = course, ObjectId = orgId, Type = 2 } }))["Code"]);

            Assert.Equal("1", (string)(await Get(member, $"/api/Course/GetDataListByUserPage?keyWord={name}&pageIndex=1&pageSize=10"))["Flag"]);
            Assert.Equal(212, (int)(await Get(outsider, $"/api/Course/GetDataListByUserPage?keyWord={name}&pageIndex=1&pageSize=10"))["Code"]);
            // The preview flag does not bypass the grant: the outsider still gets 212, while the
            // admin's preview succeeds.
            Assert.Equal(212, (int)(await Get(outsider, $"/api/Course/GetDataByUser?courseId={course}&prv=1"))["Code"]);
            Assert.Equal(200, (int)(await Get(admin, $"/api/Course/GetDataByUser?courseId={course}&prv=1"))["Code"]);
            // The admin's preview created no record, so the course's record list is empty.
            Assert.Equal(212, (int)(await Get(admin, $"/api/CourseRecord/GetDataListByPage?courseId={course}&pageIndex=1&pageSize=10"))["Code"]);
            // The member's own open returns a record id, and that record is then found when
            // filtering by the member's organisation.
            Assert.NotNull((string)(await Get(member, "/api/Course/GetDataByUser?courseId=" + course))["JsonValue"]["ExtenKey1"]);
            Assert.Equal("1", (string)(await Get(admin, $"/api/CourseRecord/GetDataListByPage?courseId={course}&organizaId={orgId}&pageIndex=1&pageSize=10"))["Flag"]);
        }

        /// <summary>
        /// Checks that course deletion touches only the caller's company and only flags rows, and
        /// that a client built with role 3 sees only its own courses and wares while the admin sees
        /// every ware.
        /// </summary>
        [Fact]
        public async Task SoftDelete_OwnCompanyOnly_SalesSeesOwnRows()
        {
            var admin = await fx.Admin();
            var name = "SD" + Tag();
            // A course with just a name is enough here; its id comes back in Flag.
            var course = (string)(await Post(admin, "/api/Course/SynchrDataByModel", new { Name = name }))["Flag"];
            // A course of another company with the same name, inserted directly through the data
            // context.
            var foreign = new MC_Course { CourseId = Guid.NewGuid(), CompanyId = Guid.NewGuid(), Name = name, CreateTime = DateTime.Now, UpdateTime = DateTime.Now };
            using (var context = new Elvevo_Cloud_BaseContext())
            {
                context.MC_Course.Add(foreign);
                await context.SaveChangesAsync();
            }
            // Deleting only the foreign course matches nothing of the admin's company and replies
            // 212; given both ids the call succeeds, but only the own course is removed.
            Assert.Equal(212, (int)(await Get(admin, "/api/Course/DeleteDataById?strIds=" + foreign.CourseId))["Code"]);
            Assert.Equal(200, (int)(await Get(admin, $"/api/Course/DeleteDataById?strIds={course},{foreign.CourseId}"))["Code"]);
            Assert.Equal(212, (int)(await Get(admin, $"/api/Course/GetDataListByPage?keyWord={name}&pageIndex=1&pageSize=10"))["Code"]);
            // Updating the deleted course is refused with 212, so a deleted row can no longer be
            // reached by id.
            Assert.Equal(212, (int)(await Post(admin, "/api/Course/SynchrDataByModel", new { CourseId = course, Name = name }))["Code"]);
            // Ordering by IsDelete puts false first: the foreign course is still live and the own
            // course is kept in the table, only flagged deleted.
            using (var context = new Elvevo_Cloud_BaseContext())
                Assert.Equal(new[] { false, true }, context.MC_Course.Where(c => c.Name == name).OrderBy(c => c.IsDelete).Select(c => c.IsDelete).ToArray());

            // Role 3 and no company argument; the test name calls this client sales.
            var sales = await fx.ClientAs(Guid.NewGuid(), 3);
            Assert.Equal(200, (int)(await Post(sales, "/api/Course/SynchrDataByModel", new { Name = name + "s" }))["Code"]);
            await Post(sales, "/api/Ware/SynchrDataByModel", new { Name = name + "s" });
            await Post(admin, "/api/Ware/SynchrDataByModel", new { Name = name + "a" });
            // The tagged keyword matches the admin's deleted course and the sales course, but
            // sales sees only what it created, while the admin's ware list counts both wares, 2.
            Assert.Equal(name + "s", (string)(await Get(sales, $"/api/Course/GetDataTotalByPage?keyWord={name}&pageIndex=1&pageSize=10"))["JsonValue"].Single()["Name"]);
            Assert.Equal(name + "s", (string)(await Get(sales, $"/api/Ware/GetDataListByPage?keyWord={name}&pageIndex=1&pageSize=10"))["JsonValue"].Single()["Name"]);
            Assert.Equal("2", (string)(await Get(admin, $"/api/Ware/GetDataListByPage?keyWord={name}&pageIndex=1&pageSize=10"))["Flag"]);
        }

        /// <summary>
        /// Calls MC_CourseCore directly to check the IsEnd and LearnState filters, which none of
        /// the HTTP calls pass.
        /// </summary>
        [Fact]
        public async Task MobileKeys_LearnState_IsEnd()
        {
            var admin = await fx.Admin();
            var name = "MK" + Tag();
            // Both courses use LimitType 2; one has EndTime today, the other five days later.
            var expired = (string)(await Post(admin, "/api/Course/SynchrDataByModel", new { Name = name + "e", LimitType = 2, EndTime = DateTime.Today }))["Flag"];
            var open = (string)(await Post(admin, "/api/Course/SynchrDataByModel", new { Name = name + "o", LimitType = 2, EndTime = DateTime.Today.AddDays(5) }))["Flag"];
            var (learnerId, _) = await Learner(OrganizaId, name);
            await Post(admin, "/api/CourseEmpower/SynchrDataByList", new[] { new { CourseId = expired, ObjectId = learnerId }, new { CourseId = open, ObjectId = learnerId } });
            var core = new MC_CourseCore();
            // Names runs the core query for this learner with a single filter key and value and
            // returns the course names from Item1.
            async Task<string[]> Names(string key, int value) => (await core.GetDataListByUserPageAsync(CompanyId, learnerId, OrganizaId, new Dictionary<string, object> { { key, value } }, 10, 1)).Item1.Select(c => c.Name).ToArray();
            // IsEnd 99 returns only the course ending today, and LearnState 1 returns nothing for
            // a learner who has opened neither course.
            Assert.Equal(new[] { name + "e" }, await Names("IsEnd", 99));
            Assert.Empty(await Names("LearnState", 1));
        }
    }
}
