/*
 * Serves the signed-in user's notes: saving one note, deleting notes from a comma-separated ID
 * list, and listing them page by page. Every action takes the owner from CurrentUser rather than
 * from the request. Saving stamps both company and user on the note, deleting passes the user ID,
 * and listing passes both. All storage goes through the one injected IMC_NoteCore. Replies use 209
 * for bad input, 211 when the core returns zero or less, 212 for an empty page and 200 otherwise.
 */
using System;
using System.Runtime.CompilerServices;
using Elvevo.Cloud.Core.Interface;
using Elvevo.Cloud.Provider;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using System.Threading.Tasks;
using Elvevo.Cloud.Entity.Models;
using Elvevo.Cloud.Entity;
using System.Collections.Generic;
using Elvevo.Cloud.Comm;

namespace Elvevo.Cloud.RestWeb.Controllers
{
    /// <summary>
    /// 构音方案笔记相关接口
    /// </summary>
    [Authorize]
    [ApiController]
    [Route("api/[controller]")]
    public class NoteController : RestApiController
    {
        /// <summary>
        /// 构音方案笔记核心
        /// </summary>
        private readonly IMC_NoteCore _NoteCore;
        /// <summary>
        /// 构造函数 
        /// </summary>
        /// <param name="__NoteCore">构音方案笔记核心</param>
        public NoteController(IMC_NoteCore __NoteCore)
        {
            _NoteCore = __NoteCore;
        }

        /// <summary>
        /// 新增/保存构音方案笔记
        /// </summary>
        /// <param name="model">构音方案笔记</param>
        /// <returns></returns>
        [HttpPost]
        [Route("SynchrDataByModel")]
        public async Task<Result> SynchrDataByModel(MC_Note model)
        {
            // A null model, an empty Context or a Guid.Empty in any of the three course, chapter
            // and chapter-ware IDs returns 209 before anything is written.
            if (model == null || string.IsNullOrEmpty(model.Context) || model.CourseId == Guid.Empty || model.ChapterId == Guid.Empty || model.ChapterWareId == Guid.Empty)
                return new Result(209, "", null, "", false);

            // Only an empty NoteId is replaced with a fresh GUID; a non-empty one from the client
            // goes to the core unchanged.
            if (model.NoteId == Guid.Empty)
            {
                model.NoteId = Guid.NewGuid();
            }
            // Any CompanyId or UserId sent in the body is overwritten with the signed-in user's
            // values.
            model.CompanyId = CurrentUser.CompanyId;
            model.UserId = CurrentUser.UserId;
            // The core takes a list, so the single note is wrapped in a one-item list and the
            // returned number is read as a count.
            var num = await _NoteCore.SynchrDataAsync(new List<MC_Note> {
                model
            });
            if (num <= 0)
                return new Result(211, "", null, "", false);

            return new Result(200, "", null, "", false);
        }

        /// <summary>
        /// 根据构音方案笔记唯一标识集合删除构音方案笔记
        /// </summary>
        /// <param name="strIds">构音方案笔记唯一标识集合，逗号分割</param>
        /// <returns></returns>
        [Route("DeleteDataById")]
        public async Task<Result> DeleteDataById(string strIds)
        {
            if (string.IsNullOrEmpty(strIds))
                return new Result(209, "", null, "", false);

            // Utils.ConvertToGuids turns the comma-split pieces into GUIDs; a null or empty array
            // from it is refused with 209, just like an empty string.
            Guid[] ids = Utils.ConvertToGuids(strIds.Split(','));
            if (ids == null || ids.Length == 0)
                return new Result(209, "", null, "", false);
            var num = await _NoteCore.DeleteDataAsync(CurrentUser.UserId, ids);
            if (num <= 0)
                return new Result(211, "", null, "", false);

            return new Result(200, "", null, "", false);
        }

        /// <summary>
        /// 分页获取会员笔记
        /// </summary>
        /// <param name="keyWord">获取关键字</param>
        /// <param name="pageIndex">获取页码</param>
        /// <param name="pageSize">获取大小</param>
        /// <returns></returns>
        [Route("GetDataListByUserPage")]
        public async Task<Result> GetDataListByUserPage(string keyWord, int pageIndex, int pageSize)
        {
            Dictionary<string, object> model = new Dictionary<string, object>();
            if (!string.IsNullOrEmpty(keyWord))
                model.Add("Note", keyWord);
            // The keyword goes under the key "Note". The core receives pageSize before pageIndex,
            // the reverse of this action's parameter order.
            var datas = await _NoteCore.GetDataListByUserPageAsync(CurrentUser.CompanyId, CurrentUser.UserId, model, pageSize, pageIndex);
            if (datas.Item1 == null || datas.Item1.Count <= 0)
                return new Result(212, "", null, "", false);

            // Item2 is the total used for paging and goes back as text; an empty page has already
            // been answered with 212.
            return new Result(200, null, datas.Item1, datas.Item2.ToString(), false);
        }
    }
}
