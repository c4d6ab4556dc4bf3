// Stand-in for the commercial DICOM SDK's date and time values, written from the members that
// Wellevia.Dicom calls. Each converts to and from the text of a DA or TM value.
using System;
using System.Globalization;

namespace Leadtools.Dicom {
    /// <summary>
    /// A DA value, YYYYMMDD. The parts are kept as read, so an impossible date only fails in
    /// ToDateTime.
    /// </summary>
    public struct DicomDateValue {
        private int m_Year, m_Month, m_Day;

        public DicomDateValue(DateTime date) {
            m_Year = date.Year;
            m_Month = date.Month;
            m_Day = date.Day;
        }

        public static DicomDateValue Empty {
            get { return new DicomDateValue(); }
        }

        public bool IsEmpty {
            get { return m_Year == 0 && m_Month == 0 && m_Day == 0; }
        }

        public DateTime ToDateTime() {
            return new DateTime(m_Year, m_Month, m_Day);
        }

        public override string ToString() {
            return IsEmpty ? "" : String.Format("{0:D4}{1:D2}{2:D2}", m_Year, m_Month, m_Day);
        }

        internal static DicomDateValue Parse(string text) {
            DicomDateValue value = new DicomDateValue();
            if (text.Length >= 8) {
                value.m_Year = int.Parse(text.Substring(0, 4));
                value.m_Month = int.Parse(text.Substring(4, 2));
                value.m_Day = int.Parse(text.Substring(6, 2));
            }
            return value;
        }
    }

    /// <summary>
    /// A DA range: "A" (None), "A-" (Lower), "-A" (Upper) or "A-B" (Both). Upper keeps its bound
    /// in Date1.
    /// </summary>
    public struct DicomDateRangeValue {
        public DicomDateRangeValue(DicomRangeType type, DicomDateValue date1, DicomDateValue date2) {
            Type = type;
            Date1 = date1;
            Date2 = date2;
        }

        public DicomRangeType Type { get; private set; }
        public DicomDateValue Date1 { get; private set; }
        public DicomDateValue Date2 { get; private set; }

        public bool IsEmpty {
            get { return Date1.IsEmpty && Date2.IsEmpty; }
        }

        public override string ToString() {
            switch (Type) {
                case DicomRangeType.Lower: return Date1 + "-";
                case DicomRangeType.Upper: return "-" + Date1;
                case DicomRangeType.Both: return Date1 + "-" + Date2;
                default: return Date1.ToString();
            }
        }

        internal static DicomDateRangeValue Parse(string text) {
            int dash = text.IndexOf('-');
            if (dash < 0) {
                return new DicomDateRangeValue(DicomRangeType.None, DicomDateValue.Parse(text), DicomDateValue.Empty);
            }
            DicomDateValue lower = DicomDateValue.Parse(text.Substring(0, dash));
            DicomDateValue upper = DicomDateValue.Parse(text.Substring(dash + 1));
            if (lower.IsEmpty) {
                return new DicomDateRangeValue(DicomRangeType.Upper, upper, DicomDateValue.Empty);
            }
            return new DicomDateRangeValue(upper.IsEmpty ? DicomRangeType.Lower : DicomRangeType.Both, lower, upper);
        }
    }

    /// <summary>
    /// A TM value, HHMMSS.FFFFFF; minutes, seconds and the fraction may be left out.
    /// </summary>
    public struct DicomTimeValue {
        private TimeSpan? m_Time;

        public DicomTimeValue(DateTime time) {
            m_Time = time.TimeOfDay;
        }

        public bool IsEmpty {
            get { return m_Time == null; }
        }

        public DateTime ToDateTime() {
            return new DateTime(m_Time.Value.Ticks);
        }

        public override string ToString() {
            return IsEmpty ? "" : ToDateTime().ToString("HHmmss.FFFFFF", CultureInfo.InvariantCulture);
        }

        internal static DicomTimeValue Parse(string text) {
            DicomTimeValue value = new DicomTimeValue();
            if (text.Length >= 2) {
                int point = text.IndexOf('.');
                string whole = (point < 0) ? text : text.Substring(0, point);
                value.m_Time = new TimeSpan(int.Parse(whole.Substring(0, 2)),
                    (whole.Length >= 4) ? int.Parse(whole.Substring(2, 2)) : 0,
                    (whole.Length >= 6) ? int.Parse(whole.Substring(4, 2)) : 0);
                if (point >= 0) {
                    value.m_Time += TimeSpan.FromTicks((long)Math.Round(double.Parse("0" + text.Substring(point), CultureInfo.InvariantCulture) * TimeSpan.TicksPerSecond));
                }
            }
            return value;
        }
    }
}
