/*
 * Holds the settings for a test run: the tests and results folders, whether one test case or an
 * interval of cases is selected, and how many worker threads to use. All values are fixed in the
 * constructor and exposed only through getters. ToString renders them as a bracketed "[Testing]"
 * report block.
 */
using System.Text;

namespace TestJava {
    public class TestParameters {

        private string testsFolder;
        private string resultsFolder;
        private bool singleTestCase;
        private int testCaseNumber;
        private bool intervalTestCase;
        private int[] interval;
        private Interval testniInterval;
        private int numberOfWorkerThreads;

        /// <summary>
        /// Sets the worker thread count to 1 and passes every other argument through unchanged.
        /// </summary>
        public TestParameters(string testFolder, string resultsFolder, bool singleTestCase, int testCaseNumber, bool intervalTestCase, int[] interval, Interval testInterval) : this(testFolder, resultsFolder, singleTestCase, testCaseNumber, intervalTestCase, interval, testInterval, 1) {
        }

        /// <summary>
        /// Stores the arguments as given, without checks, so interval may be null or of any length.
        /// The separate Interval object is kept next to the raw array.
        /// </summary>
        public TestParameters(string testFolder, string resultsFolder, bool singleTestCase, int testCaseNumber, bool intervalTestCase, int[] interval, Interval testInterval, int stNiti) {
            this.testsFolder = testFolder;
            this.resultsFolder = resultsFolder;
            this.singleTestCase = singleTestCase;
            this.testCaseNumber = testCaseNumber;
            this.intervalTestCase = intervalTestCase;
            this.interval = interval;
            this.testniInterval = testInterval;
            this.numberOfWorkerThreads = stNiti;
        }

        public string TestsFolder {
            get { return testsFolder; }
        }

        public string ResultsFolder {
            get { return resultsFolder; }
        }

        public bool SingleTestCase {
            get { return singleTestCase; }
        }

        public int TestCaseNumber {
            get { return testCaseNumber; }
        }

        public bool IntervalTestCase {
            get { return intervalTestCase; }
        }

        /// <summary>
        /// Returns the stored array itself, so a caller that changes its elements also changes
        /// these parameters.
        /// </summary>
        public int[] Interval {
            get { return interval; }
        }

        public Interval TestniInterval {
            get { return testniInterval; }
        }

        public int NumberOfWorkerThreads
        {
            get { return numberOfWorkerThreads; }
        }


        public override string ToString() {
            StringBuilder sb = new StringBuilder("");
            sb.Append("[Testing]\n");
            sb.AppendFormat("-- TestsFolder: {0}\n", testsFolder);
            sb.AppendFormat("-- ResultsFolder: {0}\n", resultsFolder);
            sb.AppendFormat("-- SingleTestCase: {0}\n", singleTestCase);
            sb.AppendFormat("-- TestCaseNumber: {0}\n", testCaseNumber);
            sb.AppendFormat("-- IntervalTestCase: {0}\n", intervalTestCase);
            // Only a two-element array is printed as a range, e.g. {3, 7} gives "-- Interval: [3,
            // 7]". A null array or any other length prints a slash. The Interval object is not
            // part of this report.
            if (interval != null && interval.Length == 2) sb.AppendFormat("-- Interval: [{0}, {1}]\n", interval[0], interval[1]);
            else sb.Append("-- Interval: /\n");
            sb.AppendFormat("-- NumberOfWorkerThreads: {0}\n", numberOfWorkerThreads);
            sb.Append("\n");

            return sb.ToString();
        }

    }

}
