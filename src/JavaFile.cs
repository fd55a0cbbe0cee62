/*
 * Compiles Java sources and runs one test case of a compiled class as a child process, feeding an
 * input file to its standard input and gathering standard output and error through asynchronous
 * handlers into instance fields. Execute starts a ProcessChecker on its own thread to watch the
 * run and waits for the process. It then finds the reference output or image by the test number
 * taken from the file name, saves the candidate output, and classifies the run as OK, time-out,
 * runtime error, mismatch or missing test case. The captured text lives in fields reset on each
 * call, so one instance serves one Execute at a time.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Text.RegularExpressions;
using System.Threading;

namespace TestJava
{
    public class JavaFile
    {
        /* --- class data members --- */
        string java;
        /// <summary>
        /// Time limit handed to the ProcessChecker on every run.
        /// </summary>
        int casovnaPrekoracitev;
        /// <summary>
        /// Line counts of the current run; outputLines decides whether a newline goes before the
        /// next captured line.
        /// </summary>
        int outputLines, errorLines;

        /* --- candidate data members --- */
        string candidateOutput, stdErrorOutput;

        public JavaFile(string java, int casovnaPrekoracitev)
        {
            this.java = java;
            this.casovnaPrekoracitev = casovnaPrekoracitev;
            outputLines = 0;
            errorLines = 0;
            candidateOutput = "";
            stdErrorOutput = "";
        }

        private static void PrintChars(char znak, int number, bool newLine)
        {
            for (int i=0; i<number; i++) Console.Write(znak);
            if (newLine) Console.WriteLine();
        }

        /// <summary>
        /// Returns the text from the first digit of the name up to its first dot, e.g. abc07.txt
        /// gives 07. The name must fully match one of the input, reference-output, test-program or
        /// legacy patterns, each '*' standing for exactly two digits. A non-matching name, or one
        /// with no digit or no dot, prints an error and ends the whole program with exit code 1.
        /// </summary>
        private static string GetStevilkaTesta(string fileName, string testProgramPattern)
        {
            string numbers = "0123456789";
            string vhodTestPattern = string.Format("^{0}$", Parametri.VhodPattern.Replace("*", "\\d{2}"));
            string outputTestPattern = string.Format("^{0}$", Parametri.ReferenceOutputPattern.Replace("*", "\\d{2}"));
            string programTestPattern = string.Format("^{0}$", testProgramPattern.Replace("*", "\\d{2}"));

            Regex vhodRegex = new Regex(vhodTestPattern);
            Regex outputRegex = new Regex(outputTestPattern);
            Regex testProgramRegex = new Regex(programTestPattern);

            string legacyVhodTestPattern = string.Format("^{0}$", Parametri.LegacyVhodPattern.Replace("*", "\\d{2}"));
            string legacyOutputTestPattern = string.Format("^{0}$", Parametri.LegacyReferenceOutputPattern.Replace("*", "\\d{2}"));

            Regex legacyVhodRegex = new Regex(legacyVhodTestPattern);
            Regex legacyOutputRegex = new Regex(legacyOutputTestPattern);

            bool padec = true;
            if (vhodRegex.IsMatch(fileName) || outputRegex.IsMatch(fileName) || testProgramRegex.IsMatch(fileName)) padec = false;

            // stara imena testnih primerov so tudi veljavna
            if (legacyVhodRegex.IsMatch(fileName) || legacyOutputRegex.IsMatch(fileName)) padec = false;


            int firstNumberIndex = -1;
            int pikaSklopi = -1;
            for (int i=0; i < fileName.Length; i++)
            {
                int pos = numbers.IndexOf(fileName[i]);
                if (pos != -1)
                {
                    firstNumberIndex = i;
                    break;
                }
            }

            pikaSklopi = fileName.IndexOf('.');
            if (firstNumberIndex == -1 || pikaSklopi == -1 || padec)
            {
                System.Console.WriteLine("[Napaka | JavaFile]: nepravilen format imena testnega primera <{0}>.", fileName);
                Environment.Exit(1);
            }
            string stevilkaTesta  = fileName.Substring(firstNumberIndex, pikaSklopi - firstNumberIndex );

            return stevilkaTesta;
        }

        /// <summary>
        /// Joins lines with a newline between them and none after the last. The end-of-stream
        /// callback carries null Data and is counted too, so once any line has arrived the text
        /// ends with one newline.
        /// </summary>
        private void TestOutputHandler(object sender, DataReceivedEventArgs outLine)
        {
            string vrstica = outLine.Data;
            outputLines++;
            if (outputLines > 1) candidateOutput += Environment.NewLine + vrstica;
            else candidateOutput += vrstica;
        }

        /// <summary>
        /// Empty lines are dropped, and each kept line is followed by a newline.
        /// </summary>
        private void TestErrorHandler(object sendingProcess, DataReceivedEventArgs outLine) 
        {
            if (!String.IsNullOrEmpty(outLine.Data))
            {
                string vrstica = outLine.Data;
                errorLines++;
                stdErrorOutput += vrstica + Environment.NewLine;
            }
        }

        private static void TestExitHandler(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Fills the compiler option template: {%output_file} becomes the program path without its
        /// extension, e.g. dir/Main.java gives dir/Main with the platform separator. A null or
        /// empty template gives null; a leftover {% placeholder is printed as an error but still
        /// returned.
        /// </summary>
        public static string ProcessCompilerOptions(string compilerStub, string programName)
        {
            return ProcessCompilerOptions(compilerStub, programName, null);
        }

        private static string ProcessCompilerOptions(string compilerStub, string programName, string targetExtension)
        {
            if (compilerStub == null || compilerStub.Length == 0) return null;

            string outputFile = Path.Combine(Path.GetDirectoryName(programName), Path.GetFileNameWithoutExtension(programName));
            string processedOptions = compilerStub.Replace("{%output_file}", outputFile);
            if (processedOptions.IndexOf("{%") != -1)
                Console.WriteLine("[Napaka]: compiler options '{0}'.", processedOptions);
            return processedOptions;
        }

        /// <summary>
        /// Runs the compiler on the quoted source path and returns its exit code, with the error
        /// text when that code is positive or a null message otherwise. Echo.On prints progress and
        /// the result, Echo.Limited only a failure. ExitOnError.Yes ends the program on a compile
        /// error, and any exception while running the compiler always ends it.
        /// </summary>
        public static ReturnValue Compile(string compiler, string javaProgram, string workingDirectory, ExitOnError exitOnCompileError, Echo echo, int executionTimeout)
        {
            string quotedProgram = Files.QuotedPath(javaProgram);

            /* --- process start info for compilation --- */
            ProcessStartInfo procStartInfo = new ProcessStartInfo();
            procStartInfo.Arguments = quotedProgram;
            procStartInfo.WorkingDirectory = workingDirectory;
            procStartInfo.FileName = compiler;
            procStartInfo.UseShellExecute = false;
            procStartInfo.WindowStyle = ProcessWindowStyle.Hidden;
            procStartInfo.CreateNoWindow = true;
            procStartInfo.RedirectStandardOutput = false;
            procStartInfo.RedirectStandardError = true;

            int exitCodeResult = 0;
            string errorMessage = null;

            if (echo == Echo.On) Console.Write("prevajam {0}... ", Path.GetFileName(javaProgram));
            try
            {
                using ( Process localProc = Process.Start(procStartInfo) ) 
                {
                    // Standard error is read to its end before waiting, so a full error pipe
                    // cannot stall the compiler.
                    string err = localProc.StandardError.ReadToEnd();
                    localProc.WaitForExit(executionTimeout);

                    exitCodeResult = localProc.ExitCode;
                    // Only a positive exit code is treated as a compile failure.
                    if ( exitCodeResult > 0 )
                    {
                        if (echo == Echo.On || echo == Echo.Limited)
                        {
                            Console.WriteLine("[napaka : {0}]\n", exitCodeResult);
                            PrintChars('-', 38, true);
                            Console.WriteLine(err);
                            PrintChars('-', 38, true);
                        }
                        errorMessage = err;
                        if (exitOnCompileError == ExitOnError.Yes) Environment.Exit(1);
                    }
                }
            }
            catch ( Exception proc_error )
            {
                exitCodeResult = -1;
                Console.WriteLine("[Napaka | JavaFile.Compile]: " +  proc_error.Message);
                Environment.Exit(1);
            }

            if (echo == Echo.On && errorMessage == null) Console.WriteLine("[OK]\n");
            return new ReturnValue(exitCodeResult, errorMessage);
        }


        /// <summary>
        /// Runs classFile with the program's folder as classpath, as in -cp "/full/dir" Main,
        /// piping inputTestFile, if given, to standard input. The result carries the classified
        /// code, a message, the raw reference text and the time measured by the checker; graphics
        /// tests that get to image comparison return an ImageReturnValue instead.
        /// </summary>
        public ReturnValue Execute(string javaProgram, string classFile, string inputTestFile, string mapaReferenceTesti, string mapaResults, int stProcesa, VrstaTesta vrstaTesta, string testProgramPattern)
        {
            int exitCodeResult = 0;
            string errorMessage = null;
            string outputReferencaTest = null;

            ProcessStartInfo procStartInfo = new ProcessStartInfo();

            string folderJavaApp = Path.GetDirectoryName(javaProgram);
            string quotedProgramPath = Files.QuotedPath(folderJavaApp);
            // A program path with no folder uses the current directory; otherwise the folder is
            // made absolute and quoted.
            if (quotedProgramPath.Trim().Equals("")) quotedProgramPath = ".";

            /* --- full path to required directory (if needed) --- */
            if (quotedProgramPath != ".")
            {
                quotedProgramPath = Files.QuotedPath(Path.GetFullPath(folderJavaApp));
            }

            string args = "-cp " + quotedProgramPath + ' ' + classFile;
            procStartInfo.Arguments = args;

            string workingDirectory = Path.GetDirectoryName(javaProgram);
            if (!workingDirectory.Trim().Equals("")) workingDirectory += Path.DirectorySeparatorChar;
            procStartInfo.WorkingDirectory = workingDirectory;
            procStartInfo.FileName = java;
            procStartInfo.UseShellExecute = false;
            procStartInfo.WindowStyle = ProcessWindowStyle.Hidden;
            procStartInfo.RedirectStandardInput = true;
            procStartInfo.RedirectStandardOutput = true;
            procStartInfo.RedirectStandardError = true;

            long izvedbeniCasMili = 0;

            try
            {
                Process proc = new Process();
                proc.StartInfo = procStartInfo;
                proc.EnableRaisingEvents = true;

                proc.OutputDataReceived += new DataReceivedEventHandler(TestOutputHandler);
                proc.ErrorDataReceived += new DataReceivedEventHandler(TestErrorHandler);
                proc.Exited += new EventHandler(TestExitHandler);

                proc.Start();
                StreamWriter writer = proc.StandardInput;
                // Captured state is reset after Start but before the reads begin, since the
                // handlers fire only once BeginOutputReadLine and BeginErrorReadLine have been
                // called.
                outputLines = 0;
                errorLines = 0;
                candidateOutput = "";
                stdErrorOutput = "";

                proc.BeginOutputReadLine();
                proc.BeginErrorReadLine();

                bool linuxExitOk = false;
                bool windowsExitOk = false;

                bool writeToStreamOk = true;

                /* --- start 'single' process checker --- */
                ProcessChecker singleProcChecker = new ProcessChecker(proc, stProcesa + 1, SystemInfo.IsLinux, casovnaPrekoracitev);
                // The checker runs beside this thread while input is written and the process is
                // awaited. It is stopped and joined further down, and only then are its time-out
                // verdict and measured time read.
                Thread checkerT = new Thread(new ThreadStart(singleProcChecker.CheckProcessStatus));

                checkerT.Start();

                if (inputTestFile != null)
                {
                    StreamReader txtFileReader = new StreamReader(inputTestFile);
                    string vhodniPodatki = txtFileReader.ReadToEnd();
                    txtFileReader.Close();
                    
                    // The program may exit before reading all input, so writing can hit a broken
                    // pipe; the failure is recorded and later skips proc.Close.
                    if (SystemInfo.IsLinux)
                    {
                        try
                        {
                            // AutoFlush pushes data as it is written; Close ends standard input so
                            // a program reading to end of file can finish.
                            writer.AutoFlush = true;
                            writer.Write(vhodniPodatki);
                            writer.Close();
                        } 
                        catch (System.IO.IOException)
                        {
                            // ignore stream errors on Linux... 
                            writeToStreamOk = false;
                        }
                    } 
                    else
                    {
                        try
                        {
                            writer.Write(vhodniPodatki);
                            writer.Close();
                        }
                        catch (System.IO.IOException)
                        {
                            writeToStreamOk = false;
                        }
                    }
                }
                // The parameterless WaitForExit also waits for the asynchronous output and error
                // readers to finish, so candidateOutput and stdErrorOutput are complete after it.
                proc.WaitForExit();
                exitCodeResult = proc.ExitCode;
                // Only positive codes are classified: 137 on Linux counts as a time-out through
                // linuxExitOk, and any other positive code, on either system, as a runtime error
                // through windowsExitOk.
                if (exitCodeResult > 0)
                {
                    /* --- 137 is exit code of java if timeout has occured... --- */
                    if (SystemInfo.IsLinux && exitCodeResult == 137)
                    {
                        linuxExitOk = true;
                    }
                    else
                    {
                        windowsExitOk = true;
                    }
                }

                /* --- reference output --- */
                string folderReferenceTesti = mapaReferenceTesti;
                string inputNameOrClassName = "";
                // The test number comes from the input file name, or from the program file name
                // when there is no input; a bad name ends the program inside GetStevilkaTesta.
                if (inputTestFile != null) inputNameOrClassName = Path.GetFileName(inputTestFile);
                else
                {
                    inputNameOrClassName = Path.GetFileName(javaProgram);
                }
                string stevilkaTesta = GetStevilkaTesta(inputNameOrClassName, testProgramPattern);
                string outputReferenceFile = null;
                if (vrstaTesta == VrstaTesta.Graphics)
                {
                    // The reference image name is ReferencePNGPattern with '*' replaced by the
                    // test number; whether it exists is found only when the image is read later.
                    if (folderReferenceTesti.EndsWith(Path.DirectorySeparatorChar.ToString())) folderReferenceTesti += (Parametri.ReferencePNGPattern.Replace("*", stevilkaTesta));
                    else folderReferenceTesti = Path.Combine(folderReferenceTesti, Parametri.ReferencePNGPattern.Replace("*", stevilkaTesta));
                }
                else
                {
                    if (folderReferenceTesti.EndsWith(Path.DirectorySeparatorChar.ToString())) folderReferenceTesti += (Parametri.ReferenceOutputPattern.Replace("*", stevilkaTesta));
                    else folderReferenceTesti = Path.Combine(folderReferenceTesti, Parametri.ReferenceOutputPattern.Replace("*", stevilkaTesta));


                    // If the reference under the current name is missing, the legacy name in the
                    // same folder is tried instead.
                    if (!File.Exists(folderReferenceTesti))
                    {
                        // Seeking for legacy pattern
                        folderReferenceTesti = mapaReferenceTesti;
                        if (folderReferenceTesti.EndsWith(Path.DirectorySeparatorChar.ToString())) folderReferenceTesti += (Parametri.LegacyReferenceOutputPattern.Replace("*", stevilkaTesta));
                        else folderReferenceTesti = Path.Combine(folderReferenceTesti, Parametri.LegacyReferenceOutputPattern.Replace("*", stevilkaTesta));
                    }

                    if (File.Exists(folderReferenceTesti))
                    {
                        StreamReader referencaFile = new StreamReader(folderReferenceTesti);
                        outputReferenceFile = referencaFile.ReadToEnd();
                        referencaFile.Close();

                        // The raw reference text is kept for the return value; only the comparison
                        // copy has CRLF turned into LF.
                        outputReferencaTest = outputReferenceFile;
                        outputReferenceFile = outputReferenceFile.Replace("\r\n", "\n");

                        string outputKandidataTest = mapaResults;
                        if (!outputKandidataTest.EndsWith(Path.DirectorySeparatorChar.ToString()))
                        {
                            outputKandidataTest += Path.DirectorySeparatorChar;
                        }
                        // The candidate output is saved as captured, before its own CRLF
                        // normalisation further down.
                        outputKandidataTest += (Parametri.CandidateOutputPattern.Replace("*", stevilkaTesta));
                        File.WriteAllText(outputKandidataTest, candidateOutput);
                    }
                    else
                    {
                        // Without a reference file the result stays TestCaseMissing, since the
                        // text branch below then only sets a message.
                        exitCodeResult = ProcessResult.TestCaseMissing;
                    }
                }

                /* --- stop the 'single' process checker --- */
                singleProcChecker.RequestStop();
                checkerT.Join();

                /* --- if time elapsed... --- */
                bool procTimeout = singleProcChecker.processTimeouted();
                izvedbeniCasMili = singleProcChecker.IzvedbeniCasMilis;

                if (inputTestFile != null) Console.Write(Path.GetFileName(inputTestFile) + "... ");
                // With both sides using LF line ends, the later comparison ignores CRLF versus LF
                // but is otherwise an exact string match.
                candidateOutput = candidateOutput.Replace("\r\n", "\n");

                if (vrstaTesta == VrstaTesta.Graphics)
                {
                    // A checker time-out or Linux code 137 wins over everything else; another
                    // positive exit code reports standard error; only a clean exit goes on to
                    // compare images.
                    if (procTimeout || linuxExitOk)
                    {
                        exitCodeResult = ProcessResult.TimeOut;
                        errorMessage = "Časovna prekoračitev!";
                    }
                    else
                        if (windowsExitOk)
                        {
                            exitCodeResult = ProcessResult.RuntimeErrorInUserCode;
                            errorMessage = stdErrorOutput;
                        }
                        else
                        {
                            String outputC = mapaResults;
                            string imeSlike = Parametri.CandidatePNGPattern.Replace("*", stevilkaTesta);
                            if (!outputC.EndsWith(Path.DirectorySeparatorChar.ToString())) outputC += Path.DirectorySeparatorChar;
                            outputC += imeSlike;

                            string imeReferencneSlike = folderReferenceTesti;

                            /* --- move image ---- */
                            FileInfo result = new FileInfo(folderJavaApp.Trim().Equals("") ? "." : folderJavaApp);
                            FileInfo expected = new FileInfo(mapaResults);

                            // The program writes its image into its own folder (the current one when
                            // the path has none); it is moved to the results folder only when the
                            // two differ, trailing separators aside, replacing any older file.
                            if (result.FullName.TrimEnd(Path.DirectorySeparatorChar) != expected.FullName.TrimEnd(Path.DirectorySeparatorChar))
                            {
                                string prvotnoIme = Path.Combine(folderJavaApp,imeSlike);
                                try {
                                    if (File.Exists(outputC)) File.Delete(outputC);
                                    File.Move(prvotnoIme, outputC);
                                } catch ( Exception error )
                                {   
                                    Console.WriteLine("\n[Napaka | JavaFile.Execute]: premik slike {0} --> {1} ni uspel... \n{2}\n", prvotnoIme, outputC, error.Message );
                                }
                            }

                            // If either image comes back null, the result is TestCaseMissing
                            // carrying both paths instead of a comparison.
                            Slika candidateImage = Slika.readFromFile(outputC);
                            Slika referenceImage = Slika.readFromFile(imeReferencneSlike);

                            if (candidateImage == null || referenceImage == null)
                            {
                                return new ReturnValue(ProcessResult.TestCaseMissing, "Manjka slika", outputC +" "+  imeReferencneSlike);
                            }

                            // No threshold is applied here: the code is OK whenever both images
                            // loaded, and the similarity fraction and reference resolution are
                            // passed on.
                            double frac = candidateImage.primerjajSliki(referenceImage);

                            int[] resolution = {referenceImage.Width, referenceImage.Height};

                            exitCodeResult = ProcessResult.OK;
                            return new ImageReturnValue(exitCodeResult, outputC, imeReferencneSlike, resolution, frac, izvedbeniCasMili);
                        }

                }
                else
                {
                    // Order matters: a missing reference is reported first, then an exact match on
                    // a clean exit, then a time-out, then a runtime error with standard output
                    // followed by standard error, and otherwise a mismatch carrying the candidate
                    // output.
                    if (outputReferenceFile == null)
                    {
                        errorMessage = "Referenčna datoteka <" + folderReferenceTesti + "> ne obstaja!";
                    }
                    else if (!procTimeout && !linuxExitOk && !windowsExitOk && candidateOutput.Equals(outputReferenceFile))
                    {
                        exitCodeResult = ProcessResult.OK;
                        errorMessage = candidateOutput;
                    }
                    else if ( procTimeout || linuxExitOk )
                    {
                        exitCodeResult = ProcessResult.TimeOut;
                        errorMessage = "Časovna prekoračitev!";
                    }
                    else if (windowsExitOk)
                    {
                        exitCodeResult = ProcessResult.RuntimeErrorInUserCode;
                        errorMessage = candidateOutput + stdErrorOutput;
                    }
                    else
                    {
                        exitCodeResult = ProcessResult.OutputNotMatch;
                        errorMessage = candidateOutput;
                    }
                }

                try
                {
                    if ( writeToStreamOk ) proc.Close();
                }
                catch (Exception close_proc_error)
                {
                    Console.WriteLine("[Napaka | JavaFile.Execute | proc.Close]: " + close_proc_error.StackTrace);
                }
            }
            catch (Exception proc_error)
            {
                // Any exception during the run is printed and turns the result into -1, returned
                // with whatever message and time were gathered so far.
                exitCodeResult = -1;
                Console.WriteLine("[Napaka | JavaFile.Execute]: " + proc_error.Message);
            }
            return new ReturnValue(exitCodeResult, errorMessage, outputReferencaTest, izvedbeniCasMili);
        }

        }
}
