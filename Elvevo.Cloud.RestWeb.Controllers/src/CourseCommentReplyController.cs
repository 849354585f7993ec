/*
 * Exposes authenticated endpoints to add, delete and page through replies under a course comment,
 * each handing off to the injected IMC_CourseCommentReplyCore. It follows the same flow as the
 * comment endpoints, with two differences: a reply must name both its course and its parent
 * comment, and listings are selected by parent comment id with no company passed to the core. New
 * replies are stamped with the caller's company and user ids, and every outcome is reported
 * through a Result carrying a ResultCode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Elvevo.Cloud.Provider;
using Elvevo.Cloud.Entity;
using Elvevo.Cloud.Comm;
using Elvevo.Cloud.Core.Interface;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Authorization;
using Elvevo.Cloud.Entity.Models;

namespace Elvevo.Cloud.RestWeb.Controllers
{
    [Route("api/[controller]")]
    [ApiController]
    [Authorize]
    public class CourseCommentReplyController : RestApiController
    {
        /// <summary>
        /// Core service that every action delegates to; it is set once in the constructor.
        /// </summary>
        private readonly IMC_CourseCommentReplyCore _CourseCommentReplyCore;

        public CourseCommentReplyController(IMC_CourseCommentReplyCore __CourseCommentReplyCore)
        {
            // CheckInterApi runs before the core service is stored, so it runs on every
            // construction of this controller.
            CheckInterApi();

            _CourseCommentReplyCore = __CourseCommentReplyCore;
        }

        [Route("SynchrDataByModel")]
        [HttpPost]
        public async Task<Result> SynchrDataByModel(MC_CourseCommentReply model)
        {
            // A reply is rejected unless it has text, a course and a parent comment id; no id is
            // generated for rejected input.
            if (model == null || string.IsNullOrEmpty(model.Context) || model.CourseId == Guid.Empty || model.CourseCommentId == Guid.Empty)
                return new Result(ResultCode.InvalidParameter, "", null, "", false);

            // A non-empty reply id from the client is kept; only Guid.Empty is replaced with a new
            // Guid.
            if (model.CourseCommentReplyId == Guid.Empty)
            {
                model.CourseCommentReplyId = Guid.NewGuid();
            }
            // Company and user ids are always taken from the signed-in user, overwriting any
            // values in the body.
            model.CompanyId = CurrentUser.CompanyId;
            model.UserId = CurrentUser.UserId;

            // The single reply is wrapped in a one-element list for the core; a returned count of
            // zero or less becomes UnknownError.
            int count = await _CourseCommentReplyCore.SynchrDataAsync(new List<MC_CourseCommentReply>() { model });


            if (count <= 0)
                return new Result(ResultCode.UnknownError, "", null, "", false);

            return new Result(ResultCode.Normal, "", null, "", false);
        }


        [Route("DeleteDataById")]
        public async Task<Result> DeleteDataById(string strIds)
        {
            if (string.IsNullOrEmpty(strIds))
                return new Result(ResultCode.InvalidParameter, "", null, "", false);
            // Input such as "a,b" is split on commas and converted; a null or empty result is
            // rejected as InvalidParameter.
            var ids = Utils.ConvertToGuids(strIds.Split(','));
            if (ids == null || ids.Length == 0)
                return new Result(ResultCode.InvalidParameter, "", null, "", false);

            // The caller's user id is passed along with the parsed ids; the action succeeds only
            // if the core reports a positive count.
            int count = await _CourseCommentReplyCore.DeleteDataAsync(CurrentUser.UserId, ids);

            if (count <= 0)
                return new Result(ResultCode.UnknownError, "", null, "", false);

            return new Result(ResultCode.Normal, "", null, "", false);
        }

        [Route("GetDataListByUserStudyPage")]
        public async Task<Result> GetDataListByUserStudyPage(string keyWord, Guid courseCommentId, int pageIndex, int pageSize)
        {
            // Only a non-empty keyword adds a "Context" filter; otherwise replies are selected by
            // parent comment alone.
            Dictionary<string, object> pramDc = new Dictionary<string, object>();

            if (!string.IsNullOrEmpty(keyWord))
            {
                pramDc.Add("Context", keyWord);
            }
            // Unlike the comment listing, no company id is passed, and pageSize again precedes
            // pageIndex.
            var rntDs = await _CourseCommentReplyCore.GetDataListByUserPageAsync(courseCommentId, pramDc, pageSize, pageIndex);

            if (rntDs.Item1 == null || rntDs.Item1.Count <= 0)
                return new Result(ResultCode.NoData, "", null, "", false);

            // Each reply gets one of two fixed markers in ExtenKey3: the first when its UserId
            // matches the caller's, the second otherwise.
            rntDs.Item1.ForEach(p =>
            {
                if (p.UserId == CurrentUser.UserId)
                {
                    p.ExtenKey3 = "可删除";
                }
                else
                {
                    p.ExtenKey3 = "不可删除";
                }
            });

            // The row list goes in as data, and Item2 is turned into text and passed as the fourth
            // Result argument.
            return new Result(ResultCode.Normal, null, rntDs.Item1, rntDs.Item2.ToString(), false);
        }
    }
}
