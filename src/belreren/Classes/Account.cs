/*
 * Holds one account's connection and device identity details as plain settable properties. The
 * constructor leaves strings null, flags false and AccountType at its enum default, and nothing
 * validates any value.
 */
using System;

namespace belreren.Classes
{
    public class Account
    {
        public Account()
        {
        }

        public string Name { get; set; }

        public string Poster { get; set; }

        public string Address { get; set; }

        public string Mac { get; set; }

        public string Username { get; set; }

        public string Password { get; set; }

        public string SerialNumber { get; set; }

        public string DeviceID { get; set; }

        public string DeviceID2 { get; set; }

        public string Firmware { get; set; }

        public string StbModel { get; set; }

        public string TimeZone { get; set; }

        public string UserAgent { get; set; }

        public bool ForceUserAgent { get; set; }

        public AccType AccountType { get; set; }

        /// <summary>
        /// Not computed here; it keeps whatever other code assigns.
        /// </summary>
        public bool IsUrlValid { get; set; }
    }
}
