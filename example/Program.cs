using System;

namespace GarteRio
{
    /// <summary>
    /// Does a COM client's part: creates a Mail_item, fills it, sends it and reports the result.
    /// </summary>
    public static class Program
    {
        #region main
        //---------------------------------------------
        // Main
        public static int Main(string[] args)
        {
            if (args.Length < 6)
            {
                Console.WriteLine("usage: HOST PORT FROM TO SUBJECT BODY [FILE...]");
                return 1;
            }
            Mail_item mail = new Mail_item();
            mail.Host = args[0]; mail.Port = Int16.Parse(args[1]);
            mail.From = args[2]; mail.Subject = args[4]; mail.Body = args[5];
            bool ok = mail.Add_To(args[3]);
            for (int i = 6; ok && i < args.Length; i++)
                ok = mail.Attach(args[i]);
            if (ok) ok = mail.Send();
            Console.WriteLine(ok ? "Sent" : mail.Error_Message);
            return ok ? 0 : 1;
        }
        #endregion
    }
}
