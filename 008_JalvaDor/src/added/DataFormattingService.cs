// Missing from the first commit: IDataFormattingService, imported by the shell's PathFormattingService and the bulk
// progress window and exported by none. Sizes as the system writes them (ISystemDataFormattingService), speeds,
// remaining times, paths shortened in the middle to a length, and JSON indented for reading.
using System;
using System.ComponentModel.Composition;
using System.Globalization;
using System.Text;
using JalvaDor.Contracts.Data.Formatting;

namespace Services
{
    [Export(typeof(IDataFormattingService))]
    internal sealed class DataFormattingService : IDataFormattingService
    {
        const string Ellipsis = "...";

        [Import]
        private ISystemDataFormattingService systemDataFormattingService = null;

        public string FormatDataSize(long size, DataSizeFormat format = DataSizeFormat.Default) => systemDataFormattingService.FormatDataSize(size, format);

        public string GetDataSizeString(long sizeInBytes) => FormatDataSize(sizeInBytes);

        public string GetDataTransferSpeedString(double speedInBytes) => FormatDataSize((long)speedInBytes) + "/s";

        /// <summary>The path whole when it fits; else its root, "..." and as much of its end as fits in maxLength characters.</summary>
        public string ShortenPathString(string path, int maxLength)
        {
            if (path == null || path.Length <= maxLength)
                return path;
            if (maxLength <= Ellipsis.Length)
                return Ellipsis.Substring(0, Math.Max(0, maxLength));

            int separator = path.IndexOfAny(new[] { '\\', '/' }, 1);
            string head = separator >= 0 && separator + 1 + Ellipsis.Length < maxLength ? path.Substring(0, separator + 1) : string.Empty;
            return head + Ellipsis + path.Substring(path.Length - (maxLength - head.Length - Ellipsis.Length));
        }

        public string GetTimeRemainingString(TimeSpan time)
        {
            if (time.TotalHours >= 1)
                return string.Format(CultureInfo.CurrentCulture, "{0} h {1:00} min", (int)time.TotalHours, time.Minutes);
            if (time.TotalMinutes >= 1)
                return string.Format(CultureInfo.CurrentCulture, "{0} min {1:00} s", time.Minutes, time.Seconds);
            return string.Format(CultureInfo.CurrentCulture, "{0} s", Math.Max(0, (int)Math.Ceiling(time.TotalSeconds)));
        }

        /// <summary>The JSON text with one member or element a line, indented by nesting (strings left as they are).</summary>
        public string GetFormattedJson(string str)
        {
            if (string.IsNullOrEmpty(str))
                return str;

            var result = new StringBuilder();
            int depth = 0;
            bool inString = false;
            for (int i = 0; i < str.Length; i++)
            {
                char c = str[i];
                if (inString)
                {
                    result.Append(c);
                    if (c == '\\' && i + 1 < str.Length)
                        result.Append(str[++i]);
                    else if (c == '"')
                        inString = false;
                    continue;
                }
                switch (c)
                {
                    case '"':
                        inString = true;
                        result.Append(c);
                        break;
                    case '{':
                    case '[':
                        result.Append(c);
                        if (i + 1 < str.Length && (str[i + 1] == '}' || str[i + 1] == ']'))
                            break;
                        NewLine(result, ++depth);
                        break;
                    case '}':
                    case ']':
                        if (i > 0 && str[i - 1] != '{' && str[i - 1] != '[')
                            NewLine(result, --depth);
                        result.Append(c);
                        break;
                    case ',':
                        result.Append(c);
                        NewLine(result, depth);
                        break;
                    case ':':
                        result.Append(": ");
                        break;
                    default:
                        if (!char.IsWhiteSpace(c))
                            result.Append(c);
                        break;
                }
            }
            return result.ToString();
        }

        static void NewLine(StringBuilder result, int depth)
        {
            result.AppendLine();
            result.Append(' ', 2 * Math.Max(0, depth));
        }
    }
}
