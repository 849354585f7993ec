/*
 * Sends a notice as an admin and reads the SMTP server's log to check the subject, the body and
 * both recipients. It then checks that a notice with an empty Context is refused with 209, and
 * that sending gets 211 once the POP3Config setting points at an unreachable host. The finally
 * block restores the setting because the fixture, and with it the database, is shared by the whole
 * RestWeb collection.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Xunit;
using static Elvevo.Cloud.Tests.RestWebFixture;

namespace Elvevo.Cloud.Tests
{
    /// <summary>
    /// J6: mail through the local SMTP server that .ci/smtp starts (it prints what it receives to /tmp/elvevo-smtp.log).
    /// </summary>
    [Collection("RestWeb")]
    public class MailTests
    {
        private readonly RestWebFixture fx;

        public MailTests(RestWebFixture fixture)
        {
            fx = fixture;
        }

        [Fact]
        public async Task SendMailByNotify_DeliversToEachRecipient_RefusesMissingFields_ReportsUnreachableServer()
        {
            var admin = await fx.Admin();
            // The eight-character marker tells this run's lines apart in a log that other sends
            // also append to.
            var marker = Guid.NewGuid().ToString("N").Substring(0, 8);
            // Receive separates addresses with <br>.
            var sent = await Post(admin, "/api/Mail/SendMailByNotify", new { Title = "Notice " + marker, Context = "Body " + marker, Receive = "a@x.test<br>b@y.test" });
            Assert.Equal(200, (int)sent["Code"]);
            // A newline followed by a space becomes one space, so folded header lines can be
            // matched as single lines.
            var log = File.ReadAllText("/tmp/elvevo-smtp.log").Replace("\n ", " ");
            Assert.Contains("Subject: Notice " + marker, log);
            Assert.Contains("Body " + marker, log);
            // Each recipient carries the title as its display name, in the order given.
            Assert.Contains("\"Notice " + marker + "\" <a@x.test>, \"Notice " + marker + "\" <b@y.test>", log);

            Assert.Equal(209, (int)(await Post(admin, "/api/Mail/SendMailByNotify", new { Title = "t", Context = "", Receive = "a@x.test" }))["Code"]);

            await Post(admin, "/api/Config/SynchrDataByList", new[] { new { Type = 1, ConfigKey = "POP3Config", ConfigValue = "smtp.invalid" } });
            try
            {
                Assert.Equal(211, (int)(await Post(admin, "/api/Mail/SendMailByNotify", new { Title = "t", Context = "c", Receive = "a@x.test" }))["Code"]);
            }
            finally
            {
                await Post(admin, "/api/Config/SynchrDataByList", new[] { new { Type = 1, ConfigKey = "POP3Config", ConfigValue = "localhost" } });
            }
        }
    }
}
