/*
 * Serves course endpoints under api/Course for signed-in users. The front-end actions load a
 * course with its chapters, grant course access when the caller supplies the course's numeric
 * password, and page the caller's courses with display fields for when access ends. The back-end
 * actions, also marked ManageVerify, page, save and delete courses. Every action reads caller
 * identity and role from CurrentUser, inherited from RestApiController, and passes CompanyId to
 * most core calls. Each outcome is wrapped in a Result whose flag carries extra data: serialized
 * chapters, a total count or a course id.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Elvevo.Cloud.Comm;
using Elvevo.Cloud.Core.Interface;
using Elvevo.Cloud.Entity;
using Elvevo.Cloud.Entity.Models;
using Elvevo.Cloud.Provider;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Elvevo.Cloud.RestWeb.Controllers
{
    /// <summary>
    /// Authorize covers every action; ManageVerify is added only on the back-end actions.
    /// </summary>
    [Route("api/[controller]")]
    [ApiController]
    [Authorize]
    public class CourseController : RestApiController
    {
        /// <summary>
        /// Core services supplied through the constructor; being readonly, they are fixed for the
        /// controller's lifetime.
        /// </summary>
        private readonly IMC_CourseCore _CourseCore;
        private readonly IMC_OrganizaCore _OrganizaCore;
        private readonly IMC_CourseEmpowerCore _CourseEmpowerCore;
        private readonly IMC_CourseRecordCore _CourseRecordCore;
        private readonly IMC_ChapterCore _ChapterCore;

        /// <summary> 构造函数 </summary>
        public CourseController(IMC_CourseCore __CourseCore,
            IMC_OrganizaCore __OrganizaCore,
            IMC_CourseEmpowerCore __CourseEmpowerCore,
            IMC_CourseRecordCore __CourseRecordCore,
            IMC_ChapterCore __ChapterCore)
        {
            _CourseCore = __CourseCore;
            _OrganizaCore = __OrganizaCore;
            _CourseEmpowerCore = __CourseEmpowerCore;
            _CourseRecordCore = __CourseRecordCore;
            _ChapterCore = __ChapterCore;
        }

        #region 前台接口

        /// <summary> 
        /// 校验并获取课程及章节数据
        /// </summary>
        [Route("GetDataByUser")]
        public async Task<Result> GetDataByUser(Guid courseId, int prv)
        {
            // An empty id is rejected before any lookup, with a different code from the not-found
            // case below.
            if (courseId == Guid.Empty)
                return new Result(ResultCode.Err_DataID_Not_Exist);
            bool isPreview = false;
            // Preview needs both a positive prv and a role other than General, so a General user
            // sending prv=1 still gets a normal visit.
            if (prv > 0 && CurrentUser.RoleType != (int)RoleType.General)
                isPreview = true;
            var courseModel = await _CourseCore.GetDataByUserAsync(courseId, CurrentUser.CompanyId, CurrentUser.UserId, CurrentUser.OrganizaId, isPreview);
            if (courseModel == null)
                return new Result(ResultCode.Err_Data_Not_Exist);   //课程不存在
            List<MC_Chapter> chapterList = await _ChapterCore.GetDataListByAllToStudyAsync(CurrentUser.CompanyId, courseId, CurrentUser.UserId);
            // With no chapters the course is returned alone, with no flag and without creating a
            // study record.
            if (chapterList == null || chapterList.Count <= 0)
                return new Result(ResultCode.Success, model: courseModel);      //课程没有章节数据
            // A study record is created only for non-preview visits where ExtenKey2 is empty; its
            // new id goes back in ExtenKey1 and the server's local time in ExtenKey5.
            if (!isPreview && string.IsNullOrEmpty(courseModel.ExtenKey2))
            {
                var tempGuid = Guid.NewGuid();
                // The record starts at State 1, with zero Duration and Count and no last chapter
                // ware.
                var courseRecord = new MC_CourseRecord()
                {
                    CompanyId = CurrentUser.CompanyId,
                    CourseId = courseId,
                    CourseRecordId = tempGuid,
                    Duration = 0,
                    LastChapterWareId = null,
                    State = 1,
                    Count = 0,
                    UserId = CurrentUser.UserId,
                };
                // The count this call returns is not checked, so the id is handed back whatever it
                // reports.
                await _CourseRecordCore.SynchrDataAsync(new List<MC_CourseRecord>() { courseRecord });
                courseModel.ExtenKey1 = tempGuid.ToString();
                courseModel.ExtenKey5 = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            }
            // Chapters travel as a JSON string in flag while the course goes in model.
            var chapterListJson = JsonConvert.SerializeObject(chapterList);
            return new Result(ResultCode.Success, model: courseModel, flag: chapterListJson);
        }

        /// <summary> 
        /// 校验学员是否有权限(认证码)
        /// </summary>
        [Route("VerifiEmpowerByUser")]
        public async Task<Result> VerifiEmpowerByUser(Guid courseId, int password)
        {
            if (courseId == Guid.Empty)
                return new Result(ResultCode.Err_DataID_Not_Exist); //取值为空
            var courseModel = await _CourseCore.GetDataAsync(CurrentUser.CompanyId, courseId);
            // A missing course yields Err_VIP here, not Err_Data_Not_Exist as in the other
            // actions.
            if (courseModel == null)
                return new Result(ResultCode.Err_VIP); //课程不存在
            // The supplied int must equal the course's Password exactly; only then is an empower
            // row written.
            if (courseModel.Password != password)
                return new Result(ResultCode.Err_Pwd_Content); //验证码错误
            // Each successful match writes a fresh Type 1 row with a new id, binding the user
            // (ObjectId) to the course; success means a count above zero.
            int result = await _CourseEmpowerCore.SynchrDataAsync(new List<MC_CourseEmpower>() {
                new MC_CourseEmpower()
                {
                    CourseEmpowerId=Guid.NewGuid(), CompanyId=CurrentUser.CompanyId,
                    CourseId=courseId, ObjectId=CurrentUser.UserId, Type=1,
                    IsDistribution =false, IsDelete=false }  });  //添加授权数据
            if (result <= 0)
                return new Result(ResultCode.Failed); //操作失败
            else
                return new Result(ResultCode.Success); //操作成功
        }

        /// <summary> 
        /// 分页查询课程数据
        /// </summary>
        [Route("GetDataListByUserPage")]
        public async Task<Result> GetDataListByUserPage(string keyWord, int state, int pageIndex, int pageSize)
        {
            // An empty keyword and a state of zero or below are left out of the filter dictionary.
            var filterDic = new Dictionary<string, object>();
            if (!string.IsNullOrEmpty(keyWord))
                filterDic.Add("keyWord", keyWord);
            if (state > 0)
                filterDic.Add("state", state);
            (List<MC_Course> list, int totalCount) = await _CourseCore.GetDataListByUserPageAsync(CurrentUser.CompanyId, CurrentUser.UserId, CurrentUser.OrganizaId, filterDic, pageSize, pageIndex);
            // An empty page returns an error code rather than an empty list.
            if (list == null || !(list.Count > 0))
                return new Result(ResultCode.Err_Data_Not_Exist);    //数据不存在
            // Each course gets two display fields by LimitType: ExtenKey6 holds an image name, a
            // date or text, and ExtenKey7 holds isno or iszj. Other LimitType values leave both
            // untouched.
            foreach (var model in list  )
            {
                if (model.LimitType == 1)
                {
                    model.ExtenKey6 = "herunlim.png";
                    model.ExtenKey7 = "isno";
                }
                else if (model.LimitType == 2)
                {
                    // LimitType 2 reads EndTime.Value unchecked, so EndTime must be set. The
                    // comparison is by date only: ending today or earlier writes that date with
                    // isno, and a later end writes the image with iszj.
                    var endDate = model.EndTime.Value;
                    if (endDate.Date <= DateTime.Now.Date)
                    {
                        model.ExtenKey6 = endDate.ToString("yyyy-MM-dd");
                        model.ExtenKey7 = "isno";
                    }
                    else
                    {
                        model.ExtenKey6 = "unzjjj.png";
                        model.ExtenKey7 = "iszj";
                    }
                }
                else if (model.LimitType == 3)
                {
                    // Without ExtenKey3 there is no start to count from, so fixed text and isno
                    // are set and continue skips the date math.
                    if (string.IsNullOrEmpty(model.ExtenKey3))
                    {
                        model.ExtenKey6 = "还未加载";
                        model.ExtenKey7 = "isno";
                        continue;
                    }
                    // The end is ExtenKey3 parsed as a date plus EndNum days. With ExtenKey3 three
                    // days ago and EndNum 7, the end is four days ahead, giving the image and
                    // iszj. With EndNum 3 it ends today, giving that date and isno.
                    var endDate = DateTime.Parse(model.ExtenKey3).AddDays(model.EndNum);
                    if (endDate.Date <= DateTime.Now.Date)
                    {
                        model.ExtenKey6 = endDate.ToString("yyyy-MM-dd");
                        model.ExtenKey7 = "isno";
                    }
                    else
                    {
                        model.ExtenKey6 = "unzjjj.png";
                        model.ExtenKey7 = "iszj";
                    }
                }
            }

            // The total before paging is sent as a string in flag.
            return new Result(ResultCode.Success, model: list, flag: totalCount.ToString());
        }

        #endregion

        #region 后台接口

        /// <summary>
        /// 分页查询总部的课程
        /// </summary>
        [Route("GetDataTotalByPage")]
        [ManageVerify]
        public async Task<Result> GetDataTotalByPage(string keyWord, Guid categoryId, int pageIndex, int pageSize)
        {
            var filterDic = new Dictionary<string, object>();
            if (!string.IsNullOrEmpty(keyWord))
                filterDic.Add("keyWord", keyWord);
            if (categoryId != Guid.Empty)
                filterDic.Add("categoryId", categoryId);
            // Master users are scoped to the child organizations of their own organization, joined
            // as a quoted list. Two ids a and b become 'a','b', and the Substring drops the
            // trailing comma. If no children return, no organization filter is added.
            if (CurrentUser.RoleType == (int)RoleType.Master)
            {
                var organizaList = await _OrganizaCore.GetChildDataListByAllAsync(CurrentUser.CompanyId, CurrentUser.OrganizaId);
                if (organizaList != null && organizaList.Count > 0)
                {
                    var organizaIds = "";
                    foreach (var organiza in organizaList)
                        organizaIds += $"'{organiza.OrganizaId}',";
                    organizaIds = organizaIds.Substring(0, organizaIds.Length - 1);
                    filterDic.Add("organizaIds", organizaIds);
                }
            }
            else if (CurrentUser.RoleType == (int)RoleType.Sales)
            {
                // Sales users are limited to their own UserId; other roles add no scope filter.
                filterDic.Add("userId", CurrentUser.UserId);
            }
            (List<MC_Course> list, int totalCount) = await _CourseCore.GetDataTotalByPageAsync(CurrentUser.CompanyId, filterDic, pageSize, pageIndex);
            if (list == null || !(list.Count > 0))
                return new Result(ResultCode.Err_Data_Not_Exist);    //数据不存在
            return new Result(ResultCode.Success, model: list, flag: totalCount.ToString());
        }

        /// <summary> 
        /// 同步课程
        /// </summary>
        [HttpPost]
        [Route("SynchrDataByModel")]
        [ManageVerify]
        public async Task<Result> SynchrDataByModel([FromBody] MC_Course model)
        {
            // A body without a Name is rejected before any lookup.
            if (model == null || string.IsNullOrEmpty(model.Name))
                return new Result(ResultCode.Err_DataID_Not_Exist); //取值为空
            // An empty CourseId means create: a new id is made, and the company, creator and
            // organization are stamped from the caller.
            if (model.CourseId == Guid.Empty)
            {
                model.CourseId = Guid.NewGuid();
                model.CompanyId = CurrentUser.CompanyId;
                model.CreateUserId = CurrentUser.UserId;
                model.OrganizaId = CurrentUser.OrganizaId;
            }
            else
            {
                // An update must target a course found under the caller's company. Only CompanyId
                // is overwritten; creator and organization stay as sent in the body.
                var existModel = await _CourseCore.GetDataAsync(CurrentUser.CompanyId, model.CourseId);
                if (existModel == null)
                    return new Result(ResultCode.Err_Data_Not_Exist); //课程不存在
                model.CompanyId = CurrentUser.CompanyId;
            }
            int result = await _CourseCore.SynchrDataAsync(new List<MC_Course>() { model });  //同步课程数据
            // On success flag returns the course id, whether new or existing.
            if (result <= 0)
                return new Result(ResultCode.Failed); //操作失败
            else
                return new Result(ResultCode.Success, flag: model.CourseId.ToString()); //操作成功
        }

        /// <summary> 
        /// 删除数据
        /// </summary>
        [Route("DeleteDataById")]
        [ManageVerify]
        public async Task<Result> DeleteDataById(string strIds)
        {
            if (string.IsNullOrEmpty(strIds))
                return new Result(ResultCode.Err_DataID_Not_Exist); //参数为空
            // The comma-separated ids are converted by Utils.ConvertToGuids, and a null or empty
            // result is reported as a format error.
            Guid[] idsGuid = Utils.ConvertToGuids(strIds.Split(','));
            if (idsGuid == null || idsGuid.Length == 0)
                return new Result(ResultCode.Err_DataID_Not_Exist); //参数格式化错误
            var companyIds = new List<Guid>();
            // Each id is looked up separately under the caller's company, and only found ids are
            // kept, despite the list's name. Of three ids with one unknown, two are deleted and no
            // error is raised.
            foreach (var id in idsGuid)
            {
                if (await _CourseCore.GetDataAsync(CurrentUser.CompanyId, id) != null)
                    companyIds.Add(id);
            }
            if (companyIds.Count == 0)
                return new Result(ResultCode.Err_Data_Not_Exist); //数据不存在
            // Deletion succeeds when the returned count is above zero.
            int result = await _CourseCore.DeleteDataAsync(companyIds.ToArray());    //删除数据
            if (result <= 0)
                return new Result(ResultCode.Failed); //操作失败
            else
                return new Result(ResultCode.Success); //操作成功
        }

        /// <summary>
        /// 分页查询总部的课程
        /// </summary>
        [Route("GetDataListByPage")]
        [ManageVerify]
        public async Task<Result> GetDataListByPage(string keyWord, Guid categoryId, int pageIndex, int pageSize)
        {
            // Builds the same filters and role scoping as GetDataTotalByPage; the two differ only
            // in the core paging call made.
            var filterDic = new Dictionary<string, object>();
            if (!string.IsNullOrEmpty(keyWord))
                filterDic.Add("keyWord", keyWord);
            if (categoryId != Guid.Empty)
                filterDic.Add("categoryId", categoryId);
            // Master users get the quoted child-organization list; Sales users get their own
            // UserId.
            if (CurrentUser.RoleType == (int)RoleType.Master)
            {
                var organizaList = await _OrganizaCore.GetChildDataListByAllAsync(CurrentUser.CompanyId, CurrentUser.OrganizaId);
                if (organizaList != null && organizaList.Count > 0)
                {
                    var organizaIds = "";
                    foreach (var organiza in organizaList)
                        organizaIds += $"'{organiza.OrganizaId}',";
                    organizaIds = organizaIds.Substring(0, organizaIds.Length - 1);
                    filterDic.Add("organizaIds", organizaIds);
                }
            }
            else if (CurrentUser.RoleType == (int)RoleType.Sales)
            {
                filterDic.Add("userId", CurrentUser.UserId);
            }

            (List<MC_Course> list, int totalCount) = await _CourseCore.GetDataListByPageAsync(CurrentUser.CompanyId, filterDic, pageSize, pageIndex);
            // As above, an empty page returns an error code, and flag carries the total.
            if (list == null || !(list.Count > 0))
                return new Result(ResultCode.Err_Data_Not_Exist);    //数据不存在
            return new Result(ResultCode.Success, model: list, flag: totalCount.ToString());
        }
        #endregion
    }
}
