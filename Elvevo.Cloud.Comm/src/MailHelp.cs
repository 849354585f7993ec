/*
 * Sends one mail through an SMTP server over SSL, using the account name and password passed in
 * config, and reports success as a bool. Recipients come from a semicolon-separated string, and
 * send failures are logged through Log and turned into false.
 */
using System;
using System.Threading.Tasks;

namespace Elvevo.Cloud.Comm
{
    /// <summary>
    /// 邮件帮助类
    /// </summary>
    public class MailHelp
    {
        /// <summary>
        /// 发送邮件
        /// </summary>
        /// <param name="subject"></param>
        /// <param name="body"></param>
        /// <param name="receive"></param>
        /// <param name="config">0：发件人账号，1：密码，2：SMTP 服务器</param>
        /// <returns></returns>
        public async static Task<bool> SendAsync(string subject, string body, string receive, string[] config)
        {
            // config must hold at least three entries (account, password, server), or indexing
            // throws before any check runs.
            string userName = config[0];
            string pwd = config[1];
            string server = config[2];
            // Returns false without contacting the server if any of the three is empty.
            if (string.IsNullOrEmpty(userName) || string.IsNullOrEmpty(pwd) || string.IsNullOrEmpty(server))
                return false;

            //实例化一个Smtp客户端
            using System.Net.Mail.SmtpClient smtp = new System.Net.Mail.SmtpClient(server);
            //使用Ssl安全验证
            smtp.EnableSsl = true;

            //不使用默认凭据
            smtp.UseDefaultCredentials = false;
            // 指定账户的用户名
            smtp.Credentials = new System.Net.NetworkCredential(userName, pwd);

            // The sender's display name, and each recipient's, is set to the subject.
            System.Net.Mail.MailAddress from = new System.Net.Mail.MailAddress(userName, subject, System.Text.Encoding.UTF8);
            using System.Net.Mail.MailMessage mailMsg = new System.Net.Mail.MailMessage();
            mailMsg.From = from;
            foreach (string to in receive.Split(';', StringSplitOptions.RemoveEmptyEntries))
                mailMsg.To.Add(new System.Net.Mail.MailAddress(to, subject, System.Text.Encoding.UTF8));
            //设定邮件的正文和标题
            using System.Net.Mail.MailMessage message = new System.Net.Mail.MailMessage();
            message.Subject = subject;
            message.Body = body;

            // Body, subject and their encodings are copied from a second message, so the encodings
            // and IsBodyHtml keep that message's defaults.
            mailMsg.Body = message.Body;
            mailMsg.BodyEncoding = message.BodyEncoding;
            mailMsg.Subject = message.Subject;
            mailMsg.SubjectEncoding = message.SubjectEncoding;
            mailMsg.IsBodyHtml = message.IsBodyHtml;


            // Only the send itself is guarded; its exception is written to the Error log for the
            // day.
            try
            {
                await smtp.SendMailAsync(mailMsg);
            }
            catch (Exception ex)
            {
                Log.WriteLogByError("发送邮件配置检查（SMTP服务器有效性）：", ex);
                return false;
            }
            return true;
        }
    }
}
