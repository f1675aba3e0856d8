/*
 * Static helpers that query the device through platform calls, the registry, the screen and DNS,
 * and that convert values to and from the text stored in configuration files. Each PrepareForSave
 * overload has a matching load method that reverses it: doubles are stored with '.' and mapped to
 * the current culture's decimal separator on load, dates as fixed-width 14-digit text, colours as
 * signed ARGB integers, and strings with markers replacing line breaks, quotes and semicolons.
 * Load methods for numbers and colours turn any parse failure into FormatException, while the date
 * and TimeSpan loaders return a fallback value instead.
 */
using System;
using System.Runtime.InteropServices;
using System.Drawing;
using Microsoft.Win32;
using System.Windows.Forms;
using System.Net;
using System.Net.Sockets;
using System.Globalization;

namespace DorsaVia
{
    /// <summary>
    /// Class helps to determine the device configuration (Trusted or not), the owner name, the screen size and the network state, and converts values for saving and loading.
    /// </summary>
    public sealed class Core
    {
        #region trustmode
        /// <summary>
        /// Values match the numbers returned by CeGetCurrentTrust.
        /// </summary>
        public enum TrustMode
        {
            Restricted = 1,
            Trusted = 2
        }
        /// <summary>
        /// Binds to the Windows CE system library; on a platform without coredll, calling
        /// GetCurrentTrust throws DllNotFoundException.
        /// </summary>
        [DllImport("coredll", EntryPoint = "CeGetCurrentTrust", SetLastError = true)]
        static extern UInt32 CeGetCurrentTrust();
        
        public static TrustMode GetCurrentTrust()
        {
            // The raw number is cast without a check, so any other return value becomes an unnamed
            // TrustMode value.
            return (TrustMode)CeGetCurrentTrust();
        }
        #endregion

        #region other statics
        public static string Ownername
        {
            get
            {
                try
                {
                    byte[] ownerData;
                    string owner = "";
                    // A missing key makes OpenSubKey return null, and the dereference throws into
                    // the catch, which returns "".
                    using (RegistryKey key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey("ControlPanel\\Owner"))
                        ownerData = (byte[])key.GetValue("Owner");
                    if (ownerData != null)
                    {
                        bool loop = true;
                        int index = 0;
                        bool lastZero = false;
                        // The registry value is read as UTF-16 little-endian text by keeping each
                        // nonzero byte as a character and skipping zero bytes; for example, bytes
                        // 'A',0,'B',0,0,0 give "AB". Characters above 255 lose their high byte.
                        while (loop)
                        {
                            // At most bytes 0 to 72 are examined; a shorter array without two
                            // consecutive zeros throws IndexOutOfRangeException, which the catch
                            // turns into "".
                            if (index > 72)
                            {
                                loop = false;
                                break;
                            }
                            // Two zero bytes in a row are read as the string terminator.
                            if (ownerData[index] == 0 && lastZero == true)
                            {
                                loop = false;
                                //no more letters!
                                break;
                            }
                            else
                            {
                                if (ownerData[index] == 0)
                                    lastZero = true;
                                else
                                {
                                    lastZero = false;
                                    owner += (char)(ownerData[index]);
                                }
                            }
                            index++;
                        }
                        return owner.Trim();
                    }
                    return "";
                }
                catch (Exception)
                {
                    return "";
                }
            }
        }
        //regular VGA => 640x480, small VGA => 480x240 .. there cannot be used any vgaX0X:X0X resolutions in other applications (or maybe 640x240)
        //HVGA => 320x480
        //QVGA => 240x320
        public static bool IsVGA
        {
            get
            {
                // True when either side exceeds 320 pixels: 240x320 gives false, while 320x480 and
                // 480x640 give true.
                if (Screen.PrimaryScreen.Bounds.Width > 320 || Screen.PrimaryScreen.Bounds.Height > 320)
                    return true;
                return false;
            }
        }
        public static bool IsConnected
        {
            get
            {
                bool retbool = false;
                try
                {
                    // Resolves the device's own host name and looks only at the first address
                    // returned; any exception, including an empty address list, leaves the result
                    // false.
                    string strHostName = Dns.GetHostName();
                    // Find host by name
                    IPHostEntry iphostentry = Dns.GetHostEntry(strHostName);

                    // Enumerate IP addresses
                    string stringip = iphostentry.AddressList[0].ToString();

                    // Only the text of the IPv4 loopback address counts as not connected.
                    if (stringip.CompareTo(IPAddress.Loopback.ToString()) != 0)
                        retbool = true;
                }
                catch (Exception)
                {
                }
                return retbool;
            }
        }
        /// <summary>
        /// returns current timestamp in format YYYYMMDD(HH24MISS) without trenners, with filling, numeric
        /// </summary>
        public static string Timestamp
        {
            get
            {
                // Shares the save format of dates, so the result can be read back with
                // PrepareDateTimeFromLoad.
                return PrepareForSave(DateTime.Now);
            }
        }
        /// <summary>
        /// Ermittelt anhand der Zahlendarstellung, ob in dieser Sprache ein Kommata oder ein Punkt verwendet wird.
        /// </summary>
        /// <returns></returns>
        public static string GetFloatPointCharacter()
        {
            return CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
        }

        /// <summary>
        /// Substituiert Punkt und Komma in einem erhaltenen Fliesskomma Wert, um besser analysiert werden zu können
        /// </summary>
        /// <param name="val"></param>
        /// <returns></returns>
        public static string ReplaceFloatPointChar(string val)
        {
            // Both ',' and '.' are mapped to the current separator, so "1.5" becomes "1,5" under a
            // culture that uses a comma.
            val = val.Replace(",", GetFloatPointCharacter());
            val = val.Replace(".", GetFloatPointCharacter());
            return val;
        }

        /// <summary>
        /// Castet einen Fliesskommawert anhand seiner Darstellung (Kommata, Punkt, je nach Sprache)
        /// </summary>
        /// <param name="val"></param>
        /// <returns></returns>
        /// <exception cref="FormatException">Falls der Wert nicht dem erwarteten Format entspricht (i.E. Citylang=de, aber Wert=221.00, somit wird nicht erkannt ob Punkt für Tausender oder Kommazahl steht)</exception>
        public static double parseDoubleValue(string val)
        {
            // After normalization any text double.Parse rejects, such as one with two separators,
            // surfaces as a FormatException with no inner exception.
            val = val.Replace(",", GetFloatPointCharacter());
            val = val.Replace(".", GetFloatPointCharacter());
            try
            {
                return double.Parse(val);
            }
            catch (Exception)
            {
                throw new FormatException();
            }
        }
        #endregion

        #region Save-functions

        public static string PrepareForSave(Color color)
        {
            // ToArgb packs alpha, red, green and blue into one signed int, so opaque white becomes
            // "-1".
            return "" + color.ToArgb();
        }
        public static string PrepareForSave(string str)
        {
            // Text that already contains a marker such as "<n>" is not escaped and comes back from
            // PrepareStringFromLoad as the character that marker stands for.
            str = str.Replace("\n", "<n>");
            str = str.Replace("\r", "<r>");
            str = str.Replace("'", "<highcomma>");
            str = str.Replace(";", "<simicolon>");
            return str;
        }
        public static string PrepareForSave(double val)
        {
            // Formats with the current culture and then forces '.', so the file never depends on
            // the saving culture's separator.
            return val.ToString().Replace(",", ".");
        }
        public static string PrepareForSave(bool val)
        {
            if (val)
                return "1";
            return "0";
        }
        public static string PrepareForSave(DateTime dt)
        {
            // Month, day, hour, minute and second are padded to two digits, so 7:05:09 appends
            // "070509"; PrepareDateTimeFromLoad relies on these fixed positions.
            string date = "" + dt.Year;
            if (dt.Month < 10) date += "0" + dt.Month; else date += dt.Month;
            if (dt.Day < 10) date += "0" + dt.Day; else date += dt.Day;
            if (dt.Hour < 10) date += "0" + dt.Hour; else date += dt.Hour;
            if (dt.Minute < 10) date += "0" + dt.Minute; else date += dt.Minute;
            if (dt.Second < 10) date += "0" + dt.Second; else date += dt.Second;
            return date;
        }
        public static string PrepareForSave(TimeSpan dt)
        {
            return "" + dt.Ticks; // Ticks von 0 bis zum timespan gehen. 
        }
        public static string PrepareForSave(long val)
        {
            return val.ToString().Replace(",", ".");
        }
        #endregion
        #region load-functions

        /// <summary>
        /// Castet einen Doublevalue von einem String in die angegebene Sprache (an-/abwählbar)
        /// </summary>
        /// <param name="str">Wert</param>
        /// <returns></returns>
        /// <exception cref="FormatException">Wert entspricht nicht der Sprachdarstellung (Punkt/Komma) </exception>
        public static double PrepareDoubleFromLoad(string str)
        {
            try
            {
                // The order matters: every ',' becomes '.' first and then every '.' becomes the
                // current separator, so "1.5" loads as 1.5 under both point and comma cultures.
                str = str.Replace(",", ".");
                str = str.Replace(".", GetFloatPointCharacter());
                return double.Parse(str);
            }
            catch (Exception)
            {
                throw new FormatException();
            }
        }
        public static bool PrepareBoolFromLoad(string str)
        {
            // Mirrors PrepareForSave(bool): only "1", ignoring surrounding whitespace, is true.
            if (str.Trim().CompareTo("1") == 0)
                return true;
            return false;
        }
        public static int PrepareIntegerFromLoad(string str)
        {
            try
            {
                return int.Parse(str.Trim());
            }
            catch (Exception)
            {
                throw new FormatException();
            }
        }
        public static DateTime PrepareDateTimeFromLoad(string str)
        {
            DateTime ret;
            try
            {
                // Reads fixed positions: characters 0 to 3 are the year, then two digits each for
                // month, day, hour, minute and second. Text that is too short or holds an invalid
                // date returns the current time instead of throwing.
                int year = int.Parse(str.Substring(0, 4));
                int month = int.Parse(str.Substring(4, 2));
                int day = int.Parse(str.Substring(6, 2));
                int hour = int.Parse(str.Substring(8, 2));
                int min = int.Parse(str.Substring(10, 2));
                int secs = int.Parse(str.Substring(12, 2));
                ret = new DateTime(year, month, day, hour, min, secs);
            }
            catch (Exception)
            {
                ret = DateTime.Now;
            }
            return ret;
        }
        public static TimeSpan PrepareTimeSpanFromLoad(string str)
        {
            TimeSpan ret;
            try
            {
                // Interprets the text as a tick count, reversing PrepareForSave(TimeSpan); bad
                // text gives TimeSpan.Zero.
                ret = new TimeSpan(long.Parse(str));
            }
            catch (Exception)
            {
                ret = TimeSpan.Zero;
            }
            return ret;
        }
        public static string PrepareStringFromLoad(string str)
        {
            // Surrounding quotes are removed before the markers are replaced, so a quote restored
            // from "<highcomma>" at either end is kept.
            str = str.Trim('\'');
            str = str.Replace("<n>", "\n");
            str = str.Replace("<r>", "\r");
            str = str.Replace("<highcomma>", "'");
            str = str.Replace("<simicolon>", ";");
            return str;
        }
        public static long PrepareLongFromLoad(string str)
        {
            try
            {
                return long.Parse(str.Trim());
            }
            catch (Exception)
            {
                throw new FormatException();
            }
        }
        public static Color PrepareColorFromLoad(string str)
        {
            try
            {
                // The parsed int is treated as packed ARGB, so "-1" gives opaque white.
                return Color.FromArgb(int.Parse(str.Trim()));
            }
            catch (Exception)
            {
                throw new FormatException();
            }
        }
        #endregion
    }
}
