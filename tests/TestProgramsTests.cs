/*
 * Tests a command-line tool that compiles Java classes, runs Java test programs against them and
 * scores each program by comparing its text output or the image it draws with an expected file.
 * Each test builds its files in a TestJavaRun folder through Pisi and Pot, runs the tool or
 * JavaFile directly, then checks the console summary, result files and porocilo.html. The helpers
 * generate the Java sources and reference PNGs, so expected and actual output differ only where a
 * test wants them to.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

namespace TestJava.Tests
{
    public class TestProgramsTests
    {
        /// <summary>
        /// vsota returns a + b, so the text tests pass exactly when the expected file holds the
        /// printed sum.
        /// </summary>
        const string Kalkulator = "public class Kalkulator { public static int vsota(int a, int b) { return a + b; } }\n";

        /// <summary>
        /// The class name must match the file name or javac rejects the source. The expression in
        /// klic is printed as the program's whole output.
        /// </summary>
        static string TestniProgram(string ime, string klic)
        {
            return "public class " + ime + " { public static void main(String[] a) { System.out.println(" + klic + "); } }\n";
        }

        // a graphics test program TestNN that draws a red square at (10, 10) and saves rezultatNN.png
        static string GrafickiTest(string nn)
        {
            // Draws a white 40 x 40 background and then a red 10 x 10 square at (10, 10). It
            // writes rezultatNN.png relative to the Java process's working directory, which is why
            // the folder tests below matter.
            return @"import java.awt.*;
import java.awt.image.BufferedImage;
import java.io.File;
import javax.imageio.ImageIO;
import javax.swing.JPanel;
public class Test" + nn + @" extends JPanel {
    protected void paintComponent(Graphics g) {
        g.setColor(Color.WHITE);
        g.fillRect(0, 0, 40, 40);
        g.setColor(Color.RED);
        g.fillRect(10, 10, 10, 10);
    }
    public static void main(String[] args) throws Exception {
        BufferedImage slika = new BufferedImage(40, 40, BufferedImage.TYPE_INT_RGB);
        Graphics2D g = slika.createGraphics();
        new Test" + nn + @"().paintComponent(g);
        g.dispose();
        ImageIO.write(slika, ""png"", new File(""rezultat" + nn + @".png""));
    }
}
";
        }

        // a red square at (x, 10) on a white 40 x 40 canvas, as the graphics test program draws it
        static void Narisi(string pot, int sirina, int x)
        {
            using (Bitmap slika = new Bitmap(sirina, 40, PixelFormat.Format32bppArgb))
            {
                using (Graphics g = Graphics.FromImage(slika))
                {
                    g.Clear(Color.White);
                    // With x = 10 this matches the Java drawing pixel for pixel. With x = 15 the
                    // square sits 5 px to the right, so the images only partly match.
                    g.FillRectangle(Brushes.Red, x, 10, 10, 10);
                }
                slika.Save(pot, ImageFormat.Png);
            }
        }

        [Fact]
        public void ClassesAreTestedByTestProgramsWithAGraphicsTest()
        {
            using (TestJavaRun run = new TestJavaRun())
            {
                run.Pisi("razredi/Kalkulator.java", Kalkulator);
                run.Pisi("testi/Test01.java", TestniProgram("Test01", "Kalkulator.vsota(2, 3)"));
                run.Pisi("testi/izhod01.txt", "5\n");
                run.Pisi("testi/Test02.java", TestniProgram("Test02", "Kalkulator.vsota(2, 2)"));
                run.Pisi("testi/izhod02.txt", "5\n");
                run.Pisi("testi/Test03.java", GrafickiTest("03"));
                Narisi(run.Pot("testi/izhod03.png"), 40, 15);

                string izhod;
                // The arguments are the class folder, the test folder, the result folder, a 5 s
                // timeout and two threads. The exit code is 0 even though one test fails.
                Assert.Equal(0, run.Zazeni(out izhod, "razredi", "testi", "rez", "-t", "5s", "-threads", "2"));
                Assert.Contains("Test01.java... [+]", izhod);
                // vsota(2, 2) prints 4 against an expected 5, so Test02 fails.
                Assert.Contains("Test02.java... [-]", izhod);
                // The [.,] accepts either decimal separator, whatever the culture. The shifted
                // square gives a partial score below 1, and it must not round to 0.00.
                Match ocena = Regex.Match(izhod, @"Test03\.java\.\.\. 0[.,](\d\d)");
                Assert.True(ocena.Success, izhod);
                Assert.NotEqual("00", ocena.Groups[1].Value);
                // The total is 1 + 0 + 0.xx, so the summary reads 1.xx out of 3.
                Assert.Matches(@"Rezutat: 1[.,]\d\d/3 \(", izhod);
                // The result file holds the program's actual output, not the expected one.
                Assert.Equal("4\n", run.Beri("rez/rezultat02.txt"));
                string porocilo = run.Beri("rez/porocilo.html");
                Assert.Contains("src=\"rezultat03.png\"", porocilo);
                Assert.Contains("testi/izhod03.png\"", porocilo);
                Assert.Contains("Ujemanje", porocilo);
            }
        }

        [Fact]
        public void GraphicsImageIsFoundInTheCurrentFolderAndInTheProgramFolderGivenWithASeparator()
        {
            using (TestJavaRun run = new TestJavaRun())
            {
                run.Pisi("Test01.java", GrafickiTest("01"));
                Narisi(run.Pot("izhod01.png"), 40, 10);
                Directory.CreateDirectory(run.Pot("rez"));
                // Execute runs an already compiled class, so Test01.class must exist in run.Mapa
                // first.
                Assert.Equal(0, JavaFile.Compile("javac", "Test01.java", run.Mapa, ExitOnError.No, Echo.Off, 30000).status);
                JavaFile java = new JavaFile("java", 10000);

                // The program folder is passed with a trailing separator, and that folder is also
                // where the image is searched for.
                ReturnValue vMapiPrograma = java.Execute(run.Pot("Test01.java"), "Test01", null, run.Mapa, run.Mapa + Path.DirectorySeparatorChar, 0, VrstaTesta.Graphics, "Test*.java");
                Assert.Equal(0, vMapiPrograma.status);

                string mapa = Directory.GetCurrentDirectory();
                // The current directory is process-wide. The finally block restores it so later
                // tests see the original folder.
                Directory.SetCurrentDirectory(run.Mapa);
                try
                {
                    ReturnValue vTrenutniMapi = java.Execute("Test01.java", "Test01", null, run.Mapa, run.Pot("rez"), 0, VrstaTesta.Graphics, "Test*.java");
                    // Both images draw the square at (10, 10), so the match is 1.0 to six
                    // decimals.
                    Assert.Equal(1.0, ((ImageReturnValue)vTrenutniMapi).Matching, 6);
                }
                finally
                {
                    Directory.SetCurrentDirectory(mapa);
                }
                // With rez as the result folder, the produced image is placed there.
                Assert.True(File.Exists(run.Pot("rez/rezultat01.png")));
            }
        }

        [Fact]
        public void PicturesAreComparedByShapeAndSize()
        {
            using (TestJavaRun run = new TestJavaRun())
            {
                Narisi(run.Pot("a.png"), 40, 10);
                Narisi(run.Pot("b.png"), 40, 10);
                // c has the square shifted 10 px, and d is a wider canvas.
                Narisi(run.Pot("c.png"), 40, 20);
                Narisi(run.Pot("d.png"), 50, 10);
                Slika a = Slika.readFromFile(run.Pot("a.png"));

                Assert.Equal(1.0, a.primerjajSliki(Slika.readFromFile(run.Pot("b.png"))), 6);
                double premaknjena = a.primerjajSliki(Slika.readFromFile(run.Pot("c.png")));
                Assert.InRange(premaknjena, 0.0, 0.99);
                // Images of different sizes score exactly 0, whatever they contain.
                Assert.Equal(0.0, a.primerjajSliki(Slika.readFromFile(run.Pot("d.png"))));
                // A missing file yields null instead of an exception.
                Assert.Null(Slika.readFromFile(run.Pot("ni.png")));
            }
        }

        [Fact]
        public void TestProgramsNamedOtherwiseRunUnderTheirOwnPattern()
        {
            using (TestJavaRun run = new TestJavaRun())
            {
                run.Pisi("razredi/Kalkulator.java", Kalkulator);
                // These programs are not named Test*, yet both must still be found and run.
                run.Pisi("testi/Naloga01.java", TestniProgram("Naloga01", "Kalkulator.vsota(1, 1)"));
                run.Pisi("testi/izhod01.txt", "2\n");
                run.Pisi("testi/Naloga02.java", TestniProgram("Naloga02", "Kalkulator.vsota(1, 2)"));
                run.Pisi("testi/izhod02.txt", "3\n");

                string izhod;
                Assert.Equal(0, run.Zazeni(out izhod, "razredi", "testi", "rez", "-t", "5s"));
                Assert.Contains("Naloga01.java... [+]", izhod);
                Assert.Contains("Naloga02.java... [+]", izhod);
                Assert.Contains("Rezutat: 2/2 (100%)", izhod);
            }
        }

        [Fact]
        public void TestProgramThatDoesNotCompileIsListedAsSuch()
        {
            using (TestJavaRun run = new TestJavaRun())
            {
                run.Pisi("razredi/Kalkulator.java", Kalkulator);
                // Kalkulator has no razlika, so javac fails with "cannot find symbol".
                run.Pisi("testi/Test01.java", TestniProgram("Test01", "Kalkulator.razlika(1, 1)"));
                run.Pisi("testi/izhod01.txt", "0\n");

                string izhod;
                // The exit code is not checked here, only the listing and the report.
                run.Zazeni(out izhod, "razredi", "testi", "rez", "-t", "5s");
                Assert.Contains("Test01.java... [Program se ne prevede]", izhod);
                Assert.Contains("Rezutat: 0/1 (0%)", izhod);
                string porocilo = run.Beri("rez/porocilo.html");
                Assert.Contains("Izhod prevajalnika", porocilo);
                // The report writes the compiler output with spaces as &nbsp;.
                Assert.Contains("cannot&nbsp;find&nbsp;symbol", porocilo);
            }
        }
    }
}
