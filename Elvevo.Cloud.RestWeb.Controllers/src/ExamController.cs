/*
 * Serves exam endpoints under api/Exam. The class-level Authorize applies to every action. Each
 * action reads the caller's company, user, organization and role from CurrentUser and hands
 * storage work to the injected core services. Learners submit answers, load an exam with its
 * questions, unlock a password-protected exam and page through exams open to them. Actions marked
 * ManageVerify save, delete and page exams for management, scoped by company and, for some roles,
 * by organization subtree or creator. Every action reports its outcome as a Result code, and the
 * catch blocks rethrow any exception from a core call unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Elvevo.Cloud.Core;
using Elvevo.Cloud.Core.Interface;
using Elvevo.Cloud.Entity;
using Elvevo.Cloud.Entity.Models;
using Elvevo.Cloud.Provider;
using Newtonsoft.Json;
using Microsoft.AspNetCore.Authorization;
using System.ComponentModel.DataAnnotations;

namespace Elvevo.Cloud.RestWeb.Controllers
{

    [Route("api/[controller]")]
    [Authorize]
    [ApiController]
    public class ExamController : Elvevo.Cloud.Provider.RestApiController
    {
        /// <summary>
        /// Assigned once in the constructor. _ExamCore reads and writes exams, _Exam_QuestionCore
        /// returns an exam's stored questions, _QuestionCore builds generated questions,
        /// _ExamEmpowerCore saves MC_ExamEmpower records, and _OrganizaCore lists child
        /// organizations.
        /// </summary>
        private readonly IMC_ExamCore _ExamCore = null;
        private readonly IMC_OrganizaCore _OrganizaCore = null;
        private readonly IMC_ExamEmpowerCore _ExamEmpowerCore = null;
        private readonly IMC_Exam_QuestionCore _Exam_QuestionCore = null;
        private readonly IMC_QuestionCore _QuestionCore = null;

        public ExamController(IMC_ExamCore __ExamCore, IMC_OrganizaCore __OrganizaCore, IMC_ExamEmpowerCore __ExamEmpowerCore, IMC_Exam_QuestionCore __Exam_QuestionCore, IMC_QuestionCore __QuestionCore)
        {
            _ExamCore = __ExamCore;
            _OrganizaCore = __OrganizaCore;
            _ExamEmpowerCore = __ExamEmpowerCore;
            _Exam_QuestionCore = __Exam_QuestionCore;
            _QuestionCore = __QuestionCore;
        }
        #region Api
        /// <summary>
        /// Takes the caller's answers as a list of questions. Only the first item is checked for a
        /// QuestionId and a non-empty ExtenKey2, then the whole list goes to SubmitExamByUserAsync
        /// under the caller's company and user. A positive affected count maps to Success and zero
        /// or less to Fail.
        /// </summary>
        [Route("SubmitExamByUser")]
        [HttpPost]
        public async Task<Result> SubmitExamByUser(List<MC_Question> list)
        {
            Result result;
            try
            {
                // A null or empty body returns EmptyModel without touching the core service, so
                // FirstOrDefault below always sees at least one item.
                if (list == null || !(list.Count > 0))
                {
                    result = new Result(ResultCode.EmptyModel);
                }
                else
                {
                    MC_Question _Question = list.FirstOrDefault();
                    if (_Question.QuestionId == Guid.Empty || string.IsNullOrEmpty(_Question.ExtenKey2))
                    {
                        result = new Result(ResultCode.EmptyModel);
                    }
                    else
                    {
                        int count = await _ExamCore.SubmitExamByUserAsync(CurrentUser.CompanyId, CurrentUser.UserId, list);
                        if (count > 0)
                            result = new Result(ResultCode.Success);
                        else
                            result = new Result(ResultCode.Fail);
                    }
                }
            }
            catch (Exception ex)
            {
                // The bare throw rethrows with the original stack trace, so result is always
                // assigned whenever execution reaches the return.
                throw;
            }
            return result;
        }
        /// <summary>
        /// Loads one exam for the caller plus its questions with answers removed. The questions are
        /// returned as a JSON string beside the exam object.
        /// </summary>
        [Route("GetDataByUser")]
        public async Task<Result> GetDataByUser(Guid examId, int prv)
        {
            Result result;
            try
            {
                if (examId == Guid.Empty)
                {
                    result = new Result(ResultCode.EmptyModel);
                }
                else
                {
                    bool isPreview = false;
                    // Preview mode needs both a positive prv and a role other than General. A
                    // General user passing prv=1 still gets a normal, non-preview lookup.
                    if (prv > 0 && CurrentUser.RoleType != (int)RoleType.General)
                        isPreview = true;
                    // GetDataByUserAsync gets the caller's company, user and organization. A null
                    // exam is reported as NoPermission, not as missing data.
                    MC_Exam exam = await _ExamCore.GetDataByUserAsync(examId, CurrentUser.CompanyId, CurrentUser.UserId, CurrentUser.OrganizaId, isPreview);
                    if (exam == null)
                    {
                        result = new Result(ResultCode.NoPermission);
                    }
                    else
                    {
                        List<MC_Question> list = new List<MC_Question>();
                        // PaperType picks the question source. With 1, only stored questions are
                        // loaded. With 2, only generated ones. With 3, both are loaded, stored
                        // questions first and generated ones appended after.
                        if (exam.PaperType == 1 || exam.PaperType == 3)
                        {
                            List<MC_Question> storedQuestions = await _Exam_QuestionCore.GetDataListByAllAsync(CurrentUser.CompanyId, examId, null);
                            if (storedQuestions != null && storedQuestions.Count > 0)
                                list.AddRange(storedQuestions);
                        }
                        if (exam.PaperType == 2 || exam.PaperType == 3)
                        {
                            List<MC_Question> madeQuestions = await _QuestionCore.MakePaperDataBuExamAsync(CurrentUser.CompanyId, examId);
                            if (madeQuestions != null && madeQuestions.Count > 0)
                                list.AddRange(madeQuestions);
                        }
                        // With no questions from either source the exam is still returned as
                        // Success, with an empty string in place of the question JSON.
                        if (!(list.Count > 0))
                        {
                            result = new Result(ResultCode.Success, null, exam, "");
                        }
                        else
                        {
                            // Every question loses its Solution before leaving the server. Types
                            // up to SelectFor keep Items so their options can be shown, and higher
                            // types also lose Items. The two conditions are complements, so each
                            // question takes exactly one branch.
                            foreach (MC_Question _Question in list)
                            {
                                if (_Question.Type <= (int)QuestionType.SelectFor)
                                {
                                    _Question.Solution = "";
                                }
                                else if (_Question.Type > (int)QuestionType.SelectFor)
                                {
                                    _Question.Items = "";
                                    _Question.Solution = "";
                                }
                                // Context is rewritten through Comm.Utils.ClearPP on every
                                // question, whatever its type.
                                _Question.Context = Comm.Utils.ClearPP(_Question.Context);
                            }
                            // The questions go out as one serialized string, so the client must
                            // parse that field a second time.
                            string questionsJson = JsonConvert.SerializeObject(list);
                            result = new Result(ResultCode.Success, null, exam, questionsJson);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw;
            }
            return result;
        }
        /// <summary>
        /// Unlocks a password-protected exam for the caller. The exam is looked up within the
        /// caller's company, its Password is compared with the supplied integer, and on a match a
        /// record tying the caller to the exam is saved.
        /// </summary>
        [Route("VerifiEmpowerByUser")]
        public async Task<Result> VerifiEmpowerByUser(Guid examId, int password)
        {
            Result result;
            try
            {
                if (examId == Guid.Empty)
                {
                    result = new Result(ResultCode.EmptyModel);
                }
                else
                {
                    // An exam outside the caller's company comes back null here and yields
                    // EmptyData, the same as a nonexistent id.
                    MC_Exam exam = await _ExamCore.GetDataAsync(CurrentUser.CompanyId, examId);
                    if (exam == null)
                    {
                        result = new Result(ResultCode.EmptyData);
                    }
                    else
                    {
                        // A mismatch returns PasswordIsError and writes nothing.
                        if (exam.Password != password)
                        {
                            result = new Result(ResultCode.PasswordIsError);
                        }
                        else
                        {
                            // The new MC_ExamEmpower gets a fresh id and ObjectId set to the
                            // calling user. Type 1 and State 1 are fixed values here. Each
                            // successful call passes a new record to SynchrDataAsync.
                            int count = await _ExamEmpowerCore.SynchrDataAsync(new List<MC_ExamEmpower>()
                            {
                                new MC_ExamEmpower()
                                {
                                    ExamEmpowerId=Guid.NewGuid(),
                                    CompanyId=CurrentUser.CompanyId,
                                    ExamId=examId,
                                    ObjectId=CurrentUser.UserId,
                                    Type=1,
                                    State=1,
                                    IsDistribution=false,
                                    IsDelete=false,
                                }

                            });
                            if (count <= 0)
                                result = new Result(ResultCode.Fail);
                            else
                                result = new Result(ResultCode.Success);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw;
            }
            return result;
        }
        /// <summary>
        /// Pages the exams open to the caller, passing company, user and organization so the core
        /// service can limit the results.
        /// </summary>
        [Route("GetDataListByUserPage")]
        public async Task<Result> GetDataListByUserPage(string keyWord, int type, int state, int pageIndex, int pageSize)
        {
            Result result;
            try
            {
                // Only filters with a value are added. An empty keyWord and a type or state of
                // zero or less are left out, so they do not narrow the query.
                Dictionary<string, object> dictionary = new Dictionary<string, object>();
                if (!string.IsNullOrEmpty(keyWord))
                    dictionary.Add("KeyWord", keyWord);
                if (type > 0)
                    dictionary.Add("Type", type);
                if (state > 0)
                    dictionary.Add("State", state);
                (List<MC_Exam> list, int total) = await this._ExamCore.GetDataListByUserPageAsync(this.CurrentUser.CompanyId, this.CurrentUser.UserId, this.CurrentUser.OrganizaId, dictionary, pageSize, pageIndex);
                // An empty page gives NoPermission, even when the query simply matched nothing.
                // Otherwise total is sent as a string alongside the list.
                result = list == null || !(list.Count > 0) ? new Result(ResultCode.NoPermission) : new Result(ResultCode.Success, null, list, total.ToString(), false);
            }
            catch (Exception e)
            {
                throw;
            }
            return result;
        }
        /// <summary>
        /// Returns a page of exams with totals for management, under the same filters and role
        /// scoping as GetDataListByPage. The two actions differ only in the core method called.
        /// </summary>
        [Route("GetDataTotalByPage")]
        [ManageVerify]
        public async Task<Result> GetDataTotalByPage(string keyWord, Guid categoryId, int type, int pageIndex, int pageSize)
        {
            Result result;
            try
            {
                Dictionary<string, object> dictionary = new Dictionary<string, object>();
                if (!string.IsNullOrEmpty(keyWord))
                    dictionary.Add("KeyWord", keyWord);
                if (categoryId != Guid.Empty)
                    dictionary.Add("CategoryId", categoryId);
                // Master users are limited to the child organizations of their own organization.
                // Sales users are limited to exams they created. Any other role gets no extra
                // filter beyond company.
                if (this.CurrentUser.RoleType == (int)RoleType.Master)
                {
                    List<MC_Organiza> organizaList = await this._OrganizaCore.GetChildDataListByAllAsync(this.CurrentUser.CompanyId, this.CurrentUser.OrganizaId);
                    if (organizaList != null && organizaList.Count > 0)
                    {
                        string organizaIds = "";
                        foreach (MC_Organiza _Organiza in organizaList)
                            organizaIds = organizaIds + "'" + _Organiza.OrganizaId + "',";
                        // Each id is wrapped in single quotes with a trailing comma, and the last
                        // comma is cut off. For ids A and B the loop yields 'A','B', and this line
                        // turns it into 'A','B'. The non-empty check above keeps Substring from
                        // running on an empty string.
                        organizaIds = organizaIds.Substring(0, organizaIds.Length - 1);
                        dictionary.Add("OrganizaIdList", organizaIds);
                    }
                }
                else if (this.CurrentUser.RoleType == (int)RoleType.Sales)
                    dictionary.Add("CreateUserId", this.CurrentUser.UserId);
                (List<MC_Exam> list, int total) = await this._ExamCore.GetDataTotalByPageAsync(this.CurrentUser.CompanyId, type, dictionary, pageSize, pageIndex);
                result = list == null || !(list.Count > 0) ? new Result(ResultCode.NoPermission) : new Result(ResultCode.Success, null, list, total.ToString(), false);
            }
            catch (Exception e)
            {
                throw;
            }
            return result;
        }
        /// <summary>
        /// Creates or updates one exam. A model with no Name yields EmptyModel. On success the exam
        /// id is returned as the message string, including the id generated for a new exam.
        /// </summary>
        [Route("SynchrDataByModel")]
        [ManageVerify]
        [HttpPost]
        public async Task<Result> SynchrDataByModel(MC_Exam model)
        {
            Result result;
            try
            {
                if (model == null || string.IsNullOrEmpty(model.Name))
                {
                    result = new Result(ResultCode.EmptyModel);
                }
                else
                {
                    bool found = true;
                    // An empty ExamId means a new exam. It gets a fresh id, and its company,
                    // creator and organization are set from the caller, overwriting anything the
                    // client sent.
                    if (model.ExamId == Guid.Empty)
                    {
                        model.ExamId = Guid.NewGuid();
                        model.CompanyId = CurrentUser.CompanyId;
                        model.CreateUserId = CurrentUser.UserId;
                        model.OrganizaId = CurrentUser.OrganizaId;
                    }
                    else
                    {
                        // An existing id must resolve within the caller's company, or the request
                        // ends as NoPermission. CompanyId is then forced to the caller's company,
                        // while other fields such as CreateUserId and OrganizaId are kept as the
                        // client sent them.
                        MC_Exam existing = await _ExamCore.GetDataAsync(CurrentUser.CompanyId, model.ExamId);
                        if (existing == null)
                            found = false;
                        else
                            model.CompanyId = CurrentUser.CompanyId;
                    }
                    if (!found)
                    {
                        result = new Result(ResultCode.NoPermission);
                    }
                    else
                    {
                        int count = await _ExamCore.SynchrDataAsync(new List<MC_Exam>() { model });
                        if (count <= 0)
                            result = new Result(ResultCode.Fail);
                        else
                            result = new Result(ResultCode.Success, null, null, model.ExamId.ToString());
                    }
                }
            }
            catch (Exception ex)
            {
                throw;
            }
            return result;
        }
        /// <summary>
        /// Deletes exams from a comma-separated id list. Only ids that resolve within the caller's
        /// company are deleted.
        /// </summary>
        [Route("DeleteDataById")]
        [ManageVerify]
        public async Task<Result> DeleteDataById(string strIds)
        {
            Result result;
            try
            {
                if (string.IsNullOrEmpty(strIds))
                {
                    result = new Result(ResultCode.EmptyModel);
                }
                else
                {
                    string[] s = strIds.Split(',');
                    // Blank or malformed parts may be dropped during conversion. When nothing
                    // usable is left, the request is treated as empty.
                    Guid[] guidIds = Comm.Utils.ConvertToGuids(s);
                    if (guidIds == null || guidIds.Length == 0)
                    {
                        result = new Result(ResultCode.EmptyModel);
                    }
                    else
                    {
                        List<Guid> companyIds = new List<Guid>();
                        // Each id is looked up one at a time. For "A,B,C" where B belongs to
                        // another company, only A and C are kept. B is skipped silently and the
                        // call can still report Success.
                        foreach (Guid id in guidIds)
                        {
                            MC_Exam exam = await _ExamCore.GetDataAsync(CurrentUser.CompanyId, id);
                            if (exam != null)
                                companyIds.Add(id);
                        }
                        if (companyIds.Count == 0)
                        {
                            result = new Result(ResultCode.NoPermission);
                        }
                        else
                        {
                            // companyIds holds exam ids, not company ids, and is the filtered set
                            // that is actually deleted.
                            int count = await _ExamCore.DeleteDataAsync(companyIds.ToArray());
                            if (count <= 0)
                                result = new Result(ResultCode.Fail);
                            else
                                result = new Result(ResultCode.Success);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw;
            }
            return result;
        }
        /// <summary>
        /// Returns a page of exams for management. The filter dictionary and the Master or Sales
        /// scoping are built exactly as in GetDataTotalByPage, and type is passed separately to the
        /// core call.
        /// </summary>
        [Route("GetDataListByPage")]
        [ManageVerify]
        public async Task<Result> GetDataListByPage(string keyWord, Guid categoryId, int type, int pageIndex, int pageSize)
        {
            Result result;
            try
            {
                Dictionary<string, object> dictionary = new Dictionary<string, object>();
                if (!string.IsNullOrEmpty(keyWord))
                    dictionary.Add("KeyWord", keyWord);
                if (categoryId != Guid.Empty)
                    dictionary.Add("CategoryId", categoryId);
                if (this.CurrentUser.RoleType == (int)RoleType.Master)
                {
                    List<MC_Organiza> organizaList = await this._OrganizaCore.GetChildDataListByAllAsync(this.CurrentUser.CompanyId, this.CurrentUser.OrganizaId);
                    if (organizaList != null && organizaList.Count > 0)
                    {
                        string organizaIds = "";
                        foreach (MC_Organiza _Organiza in organizaList)
                            organizaIds = organizaIds + "'" + _Organiza.OrganizaId + "',";
                        organizaIds = organizaIds.Substring(0, organizaIds.Length - 1);
                        dictionary.Add("OrganizaIdList", organizaIds);
                    }
                }
                else if (this.CurrentUser.RoleType == (int)RoleType.Sales)
                    dictionary.Add("CreateUserId", this.CurrentUser.UserId);
                (List<MC_Exam> list, int total) = await this._ExamCore.GetDataListByPageAsync(this.CurrentUser.CompanyId, type, dictionary, pageSize, pageIndex);
                // As in the other paged actions, an empty page is reported as NoPermission and
                // total is returned as a string.
                result = list == null || !(list.Count > 0) ? new Result(ResultCode.NoPermission) : new Result(ResultCode.Success, null, list, total.ToString(), false);
            }
            catch (Exception e)
            {
                throw;
            }
            return result;
        }
        #endregion
    }
}
