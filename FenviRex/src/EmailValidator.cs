using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace FenviRex
{
    /// <summary>
    /// Checks the form of an e-mail address.
    /// </summary>
    public class EmailValidator
    {
        private static readonly Regex ADDR = new Regex(
            @"^[A-Za-z0-9!#$%&'*+/=?^_`{|}~-]+(\.[A-Za-z0-9!#$%&'*+/=?^_`{|}~-]+)*@([A-Za-z0-9]([A-Za-z0-9-]*[A-Za-z0-9])?\.)+[A-Za-z]{2,}$",
            RegexOptions.CultureInvariant);

        /// <summary>
        /// True for an address of the form local@domain.tld. International domain names are
        /// checked in their ASCII form.
        /// </summary>
        public bool IsValidEmail(string email)
        {
            if (string.IsNullOrWhiteSpace(email) || email.Length > 254)
                return false;

            email = email.Trim();
            int at = email.LastIndexOf('@');
            if (at < 1 || at == email.Length - 1)
                return false;

            try
            {
                string domain = new IdnMapping().GetAscii(email.Substring(at + 1));
                return ADDR.IsMatch(email.Substring(0, at + 1) + domain);
            }
            catch (ArgumentException)
            {
                return false;
            }
        }
    }
}
