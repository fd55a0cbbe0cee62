/*
 * Describes a JDK found from a folder path: the folder, a weighted numeric version key, a
 * product-version label, and full paths to the compiler and JVM executables. createJDK reads the
 * version from the path text right after the compiler path identifier. createEmptyJDK, or a path
 * with no separator after the version, gives a JDK with an empty folder and label SE.
 */
using System;
using System.Linq;
using System.IO;

namespace TestJava
{
    public class JDKI
    {
        public string Mapa { get; private set; }
        public int VersionHash { get; private set; }
        public string ProductVersion { get; private set; }
        public string Compiler { get; private set; }
        public string JVM { get; private set; }
        
        private JDKI(string jdkMapa, int versionHash, string productVersion)
        {
            Mapa = jdkMapa;
            VersionHash = versionHash;
            ProductVersion = productVersion;

            // The local JVM hides the property of the same name, hence this.JVM below. On Linux
            // each name is cut at its first dot, so a name like java.exe becomes java.
            string JVM = Parametri.JavaVirtualMachine;
            string Prevajalnik = Parametri.Compiler;
            if (SystemInfo.IsLinux)
            {
                if (Prevajalnik != null && Prevajalnik.Length != 0 && Prevajalnik.IndexOf('.') != -1) Prevajalnik = Prevajalnik.Substring(0, Prevajalnik.IndexOf('.'));
                if (JVM != null && JVM.Length != 0 && JVM.IndexOf('.') != -1) JVM = JVM.Substring(0, JVM.IndexOf('.'));
            }

            // With the empty folder of an empty JDK, Path.Combine returns just the executable
            // name.
            this.JVM = Path.Combine(jdkMapa, JVM);
            this.Compiler = Path.Combine(jdkMapa, Prevajalnik);
        }

        /* --- create info about specific jdk passed as parameter --- */
        public static JDKI createJDK(string jdkMapa)
        {
            string kljuc = Parametri.CompilerPathIdentifier.ToLower();
            int index = jdkMapa.ToLower().IndexOf(kljuc);
            int length = kljuc.Length;

            /* --- najverjetneje je java - 7u60 itd... --- */
            if (index + length < jdkMapa.Length && jdkMapa[index + length] == '-')
            {
                length++;
            }

            // Weights for up to four parts split on '.' and '_'. 1.8.0_60 gives 1*1000000 +
            // 8*10000 + 0*100 + 60 = 1080060 with label SE 8. 11.0.2 gives 11000200 with SE 11,
            // and 1.4.2 gives 1040200 with J2SE 1.4. A part that fails to parse adds nothing and
            // prints a message.
            int[] uteziVersionHash = { 1000 * 1000, 10000, 100, 1 };
            // The version must be followed by a backslash or a slash; otherwise an empty JDK is
            // returned.
            int indz = jdkMapa.IndexOfAny(new char[] { '\\', '/' }, index + length);
            if (indz != -1)
            {
                string verzijaNiz = jdkMapa.Substring(index + length, indz - index - length);

                string[] verzijaPodniz = verzijaNiz.Split(new Char[] { '.', '_' });
                int hashVerzije = 0;
                int parts = Math.Min(verzijaPodniz.Length, uteziVersionHash.Length);
                string productVersion = "";
                for (int i = 0; i < parts; i++)
                {
                    int stevilka;
                    if (int.TryParse(verzijaPodniz[i], out stevilka))
                    {
                        hashVerzije += stevilka * uteziVersionHash[i];
                        if (i == 0 && stevilka > 8)
                        {
                            productVersion = "SE " + stevilka;
                        }
                        else if (i == 1 && stevilka > 4)
                        {
                            productVersion = "SE " + stevilka;
                        }
                        else if (i == 1 && stevilka > 1)
                        {
                            productVersion = "J2SE 1." + stevilka;
                        }
                    }
                    else
                    {
                        Console.WriteLine("[Napaka | createJDKInfo()]: parse jdk version...");
                    }
                }
                // A version whose parts set no label, such as 1.1 or a lone 8, returns null, as
                // does a sum that went negative.
                if (hashVerzije < 0 || productVersion.Length == 0) return null;
                return new JDKI(jdkMapa, hashVerzije, productVersion);
            }
            return new JDKI("", 0, "SE");
        }

        public static JDKI createEmptyJDK()
        {
            return new JDKI("", 0, "SE");
        }
    }
}
