/*
 * Tests for Mail_item through xUnit: each test builds a ready mail with New_mail, adjusts it, then
 * hands it to Sent, which starts a local SMTP server on the fixed port for that one send and
 * returns the single captured message. Assertions then compare the message's parsed addresses, its
 * headers and its raw Data text. Failure paths are checked only by Error_Message differing from
 * "No Error". Since xUnit runs the tests of one class one after another by default, the tests here
 * do not compete for the port.
 */
using System;
using Xunit;

namespace GarteRio.Tests
{
    /// <summary>
    /// Each send goes to netDumbster on loopback, started around that one send: it serves one
    /// connection at a time and Send leaves its connection open.
    /// </summary>
    public class Mail_itemTests
    {
        #region helpers
        //---------------------------------------------
        // Helpers
        private const Int16 Port = 2526;

        /// <summary>
        /// Asserts on Add_To so that a rejected address fails the test here, not later inside Send.
        /// </summary>
        private static Mail_item New_mail()
        {
            Mail_item mail = new Mail_item();
            mail.Host = "127.0.0.1"; mail.Port = Port;
            mail.From = "from@example.com"; mail.Subject = "Test"; mail.Body = "Hello";
            Assert.True(mail.Add_To("to@example.com"));
            return mail;
        }

        private static netDumbster.smtp.SmtpMessage Sent(Mail_item mail)
        {
            // Disposing the server after the one send frees the port, so the next call to Sent,
            // even in the same test, can start a fresh server.
            using (netDumbster.smtp.SimpleSmtpServer server = netDumbster.smtp.SimpleSmtpServer.Start(Port))
            {
                // Error_Message is the assertion's text, so a failed send reports Mail_item's own
                // reason.
                Assert.True(mail.Send(), mail.Error_Message);
                // Assert.Single fails unless exactly one message arrived, and it returns that
                // message.
                return Assert.Single(server.ReceivedEmail);
            }
        }

        private static string[] Addresses(netDumbster.smtp.EmailAddress[] list)
        {
            return Array.ConvertAll(list, a => a.Address);
        }
        #endregion

        #region send
        //---------------------------------------------
        // Send
        [Fact]
        public void Send_delivers_sender_subject_recipients_and_html_body()
        {
            Mail_item mail = New_mail();
            mail.ReplyTo = "reply@example.com"; mail.Subject = "Report";
            mail.Body = "<b>Hi</b>"; mail.HtmlBody = true;
            Assert.True(mail.Add_To("second@example.com"));

            netDumbster.smtp.SmtpMessage got = Sent(mail);

            Assert.Equal("from@example.com", got.FromAddress.Address);
            Assert.Equal(new[] { "reply@example.com" }, Addresses(got.ReplyToAddresses));
            Assert.Equal("Report", got.Subject);
            Assert.Equal(new[] { "to@example.com", "second@example.com" }, Addresses(got.ToAddresses));
            Assert.Contains("Content-Type: text/html", got.Data);
            Assert.Contains("<b>Hi</b>", got.Data);
        }

        /// <summary>
        /// Priority 0 gives "low" and 2 gives "high"; 1 sends no Importance header, so the header
        /// lookup yields null.
        /// </summary>
        [Theory]
        [InlineData(0, "low")]
        [InlineData(2, "high")]
        [InlineData(1, null)]
        public void Priority_maps_to_importance(Int16 priority, string importance)
        {
            Mail_item mail = New_mail();
            mail.Priority = priority;

            Assert.Equal(importance, Sent(mail).Headers["Importance"]);
        }
        #endregion

        #region addresses
        //---------------------------------------------
        // To, CC, BCC
        [Fact]
        public void To_CC_and_BCC_reach_the_server_and_BCC_stays_out_of_the_headers()
        {
            Mail_item mail = New_mail();
            Assert.True(mail.Add_CC("cc@example.com"));
            Assert.True(mail.Add_BCC("bcc@example.com"));
            // Unlike Add_To, an empty CC or BCC returns true and adds nothing, which is why only
            // one address of each kind is expected below.
            Assert.True(mail.Add_CC(""));
            Assert.True(mail.Add_BCC(""));

            netDumbster.smtp.SmtpMessage got = Sent(mail);

            Assert.Equal(new[] { "to@example.com" }, Addresses(got.ToAddresses));
            Assert.Equal(new[] { "cc@example.com" }, Addresses(got.CcAddresses));
            Assert.Equal(new[] { "bcc@example.com" }, Addresses(got.BccAddresses));
            // The BCC address reaches the server as a recipient but must not appear anywhere in
            // the sent text.
            Assert.DoesNotContain("bcc@example.com", got.Data);
        }

        [Fact]
        public void Empty_To_and_null_CC_fail_with_a_message()
        {
            Mail_item mail = new Mail_item();

            Assert.False(mail.Add_To(""));
            Assert.NotEqual("No Error", mail.Error_Message);
            // Resets the message left by the failed Add_To; without it the next check would pass
            // even if Add_CC(null) set no message.
            mail.Clear(true);
            Assert.False(mail.Add_CC(null));
            Assert.NotEqual("No Error", mail.Error_Message);
        }
        #endregion

        #region attachments
        //---------------------------------------------
        // Attachments
        [Fact]
        public void Attached_files_arrive_as_named_parts_and_a_missing_file_fails()
        {
            // GetTempFileName creates empty files, so the attachments exist but carry no content.
            string one = System.IO.Path.GetTempFileName(), two = System.IO.Path.GetTempFileName();
            Mail_item mail = New_mail();
            Assert.True(mail.Attach(one));
            Assert.True(mail.Attach(two));

            string data = Sent(mail).Data;

            // Split gives one more piece than there are matches: two attachments give three
            // pieces, so 3 - 1 = 2.
            Assert.Equal(2, data.Split("Content-Disposition: attachment").Length - 1);
            Assert.Contains("name=" + System.IO.Path.GetFileName(one), data);
            Assert.Contains("name=" + System.IO.Path.GetFileName(two), data);
            // Attach is checked after the send, on a file name that does not exist.
            Assert.False(mail.Attach(one + ".missing"));
            Assert.NotEqual("No Error", mail.Error_Message);
        }
        #endregion

        #region receipts
        //---------------------------------------------
        // Receipts
        [Fact]
        public void Receipt_headers_carry_their_address_and_an_empty_address_adds_none()
        {
            Mail_item mail = New_mail();
            Assert.True(mail.Set_ReceiveReceipt("receive@example.com"));
            Assert.True(mail.Set_ReadReceipt("read@example.com"));
            // A second mail checks that an empty receipt address is accepted but adds no header;
            // each mail gets its own server through Sent.
            Mail_item empty = New_mail();
            Assert.True(empty.Set_ReceiveReceipt(""));
            Assert.True(empty.Set_ReadReceipt(""));

            netDumbster.smtp.SmtpMessage got = Sent(mail);
            netDumbster.smtp.SmtpMessage none = Sent(empty);

            Assert.Equal("receive@example.com", got.Headers["Disposition-Notification-To"]);
            Assert.Equal("read@example.com", got.Headers["Read-Receipt-To"]);
            Assert.Null(none.Headers["Disposition-Notification-To"]);
            Assert.Null(none.Headers["Read-Receipt-To"]);
        }
        #endregion

        #region clear
        //---------------------------------------------
        // Clear
        [Fact]
        public void Clear_false_keeps_the_server_and_drops_the_mail_and_Clear_true_resets_all()
        {
            Mail_item mail = New_mail();
            Assert.True(mail.Add_CC("cc@example.com"));
            Assert.True(mail.Attach(System.IO.Path.GetTempFileName()));
            Assert.True(mail.Set_ReadReceipt("read@example.com"));
            // The result is not checked; the send only leaves recipients, an attachment and a
            // receipt behind for Clear to remove.
            Sent(mail);

            Assert.True(mail.Clear(false));
            // Clear(false) also empties From, so From must be set again; Host and Port are kept,
            // as the second send succeeds.
            Assert.Equal("", mail.From);
            mail.From = "from@example.com";
            Assert.True(mail.Add_To("next@example.com"));
            netDumbster.smtp.SmtpMessage got = Sent(mail);

            Assert.Equal(new[] { "next@example.com" }, Addresses(got.ToAddresses));
            Assert.Empty(got.CcAddresses);
            Assert.DoesNotContain("Content-Disposition: attachment", got.Data);
            Assert.Null(got.Headers["Read-Receipt-To"]);

            mail.SSL = true; mail.Priority = 2;
            Assert.True(mail.Clear(true));
            // Clear(true) returns the defaults: empty host, port 25, no SSL and priority 1, which
            // sends no Importance header.
            Assert.Equal(("", (Int16)25, false, (Int16)1), (mail.Host, mail.Port, mail.SSL, mail.Priority));
        }
        #endregion

        #region errors
        //---------------------------------------------
        // Error_Message
        [Fact]
        public void A_failed_send_leaves_its_message_until_Clear()
        {
            Mail_item mail = New_mail();

            // No server is started here, so nothing listens on the port and Send fails.
            Assert.False(mail.Send());
            string message = mail.Error_Message;
            Assert.NotEqual("No Error", message);
            Assert.True(mail.Add_To("other@example.com"));
            // A successful Add_To does not overwrite the stored message; only Clear brings back
            // "No Error".
            Assert.Equal(message, mail.Error_Message);
            Assert.True(mail.Clear(false));
            Assert.Equal("No Error", mail.Error_Message);
        }
        #endregion
    }
}
