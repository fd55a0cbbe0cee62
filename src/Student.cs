using System;

namespace TestJava
{
    /// <summary>
    /// Mapa z nalogo enega studenta in njen rezultat ocenjevanja.
    /// </summary>
    public class Student
    {
        public static int MaxMoznoSteviloTock = 100;
        // 0 vrstni red map, 1 vpisna stevilka, 2 priimek in ime, 3 rezultat
        public static int SortByAttribute = 0;

        public Student(string path, string mapa)
        {
            Path = path;
            Mapa = mapa;
        }

        public Student(Student s)
        {
            Path = s.Path;
            Mapa = s.Mapa;
            Priimek = s.Priimek;
            PriimekIme = s.PriimekIme;
            UcilnicaID = s.UcilnicaID;
            VpisnaStevilka = s.VpisnaStevilka;
            VsotaIzvedenih = s.VsotaIzvedenih;
            StIzvedenih = s.StIzvedenih;
            CompileError = s.CompileError;
        }

        public string Path { get; private set; }
        public string Mapa { get; private set; }
        public string Priimek { get; set; }
        public string PriimekIme { get; set; }
        public string UcilnicaID { get; set; }
        public string VpisnaStevilka { get; set; }
        public double VsotaIzvedenih { get; set; }
        public int StIzvedenih { get; set; }
        public bool CompileError { get; set; }

        // ocenjen je student, ki se ni prevedel ali mu je bil izveden vsaj en test
        public bool Assessed { get { return CompileError || StIzvedenih > 0; } }

        public double SteviloTock()
        {
            if (StIzvedenih == 0) return 0;
            return Math.Round(MaxMoznoSteviloTock * VsotaIzvedenih / StIzvedenih, 2);
        }
    }
}
