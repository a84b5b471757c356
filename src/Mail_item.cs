/*
 * Builds one email and sends it through an SMTP server, reporting each failure as a false return
 * with the text in Error_Message rather than by throwing. Callers set the string and number
 * properties, then add recipients, attachments and receipt headers, which go straight onto the
 * held MailMessage. Send then copies the sender, subject, body, reply-to and priority onto that
 * message and sends it with a new SmtpClient. Clear disposes the message and starts a fresh one.
 */
using System;

namespace GarteRio
{
    /// <summary>
    /// AutoDual gives COM clients a dual interface that covers every public member.
    /// </summary>
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.AutoDual)]
    public class Mail_item
    {
        #region Variables
        //---------------------------------------------
        // Variables
        //---Private
        protected System.Net.Mail.MailMessage mailman;
        #endregion

        #region properties
        //---------------------------------------------
        // Properties
        public string From { get; set; }
        /// <summary>
        /// Holds the text of the most recent failure. Successful calls other than Clear do not
        /// reset it, so it only applies right after a false return.
        /// </summary>
        public string Error_Message { get; private set; }
        public string ReplyTo { get; set; }
        public string Subject { get; set; }
        public string Body { get; set; }
        public bool HtmlBody { get; set; }
        public string Host { get; set; }
        public string User { get; set; }
        public string PassWord { get; set; }
        public Int16 Port { get; set; }
        /// <summary>
        /// Send maps 0 to Low, 2 to High, and any other value to Normal.
        /// </summary>
        public Int16 Priority { get; set; }
        public bool SSL { get; set; }
        #endregion

        #region constructor
        //---------------------------------------------
        // Constructor
        public Mail_item()
        {
            From = ""; ReplyTo = ""; Subject = ""; Body = ""; HtmlBody = false;
            SSL = false; Host = ""; Port = 25; User = ""; PassWord = ""; Priority = 1;
            Error_Message = "No Error";
            // This message keeps its recipients, attachments and headers across calls until Clear
            // replaces it.
            mailman = new System.Net.Mail.MailMessage();
        }
        #endregion

        #region public functions
        //---------------------------------------------
        // Public Functions
        public bool Attach(string c_path)
        {
            try
            {
                // Any exception from building or adding the attachment is caught below, and the
                // message is left as it was.
                System.Net.Mail.Attachment attachment = new System.Net.Mail.Attachment(c_path);
                mailman.Attachments.Add(attachment);
            }
            catch (Exception ex)
            {
                Error_Message = ex.Message;
                return false;
            }

            return true;
        }

        public bool Clear(bool b_all)
        {
            try
            {
                
                // Disposing the message also disposes its attachments, which releases anything
                // Attach opened. A new message is created at the end of this block.
                mailman.Dispose();
                From = ""; ReplyTo = ""; Subject = ""; Body = "";
                // With b_all false, the server settings, HtmlBody and Priority are kept, so
                // another message can go out over the same connection settings.
                if(b_all){ 
                 HtmlBody = false;
                 SSL = false; Host = ""; Port = 25; User = ""; PassWord = ""; Priority = 1;
                
                }
                Error_Message = "No Error";
                mailman = new System.Net.Mail.MailMessage();
            }
            catch (Exception ex)
            {
                Error_Message = ex.Message;
                return false;
            }

            return true;
        }
        public bool Add_To(string c_to)
        {
            try
            {
                // MailAddressCollection.Add accepts a comma-separated list. An empty, null or
                // malformed address throws and yields false.
                mailman.To.Add(c_to);
            }
            catch (Exception ex)
            {
                Error_Message = ex.Message;
                return false;
            }

            return true;
        }
        public bool Add_CC(string c_cc)
        {
            try
            {
                // An empty string is skipped and still returns true, unlike Add_To. A null string
                // throws and returns false.
                if (c_cc.Length != 0) 
               mailman.CC.Add(c_cc);
            }
            catch (Exception ex)
            {
                Error_Message = ex.Message;
                return false;
            }

            return true;
        }
        public bool Add_BCC(string c_bcc)
        {
            try
            {
                if (c_bcc.Length != 0) 
                mailman.Bcc.Add(c_bcc);
            }
            catch (Exception ex)
            {
                Error_Message = ex.Message;
                return false;
            }

            return true;
        }
        public bool Set_ReceiveReceipt(string c_receipt_to)
        {
            try
            {
                // Asks the recipient's mail client for a disposition notification. An empty
                // address adds no header.
                if (c_receipt_to.Length != 0) 
                      mailman.Headers.Add("Disposition-Notification-To", c_receipt_to);
            }
            catch (Exception ex)
            {
                Error_Message = ex.Message;
                return false;
            }

            return true;
        }
        public bool Set_ReadReceipt(string c_receipt_to)
        {
            try
            {
                if (c_receipt_to.Length != 0)       mailman.Headers.Add("Read-Receipt-To", c_receipt_to);
            }
            catch (Exception ex)
            {
                Error_Message = ex.Message;
                return false;
            }

            return true;
        }
        public bool Send()
        {
            try
            {
                // Empty From or ReplyTo leaves that field of the message untouched.
                if (From.Length != 0) mailman.From = new System.Net.Mail.MailAddress(From);
                mailman.Subject = Subject;
                mailman.Body = Body;
                mailman.IsBodyHtml = HtmlBody;
                if (ReplyTo.Length != 0)
                mailman.ReplyTo = new System.Net.Mail.MailAddress(ReplyTo);
                // Priority is reset to Normal first, so a value of 5 yields Normal, as does a
                // repeated Send after Priority changes back to 1.
                mailman.Priority = System.Net.Mail.MailPriority.Normal;
                if (Priority == 0)
                    mailman.Priority = System.Net.Mail.MailPriority.Low;
                if (Priority == 2)
                    mailman.Priority = System.Net.Mail.MailPriority.High;
                // A new client is made for each Send and disposed afterwards. An invalid Host or
                // Port fails here or at Send and is caught below.
                using (System.Net.Mail.SmtpClient sender = new System.Net.Mail.SmtpClient(Host, Port))
                {
                // Credentials are always set, even when User and PassWord are empty.
                sender.Credentials = new System.Net.NetworkCredential(User, PassWord);
                sender.EnableSsl = SSL;
                // The message is not cleared after sending, so a second Send goes to the same
                // recipients with the same attachments unless Clear runs first.
                sender.Send(mailman);
                }
            }
            catch (Exception ex)
            {
                Error_Message = ex.Message;
                return false;
            }

            return true;

        }
        #endregion
    }
}
