/*
 * Drives the merchant client from the command line. It points the API options at the given host,
 * asks for an SMS code for the phone and reads the code typed on the console. It then registers or
 * logs in, and saves the QR code image returned by either call. Exit code 0 means success, 1 a
 * refused step and 2 wrong arguments.
 */
using business;
using Model.api.login;
using Model.api.register;
using System;

namespace example
{
    /// <summary>
    /// example.exe api_host phone [co_name tax_id]: registers when co_name and tax_id are given, else logs in.
    /// </summary>
    public class Program
    {
        public static int Main(string[] args)
        {
            // Only two or four arguments are accepted, so a company name given without a tax id is
            // rejected rather than taken as a login.
            if (args.Length != 2 && args.Length != 4)
            {
                Console.WriteLine("usage: example.exe <api host> <phone> [co_name tax_id]");
                return 2;
            }
            ApiOption.InitParams(args[0], "false");
            SysOption.InitParams();
            if (!Merchant.Smscode(args[1]))
            {
                Console.WriteLine("no SMS code was sent");
                return 1;
            }
            Console.Write("SMS code: ");
            string code = Console.ReadLine();

            int co_id;
            string qr_code;
            // Four arguments choose registration; a null reply is handled the same way as a
            // nonzero code.
            if (args.Length == 4)
            {
                RespRegister reg = Merchant.Register(new ReqRegister { phone = args[1], co_name = args[2], tax_id = args[3], sms_code = code });
                if (reg == null || reg.code != 0)
                {
                    Console.WriteLine("register refused: " + reg?.msg);
                    return 1;
                }
                co_id = reg.details.co_id;
                qr_code = reg.details.qr_code;
                Console.WriteLine("registered, company id " + co_id);
            }
            else
            {
                RespLogin login = Merchant.Login(new ReqLogin { phone = args[1], sms_code = code });
                if (login == null || login.code != 0)
                {
                    Console.WriteLine("login refused: " + login?.msg);
                    return 1;
                }
                co_id = login.details.co_id;
                qr_code = login.details.qr_code;
                // Only the login path stores validity, taken from the login reply, so the expiry
                // printed next is read back from SysOption rather than straight from the reply.
                SysOption.SyncValidInfo(login.details.expiry_date, login.details.valid_days);
                Console.WriteLine($"logged in, company id {co_id} ({login.details.co_name}), valid until {SysOption.ValidInfo.details.Expiry_date} ({login.details.valid_days} days)");
            }
            if (Merchant.Base64StringToImage(qr_code, "qrcode"))
            {
                Console.WriteLine("QR code saved in ./qrcode");
            }
            return 0;
        }
    }
}
