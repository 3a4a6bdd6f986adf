/*
 * Turns text such as 1234/5 or 1234_5.2 into a HardlockNumber, accepting two or three numeric
 * parts.
 */
using System;

namespace Cyviza.Common.Installation.Licencing
{
    public static class HardlockNumberParser
    {
        public static HardlockNumber Parse(string hardlockNumberString)
        {
            // Empty entries are dropped, so repeated, leading or trailing separators, as in
            // 1234//5/, still give two parts.
            const StringSplitOptions stringSplitOptions = StringSplitOptions.RemoveEmptyEntries;

            if(String.IsNullOrWhiteSpace(hardlockNumberString))
                throw new ArgumentException("Hardlock number string is empty or null");

            const string slashString = "/";
            const string underscoreString = "_";
            const string dotString = ".";
            string[] separator =
            {
                slashString, underscoreString, dotString
            };

            var parts = hardlockNumberString.Split(separator, stringSplitOptions);
            if(parts.Length < 2 || parts.Length > 3)
                throw new ArgumentException("Ungültiger Hardlock-Nummer-String: " + hardlockNumberString);

            var number = new HardlockNumber();
            // Int32.Parse throws FormatException or OverflowException when a part is not a 32-bit
            // integer, for example 12a/5.
            number.Kundennummer        = Int32.Parse(parts[0]);
            number.HardlockModulnummer = Int32.Parse(parts[1]);
            // Without a third part the sub code is 0, matching how ToString leaves it out.
            if(parts.Length == 3)
                number.SubCode             = Int32.Parse(parts[2]);
            else
                number.SubCode = 0;
            
            return number;
        }
    }
}
