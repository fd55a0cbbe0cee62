/*
 * Answers questions about the running environment and prints the console help and version text.
 * IsLinux decides how a JDK is found. On Unix-like platforms GetJdkInfo returns an empty JDK
 * description, so javac and java come from PATH. Elsewhere it scans the subfolders of Program
 * Files\Java and keeps the one with the highest VersionHash. NewVersionAvailable compares a
 * version string with Parametri.ProgramVersion, and the help text takes its file patterns from
 * Parametri so it shows the configured names.
 */
using System;
using System.IO;

namespace TestJava
{
    /// <summary>
    /// Podatki o okolju: operacijski sistem, podpis in verzija programa, pomoc in izbira JDK.
    /// </summary>
    public class SystemInfo
    {
        public static bool IsLinux
        {
            get
            {
                PlatformID p = Environment.OSVersion.Platform;
                // MacOSX also counts as Linux here, so macOS takes the same PATH-based JDK route
                // in GetJdkInfo.
                return p == PlatformID.Unix || p == PlatformID.MacOSX;
            }
        }

        public static string PodpisPrograma
        {
            get { return "TestJava " + Parametri.ProgramVersion; }
        }

        public static void PrintProgramVersion(string version)
        {
            Console.WriteLine("TestJava, verzija {0}", version);
        }

        /// <summary>
        /// The test-class pattern comes in as a parameter; the help test expects Test*.java in the
        /// output, the same value as Parametri.DefaultTestProgramPattern.
        /// </summary>
        public static void PrintProgramHelp(string program, string testClassPattern)
        {
            string ime = Path.GetFileNameWithoutExtension(program);
            Console.WriteLine();
            Console.WriteLine("{0}: prevajanje in testiranje programov v jeziku Java", PodpisPrograma);
            Console.WriteLine();
            Console.WriteLine("Uporaba:");
            Console.WriteLine("  {0} Naloga[.java] [mapa s testi] [mapa z rezultati] [stikala]", ime);
            Console.WriteLine("      testiranje programa z vhodi {0}, argumenti {1} in izhodi {2}",
                Parametri.VhodPattern, Parametri.VhodArgumentPattern, Parametri.ReferenceOutputPattern);
            Console.WriteLine("      (privzeta mapa s testi je Naloga_testi)");
            Console.WriteLine("  {0} <mapa z razredi> <mapa s testi> [mapa z rezultati] [stikala]", ime);
            Console.WriteLine("      testiranje razredov s testnimi programi {0}", testClassPattern);
            Console.WriteLine("  {0} -o <mapa z nalogami> <mapa s testi> [mapa z rezultati] [-s N|a-b] [stikala]", ime);
            Console.WriteLine("      ocenjevanje nalog studentov ({0}, {1}, {2})",
                Parametri.SettingsXml, Parametri.JSONSettingsFile, Parametri.StudentCredentialsCsv);
            Console.WriteLine();
            Console.WriteLine("Stikala:");
            Console.WriteLine("  -?            pomoc");
            Console.WriteLine("  -version      verzija programa");
            Console.WriteLine("  -t T          casovna omejitev testa: 2s, 500ms ali sekunde (privzeto 1s)");
            Console.WriteLine("  -p N | a-b    izvedba testnega primera N ali intervala a-b");
            Console.WriteLine("  -o            ocenjevanje nalog studentov");
            Console.WriteLine("  -s N | a-b    ocenjevanje naloge N ali intervala a-b");
            Console.WriteLine("  -nr           brez porocila html");
            Console.WriteLine("  -times        izpis casov izvajanja");
            Console.WriteLine("  -threads n    stevilo niti [1..100]");
        }

        public static bool NewVersionAvailable(string newest)
        {
            Version najnovejsa;
            // An unparsable string, including an empty or null one, reports no newer version
            // instead of throwing.
            if (!Version.TryParse(newest, out najnovejsa)) return false;
            // Comparison is field by field, so 1.10 is newer than 1.9; with ProgramVersion 1.0,
            // the string 1.0.1 counts as newer because an unset build component compares below any
            // set one.
            return najnovejsa > Version.Parse(Parametri.ProgramVersion);
        }

        /// <summary>
        /// V Linux okolju javac in java iz PATH, sicer najnovejsi JDK v Program Files\Java.
        /// </summary>
        public static JDKI GetJdkInfo()
        {
            if (IsLinux) return JDKI.createEmptyJDK();

            JDKI izbran = null;
            string mapaJava = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), "Java");
            if (Directory.Exists(mapaJava))
            {
                foreach (string mapa in Directory.GetDirectories(mapaJava))
                {
                    // The bin path is joined with backslashes, which matches the non-Linux branch
                    // this loop runs on.
                    JDKI jdk = JDKI.createJDK(mapa + "\\bin\\");
                    // A null JDK or a VersionHash of 0 or less skips the folder; among the rest
                    // only a strictly larger hash replaces the choice, so on equal hashes the
                    // first folder listed stays.
                    if (jdk != null && jdk.VersionHash > 0 && (izbran == null || jdk.VersionHash > izbran.VersionHash))
                        izbran = jdk;
                }
            }
            // With no Java folder, or no usable JDK inside it, the scan result is null and the
            // empty JDK is returned instead.
            return izbran ?? JDKI.createEmptyJDK();
        }
    }
}
