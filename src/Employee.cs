/*
 * Holds a four-digit numeric PIN and a URL, and allows a PIN change only after a successful check.
 * Errors are appended to a by-ref message, and each method acts only while that message is empty,
 * so callers must pass "" in. ValidatePassword arms a one-shot flag that the next clean
 * ChangePassword call uses up.
 */
using System;
using System.Xml.Serialization;

namespace Ixnezo
{
    [Serializable()]
    public class Employee
    {
        public int Password { get; private set; }
        public string Url { get; private set; }
        private bool allowPasswordChangement;
        public Employee(int password, string url, ref string pErrorMessage)
        {
            // D4 pads to at least four digits, so only 0 through 9999 give length four; 12345
            // gives five characters and -1 gives "-0001".
            if (password.ToString("D4").Length != 4)
            {
                pErrorMessage += "Invalid password";
            }
            if (string.IsNullOrWhiteSpace(url))
            {
                pErrorMessage += "Invalid url";
            }
            if (pErrorMessage == "")
            {
                Password = password;
                Url = url;
                allowPasswordChangement = false;
            }
        }
        public bool ValidatePassword(int pPassword, ref string pErrorMessage)
        {
            if (pPassword.ToString("D4").Length != 4)
            {
                pErrorMessage += "Invalid password";
            }
            bool Valid = false;
            // A failed check leaves an already armed change flag as it was.
            if ((pErrorMessage == "") && (pPassword == Password))
            {
                Valid = true;
                allowPasswordChangement = true;
            }
            return Valid;
        }
        public bool ChangePassword(int pNewPassword, ref string pErrorMessage)
        {
            if (pNewPassword.ToString("D4").Length < 4 || pNewPassword.ToString("D4").Length > 4)
            {
                pErrorMessage += "Invalid password";
            }
            bool Success = false;
            if (pErrorMessage == "")
            {
                if (allowPasswordChangement)
                {
                    Password = pNewPassword;
                    Success = true;
                }
                // Cleared whether or not the change happened, so one validation allows at most one
                // change attempt.
                allowPasswordChangement = false;
            }
            return Success;
        }
    }
}
