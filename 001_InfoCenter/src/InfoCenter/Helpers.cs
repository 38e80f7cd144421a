using System;
using System.Data.OleDb;
using System.Drawing;
using System.Globalization;

namespace InfoCenter
{
    /// <summary>
    /// Parsing of property values (colors, fonts, alignments) and null-safe reading of result columns.
    /// </summary>
    public static class Helpers
    {
        /// <summary>
        /// Accepts "#RRGGBB", "#AARRGGBB", "R,G,B", "A,R,G,B", a color name ("Red") or a number, which is
        /// read as the host's RGB value (0x00BBGGRR). Anything else gives Color.Empty.
        /// </summary>
        public static Color ColorFromValue(string strValue)
        {
            if (string.IsNullOrWhiteSpace(strValue))
                return Color.Empty;
            strValue = strValue.Trim();
            try
            {
                if (strValue.StartsWith("#"))
                {
                    string hex = strValue.Substring(1);
                    int argb = int.Parse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
                    if (hex.Length == 6)
                        return Color.FromArgb(255, Color.FromArgb(argb));
                    if (hex.Length == 8)
                        return Color.FromArgb(argb);
                    return Color.Empty;
                }

                string[] parts = strValue.Split(',', ';');
                if (parts.Length == 3)
                    return Color.FromArgb(ToInt(parts[0]), ToInt(parts[1]), ToInt(parts[2]));
                if (parts.Length == 4)
                    return Color.FromArgb(ToInt(parts[0]), ToInt(parts[1]), ToInt(parts[2]), ToInt(parts[3]));

                int nRGB;
                if (int.TryParse(strValue, NumberStyles.Integer, CultureInfo.InvariantCulture, out nRGB))
                    return ColorTranslator.FromWin32(nRGB);

                Color color = Color.FromName(strValue);
                if (color.IsKnownColor)
                    return color;
            }
            catch (Exception)
            {
            }
            return Color.Empty;
        }

        /// <summary>
        /// "Name, Size[pt], Style..." with styles Bold, Italic, Underline, Strikeout (also written as
        /// "style=Bold"); ',' or ';' separate the parts. Without a size 8.25 pt is used.
        /// </summary>
        public static Font FontFromValue(string strValue)
        {
            string[] parts = (strValue ?? "").Split(',', ';');
            string name = parts[0].Trim();
            if (name.Length == 0)
                name = SystemFonts.DefaultFont.Name;

            float size = 8.25f;
            FontStyle style = FontStyle.Regular;
            for (int i = 1; i < parts.Length; i++)
            {
                string part = parts[i].Trim();
                float f;
                string number = part.EndsWith("pt", StringComparison.OrdinalIgnoreCase) ? part.Substring(0, part.Length - 2) : part;
                if (float.TryParse(number, NumberStyles.Float, CultureInfo.InvariantCulture, out f))
                {
                    if (f > 0)
                        size = f;
                    continue;
                }
                if (part.StartsWith("style=", StringComparison.OrdinalIgnoreCase))
                    part = part.Substring(6);
                foreach (string word in part.Split(' ', '|', '+'))
                {
                    FontStyle fs;
                    if (word.Length > 0 && Enum.TryParse(word.Trim(), true, out fs))
                        style |= fs;
                }
            }
            return new Font(name, size, style, GraphicsUnit.Point);
        }

        /// <summary>
        /// A ContentAlignment name ("TopLeft" ... "BottomRight") or LEFT, CENTER, RIGHT, TOP, BOTTOM, in
        /// any case; anything else is centered.
        /// </summary>
        public static ContentAlignment AlignmentFromValue(string strValue)
        {
            string value = (strValue ?? "").Trim();
            ContentAlignment alignment;
            if (Enum.TryParse(value, true, out alignment) && Enum.IsDefined(typeof(ContentAlignment), alignment))
                return alignment;

            switch (value.ToUpper())
            {
                case "LEFT": return ContentAlignment.MiddleLeft;
                case "RIGHT": return ContentAlignment.MiddleRight;
                case "TOP": return ContentAlignment.TopCenter;
                case "BOTTOM": return ContentAlignment.BottomCenter;
                default: return ContentAlignment.MiddleCenter;
            }
        }

        /// <summary>
        /// Text of the named column of the current row (name compared without case); an empty string
        /// when the column is missing or NULL.
        /// </summary>
        public static string GetSaveColumnString(OleDbDataReader reader, string strColumn)
        {
            for (int i = 0; i < reader.FieldCount; i++)
            {
                if (string.Equals(reader.GetName(i), strColumn, StringComparison.OrdinalIgnoreCase))
                {
                    if (reader.IsDBNull(i))
                        return string.Empty;
                    return Convert.ToString(reader.GetValue(i));
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// ISO 8601 week (Monday first, week 1 holds the first Thursday): e.g. 2021-01-03 is in week 53.
        /// </summary>
        public static int GetIso8601WeekOfYear(DateTime time)
        {
            // Days Monday to Wednesday belong to the same week as the Thursday three days later.
            DayOfWeek day = CultureInfo.InvariantCulture.Calendar.GetDayOfWeek(time);
            if (day >= DayOfWeek.Monday && day <= DayOfWeek.Wednesday)
                time = time.AddDays(3);

            return CultureInfo.InvariantCulture.Calendar.GetWeekOfYear(time, CalendarWeekRule.FirstFourDayWeek, DayOfWeek.Monday);
        }

        private static int ToInt(string s)
        {
            return int.Parse(s.Trim(), CultureInfo.InvariantCulture);
        }
    }
}
