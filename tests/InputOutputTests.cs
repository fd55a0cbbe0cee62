/*
 * Runs the built program end to end on single Java programs and checks console verdicts, result
 * files and HTML reports. Each test writes a program and its test folder into a TestJavaRun
 * folder. TestJavaRun.Naloga doubles its input and loops forever on 0, so a case with input 0
 * exercises the timeout. The last two tests call JDKI.createJDK, Program.GetStevilkaTesta and
 * Files.GetTestFiles directly to pin JDK version parsing and the two-digit test-number rule.
 */
using System.IO;
using Xunit;

namespace TestJava.Tests
{
    public class InputOutputTests
    {
        [Fact]
        public void ProgramIsTestedByInputOutputFiles()
        {
            using (TestJavaRun run = new TestJavaRun())
            {
                run.Pisi("Naloga.java", TestJavaRun.Naloga);
                run.Pisi("Naloga_testi/vhod01.txt", "4\n");
                run.Pisi("Naloga_testi/izhod01.txt", "8\n");
                run.Pisi("Naloga_testi/vhod02.txt", "5\n");
                // 5 doubles to 10, not 11, so this case fails and its result file holds 10.
                run.Pisi("Naloga_testi/izhod02.txt", "11\n");
                run.Pisi("Naloga_testi/vhod03.txt", "0\n");
                // Input 0 makes Naloga loop forever, so this case must end with the timeout
                // verdict.
                run.Pisi("Naloga_testi/izhod03.txt", "0\n");

                string izhod;
                Assert.Equal(0, run.Zazeni(out izhod, "Naloga", "Naloga_testi", "rez", "-t", "3s", "-threads", "2"));
                Assert.Contains("vhod01.txt... [+]", izhod);
                Assert.Contains("vhod02.txt... [-]", izhod);
                Assert.Contains("vhod03.txt... [Timeout]", izhod);
                // Only the first of the three cases passes, and 1/3 is shown as 33.3%.
                Assert.Contains("Rezutat: 1/3 (33.3%)", izhod);
                Assert.Contains("porocilo.html", izhod);
                Assert.Equal("8\n", run.Beri("rez/rezultat01.txt"));
                Assert.Equal("10\n", run.Beri("rez/rezultat02.txt"));
                // A timed-out case still leaves a result file.
                Assert.True(File.Exists(run.Pot("rez/rezultat03.txt")));
                string porocilo = run.Beri("rez/porocilo.html");
                Assert.Contains("hoverOk", porocilo);
                Assert.Contains("Testni primer 3", porocilo);
                Assert.Contains("(1/3)", porocilo);
            }
        }

        [Fact]
        public void ArgumentFilesArePassedOnlyWhenThereIsOneForEachInput()
        {
            using (TestJavaRun run = new TestJavaRun())
            {
                // Prints the first argument followed by the argument count, so abc de gives abc2
                // and x gives x1.
                run.Pisi("Arg.java", "public class Arg { public static void main(String[] a) { System.out.println(a[0] + a.length); } }\n");
                run.Pisi("t/vhod01.txt", "");
                run.Pisi("t/argumenti01.txt", "abc de");
                run.Pisi("t/izhod01.txt", "abc2\n");
                run.Pisi("t/vhod02.txt", "");
                run.Pisi("t/izhod02.txt", "x1\n");

                string izhod;
                run.Zazeni(out izhod, "Arg.java", "t", "rez", "-t", "5s");
                // Two inputs and one argument file do not match, so a warning is printed and no
                // cases run.
                Assert.Contains("[Opozorilo]: stevilo testnih vhodov (2) in argumentov programa (1) ne sovpada", izhod);
                Assert.DoesNotContain("Rezutat", izhod);

                run.Pisi("t/argumenti02.txt", "x");
                run.Zazeni(out izhod, "Arg.java", "t", "rez", "-t", "5s");
                // Once every input has its own argument file, both cases pass.
                Assert.Contains("Rezutat: 2/2 (100%)", izhod);
            }
        }

        [Fact]
        public void LegacyInAndOutFilesAreCases()
        {
            using (TestJavaRun run = new TestJavaRun())
            {
                run.Pisi("Naloga.java", TestJavaRun.Naloga);
                // Legacy .in/.out pairs serve as cases. The verdict line uses the .in name, and
                // the result file still gets the rezultat name.
                run.Pisi("t/01.in", "3\n");
                run.Pisi("t/01.out", "6\n");
                run.Pisi("t/02.in", "1\n");
                run.Pisi("t/02.out", "3\n");

                string izhod;
                run.Zazeni(out izhod, "Naloga", "t", "rez", "-t", "5s");
                Assert.Contains("01.in... [+]", izhod);
                Assert.Contains("02.in... [-]", izhod);
                // 1 doubles to 2, against a reference of 3.
                Assert.Equal("2\n", run.Beri("rez/rezultat02.txt"));
            }
        }

        [Fact]
        public void ReferenceOutputsAloneAreTheCasesWithoutInput()
        {
            using (TestJavaRun run = new TestJavaRun())
            {
                run.Pisi("Pozdrav.java", "public class Pozdrav { public static void main(String[] a) { System.out.println(\"Zivjo\"); } }\n");
                // With no input files, each reference output defines a case and the program runs
                // without input.
                run.Pisi("t/izhod01.txt", "Zivjo\n");
                run.Pisi("t/izhod02.txt", "Adijo\n");

                string izhod;
                run.Zazeni(out izhod, "Pozdrav", "t", "rez", "-t", "5s", "-nr");
                Assert.Contains("izhod01.txt... [+]", izhod);
                Assert.Contains("izhod02.txt... [-]", izhod);
                Assert.False(File.Exists(run.Pot("rez/porocilo.html")));

                // A single case selected with -p prints its details, including the reference text
                // Adijo.
                run.Zazeni(out izhod, "Pozdrav", "t", "rez", "-t", "5s", "-p", "2");
                Assert.Contains("izhod02.txt... [-]", izhod);
                Assert.Contains("Adijo", izhod);
                // An interval of just one case still ends with the summary line.
                run.Zazeni(out izhod, "Pozdrav", "t", "rez", "-t", "5s", "-p", "2-2");
                Assert.Contains("Rezutat: 0/1 (0%)", izhod);
            }
        }

        [Fact]
        public void CompileErrorPrintsJavacErrorsAndWritesTheCompileErrorPage()
        {
            using (TestJavaRun run = new TestJavaRun())
            {
                run.Pisi("Naloga.java", "public class Naloga { void f() { int x = ; } }\n");
                run.Pisi("Naloga_testi/izhod01.txt", "1\n");

                string izhod;
                run.Zazeni(out izhod, "Naloga", "Naloga_testi", "rez");
                // A compile failure prints the javac error count and message and runs no cases.
                Assert.Contains("[napaka : 1]", izhod);
                Assert.Contains("illegal start of expression", izhod);
                Assert.DoesNotContain("Rezutat", izhod);
                string porocilo = run.Beri("rez/porocilo.html");
                Assert.Contains("Napaka pri prevajanju", porocilo);
                // In the HTML report, the spaces in the compiler message become non-breaking
                // spaces.
                Assert.Contains("illegal&nbsp;start&nbsp;of&nbsp;expression", porocilo);
            }
        }

        [Fact]
        public void SingleCaseShowsInputOutputAndReferenceWithoutReport()
        {
            using (TestJavaRun run = new TestJavaRun())
            {
                run.Pisi("Naloga.java", TestJavaRun.Naloga);
                run.Pisi("Naloga_testi/vhod01.txt", "1\n");
                run.Pisi("Naloga_testi/izhod01.txt", "2\n");
                run.Pisi("Naloga_testi/vhod02.txt", "21\n");
                run.Pisi("Naloga_testi/izhod02.txt", "24\n");

                string izhod;
                run.Zazeni(out izhod, "Naloga", "Naloga_testi", "rez", "-t", "5s", "-p", "2");
                Assert.Contains("vhod02.txt... [-]", izhod);
                Assert.DoesNotContain("vhod01.txt", izhod);
                // For a single case the console shows the input, the program output and the
                // reference in that order; 21 doubles to 42, against a reference of 24.
                int vhod = izhod.IndexOf("VHOD"), rezultat = izhod.IndexOf("IZHOD"), referenca = izhod.IndexOf("REFERENCA");
                Assert.True(vhod > 0 && vhod < rezultat && rezultat < referenca);
                Assert.Contains("42", izhod.Substring(rezultat, referenca - rezultat));
                Assert.Contains("24", izhod.Substring(referenca));
                // A single case selected with -p writes no HTML report.
                Assert.False(File.Exists(run.Pot("rez/porocilo.html")));
            }
        }

        [Fact]
        public void JdkVersionIsReadFromAFolderPathWithSlashes()
        {
            JDKI jdk = JDKI.createJDK("/usr/lib/jvm/jdk1.8.0_60/bin/");
            // Parsing works on a path with forward slashes, so it does not depend on the backslash
            // separator used in GetJdkInfo.
            Assert.Equal(1080060, jdk.VersionHash);
            Assert.Equal("SE 8", jdk.ProductVersion);
        }

        [Fact]
        public void OnlyNamesWithATwoDigitNumberAreCases()
        {
            Assert.Equal("07", Program.GetStevilkaTesta("vhod07.txt"));
            // The number is also taken from legacy names and from test program names, not only
            // from vhod files.
            Assert.Equal("12", Program.GetStevilkaTesta("12.out"));
            Assert.Equal("03", Program.GetStevilkaTesta("Test03.java"));

            using (TestJavaRun run = new TestJavaRun())
            {
                foreach (string ime in new[] { "vhod01.txt", "vhod7.txt", "vhod123.txt", "vhod02.txt", "vhodAB.txt" })
                    run.Pisi(ime, "");
                string[] primeri = Files.GetTestFiles(run.Mapa, "vhod*.txt");
                // Only names whose wildcard part is exactly two digits count, so vhod7, vhod123
                // and vhodAB are left out and the result lists 01 then 02.
                Assert.Equal(new[] { run.Pot("vhod01.txt"), run.Pot("vhod02.txt") }, primeri);
                // A pattern that matches nothing gives null, not an empty array.
                Assert.Null(Files.GetTestFiles(run.Mapa, "izhod*.txt"));
            }
        }
    }
}
