/*
 * Builds a study-center summary for the signed-in user. Course totals and then exam totals are
 * awaited one after the other, each scoped by the current user's company and user ids. Two
 * extension values from each summary are copied into a new MC_User that serves only as a carrier,
 * and that object is wrapped in a Result.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Elvevo.Cloud.Cached;
using Elvevo.Cloud.Comm;
using Elvevo.Cloud.Core.Interface;
using Elvevo.Cloud.Entity;
using Elvevo.Cloud.Entity.Models;
using Elvevo.Cloud.Provider;
using Newtonsoft.Json.Linq;

namespace Elvevo.Cloud.RestWeb.Controllers
{
    /// <summary>
    /// 前台用户-主要提供学员个人中心的接口
    /// </summary>
    [Authorize]
    [ApiController]
    [Route("api/[controller]")]
    public class UserHomeController : RestApiController
    {
        //本类中需要的操作都在此依赖中定义调用
        #region 资源依赖声明

        /// <summary>
        /// 课程记录接口
        /// </summary>
        private readonly IMC_CourseRecordCore _IMCCourseRecordCore;

        /// <summary>
        /// 考试记录接口
        /// </summary>
        private readonly IMC_ExamRecordCore _IMCExamRecordCore;

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="__CourseRecordCore"></param>
        /// <param name="__ExamRecordCore"></param>
        public UserHomeController(
            IMC_CourseRecordCore __CourseRecordCore,
            IMC_ExamRecordCore __ExamRecordCore)
        {
            // The injected cores are stored without a null check, so a null argument would only
            // fail when the endpoint runs.
            _IMCCourseRecordCore = __CourseRecordCore;
            _IMCExamRecordCore = __ExamRecordCore;
        }

        #endregion

        #region 个人中心

        /// <summary>
        /// 获取个人中心显示的课程列表以及考试列表
        /// </summary>
        /// <returns></returns>
        [Route("GetUserTotalByStudyCenter")]
        public async Task<Result> GetUserTotalByStudyCenter()
        {
            //获取学员的课程信息
            var regByMemberCourse = await this._IMCCourseRecordCore.GetCourseRecordTotalByUserAsync(this.CurrentUser.CompanyId, this.CurrentUser.UserId);

            //获取学员的考试模块汇总
            var regByMemberExam = await this._IMCExamRecordCore.GetExamRecordTotalByUserAsync(this.CurrentUser.CompanyId, this.CurrentUser.UserId);

            // The user is created, not loaded, so every field except the four extension keys keeps
            // its default.
            MC_User user = new MC_User();

            // Course values fill slots 1–2 and exam values fill slots 3–4; reordering these lines
            // would mix course and exam figures.
            user.ExtenKey1 = regByMemberCourse.ExtenKey1;
            user.ExtenKey2 = regByMemberCourse.ExtenKey2;
            user.ExtenKey3 = regByMemberExam.ExtenKey1;
            user.ExtenKey4 = regByMemberExam.ExtenKey2;

            Result result = new Result(200, null, user, "", false);

            return result;
        }
        #endregion
    }
}
