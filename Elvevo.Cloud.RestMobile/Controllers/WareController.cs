/*
 * Exposes an authenticated endpoint that fetches a ware record by id through the ware core and
 * wraps the outcome in a Result carrying a status code.
 */
using Elvevo.Cloud.Core.Interface;
using Elvevo.Cloud.Entity;
using Elvevo.Cloud.Provider;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using System;
using System.Threading.Tasks;

namespace Elvevo.Cloud.RestMobile.Controllers
{
    [Route("api/[controller]")]
    [ApiController]
    [Authorize]
    public class WareController : RestApiController
    {

        private readonly IMC_WareCore _WareCore;

        public WareController(IMC_WareCore __WareCore, IMC_OrganizaCore __OrganizaCore)
        {
            _WareCore = __WareCore;
        }


        [Route("GetDataById")]
        public async Task<Result> GetDataById(Guid wareId)
        {
            // An empty Guid is rejected before the core is called, returning code 209 without
            // data.
            if (wareId == Guid.Empty) return new Result(209, "", null);
            var res = await _WareCore.GetDataAsync(wareId);
            // A null lookup yields code 211, separate from the empty-id case.
            if (res == null) return new Result(211, "", null);
            return new Result(200, null, res);
        }
    }
}
