/*
 * Parses the command-line arguments once, in the constructor, into values for timeout, thread
 * count, a single test case or test-case interval, a single student assignment or assignment
 * interval, and the assessment, report and timing flags. It also keeps a status code and message.
 * ProcessProgramParameters walks the array left to right, consuming each switch and, for -t,
 * -threads, -p and -s, the value after it. Every argument no branch claims is kept in order in
 * Arguments. Later errors overwrite earlier ones, so only the last message survives. The
 * assignment getters report values only when -o opened the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace TestJava
{
    public class ArgumentsValues
    {
        /// <summary>
        /// Status that ProcessProgramParameters assigns before it looks at any argument; it remains
        /// only if no check fails.
        /// </summary>
        public const int NoError = 0;

        /// <summary>
        /// args is the array as given; processedArgs holds what is left once switches and their
        /// values are removed, or the lone -? for help, and stays null if an unknown switch stops
        /// parsing.
        /// </summary>
        private string[] args, processedArgs;

        private bool helpTriggered;
        /* --- timeout input value --- */
        private bool timeoutSet;
        /// <summary>
        /// Milliseconds after unit conversion; -1 when -t is absent or its value does not parse.
        /// </summary>
        private int timeoutValue;

        /* --- test case --- */
        private bool singleTestCase;
        /// <summary>
        /// Number given to -p; -1 when -p is absent, gave an interval or did not parse.
        /// </summary>
        private int selectedTestCase;

        /* --- student assignment --- */
        private bool singleAssignmentCase;
        private int selectedAssignmentCase;

        /* --- perform assessment? --- */
        private bool performAssessment;

        /* --- display html report --- */
        private bool noHtmlReport;

        /* --- threads set? --- */
        private bool threadsSet;
        private int threadsValue;

        /* --- display time? --- */
        private bool showExecutionTimes;

        /* --- test cases interval --- */
        private bool intervalTest;
        /// <summary>
        /// Two elements [start, end] with start &lt;= end, from -p a-b; null when no valid interval
        /// was given.
        /// </summary>
        private int[] interval;

        /* --- student assignment interval --- */
        private bool intervalAssignmentTest;
        /// <summary>
        /// Same shape as interval, but filled from the value of -s.
        /// </summary>
        private int[] assignmentInterval;

        /// <summary>
        /// -1 until parsing starts, then 0 on success, 1 for problems with -t, -threads, -nr,
        /// -times or -o, 2 for problems with -p or -s, and 3 for an unknown switch or an interval
        /// whose start exceeds its end.
        /// </summary>
        private int status;
        private string statusMessage;

        /// <summary>
        /// Exact, case-sensitive spellings, so -T or -P count as unknown. -version and a -? that is
        /// not the only argument have no branch of their own and pass into Arguments.
        /// </summary>
        private static string[] switches = { "-?", "-version", "-t", "-p", "-o", "-s", "-nr", "-times", "-threads" };
        private static HashSet<string> supportedSwitches = new HashSet<String>(switches);

        /// <summary>
        /// All results are computed here, so every getter reflects one finished parse. The defaults
        /// below are what a getter returns for a switch never given, or, after an unknown switch,
        /// for every value that is copied only at the end of parsing.
        /// </summary>
        public ArgumentsValues(string[] args)
        {
            this.args = args;
            processedArgs = null;
            status = -1;
            statusMessage = "";
            helpTriggered = false;
            timeoutSet = false;
            timeoutValue = -1;
            singleTestCase = false;
            selectedTestCase = -1;
            singleAssignmentCase = false;
            selectedAssignmentCase = -1;
            intervalTest = false;
            interval = null;
            intervalAssignmentTest = false;
            assignmentInterval = null;
            performAssessment = false;
            noHtmlReport = false;
            showExecutionTimes = false;
            threadsSet = false; 
            threadsValue = -1;
            ProcessProgramParameters();
        }

        /// <summary>
        /// Values for -t, -threads, -p and -s go into locals and reach the fields only after the
        /// loop. Flags such as performAssessment, noHtmlReport, timeoutSet and singleTestCase are
        /// written the moment they are seen. An early return for an unknown switch therefore leaves
        /// those flags as set so far, while the values and Arguments keep their defaults.
        /// </summary>
        private void ProcessProgramParameters()
        {
            status = 0;
            statusMessage = "ok";

            // Help is recognised only when -? is the sole argument; mixed with others it is simply
            // passed through into Arguments.
            if (args.Length == 1 && args[0].Equals("-?"))
            {
                helpTriggered = true;
                processedArgs = args;
            }
            else
            {
                // The *Once flags detect a repeated switch; the repeat still takes effect, so its
                // value replaces the first one while status records the duplicate.
                bool performAssessmentSetOnce = false;
                int timeoutInMilis = -1;
                int threadsNumber = -1;
                bool timeoutSetOnce = false;
                int testCase = -1;
                bool testCaseSetOnce = false;
                int[] tInterval = null;
                int assignmentCase = -1;
                bool assignmentCaseSetOnce = false;
                int[] assignmentInterval = null;
                List<string> argsList = new List<string>();

                bool noHtmlReportOnce = false;
                bool displayTimeOnce = false;
                bool threadsValueOnce = false;

                // i advances by 1 for flags and pass-through arguments and by 2 when a switch
                // consumes its value. A consumed value is never tested as a switch, so -t -5
                // reaches the timeout checks instead of being rejected as unknown.
                for (int i = 0; i < args.Length; )
                {

                    if (args[i].StartsWith("-"))
                    {
                        // An unknown switch returns at once, skipping the copy of values and
                        // leftover arguments after the loop.
                        if (!supportedSwitches.Contains(args[i]))
                        {
                            status = 3;
                            statusMessage = String.Format("Neznan parameter <{0}>!", args[i]);
                            return;
                        }
                    }

                    // -o counts only as the very first argument; at any later position it is a
                    // known switch with no matching branch and falls through into Arguments.
                    if (args[i].Equals("-o") && i == 0)
                    {
                        if (performAssessmentSetOnce)
                        {
                            performAssessment = false;
                            status = 1;
                            statusMessage = "podvojen parameter <-o>.";
                        }
                        performAssessmentSetOnce = true;
                        performAssessment = true;
                        i++;
                    }
                    else if (args[i].Equals("-nr"))
                    {
                        if (noHtmlReportOnce)
                        {
                            noHtmlReport = false;
                            status = 1;
                            statusMessage = "podvojen parameter <-nr>.";
                        }
                        noHtmlReportOnce = true;
                        noHtmlReport = true;
                        i++;
                    }
                    else if (args[i].Equals("-times"))
                    {
                        if (displayTimeOnce)
                        {
                            showExecutionTimes = false;
                            status = 1;
                            statusMessage = "podvojen parameter <-times>.";
                        }
                        displayTimeOnce = true;
                        showExecutionTimes = true;
                        i++;
                    }
                    else if (args[i].Equals("-t"))
                    {
                        if (timeoutSetOnce)
                        {
                            timeoutSet = false;
                            status = 1;
                            statusMessage = "podvojen parameter <timeout>.";
                        }
                        timeoutSetOnce = true;
                        // Without a following argument, only the switch itself is consumed and the
                        // missing value is reported.
                        if (i + 1 < args.Length)
                        {
                            string timeout = args[i + 1];
                            string validTimeout = "";
                            int mnozitelj = 1;
                            // The suffix decides the unit, and ms is tested before s because every
                            // ms value also ends in s. Examples: 500ms gives 500, 2s gives 2 *
                            // 1000 = 2000, and a bare 3 is taken as seconds, giving 3000.
                            if (timeout.EndsWith("ms")) validTimeout = timeout.Substring(0, timeout.Length - 2);
                            else if (timeout.EndsWith("s"))
                            {
                                validTimeout = timeout.Substring(0, timeout.Length - 1);
                                mnozitelj = 1000;
                            }
                            else
                            {
                                validTimeout = timeout;
                                mnozitelj = 1000;
                            }
                            try
                            {
                                // A value out of the int range, in Parse or in the multiplication,
                                // is reported like a value that is not a number.
                                timeoutInMilis = checked(int.Parse(validTimeout) * mnozitelj);
                                timeoutSet = true;
                                // A zero or negative result is still stored in timeoutValue but
                                // flagged, e.g. -t 0s gives 0 with status 1.
                                if (timeoutInMilis <= 0)
                                {
                                    status = 1;
                                    statusMessage = "<timeout> mora biti vecji od 0.";
                                }
                            }
                            catch (Exception e) when (e is FormatException || e is OverflowException)
                            {
                                status = 1;
                                statusMessage = "<timeout> mora biti stevilo.";
                            }
                            i += 2;
                        }
                        else //error_situation
                        {
                            status = 1;
                            statusMessage = "manjka velikost atributa <timeout>: -t Xs.";
                            i++;
                        }
                    }
                    else if (args[i].Equals("-threads"))
                    {
                        if (threadsValueOnce)
                        {
                            threadsSet = false;
                            status = 1;
                            statusMessage = "podvojen parameter <threads>.";
                        }
                        threadsValueOnce = true;
                        if (i + 1 < args.Length)
                        {
                            string n = args[i + 1];
                            try
                            {
                                threadsNumber = int.Parse(n);
                                threadsSet = true;
                                // Valid counts are 1 to 100; an out-of-range number is still
                                // stored in threadsValue, with status 1.
                                if (threadsNumber <= 0 || threadsNumber > 100)
                                {
                                    status = 1;
                                    statusMessage = "<threads> mora biti v intervalu [1..100].";
                                }
                            }
                            catch (Exception e) when (e is FormatException || e is OverflowException)
                            {
                                status = 1;
                                statusMessage = "<threads> mora biti stevilo.";
                            }
                            i += 2;
                        }
                        else //error_situation
                        {
                            status = 1;
                            statusMessage = "manjka velikost atributa <threads>: -threads n.";
                            i++;
                        }
                    }
                    else if (args[i].Equals("-p"))
                    {
                        if (testCaseSetOnce)
                        {
                            singleTestCase = false;
                            status = 2;
                            statusMessage = "podvojen parameter <test case>.";
                        }
                        testCaseSetOnce = true;
                        if (i + 1 < args.Length)
                        {
                            string test = args[i + 1];

                            try
                            {
                                /* --- interval test cases --- */
                                if (test.IndexOf("-") != -1)
                                {
                                    string[] tr = test.Split(new Char[] { '-' });
                                    if (tr.Length == 2)
                                    {
                                        int zacetek = int.Parse(tr[0]);
                                        int konec = int.Parse(tr[1]);

                                        if (zacetek > konec)
                                        {
                                            status = 3;
                                            statusMessage = "zacetek intervala ne more biti vecji od konca intervala.";
                                        }
                                        else
                                        {
                                            tInterval = new int[2];
                                            tInterval[0] = zacetek;
                                            tInterval[1] = konec;
                                            intervalTest = true;
                                        }
                                    }
                                    else
                                    {
                                        status = 2;
                                        statusMessage = "neustrezen format intervala.";
                                    }
                                }
                                else
                                {
                                    // A single number sets singleTestCase even when it is 0 or
                                    // negative; the status then flags it.
                                    testCase = int.Parse(test);
                                    singleTestCase = true;
                                    if (testCase <= 0)
                                    {
                                        status = 2;
                                        statusMessage = "test case > 0.";
                                    }
                                }
                            }
                            catch (Exception e) when (e is FormatException || e is OverflowException)
                            {
                                status = 2;
                                statusMessage = "<test case> mora biti stevilo.";
                            }
                            i += 2;
                        }
                        else //error_situation
                        {
                            status = 2;
                            statusMessage = "manjka velikost atributa <test case>: -p <case>.";
                            i++;
                        }
                    }
                    else if (args[i].Equals("-s"))
                    {
                        if (assignmentCaseSetOnce)
                        {
                            singleAssignmentCase = false;
                            status = 2;
                            statusMessage = "podvojen parameter <student assignment>.";
                        }
                        assignmentCaseSetOnce = true;
                        if (i + 1 < args.Length)
                        {
                            string assignment = args[i + 1];

                            try
                            {
                                /* --- interval assignment --- */
                                if (assignment.IndexOf("-") != -1)
                                {
                                    string[] tr = assignment.Split(new Char[] { '-' });
                                    if (tr.Length == 2)
                                    {
                                        int zacetek = int.Parse(tr[0]);
                                        int konec = int.Parse(tr[1]);

                                        if (zacetek > konec)
                                        {
                                            status = 3;
                                            statusMessage = "zacetek intervala studentov ne more biti vecji od konca intervala.";
                                        }
                                        else
                                        {
                                            assignmentInterval = new int[2];
                                            assignmentInterval[0] = zacetek;
                                            assignmentInterval[1] = konec;
                                            intervalAssignmentTest = true;
                                        }
                                    }
                                    else
                                    {
                                        status = 2;
                                        statusMessage = "neustrezen format intervala studentov.";
                                    }
                                }
                                else
                                {
                                    assignmentCase = int.Parse(assignment);
                                    singleAssignmentCase = true;
                                    if (assignmentCase <= 0)
                                    {
                                        status = 2;
                                        statusMessage = "student assignment > 0.";
                                    }
                                }
                            }
                            catch (Exception e) when (e is FormatException || e is OverflowException)
                            {
                                status = 2;
                                statusMessage = "<student assignment> mora biti stevilo.";
                            }
                            i += 2;
                        }
                        else //error_situation
                        {
                            status = 2;
                            statusMessage = "manjka velikost atributa <assignment number>: -s <student assignment>.";
                            i++;
                        }
                    }
                    else
                    {
                        // Anything not claimed by a branch, including -version, a non-leading -o
                        // and a -? that is not alone, is kept for the caller in its original
                        // order.
                        argsList.Add(args[i]);
                        i++;
                    }
                }

                string[] restOfArgs = new string[argsList.Count];
                for (int i = 0; i < argsList.Count; i++)
                {
                    restOfArgs[i] = argsList[i];
                }

                /* --- initialize values... --- */
                timeoutValue = timeoutInMilis;
                selectedTestCase = testCase;
                interval = tInterval;
                selectedAssignmentCase = assignmentCase;
                this.assignmentInterval = assignmentInterval;
                processedArgs = restOfArgs;
                threadsValue = threadsNumber;
            }
        }

        public bool HelpTriggered
        {
            get
            {
                return helpTriggered;
            }
        }

        /// <summary>
        /// Null if parsing stopped at an unknown switch; the original one-element array when help
        /// was requested.
        /// </summary>
        public string[] Arguments
        {
            get
            {
                return processedArgs;
            }
        }

        public string[] OriginalArguments
        {
            get
            {
                return args;
            }
        }

        /// <summary>
        /// Milliseconds. TimeoutSet can be true for a value that failed the greater-than-zero
        /// check, so Status must be checked as well.
        /// </summary>
        public int TimeoutValue
        {
            get
            {
                return timeoutValue;
            }
        }

        public bool TimeoutSet
        {
            get
            {
                return timeoutSet;
            }
        }

        public int SelectedTestCase
        {
            get
            {
                return selectedTestCase;
            }
        }

        public bool SingleTestCase
        {
            get
            {
                return singleTestCase;
            }
        }

        /// <summary>
        /// The -s results are visible only when -o was the first argument; without it this reports
        /// -1 whatever -s held, and the other assignment getters likewise report false or null.
        /// </summary>
        public int SelectedAssignmentCase
        {
            get
            {
                return (performAssessment) ? selectedAssignmentCase : -1;
            }
        }

        public bool SingleAssignmentCase
        {
            get
            {
                return (performAssessment) ? singleAssignmentCase : false;
            }
        }

        public int Status
        {
            get
            {
                return status;
            }
        }

        public string StatusMessage
        {
            get
            {
                return statusMessage;
            }
        }

        public bool IntervalTestCase
        {
            get
            {
                return intervalTest;
            }
        }

        /// <summary>
        /// [start, end] with start &lt;= end, or null; IntervalTestCase tells whether one was set.
        /// </summary>
        public int[] SelectedInterval
        {
            get
            {
                return interval;
            }
        }

        public bool IntervalAssignment
        {
            get
            {
                return (performAssessment) ? intervalAssignmentTest : false;
            }
        }

        public int[] SelectedAssignmentInterval
        {
            get
            {
                return (performAssessment) ? assignmentInterval : null;
            }
        }

        public bool PerformAssessment
        {
            get
            {
                return performAssessment;
            }
        }

        public bool NoHtmlReport
        {
            get
            {
                return noHtmlReport;
            }
        }

        public bool DisplayExecutionTimes
        {
            get
            {
                return showExecutionTimes;
            }
        }

        /// <summary>
        /// -1 when -threads was absent or not a number; may hold an out-of-range count when Status
        /// is 1.
        /// </summary>
        public int ThreadsValue 
        {
            get
            {
                return threadsValue;
            }
        }

        public bool ThreadsSet 
        {
            get
            {
                return threadsSet;
            }
        }
    }
}
