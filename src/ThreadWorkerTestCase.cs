/*
 * Runs one input/output test case. It starts the compiled program through the interpreter with all
 * three streams redirected, feeds the test file as standard input, and collects stdout and stderr
 * through asynchronous line handlers. The output is then compared with a reference file. A
 * ProcessChecker on its own thread watches the process with the configured timeout and supplies
 * the run time. The verdict is kept on this object as an ExecutionCode and written as a
 * ProcessResult into the shared results array at index iTestCase.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace TestJava {

    /// <summary>
    /// Holds the inputs of one test case and its outcome. start runs the test synchronously on the
    /// calling thread.
    /// </summary>
    public class ThreadWorkerTestCase {

        private CompileParameters execParams;
        private TestParameters testParams;
        private string classFile;
        private string executable;
        private int iTestCase;
        private string testArguments;
        private string testFile;
        private bool inputDetected;
        /// <summary>
        /// This array is owned by the caller; this worker writes only the element at iTestCase.
        /// </summary>
        private ProcessResult[] rezultatiTestov;

        private bool testSuccess;
        private ExecutionCode testSuccessCode;

        private long izvedbeniCasMilis;

        /// <summary>
        /// Set by start after IOTestCaseWorker returns, even when the worker caught an exception
        /// and stored no result.
        /// </summary>
        private bool threadEnded;

        private string shortTestFileName;

        /// <summary>
        /// Delegates with no extra command-line arguments for the tested program.
        /// </summary>
        public ThreadWorkerTestCase(CompileParameters execParams, TestParameters testParams, string classFile, string executable, int iTestCase, string testFile, bool inputDetected, ProcessResult[] rezultatiTestov) : this(execParams, testParams, classFile, executable, iTestCase, null, testFile, inputDetected, rezultatiTestov) {
        }

        /// <summary>
        /// The redirected stream handlers fill these counters and buffers. IOTestCaseWorker clears
        /// them after Start but before BeginOutputReadLine, so no handler can have run yet.
        /// </summary>
        private int outputLines = 0;
        private int errorLines = 0;
        private string candidateOutput = "";
        private string stdErrorOutput = "";

        public ThreadWorkerTestCase(CompileParameters execParams, TestParameters testParams, string classFile, string executable, int iTestCase, string testArguments, string testFile, bool inputDetected, ProcessResult[] rezultatiTestov) {
            this.execParams = execParams;
            this.testParams = testParams;
            this.classFile = classFile;
            this.executable = executable;
            this.iTestCase = iTestCase;
            this.testArguments = testArguments;
            this.testFile = testFile;
            this.inputDetected = inputDetected;
            this.rezultatiTestov = rezultatiTestov;
            this.testSuccess = false;
            this.testSuccessCode = ExecutionCode.None;
            this.izvedbeniCasMilis = 0;
            this.threadEnded = false;
            shortTestFileName = Path.GetFileName(this.testFile);
        }

        /// <summary>
        /// Lines are joined with Environment.NewLine. The end-of-stream event arrives with null
        /// Data, and it is still counted and appended as an empty string. So the lines "a" and "b"
        /// become "a", NewLine, "b", NewLine, and an empty output stays "".
        /// </summary>
        private void TestOutputHandler(object sender, DataReceivedEventArgs outLine) {
            String linijaTisk = outLine.Data;
            outputLines++;
            if (outputLines > 1) candidateOutput += Environment.NewLine + linijaTisk;
            else candidateOutput += linijaTisk;
        }

        /// <summary>
        /// Skips null and empty lines and ends every kept line with a newline, unlike the stdout
        /// handler.
        /// </summary>
        private void TestErrorHandler(Object sendingProcess, DataReceivedEventArgs outLine) {
            if (!String.IsNullOrEmpty(outLine.Data)) {
                String linija = outLine.Data;
                ++errorLines;
                stdErrorOutput += linija + Environment.NewLine;
            }
        }

        /// <summary>
        /// Exited handler with an empty body; the worker waits for the exit through WaitForExit.
        /// </summary>
        private static void TestExitHandler(object sender, EventArgs e) {
        }

        /// <summary>
        /// Builds the interpreter command line, runs the program, saves its output and classifies
        /// the result. An exception during setup, file reading or output writing is only printed;
        /// the result slot and testSuccessCode then stay untouched.
        /// </summary>
        private void IOTestCaseWorker() {
            this.testSuccess = false;
            int timeout = execParams.ExecutionTimeout;
            string mainJavaFile = execParams.SourceProgram;
            string interpreterOptions = execParams.InterpreterOptions;
            string testsFolder = testParams.TestsFolder;
            string resultsFolder = testParams.ResultsFolder;

            ProcessStartInfo proc = new ProcessStartInfo();
            string delovnaMapa = Path.GetDirectoryName(mainJavaFile);
            // Gives the interpreter options the source program's directory, quoted. An empty
            // directory becomes "." and any other becomes a quoted absolute path.
            string delovnaMapaQExp = Files.QuotedPath(delovnaMapa);
            if (delovnaMapaQExp.Trim().Equals("")) delovnaMapaQExp = ".";
            if (!delovnaMapaQExp.Equals(".")) {
                delovnaMapaQExp = Files.QuotedPath(Path.GetFullPath(delovnaMapa));
            }
            // Program.ProcessInterpreterOptions merges the options with that directory and the
            // class file. Test arguments, when present, follow after a single space.
            string finalArguments = Program.ProcessInterpreterOptions(interpreterOptions, delovnaMapaQExp, classFile);
            if (testArguments != null && testArguments.Length > 0) finalArguments += " " + testArguments;
            proc.Arguments = finalArguments;
            string workDir = Path.GetDirectoryName(mainJavaFile);
            // A non-empty directory gets a trailing separator. An empty one leaves the process in
            // the current directory.
            if (!workDir.Trim().Equals("")) {
                workDir = workDir + Path.DirectorySeparatorChar;
            }
            proc.WorkingDirectory = workDir;
            proc.FileName = executable;
            // Shell execution must be off for the streams to be redirected.
            proc.UseShellExecute = false;
            proc.WindowStyle = ProcessWindowStyle.Hidden;
            proc.RedirectStandardInput = true;
            proc.RedirectStandardOutput = true;
            proc.RedirectStandardError = true;

            try {
                Process process = new Process { StartInfo = proc, EnableRaisingEvents = true };
                process.OutputDataReceived += new DataReceivedEventHandler(TestOutputHandler);
                process.ErrorDataReceived += new DataReceivedEventHandler(TestErrorHandler);
                process.Exited += new EventHandler(TestExitHandler);

                process.Start();
                StreamWriter inputStream = process.StandardInput;

                this.outputLines = 0;
                this.errorLines = 0;
                candidateOutput = "";
                stdErrorOutput = "";

                process.BeginOutputReadLine();
                process.BeginErrorReadLine();

                bool timeouted = false;
                bool errorEnd = false;
                bool brokenPipe = false;
                // The watchdog receives the one-based test number. It is stopped and joined only
                // after the candidate output has been written.
                ProcessChecker watchdog = new ProcessChecker(process, iTestCase + 1, SystemInfo.IsLinux, timeout);
                Thread workingThread = new Thread(new ThreadStart(watchdog.CheckProcessStatus));
                workingThread.Start();
                string testInput = null;
                // Without detected input, nothing is written to standard input, the stream is not
                // closed, and testInput stays null in the stored result.
                if (inputDetected) {
                    StreamReader testInputStream = new StreamReader(testFile);
                    testInput = testInputStream.ReadToEnd();
                    testInputStream.Close();
                    // A write to a process that has already exited can throw IOException; it is
                    // recorded as a broken pipe, and Close is then skipped at the end.
                    if (SystemInfo.IsLinux) {
                        try {
                            // On Linux, AutoFlush pushes the text to the pipe as it is written.
                            // Close then gives the program end of file.
                            inputStream.AutoFlush = true;
                            inputStream.Write(testInput);
                            inputStream.Close();
                        }
                        catch (IOException) {
                            brokenPipe = true;
                        }
                    }
                    else {
                        try {
                            // Here Close both flushes the buffered input and signals end of file.
                            inputStream.Write(testInput);
                            inputStream.Close();
                        }
                        catch (IOException) {
                            brokenPipe = true;
                        }
                    }
                }

                // The parameterless WaitForExit also waits until the redirected asynchronous
                // streams reach end of stream, so both buffers are complete after this call.
                process.WaitForExit();
                int exitCode = process.ExitCode;
                // Only positive exit codes count. On Linux, 137 is taken as a timeout. Any other
                // positive code marks a runtime error, and the stderr text is appended to the
                // candidate output, so it is saved with it. Zero and negative codes are not
                // treated as errors.
                if (exitCode > 0) {
                    if (SystemInfo.IsLinux && exitCode == 137) {
                        timeouted = true;
                    }
                    else {
                        errorEnd = true;
                        candidateOutput += stdErrorOutput;
                    }
                }

                // branje referenčnega izhoda
                string pathReferenceOutput = testsFolder;
                string inTestFileName = Path.GetFileName(this.testFile);
                // Program.GetStevilkaTesta takes the test number from the input file name. That
                // number replaces the * in every file name pattern below.
                string stTestniPrimer = Program.GetStevilkaTesta(inTestFileName);
                string referenceOutputPath;
                // The current reference pattern is tried first. If no such file exists, the legacy
                // pattern is used without a further check. A missing file then makes the
                // StreamReader throw, and the outer catch prints the stack trace.
                if (pathReferenceOutput.EndsWith("" + Path.DirectorySeparatorChar)) referenceOutputPath = pathReferenceOutput + Parametri.ReferenceOutputPattern.Replace("*", stTestniPrimer);
                else referenceOutputPath = Path.Combine(pathReferenceOutput, Parametri.ReferenceOutputPattern.Replace("*", stTestniPrimer));
                if (!File.Exists(referenceOutputPath)) {
                    if (pathReferenceOutput.EndsWith("" + Path.DirectorySeparatorChar)) referenceOutputPath = pathReferenceOutput + Parametri.LegacyReferenceOutputPattern.Replace("*", stTestniPrimer);
                    else referenceOutputPath = Path.Combine(pathReferenceOutput, Parametri.LegacyReferenceOutputPattern.Replace("*", stTestniPrimer));
                }
                StreamReader referenceOutputStream = new StreamReader(referenceOutputPath);
                String referenceOutput = referenceOutputStream.ReadToEnd();
                referenceOutputStream.Close();
                referenceOutput = referenceOutput.Replace("\r\n", "\n"); // due to cross platform differences
                // naredimo nekaj v zvezi s pisanjem testnega izhoda
                string candidateOutputPath = resultsFolder;
                if (!candidateOutputPath.EndsWith("" + Path.DirectorySeparatorChar)) candidateOutputPath += Path.DirectorySeparatorChar;
                candidateOutputPath += Parametri.CandidateOutputPattern.Replace("*", stTestniPrimer);
                // The output is saved before CRLF normalisation, so the file keeps the program's
                // own line endings and any appended stderr text.
                File.WriteAllText(candidateOutputPath, candidateOutput);

                watchdog.RequestStop();
                // Joining the watchdog thread before reading processTimeouted and
                // IzvedbeniCasMilis means its thread has finished before they are read.
                workingThread.Join();
                bool killedByWatchdog = watchdog.processTimeouted();
                izvedbeniCasMilis = watchdog.IzvedbeniCasMilis;

                candidateOutput = candidateOutput.Replace("\r\n", "\n"); // due to cross platform differences

                int statusExit = 0;
                // A pass needs no timeout, no error exit and an exact string match after both
                // texts use LF. Otherwise a timeout outranks a runtime error, and a plain mismatch
                // becomes Error. For example, output "5\n" against a reference "5" fails as Error.
                if (!killedByWatchdog && !timeouted && !errorEnd && candidateOutput.Equals(referenceOutput)) {
                    testSuccess = true;
                    testSuccessCode = ExecutionCode.OK;
                    statusExit = (int)ExecutionCode.OK;
                }
                else if (killedByWatchdog | timeouted) {
                    statusExit = (int)ExecutionCode.Timeout;
                    testSuccessCode = ExecutionCode.Timeout;
                }
                else if (errorEnd) {
                    statusExit = (int)ExecutionCode.RuntimeError;
                    testSuccessCode = ExecutionCode.RuntimeError;
                }
                else {
                    statusExit = (int)ExecutionCode.Error;
                    testSuccessCode = ExecutionCode.Error;
                }

                // Stores the test file name, the input text and both normalised outputs.
                // SourceCode is None because no program source is attached.
                rezultatiTestov[iTestCase] = new ProcessResult(statusExit, Path.GetFileName(testFile), testInput, SourceCode.None, candidateOutput, referenceOutput);

                try {
                    // A failure while closing is only printed; the result is already stored.
                    if (!brokenPipe) process.Close();
                }
                catch (Exception e) {
                    Console.WriteLine("[Napaka | ThreadWorkerTestCase | proc.close]: " + e.StackTrace);
                }
            }
            catch (Exception e) {
                Console.WriteLine("[Napaka | ThreadWorkerTestCase | exec]: " + e.StackTrace);
            }
        }

        /// <summary>
        /// Sets the ended flag only after IOTestCaseWorker returns.
        /// </summary>
        public void start() {
            IOTestCaseWorker();
            threadEnded = true;
        }

        public bool ThreadEnded() {
            return threadEnded;
        }
        
        public string ShortTestFileName() {
            return shortTestFileName;
        }

        public bool TestSuccess() {
            return testSuccess;
        }

        public long IzvedbeniCas {
            get { return izvedbeniCasMilis; }
        }

        public ExecutionCode TestSuccessCode() {
            return testSuccessCode;
        }

        public int idxTestCase() {
            return iTestCase;
        }

    }

}
