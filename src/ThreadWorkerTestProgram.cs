/*
 * Defines the result codes for a test and runs one test program. The test program is compiled in
 * the per-thread working folder. Its source is then scanned for the paint expression to choose
 * between a methods test and a graphics test, and it is executed through JavaFile. The runner's
 * status is mapped to an ExecutionCode and kept on the object with the timing, a description and,
 * for graphics, a matching score. A ProcessResult or ImageProcessResult is also written into the
 * shared results array at iTestCase.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;

namespace TestJava {
    /// <summary>
    /// Timeout is 137, the same value as the Linux exit code that ThreadWorkerTestCase treats as a
    /// timeout.
    /// </summary>
    public enum ExecutionCode {
        None = -1, // ni se izvajalo
        OK = 0,
        Error = 1,
        RuntimeError = 3,
        Timeout = 137,
        MissingTestOutputFile = 5,
        DoesNotCompile = 10,
        GraphicsOK = 6,
        GraphicsPartial = 7,
        Unknown = 1000
    }

    /// <summary>
    /// Compiles and executes one test program and keeps its verdict. Everything except the outcome
    /// fields is fixed in the constructor.
    /// </summary>
    public class ThreadWorkerTestProgram {

        private string testProgramPattern;
        private CompileParameters compileParams;
        private TestParameters testParams;
        private int iTestCase;
        private string resultsThreadFolder;
        private string javaTestProgramFull;
        private string classTestProgram;

        private string jdkCompilerName;
        private string jdkJavaName;
        private int executionTimeout;

        private string testProgramFullPath;
        private string testProgram;
        private string mapaTestniProgrami;
        private string workingDirectory;
        private string resultsMapa;
        /// <summary>
        /// Shared array; this worker writes only the element at iTestCase.
        /// </summary>
        private ProcessResult[] processResults;

        private bool threadEnded;

        private ExecutionCode testSuccessCode;
        private string testSuccessDescription;
        private long izvedbeniCasMilis;

        private VrstaTesta vrstaTesta;

        /// <summary>
        /// Matching value from the graphics runner, compared with 1 after rounding. It stays 0 for
        /// other tests.
        /// </summary>
        private double graphicScore;

        /// <summary>
        /// Only derives paths and names. Nothing is compiled or run until ExecuteTestCase.
        /// </summary>
        public ThreadWorkerTestProgram(string testProgramPattern, CompileParameters compileParams, TestParameters testParams, string testProgramFullPath, int iTestCase, ProcessResult[] processResults, string resultsThreadFolder) {
            this.testProgramPattern = testProgramPattern;
            this.compileParams = compileParams;
            this.testParams = testParams;
            this.testProgramFullPath = testProgramFullPath;
            this.iTestCase = iTestCase;
            this.processResults = processResults;
            this.resultsThreadFolder = resultsThreadFolder;

            // inicializacija izvedbenih verzij prevajalnika, polnega imena testirane kode (ta se uporabi za izpis rezultata)
            this.testProgram = Path.GetFileName(this.testProgramFullPath);
            jdkCompilerName = compileParams.Compiler;
            jdkJavaName = compileParams.Interpreter;
            executionTimeout = compileParams.ExecutionTimeout;

            mapaTestniProgrami = testParams.TestsFolder;
            workingDirectory = this.resultsThreadFolder;
            resultsMapa = testParams.ResultsFolder;

            // poti in imena priredimo (da testiramo specifičen direktorij
            javaTestProgramFull = Path.Combine(workingDirectory, testProgram);
            // The extension is dropped first, then any remaining ".java" is removed. E.g.
            // "Test01.java" gives "Test01", and "Test01.java.txt" also gives "Test01".
            classTestProgram = Path.GetFileNameWithoutExtension(javaTestProgramFull).Replace(".java", "");
            // konec priprave poti in imen
            threadEnded = false;
            testSuccessCode = ExecutionCode.None;
            testSuccessDescription = "- none -";
            izvedbeniCasMilis = 0;
            // Methods is the default kind. ExecuteTestCase switches to Graphics only when the
            // source matches the paint expression.
            vrstaTesta = VrstaTesta.Methods;
            graphicScore = 0;
        }

        public void ExecuteTestCase() {
            // Compiles the test program by its file name inside workingDirectory, with no exit on
            // error and echo off.
            ReturnValue result = JavaFile.Compile(jdkCompilerName, testProgram, workingDirectory, ExitOnError.No, Echo.Off, executionTimeout);

            // Any non-zero compile status ends the method here. The test is not run, and
            // IzvedbeniCas and GraphicScore stay 0.
            if (result.status != 0) {
                this.testSuccessCode = ExecutionCode.DoesNotCompile;
                this.testSuccessDescription = result.description;
                // A failed compile is stored with status CompilationFailed, not the numeric value
                // of DoesNotCompile.
                processResults[iTestCase] = new ProcessResult(ProcessResult.CompilationFailed, testProgram, null, SourceCode.None, result.description, null);
            } else {
                String dat = null;
                try {
                    // The source is read after a successful compile, both to classify the test and
                    // to store its text in the result.
                    using (StreamReader stream = new StreamReader(javaTestProgramFull)) {
                        dat = stream.ReadToEnd();
                        bool isImageTestClass = IsImageTestClass(dat, Parametri.PaintComponentExpression);
                        if (isImageTestClass) this.vrstaTesta = VrstaTesta.Graphics;
                    }
                }
                catch (Exception e) {
                    Console.WriteLine("The file could not be read:");
                    Console.WriteLine(e.Message);
                    // A test program that cannot be read leaves this test without a result.
                    return;
                }

                JavaFile JavaHandler = new JavaFile(jdkJavaName, executionTimeout);
                // The status returned by JavaFile.Execute drives the switch below.
                ReturnValue testResult = JavaHandler.Execute(javaTestProgramFull, classTestProgram, null, mapaTestniProgrami, resultsMapa, iTestCase, vrstaTesta, testProgramPattern);

                this.izvedbeniCasMilis = testResult.IzvedbeniCas; // branje čas trajanja posameznega testa

                switch (testResult.status) {
                    case ProcessResult.OK:
                        if (this.vrstaTesta == VrstaTesta.Graphics) {
                            // The cast assumes the runner returns ImageReturnValue for a graphics
                            // test with status OK.
                            ImageReturnValue imageReturn = (ImageReturnValue)testResult;
                            graphicScore = imageReturn.Matching;
                            // Rounding to four decimals and then casting truncates toward zero. So
                            // 0.99996 rounds to 1.0 and gives GraphicsOK, while 0.9999 casts to 0
                            // and gives GraphicsPartial.
                            int graphicScoreRounded = (int)Math.Round(graphicScore, 4);
                            if (graphicScoreRounded == 1) {
                                testSuccessCode = ExecutionCode.GraphicsOK;
                            }
                            else {
                                testSuccessCode = ExecutionCode.GraphicsPartial;
                            }
                        }
                        else {
                            testSuccessCode = ExecutionCode.OK;
                        }
                        break;
                    case ProcessResult.OutputNotMatch:
                        testSuccessCode = ExecutionCode.Error;
                        break;
                    case ProcessResult.RuntimeErrorInUserCode:
                        testSuccessCode = ExecutionCode.RuntimeError;
                        break;
                    case ProcessResult.TestCaseMissing:
                        testSuccessCode = ExecutionCode.MissingTestOutputFile;
                        // The reported number is iTestCase + 1 in two digits, e.g. index 2 gives
                        // "03" in the pattern.
                        string missingReferenceOutNumber = String.Format("{0:00}", iTestCase + 1);
                        if (this.vrstaTesta == VrstaTesta.Graphics) {
                            testSuccessDescription = " " + Parametri.ReferencePNGPattern.Replace("*", missingReferenceOutNumber) + ".";
                        }
                        else {
                            testSuccessDescription = " " + Parametri.ReferenceOutputPattern.Replace("*", missingReferenceOutNumber) + ".";    
                        }
                        
                        break;
                    case ProcessResult.TimeOut:
                        testSuccessCode = ExecutionCode.Timeout;
                        break;
                    default:
                        testSuccessCode = ExecutionCode.Unknown;
                        this.testSuccessDescription = String.Format("[Warning | ThreadWorkerTestProgram]: neznana statusna koda izvedbe: {0}.", testResult.status);
                        break;
                }

                Console.ResetColor();

                // The stored status is testResult.status, not testSuccessCode, so readers of
                // processResults see the runner's codes.
                if (this.vrstaTesta == VrstaTesta.Graphics) {
                    if (testResult is ImageReturnValue) {
                        ImageReturnValue imgRet = (ImageReturnValue)testResult;
                        int[] dimensions = imgRet.ImageDimensions;
                        double matching = imgRet.Matching;
                        // A graphics result has image details only when the runner returned
                        // ImageReturnValue. Otherwise status RuntimeErrorInUserCode is stored, even
                        // though testSuccessCode came from the switch.
                        processResults[iTestCase] = new ImageProcessResult(testResult.status, testProgram, dat, SourceCode.Java, testResult.description, testResult.solution, dimensions, matching);                
                    } else {
                        processResults[iTestCase] = new ProcessResult(ProcessResult.RuntimeErrorInUserCode, testProgram, dat, SourceCode.Java, testResult.description, testResult.solution);
                    }
                }
                else {
                    processResults[iTestCase] = new ProcessResult(testResult.status, testProgram, dat, SourceCode.Java, testResult.description, testResult.solution);
                }
            }

        }

        /// <summary>
        /// True when the regex matches anywhere in the text, comments and string literals included,
        /// since the source is not parsed.
        /// </summary>
        private static bool IsImageTestClass(string javaSource, string expression) {
            MatchCollection matches = Regex.Matches(javaSource, expression);
            if (matches.Count > 0) {
                return true;
            }
            return false;
        }

        /// <summary>
        /// The ended flag is also set after the early return for an unreadable file, but not if
        /// ExecuteTestCase throws.
        /// </summary>
        public void start() {
            ExecuteTestCase();
            this.threadEnded = true;
        }

        public bool ThreadEnded() {
            return threadEnded;
        }

        public ExecutionCode TestSuccessCode() {
            return testSuccessCode;
        }

        public string TestSuccessDescription {
            get { return testSuccessDescription; }
        }

        public long IzvedbeniCas {
            get { return izvedbeniCasMilis; }
        }

        public double GraphicScore {
            get { return graphicScore; }
        }

        public string TestProgram() {
            return this.testProgram;
        }

        /// <summary>
        /// True only when the source matched the paint expression after a successful compile.
        /// </summary>
        public bool TestGrafike() {
            return this.vrstaTesta == VrstaTesta.Graphics;
        }

    }

}
