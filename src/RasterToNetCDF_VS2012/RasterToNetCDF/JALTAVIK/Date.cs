/*
 * Represents a calendar date that is either a year and month or a full year, month and day,
 * checked for range when built. Ordering and equality all come from one integer key, year*10000 +
 * month*100 + day, made in GetHashCode and used by isAfter, isBefore, Equals, CompareTo and
 * distance. next and previous build neighbouring instances through the checking constructors, and
 * distance counts next steps between two dates. Static helpers parse "yyyy_mm[_dd]" file names and
 * "Month d, yyyy" text, and the ToString variants format the same fields back out.
 */
using System;
using System.Linq;

namespace JALTAVIK
{
    /// <summary>
    /// Generic class to represent a date
    /// </summary>
    class Date : IComparable
    {
        /// <summary>
        /// Enumeration of valid Date types
        /// </summary>
        public enum DateType
        {
            /// <summary>
            /// YearMonth is the first member, so it is also the default value of a DateType field
            /// left unset.
            /// </summary>
            YearMonth, YearMonthDay
        }

        // default variable values (unparseable)
        private static Date _NOT_A_DATE = new Date();

        /// <summary>
        /// day stays 0 for YearMonth instances so their key carries no day part.
        /// </summary>
        int year, month, day;
        DateType dateType;

        public Date(int year, int month, int day)
        {
            dateType = DateType.YearMonthDay;
            
            // Month is checked first because getLengthOfMonth throws on a month outside 1..12;
            // year is not range-checked.
            if (month > 12 || month < 1) {
                throw new ArgumentException("Date(int, int, int): illegal month");
            }
            
            // Day must lie in 1..length of that month under the leap rule, e.g. (2023, 2, 29)
            // throws because February 2023 has 28 days.
            if (day > getLengthOfMonth(month, year) || day < 1) 
            {
                throw new ArgumentException("Date(int, int, int): illegal day");
            }

            this.year = year;
            this.month = month;
            this.day = day;
        }

        public Date(int year, int month)
        {
            dateType = DateType.YearMonth;
            
            if (month > 12 || month < 1) {
                throw new ArgumentException("Date(int, int): illegal month");
            }
            
            this.year = year;
            this.month = month;
            // Zero day puts a YearMonth key below day 1 of the same month, e.g. 20210300 <
            // 20210301.
            this.day = 0;
        }

        private Date()
        {
            year = -1;
            month = -1;
            day = -1;
        }

        /// <summary>
        /// Returns a String representation of the date, in a FILENAME SAFE MANNER (underscores between year, month and day)
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Same underscore shape that fromFileName reads back, e.g. 2021, 3, 7 gives
            // "2021_03_07" and 2021, 3 gives "2021_03".
            return dateType == DateType.YearMonth ? pad(Year, 4) + "_" + pad(Month, 2) : pad(Year, 4) + "_" + pad(Month, 2) + "_" + pad(Day, 2);
        }

        public string ToStringSpreadsheet()
        {
            return dateType == DateType.YearMonth ? pad(Year, 4) + "/" + pad(Month, 2) : pad(Year, 4) + "/" + pad(Month, 2) + "/" + pad(Day, 2);
        }

        /// <summary>
        /// Returns a String representation of the date, intended only for User Interface display purposes
        /// </summary>
        public string ForDisplay
        {
            // Day is not padded here, e.g. "March 7, 2021" or "March 2021".
            get { return dateType == DateType.YearMonth ? MonthString + " " + Year : MonthString + " " + Day + ", " + Year; }
        }

        /// <summary>
        /// Counts steps of next() from the earlier date to the later one, so the result is never
        /// negative and the argument order does not matter; units are days or months by type, e.g.
        /// 2021_01_30 to 2021_02_02 gives 3.
        /// </summary>
        public int distance(Date date)
        {
            Date earlier, later;

            if (date.TypeOfDate != dateType)
            {
                throw new ArgumentException("Date.distance(Date): dates are of different types");
            }

            // For equal dates isBefore is false, so earlier is the argument, the loop ends at once
            // and the result is 0.
            if (isBefore(date))
            {
                earlier = this;
                later = date;
            }
            else
            {
                earlier = date;
                later = this;
            }

            int diff = 0;

            // Equals compares keys, and the walk is one step per unit, so the cost grows with the
            // gap.
            while (!earlier.Equals(later))
            {
                earlier = earlier.next();
                diff++;
            }

            return diff;
        }

        public bool isAfter(Date date)
        {
            // Keys order chronologically because month*100 + day stays below 10000, e.g.
            // 2020_12_31 is 20201231 and 2021_01_01 is 20210101.
            return GetHashCode() > date.GetHashCode();
        }

        public bool isBefore(Date date)
        {
            return GetHashCode() < date.GetHashCode();
        }

        public override int GetHashCode()
        {
            return dateType == DateType.YearMonth ? Year * 10000 + Month * 100 : Year * 10000 + Month * 100 + Day;
        }

        public override bool Equals(object compare)
        {
            // Needs the same runtime type and then equal keys; a YearMonth and a YearMonthDay
            // instance never match since their day parts are 0 versus at least 1.
            return compare.GetType().Equals(this.GetType()) ? GetHashCode() == compare.GetHashCode() : false;
        }

        /// <summary>
        /// Prepends zeros (0) to a number to make it the specified length
        /// </summary>
        /// <param name="number">number to pad</param>
        /// <param name="length">length to which the number should be padded</param>
        /// <returns>padded number</returns>
        public static string pad(int number, int length)
        {
            // Numbers already as long as length or longer come back unchanged, e.g. pad(2021, 2)
            // is "2021".
            string pad = number.ToString();
            int index = length - pad.Length;
            for (int i = 0; i < index; i++)
            {
                pad = "0" + pad;
            }

            return pad;
        }

        public DateType TypeOfDate
        {
            get { return dateType; }
        }

        public int Day
        {
            get
            {
                // ToString and the other formatters check the type before reading Day so they
                // never reach this throw.
                if(dateType == DateType.YearMonth) throw new AccessViolationException("Date.Day: this instance does not contain a Day value");
                return day;
            }
        }

        public int Month
        {
            get { return month; }
        }

        public int Year
        {
            get { return year; }
        }

        public Date next()
        {
            // December rolls to January of the next year.
            if (dateType == DateType.YearMonth)
            {
                int nmon, nyear;

                if (Month == 12)
                {
                    nmon = 1; nyear = Year + 1;
                }
                else
                {
                    nmon = Month + 1; nyear = Year;
                }

                return new Date(nyear, nmon);
            }

            int nd, nm, ny;

            // increment date
            if (Day == getLengthOfMonth())
            {
                nd = 1;
                nm = Month + 1;
            }
            else
            {
                nd = Day + 1;
                nm = Month;
            }

            // increment month
            if (nm == 13)
            {
                nm = 1;
                ny = Year + 1;
            }
            else
            {
                ny = Year;
            }

            return new Date(ny, nm, nd);
        }

        public Date previous()
        {
            if (dateType == DateType.YearMonth)
            {
                int pmon, pyear;

                if (Month == 1)
                {
                    pmon = 12; pyear = Year - 1;
                }
                else
                {
                    pmon = Month - 1; pyear = Year;
                }

                return new Date(pyear, pmon);
            }

            // Previous month number: March gives 13 % 12 + 1 = 2, January gives 11 % 12 + 1 = 12;
            // for January the current year is used, which gives the same result because December
            // always has 31 days.
            int newLengthOfMonth = getLengthOfMonth((month + 12 - 2) % 12 + 1, year);

            int pd, pm, py;

            // decrement date
            if (Day == 1) // first day in month
            {
                // Only taken on day 1, so the last day of the previous month is used.
                pd = newLengthOfMonth;
                pm = Month - 1;
            }
            else
            { // any other day
                pd = Day - 1;
                pm = Month;
            }

            // decrement month
            if (pm == 0)
            {
                pm = 12;
                py = Year - 1;
            }
            else
            {
                py = Year;
            }

            return new Date(py, pm, pd);
        }

        public String MonthString
        {
            get
            {
                // Instances built by the public constructors always hold 1..12; NOT_A_DATE's -1
                // falls to the empty string.
                switch (Month)
                {
                    case 1:
                        return "January";
                    case 2:
                        return "February";
                    case 3:
                        return "March";
                    case 4:
                        return "April";
                    case 5:
                        return "May";
                    case 6:
                        return "June";
                    case 7:
                        return "July";
                    case 8:
                        return "August";
                    case 9:
                        return "September";
                    case 10:
                        return "October";
                    case 11:
                        return "November";
                    case 12:
                        return "December";
                    default:
                        return "";
                }
            }
        }

        public static Date NOT_A_DATE
        {
            get { return _NOT_A_DATE; }
        }

        public int getLengthOfMonth()
        {
            // Uses this instance's own month and year, so February's length follows its year.
            return getLengthOfMonth(Month, Year);
        }

        // this does NOT need to deal with whether the day variable is reasonable! It returns the number of days in the month
        // the same as it would -happen to- for any combination of month and year
        public static int getLengthOfMonth(int month, int year)
        {
            switch (month)
            {
                case 1:
                    return 31;
                case 2:
                    // Gregorian rule: divisible by 4 is leap unless divisible by 100 and not by
                    // 400, e.g. 2024 and 2000 give 29, 2023 and 1900 give 28.
                    return year % 4 == 0 ? year % 100 == 0 && year % 400 != 0 ? 28 : 29 : 28;
                case 3:
                    return 31;
                case 4:
                    return 30;
                case 5:
                    return 31;
                case 6:
                    return 30;
                case 7:
                    return 31;
                case 8:
                    return 31;
                case 9:
                    return 30;
                case 10:
                    return 31;
                case 11:
                    return 30;
                case 12:
                    return 31;
                default:
                    throw new ArgumentException("Date.getLengthOfMonth(int, int): month is invalid");
            }
        }

        public static int getMonthIndex(String month)
        {
            // Matches only the lower-cased first three letters, so "Sept", "SEPTEMBER" and "sep"
            // all give 9; a null argument throws before any test.
            month = month.ToLower();
            if (month.StartsWith("jan"))
            {
                return 1;
            }
            if (month.StartsWith("feb"))
            {
                return 2;
            }
            if (month.StartsWith("mar"))
            {
                return 3;
            }
            if (month.StartsWith("apr"))
            {
                return 4;
            }
            if (month.StartsWith("may"))
            {
                return 5;
            }
            if (month.StartsWith("jun"))
            {
                return 6;
            }
            if (month.StartsWith("jul"))
            {
                return 7;
            }
            if (month.StartsWith("aug"))
            {
                return 8;
            }
            if (month.StartsWith("sep"))
            {
                return 9;
            }
            if (month.StartsWith("oct"))
            {
                return 10;
            }
            if (month.StartsWith("nov"))
            {
                return 11;
            }
            if (month.StartsWith("dec"))
            {
                return 12;
            }
            throw new ArgumentException("getMonthIndex(string month): unrecognized month");
        }

        public static Date fromFileName(string fileName)
        {
            // Keeps the part after the last backslash, drops everything from the first '.', then
            // splits on '_', e.g. "C:\data\2021_03_07.tif" becomes Date(2021, 3, 7) and
            // "2021_03.tif" becomes a YearMonth date.
            char[] delimiter = new char[] { '.' }, pathDelimiter = new char[] { '\\' }, nameDelimiter = new char[] { '_' };
            
            if (fileName.Contains("\\"))
            {
                String[] parts = fileName.Split(pathDelimiter);
                fileName = parts[parts.Length - 1];
            }

            fileName = fileName.Split(delimiter)[0];
            
            String[] names = fileName.Split(nameDelimiter);
            int year, month, day;
            // A non-numeric part or too few parts returns null; parts after the third are ignored.
            try
            {
                year = Int32.Parse(names[0]);
                month = Int32.Parse(names[1]);

                // This constructor runs inside the try, so a bad month here also gives null.
                if (names.Length == 2) return new Date(year, month);

                day = Int32.Parse(names[2]);
            }
            catch {
                return null;
            }
            // This constructor is outside the try, so an invalid month or day in a three-part name
            // throws ArgumentException instead of giving null.
            return new Date(year, month, day);
        }

        int IComparable.CompareTo(object obj)
        {
            // Null and objects of other types sort after this date; otherwise the key comparison
            // decides.
            if (obj == null) return 1;

            Type compareType = obj.GetType();

            if (compareType != GetType()) return 1;

            if (Equals(obj)) return 0;

            Date compare = (Date)obj;
            if (isAfter(compare)) return 1;
            
            return -1;
        }

        // will only parse a date of the form {month string} {day}, {year}
        public static Date fromReadable(string readable)
        {
            char[] delim = new char[] { ' ', ',' };
            // Empty entries are dropped so the space after the comma does not make an extra part,
            // e.g. "March 7, 2021" splits into "March", "7", "2021".
            string[] parts = readable.Split(delim, StringSplitOptions.RemoveEmptyEntries);
            int year, month, day;
            try
            {
                year = Int32.Parse(parts[2]);
                month = getMonthIndex(parts[0]);
                day = Int32.Parse(parts[1]);
            }
            catch {
                // Missing parts, a non-numeric number or an unknown month all surface as this one
                // ArgumentException.
                throw new ArgumentException("unrecognized date format");
            }
            // An out-of-range day is rejected by the constructor outside the try, also as
            // ArgumentException.
            return new Date(year, month, day);
        }
    }
}
