/*
 * Checks a posted mail entity, reads mail settings from the configuration records fetched by type
 * 1, and passes title, body, receivers and settings to MailHelp.SendAsync. It returns 200 when the
 * send reports success and 211 when it does not. It returns 209 without sending when the model is
 * null or its title, body or receiver is null or empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Elvevo.Cloud.Comm;
using Elvevo.Cloud.Core.Interface;
using Elvevo.Cloud.Entity;
using Elvevo.Cloud.Entity.Models;
using Elvevo.Cloud.Provider;

namespace Elvevo.Cloud.RestWeb.Controllers
{
    /// <summary>
    /// 邮件
    /// </summary>
    [Authorize]
    [ApiController]
    [Route("api/[controller]")]
    public class MailController : RestApiController
    {
        private readonly IMC_ConfigCore ConfigCore;
        public MailController(IMC_ConfigCore __ConfigCore)
        {
            this.ConfigCore = __ConfigCore;
        }
        /// <summary>
        /// 发通知邮件
        /// </summary>
        [ManageVerify]
        [Route("SendMailByNotify")]
        [HttpPost]
        public async Task<Result> SendMailByNotify(MailEntity model)
        {
   
                if (model != null && !string.IsNullOrEmpty(model.Title) && !string.IsNullOrEmpty(model.Context) && !string.IsNullOrEmpty(model.Receive))
                {
                    model.Receive = model.Receive.Replace("<br/>", "").Replace("<br>", ";");
                    // The three slots are passed by position, so their order must stay mail, then
                    // ticket, then POP3 setting.
                    string[] MailSet = new string[3];
                        List<Elvevo.Cloud.Entity.Models.MC_Config> conf =await  ConfigCore.GetDataListByTypeAsync(1, true);
                        // With no configuration records, all three slots stay null, but the send
                        // is still attempted with them.
                        if (conf.Count > 0)
                        {
                            // A missing key leaves its setting null, so the sender refuses and
                            // the action answers 211.
                            MailSet[0] = conf.Where(p => p.ConfigKey.Equals("OfficialMail")).FirstOrDefault()?.ConfigValue;
                            MailSet[1] = conf.Where(p => p.ConfigKey.Equals("TicketNo")).FirstOrDefault()?.ConfigValue;
                            MailSet[2] = conf.Where(p => p.ConfigKey.Equals("POP3Config")).FirstOrDefault()?.ConfigValue;
                        }
                        var res =await  MailHelp.SendAsync(model.Title, model.Context, model.Receive, MailSet);
                        if (res)
                        {
                            return new Result(200);
                        }
                        else
                        {
                            return new Result(211);
                        }
                }                
                return new Result(209);
            
        }


    }
}
