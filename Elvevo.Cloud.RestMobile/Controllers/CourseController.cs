/*
 * Serves the mobile course endpoints for the signed-in user: loading one course with its chapters,
 * unlocking a course by password, and paging the user's courses. Each action takes the company,
 * user and organization ids from CurrentUser, passes them to the injected course, chapter, record
 * and empowerment cores, and reports the outcome through the Result code, such as 209 for a
 * missing id, 212 for nothing found and 200 for success. Opening a course for study rather than
 * preview can write a new course record before the chapters are returned. Paging adds display text
 * in ExtenKey6 and a status flag in ExtenKey7, both chosen by each course's LimitType.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using Elvevo.Cloud.Comm;
using Elvevo.Cloud.Core.Interface;
using Elvevo.Cloud.Entity;
using Elvevo.Cloud.Entity.Models;
using Elvevo.Cloud.Provider;

namespace Elvevo.Cloud.RestMobile.Controllers
{
    /// <summary>
    /// 控制器：课程
    /// </summary>
    [Route("api/[controller]")]
    [Authorize]
    [ApiController]
    public class CourseController : RestApiController
    {
        private readonly IMC_CourseCore CourseCore;
        private readonly IMC_OrganizaCore OrganizaCore;
        private readonly IMC_CourseEmpowerCore CourseEmpowerCore;
        private readonly IMC_CourseRecordCore CourseRecordCore;
        private readonly IMC_ChapterCore ChapterCore;
        /// <summary>
        /// 依赖注入
        /// </summary>
        /// <param name="__CourseCore"></param>
        /// <param name="__OrganizaCore"></param>
        /// <param name="__CourseEmpowerCore"></param>
        /// <param name="__CourseRecordCore"></param>
        /// <param name="__ChapterCore"></param>
        public CourseController(IMC_CourseCore __CourseCore, IMC_OrganizaCore __OrganizaCore, IMC_CourseEmpowerCore __CourseEmpowerCore, IMC_CourseRecordCore __CourseRecordCore, IMC_ChapterCore __ChapterCore)
        {
            this.CourseCore = __CourseCore;
            this.CourseEmpowerCore = __CourseEmpowerCore;
            this.CourseRecordCore = __CourseRecordCore;
            this.ChapterCore = __ChapterCore;
        }


        /// <summary>
        /// 获取课程详情或章节列表（需要课程权限）
        /// </summary>
        /// <returns>课程详情和章节列表</returns>
        [Route("GetDataByUser")]
        public async Task<Result> GetDataByUser(Guid courseId,int prv)
        {
            // new Guid() equals Guid.Empty, so an absent or unparsable courseId returns 209 before
            // any lookup is made.
            if (courseId == new Guid())
                return new Result(209, "缺少课程Id", null, "", false);
            
            bool isPreview = false;
            // Preview applies only when prv is positive and the user's RoleType is not General; a
            // General user who asks for preview gets the normal study load.
            if (prv > 0 && this.CurrentUser.RoleType != (int)RoleType.General)
                isPreview = true;

            MC_Course course = await this.CourseCore.GetDataByUserAsync(courseId, CurrentUser.CompanyId, this.CurrentUser.UserId, this.CurrentUser.OrganizaId, isPreview);
            if (course == null)
                return new Result(212, "", null, "", false);

            List<MC_Chapter> Chapters = await this.ChapterCore.GetDataListByAllToStudyAsync(this.CurrentUser.CompanyId, courseId, this.CurrentUser.UserId);
            // With no chapters, the course is returned without a chapter list and no course record
            // is created.
            if (Chapters == null || Chapters.Count <= 0)
                return new Result(200, null, course, "", false);

            // A study record is written only outside preview and only when ExtenKey2 on the loaded
            // course is empty; it starts at State 1 with zero duration and count.
            if (!isPreview && string.IsNullOrEmpty(course.ExtenKey2))//创建学习中的课程记录
            {
                Guid courseRecordId = Guid.NewGuid();
                MC_CourseRecord courseRecord = new MC_CourseRecord();
                courseRecord.CompanyId = this.CurrentUser.CompanyId;
                courseRecord.CourseId = courseId;
                courseRecord.CourseRecordId = courseRecordId;
                courseRecord.Duration = 0;
                courseRecord.LastChapterWareId = null;
                courseRecord.State = 1;
                courseRecord.Count = 0;
                courseRecord.UserId = this.CurrentUser.UserId;
                await this.CourseRecordCore.SynchrDataAsync(new List<MC_CourseRecord>() { courseRecord });

                // The new record id goes back to the caller in ExtenKey1, and ExtenKey5 carries
                // the value SecondToDate gives for 900 seconds.
                course.ExtenKey1 = courseRecordId.ToString();
                course.ExtenKey5 = CommHelper.SecondToDate(900);
            }

            // The chapters travel as a JSON string in the last Result slot, beside the course
            // model rather than nested inside it.
            string chaptersJson = JsonConvert.SerializeObject(Chapters);
            return new Result(200, null, course, chaptersJson, false);
        }


        /// <summary>
        /// 验证课程密码并授权课程
        /// </summary>
        /// <param name="courseId">课程编号</param>
        /// <param name="password">课程密码</param>
        /// <returns>验证结果</returns>
        [Route("VerifiEmpowerByUser")]
        public async Task<Result> VerifiEmpowerByUser(Guid courseId, int password)
        {
            if (courseId == new Guid())
                return new Result(209, "", null, "", false);

            MC_Course course = await this.CourseCore.GetDataAsync(this.CurrentUser.CompanyId, courseId);
            if (course == null)
                return new Result(201, "", null, "", false);
            // The password is an int, so a missing or non-numeric query value binds to 0 and is
            // compared as 0.
            if (course.Password != password)
                return new Result(202, "", null, "", false);

            List<MC_CourseEmpower> CourseEmpowers = new List<MC_CourseEmpower>();
            // Each successful check writes a Type 1 empowerment for the current user under a fresh
            // id.
            CourseEmpowers.Add(new MC_CourseEmpower() { CourseEmpowerId = Guid.NewGuid(), CompanyId = this.CurrentUser.CompanyId, CourseId = courseId, ObjectId = this.CurrentUser.UserId, Type = 1, IsDistribution = false, IsDelete = false });
            int Count = await this.CourseEmpowerCore.SynchrDataAsync(CourseEmpowers);
            // A count of zero or less means nothing was stored, which is reported as 211.
            if (Count <= 0)
                return new Result(211, "", null, "", false);

            return new Result(200, "", null, "", false);
        }


        /// <summary>
        /// 获取课程列表
        /// </summary>
        /// <param name="state">状态</param>
        /// <param name="pageIndex">当前页码</param>
        /// <param name="pageSize">一页多少</param>
        /// <returns>课程列表</returns>
        [Route("GetDataListByUserPage")]
        public async Task<Result> GetDataListByUserPage(int state,int pageIndex,int pageSize)
        {
            Dictionary<string, object> sqlParams = new Dictionary<string, object>();
            if (state > 0)
            {
                // A state of 99 filters on IsEnd instead of LearnState, and a state of zero or
                // less adds no filter.
                if (state == 99)
                    sqlParams.Add("IsEnd", state);
                else
                    sqlParams.Add("LearnState", state);
            }
            // The page size is passed before the page index. Item1 holds the page rows and Item2
            // is the total, returned as text.
            var resultValue = await this.CourseCore.GetDataListByUserPageAsync(this.CurrentUser.CompanyId, this.CurrentUser.UserId, this.CurrentUser.OrganizaId, sqlParams, pageSize, pageIndex);
            if (resultValue.Item1 == null || resultValue.Item1.Count <= 0)
                return new Result(212, "", null, "", false);

            foreach(MC_Course item in resultValue.Item1)
            {
                // LimitType 1 never expires; a course whose LimitType is not 1, 2 or 3 leaves both
                // keys unset.
                if (item.LimitType == 1)
                {
                    item.ExtenKey6 = "永久有效课程";
                    item.ExtenKey7 = "0";
                }
                else if (item.LimitType == 2)
                {
                    DateTime __EndTime = item.EndTime.Value;
                    // Only dates are compared, so a course ending today already counts as expired
                    // and gets flag "0", while a later end gives flag "2".
                    if (__EndTime.Date <= DateTime.Now.Date)
                    {
                        item.ExtenKey6 = __EndTime.ToString("已于yyyy年MM月dd日过期");
                        item.ExtenKey7 = "0";
                    }
                    else
                    {
                        item.ExtenKey6 = "即将过期课程";
                        item.ExtenKey7 = "2";
                    }  
                }
                else if (item.LimitType == 3)
                {
                    // LimitType 3 counts its term from the start kept in ExtenKey3; without that
                    // start the course is shown as not yet started and the loop skips the date
                    // check.
                    if(string.IsNullOrEmpty(item.ExtenKey3))
                    {
                        item.ExtenKey6 = "未开始学习课程";
                        item.ExtenKey7 = "0";
                        continue;
                    }
                    // The end is the start plus EndNum days; for example, an EndNum of 30 puts the
                    // end 30 days after the stored start.
                    DateTime __EndTime = DateTime.Parse(item.ExtenKey3).AddDays(item.EndNum);
                    if (__EndTime.Date <= DateTime.Now.Date)
                    {
                        item.ExtenKey6 = __EndTime.ToString("已于yyyy年MM月dd日过期");
                        item.ExtenKey7 = "0";
                    }
                    else
                    {
                        item.ExtenKey6 = "即将过期课程";
                        item.ExtenKey7 = "2";
                    }
                }
            }

            return new Result(200, null, resultValue.Item1, resultValue.Item2.ToString(), false);
        }
    }
}
