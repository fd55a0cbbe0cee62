/*
 * Checks assessment mode (-o), where each subfolder of a student folder holds one submission
 * graded against a shared test folder. The end-to-end tests write submissions, tests, the
 * testjava.xml settings and the studenti.csv register into a TestJavaRun folder. They then run the
 * program and inspect the console table, ocene.csv, ocene.html and the per-student reports. The
 * other tests call Files, Common and Student directly to pin settings parsing, CSV reading, record
 * merging and the layout of a result line.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace TestJava.Tests
{
    public class AssessmentTests
    {
        /// <summary>
        /// Sets max-points to 10, so a student who passes both of two tests scores 10 and one who
        /// passes one test scores 5.
        /// </summary>
        const string Nastavitve = "<testjava>\n  <assessment>\n    <max-points>10</max-points>\n    <assignment-name>Prva naloga</assignment-name>\n  </assessment>\n</testjava>\n";

        static void PripraviStudente(TestJavaRun run)
        {
            run.Pisi("testjava.xml", Nastavitve);
            run.Pisi("studenti/63200001/Naloga.java", TestJavaRun.Naloga);
            // This variant prints 2 for input 1 and echoes any other input, so it passes vhod01 (1
            // gives 2) and fails vhod02 (3 gives 3, expected 6).
            run.Pisi("studenti/63200002/Naloga.java", TestJavaRun.Naloga.Replace("2 * a", "a == 1 ? 2 : a"));
            // This submission does not compile, and the table must show it with 0/ 0 tests and 0
            // points.
            run.Pisi("studenti/63200003/Naloga.java", "public class Naloga { int x = ; }\n");
            // The columns are first name, surname, id and student number, and the folder names
            // match the last column.
            run.Pisi("studenti/studenti.csv", "ime,priimek,id,vpisna\nAna,Novak,101,63200001\nBor,Kos,102,63200002\nCene,Zupan,103,63200003\n");
            run.Pisi("testi/vhod01.txt", "1\n");
            run.Pisi("testi/izhod01.txt", "2\n");
            run.Pisi("testi/vhod02.txt", "3\n");
            run.Pisi("testi/izhod02.txt", "6\n");
        }

        [Fact]
        public void ClassOfStudentFoldersIsAssessed()
        {
            using (TestJavaRun run = new TestJavaRun())
            {
                PripraviStudente(run);
                // A fourth folder without Naloga.java is reported as missing, but the run goes on
                // and still exits with 0.
                run.Pisi("studenti/63200004/opis.txt", "");

                string izhod;
                Assert.Equal(0, run.Zazeni(out izhod, "-o", "studenti", "testi", "rez", "-t", "5s"));
                Assert.Contains("[Napaka]: datoteka <studenti/63200004/Naloga.java> ne obstaja.", izhod);
                Assert.Contains("[INFO] Maksimalno stevilo tock", izhod);
                Assert.Contains("[Prva naloga]", izhod);
                // Each table line ends with passed/run tests and points: 2/ 2 gives 10 and 1/ 2
                // gives 5 when max-points is 10.
                Assert.Matches(@"2/ 2\s+10\r?\n", izhod);
                Assert.Matches(@"1/ 2\s+5\r?\n", izhod);
                Assert.Matches(@"63200003 Zupan\.\.\.\s+0/ 0\s+0\r?\n", izhod);

                string[] csv = File.ReadAllLines(run.Pot("rez/ocene.csv"));
                Assert.Equal("vpisna,id,ocena", csv[0]);
                // The rows are sorted before comparing because their order in the file is not
                // asserted; each row holds the student number, the id and the points.
                Assert.Equal(new[] { "63200001,101,10", "63200002,102,5", "63200003,103,0" }, csv.Skip(1).OrderBy(v => v));

                string ocene = run.Beri("rez/ocene.html");
                Assert.Contains("Novak Ana", ocene);
                Assert.Contains("63200002/porocilo.html", ocene);
                Assert.Contains("Napaka pri prevajanju", run.Beri("rez/63200003/porocilo.html"));
                // Each student report links back to the group anchor in the grade table.
                Assert.Contains("../ocene.html#groupId0", run.Beri("rez/63200001/porocilo.html"));
            }
        }

        [Fact]
        public void StudentClassesAreAssessedByTestPrograms()
        {
            using (TestJavaRun run = new TestJavaRun())
            {
                // The folders are named a and b and there is no studenti.csv, so the first CSV
                // column shows the folder name and the id column stays empty.
                run.Pisi("studenti/a/Kalkulator.java", "public class Kalkulator { static int vsota(int a, int b) { return a + b; } }\n");
                run.Pisi("studenti/b/Kalkulator.java", "public class Kalkulator { static int vsota(int a, int b) { return a * b; } }\n");
                // A test folder of Test*.java programs with matching izhod files selects
                // test-class mode, and each test program calls the student's class.
                run.Pisi("testi/Test01.java", "public class Test01 { public static void main(String[] a) { System.out.println(Kalkulator.vsota(2, 2)); } }\n");
                run.Pisi("testi/izhod01.txt", "4\n");
                run.Pisi("testi/Test02.java", "public class Test02 { public static void main(String[] a) { System.out.println(Kalkulator.vsota(1, 2)); } }\n");
                run.Pisi("testi/izhod02.txt", "3\n");

                string izhod;
                Assert.Equal(0, run.Zazeni(out izhod, "-o", "studenti", "testi", "rez", "-t", "5s"));
                Assert.Contains("[test classes]", izhod);
                string[] csv = File.ReadAllLines(run.Pot("rez/ocene.csv"));
                // Folder a adds, so it passes 2+2 and 1+2 and scores 100. Folder b multiplies: 2*2
                // gives the expected 4, but 1*2 gives 2 instead of 3, so it scores 50.
                Assert.Equal(new[] { "a,,100", "b,,50" }, csv.Skip(1).OrderBy(v => v));
                Assert.Contains("testni razredi", run.Beri("rez/ocene.html"));
            }
        }

        [Fact]
        public void ResultOnItsOwnLineIsIndentedOnce()
        {
            // With MaxMoznoSteviloTock at 100, one of two tests gives 100 * 1 / 2 = 50 points.
            Student student = new Student("/s/a", "a") { VsotaIzvedenih = 1, StIzvedenih = 2 };
            StringWriter izpis = new StringWriter();
            TextWriter konzola = Console.Out;
            // The console is redirected to capture the line and restored in finally, so later code
            // writes to the real console again.
            Console.SetOut(izpis);
            try
            {
                Common.IzpisiPostavkoOcena(1, student, true, false, ConsoleColor.Green, ConsoleColor.Gray);
            }
            finally
            {
                Console.SetOut(konzola);
            }
            // The expected line is 50 spaces of indent, followed by the run count and the points,
            // each right-aligned in 15 columns.
            Assert.Equal(new string(' ', 50) + string.Format("{0,15}{1,15}", " 1/ 2", 50), izpis.ToString().TrimEnd());
        }

        [Fact]
        public void OnlySelectedStudentIsAssessed()
        {
            using (TestJavaRun run = new TestJavaRun())
            {
                PripraviStudente(run);

                string izhod;
                Assert.Equal(0, run.Zazeni(out izhod, "-o", "studenti", "testi", "rez", "-t", "5s", "-s", "2"));
                // The index refers to the second submission in the order the program lists them,
                // so the test reads that student's number from the output instead of assuming a
                // folder.
                string vrstica = Regex.Match(izhod, @"  2\. (\d{8})").Groups[1].Value;
                Assert.DoesNotContain("  1. ", izhod);
                Assert.DoesNotContain("  3. ", izhod);
                string[] csv = File.ReadAllLines(run.Pot("rez/ocene.csv"));
                Assert.Equal(2, csv.Length);
                Assert.StartsWith(vrstica + ",", csv[1]);
                // Only the selected student gets a results subfolder.
                Assert.Single(Directory.GetDirectories(run.Pot("rez")));

                // An index past the last submission prints an error, but the process still exits
                // with 0.
                Assert.Equal(0, run.Zazeni(out izhod, "-o", "studenti", "testi", "rez", "-s", "4"));
                Assert.Contains("[Napaka]: naloga studenta 4 ne obstaja!", izhod);
            }
        }

        [Fact]
        public void TestsFolderWithoutCasesGivesNothingRun()
        {
            using (TestJavaRun run = new TestJavaRun())
            {
                run.Pisi("studenti/63200001/Naloga.java", TestJavaRun.Naloga);
                // An empty tests folder and a missing testjava.xml both produce warnings, not
                // errors. The student still appears as 0/ 0, and the CSV holds only its header.
                Directory.CreateDirectory(run.Pot("testi"));

                string izhod;
                Assert.Equal(0, run.Zazeni(out izhod, "-o", "studenti", "testi", "rez", "-t", "5s"));
                Assert.Contains("[Opozorilo]: v mapi <testi> ni testnih primerov!", izhod);
                Assert.Contains("[Opozorilo]: manjka datoteka z nastavitvami <testjava.xml>.", izhod);
                Assert.Matches(@"0/ 0\s+0\r?\n", izhod);
                Assert.Equal(new[] { "vpisna,id,ocena" }, File.ReadAllLines(run.Pot("rez/ocene.csv")));
            }
        }

        [Fact]
        public void SettingsXmlIsReadAndRepeatedOrNonNumericMaxPointsRefused()
        {
            using (TestJavaRun run = new TestJavaRun())
            {
                run.Pisi("a.xml", "<testjava><assessment><max-points>30</max-points><sort-by-attribute>2</sort-by-attribute>"
                    + "<assignment-name>DN</assignment-name><copy-program-to-results>True</copy-program-to-results></assessment></testjava>");
                Dictionary<string, string> nastavitve = Files.ReadSettingsXml("a.xml", run.Mapa);
                Assert.Equal("30", nastavitve["max-points"]);
                Assert.Equal("2", nastavitve["sort-by-attribute"]);
                Assert.Equal("DN", nastavitve["assignment-name"]);
                Assert.Equal("true", nastavitve["copy-program-to-results"]);

                run.Pisi("b.xml", "<testjava><assessment><max-points>3</max-points><max-points>4</max-points></assessment></testjava>");
                // A repeated key, a non-numeric max-points value and a missing file all give null
                // rather than a partial dictionary.
                Assert.Null(Files.ReadSettingsXml("b.xml", run.Mapa));
                run.Pisi("c.xml", "<testjava><assessment><max-points>deset</max-points></assessment></testjava>");
                Assert.Null(Files.ReadSettingsXml("c.xml", run.Mapa));
                Assert.Null(Files.ReadSettingsXml("ni.xml", run.Mapa));
            }
        }

        [Fact]
        public void StudentsCredentialsSkipUnknownKeysAndRefuseRepeatedKeysAndShortRows()
        {
            using (TestJavaRun run = new TestJavaRun())
            {
                run.Pisi("a.csv", "ime,priimek,id,vpisna\nAna,Novak,101,63200001\nBor,Kos,102,?\n");
                Common.StudentsCredentialsResult dobro = Files.ReadStudentsCredentials("a.csv", run.Mapa);
                // The row whose student number is ? is skipped and counted, which leaves one entry
                // keyed by student number.
                Assert.Equal(new[] { "63200001" }, dobro.Credentials.Keys);
                Assert.Equal(1, dobro.SkippedRecords);

                run.Pisi("b.csv", "ime,priimek,id,vpisna\nAna,Novak,101,63200001\nBor,Kos,102,63200001\n");
                Common.StudentsCredentialsResult podvojen = Files.ReadStudentsCredentials("b.csv", run.Mapa);
                // A repeated student number rejects the whole file: Credentials is null and the
                // message reports the duplicate record.
                Assert.Null(podvojen.Credentials);
                Assert.Contains("Podvojen zapis", podvojen.StatusMessage);

                run.Pisi("c.csv", "ime,priimek,id,vpisna\nAna,Novak,101\n");
                // A row with fewer fields than the header also rejects the whole file.
                Common.StudentsCredentialsResult kratka = Files.ReadStudentsCredentials("c.csv", run.Mapa);
                Assert.Null(kratka.Credentials);
                Assert.Contains("stevilo atributov ni ustrezno", kratka.StatusMessage);
            }
        }

        [Fact]
        public void MergeStudentRecordsFillsNamesOfFoldersFoundInTheCsv()
        {
            List<Student> studenti = new List<Student> { new Student("/s/63200001", "63200001"), new Student("/s/x", "x") };
            Dictionary<string, string[]> sifrant = new Dictionary<string, string[]> {
                { "63200001", new[] { "Ana", "Novak", "?", "63200001" } } };

            // One folder is found in the register and one is not, and MatchingData is expected to
            // be { 1, 1 }.
            Common.MergeStudentsResult rezultat = Common.MergeStudentRecords(studenti, sifrant);
            Assert.Equal(new[] { 1, 1 }, rezultat.MatchingData);
            Student ana = rezultat.Students[0];
            Assert.Equal("Novak Ana", ana.PriimekIme);
            Assert.Equal("Novak", ana.Priimek);
            // An id of ? is stored as null, and the full name is built as surname followed by
            // first name.
            Assert.Null(ana.UcilnicaID);
            Assert.Equal("63200001", ana.VpisnaStevilka);
            Assert.Null(rezultat.Students[1].Priimek);
            // Merging fills in copies, so the Student objects in the input list stay unchanged.
            Assert.Null(studenti[0].Priimek);
            // Without a register, the same list instance is returned.
            Assert.Same(studenti, Common.MergeStudentRecords(studenti, null).Students);
        }
    }
}
