using System;
using System.Diagnostics;
using System.IO;
using Xunit;

// the tests start JVMs with time limits: one at a time keeps the shared machine's timing steady
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TestJava.Tests
{
    /// <summary>
    /// A temporary working folder in which the built TestJava.exe runs under mono as a separate
    /// process, since Program.Main ends with Environment.Exit.
    /// </summary>
    public class TestJavaRun : IDisposable
    {
        public const string Naloga = @"import java.util.Scanner;
public class Naloga {
    public static void main(String[] args) {
        int a = new Scanner(System.in).nextInt();
        while (a == 0) { }
        System.out.println(2 * a);
    }
}
";

        public string Mapa { get; private set; }

        public TestJavaRun()
        {
            Mapa = Path.Combine(Path.GetTempPath(), "testjava-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Mapa);
        }

        public string Pot(string pot) { return Path.Combine(Mapa, pot); }

        public void Pisi(string pot, string vsebina)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Pot(pot)));
            File.WriteAllText(Pot(pot), vsebina);
        }

        public string Beri(string pot) { return File.ReadAllText(Pot(pot)); }

        /// <summary>Runs TestJava.exe with the arguments and returns its exit code and output.</summary>
        public int Zazeni(out string izhod, params string[] args)
        {
            string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "TestJava.exe");
            ProcessStartInfo info = new ProcessStartInfo("mono", "\"" + exe + "\" " + string.Join(" ", args));
            info.WorkingDirectory = Mapa;
            info.UseShellExecute = false;
            info.RedirectStandardOutput = true;
            info.RedirectStandardError = true;
            using (Process p = Process.Start(info))
            {
                var err = p.StandardError.ReadToEndAsync();
                izhod = p.StandardOutput.ReadToEnd() + err.Result;
                p.WaitForExit();
                return p.ExitCode;
            }
        }

        public void Dispose()
        {
            try { Directory.Delete(Mapa, true); } catch (IOException) { }
        }
    }
}
