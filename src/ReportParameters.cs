/*
 * Bundles the report settings into one object: an Echo value, a sequence number, the report IDs
 * and two flags. The shorter constructor leaves execution times hidden. ToString renders the
 * settings as a labelled multi-line block.
 */
using System.Linq;
using System.Text;

namespace TestJava
{
    public class ReportParameters
    {
        private Echo echo;
        private int reportSequence;
        private string[] reportID;
        private bool noHtmlReport;
        private bool displayExecutionTimes;
        public ReportParameters(Echo echo, int sequence, string[] reportID, bool brezHtmlPorocila) : this(echo, sequence, reportID, brezHtmlPorocila, false) { }
        public ReportParameters(Echo echo, int sequence, string[] reportID, bool brezHtmlPorocila, bool displayTimes)
        {
            this.echo = echo;
            reportSequence = sequence;
            this.reportID = reportID;
            this.noHtmlReport = brezHtmlPorocila;
            this.displayExecutionTimes = displayTimes;
        }
        public Echo Echo { get { return echo; } }
        public int ReportSequence { get { return reportSequence; } }
        public string[] ReportID { get { return reportID; } }
        public bool WithoutHtmlReport { get { return noHtmlReport; } }
        public bool DisplayExecutionTimes { get { return displayExecutionTimes; } }
        /// <summary>
        /// DisplayExecutionTimes is not printed. A null reportID prints "-". Otherwise every entry
        /// is followed by ", ", so {"a","b"} gives "[a, b, ]" and an empty array gives "[]". The
        /// block ends with a blank line.
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder("");
            sb.Append("[Report]\n");
            sb.AppendFormat("-- Echo: {0}\n", echo);
            sb.AppendFormat("-- ReportSequence: {0}\n", reportSequence);
            sb.Append("-- ReportID: ");
            if (reportID == null) sb.Append("-");
            else
            {
                sb.Append("[");
                for (int i = 0; i < reportID.Length; i++)
                    sb.Append(reportID[i] + ", ");
                sb.Append("]");
            }
            sb.Append("\n");
            sb.AppendFormat("-- NoHtmlReport: {0}\n", noHtmlReport);
            sb.Append("\n");
            return sb.ToString();
        }
    }
}
