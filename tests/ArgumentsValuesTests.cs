/*
 * Checks how command-line arguments are parsed, both by building ArgumentsValues directly and by
 * running the built program through TestJavaRun. The direct tests pin status codes, messages and
 * derived values. The run tests check that help, version and argument errors reach the console
 * with the expected exit code.
 */
using Xunit;

namespace TestJava.Tests
{
    public class ArgumentsValuesTests
    {
        [Fact]
        public void HelpAndVersionThroughTheProgram()
        {
            using (TestJavaRun run = new TestJavaRun())
            {
                string izhod;
                Assert.Equal(0, run.Zazeni(out izhod, "-?"));
                // The help output must mention every switch and the test-class pattern passed to
                // PrintProgramHelp.
                foreach (string stikalo in new[] { "-version", "-t", "-p", "-o", "-s", "-nr", "-times", "-threads", "Test*.java" })
                    Assert.Contains(stikalo, izhod);

                Assert.Equal(0, run.Zazeni(out izhod, "-version"));
                Assert.Contains("1.0", izhod);
                // The version output is only the short line, so the switch list must be absent.
                Assert.DoesNotContain("-threads", izhod);
            }
        }

        [Fact]
        public void TimeoutUnitsAndValueThatIsNotANumber()
        {
            Assert.Equal(2000, new ArgumentsValues(new[] { "Naloga", "-t", "2s" }).TimeoutValue);
            Assert.Equal(500, new ArgumentsValues(new[] { "Naloga", "-t", "500ms" }).TimeoutValue);
            // A bare number counts as seconds, so 3 gives 3000 ms. The switch may come before the
            // program name, which is left as the only positional argument.
            ArgumentsValues plain = new ArgumentsValues(new[] { "-t", "3", "Naloga" });
            Assert.Equal(3000, plain.TimeoutValue);
            Assert.Equal(new[] { "Naloga" }, plain.Arguments);
            Assert.Equal(ArgumentsValues.NoError, plain.Status);

            ArgumentsValues napaka = new ArgumentsValues(new[] { "Naloga", "-t", "dve" });
            Assert.Equal(1, napaka.Status);
            Assert.Equal("<timeout> mora biti stevilo.", napaka.StatusMessage);
        }

        [Fact]
        public void DuplicatedSwitchReversedIntervalAndUnknownSwitchAreRefused()
        {
            ArgumentsValues podvojen = new ArgumentsValues(new[] { "Naloga", "-nr", "-nr" });
            Assert.Equal(1, podvojen.Status);
            Assert.Equal("podvojen parameter <-nr>.", podvojen.StatusMessage);

            // A reversed interval is refused with status 3, and the interval flag stays unset.
            ArgumentsValues obrnjen = new ArgumentsValues(new[] { "Naloga", "-p", "5-2" });
            Assert.Equal(3, obrnjen.Status);
            Assert.False(obrnjen.IntervalTestCase);

            ArgumentsValues neznan = new ArgumentsValues(new[] { "Naloga", "-x" });
            Assert.Equal(3, neznan.Status);
            Assert.Equal("Neznan parameter <-x>!", neznan.StatusMessage);
        }

        [Fact]
        public void ArgumentErrorIsPrintedAndEndsTheProgram()
        {
            using (TestJavaRun run = new TestJavaRun())
            {
                string izhod;
                // A zero timeout parses as a number but fails the range check, so the process
                // prints the error and exits with 1.
                Assert.Equal(1, run.Zazeni(out izhod, "Naloga", "-t", "0"));
                Assert.Contains("[Napaka]: <timeout> mora biti vecji od 0.", izhod);
            }
        }
    }
}
