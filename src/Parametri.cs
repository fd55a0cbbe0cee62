namespace TestJava
{
    /// <summary>
    /// Nastavitve programa: imena datotek, vzorci testnih primerov, prevajalnik in oblika izpisa.
    /// </summary>
    public static class Parametri
    {
        public static string ProgramVersion = "1.0";

        // datoteke z nastavitvami v trenutni mapi in sifrant studentov v mapi z nalogami
        public static string JSONSettingsFile = "config.json";
        public static string SettingsXml = "testjava.xml";
        public static string StudentCredentialsCsv = "studenti.csv";
        public static char CsvSeparator = ',';
        public static char CsvExportSeparator = ',';

        // prevajanje in izvajanje (v Linux okolju se koncnica .exe odreze)
        public static string ProgramExtension = "java";
        public static string Compiler = "javac.exe";
        public static string JavaVirtualMachine = "java.exe";
        public static int ProgramInterpreted = 1;
        public static string CompilerOptions = "-encoding UTF-8";
        public static string InterpreterOptions = "-cp {%class_path} {%class_file}";
        public static string CompilerPathIdentifier = "jdk";

        // vzorci imen testnih primerov; * so natanko dve stevki
        public static string VhodPattern = "vhod*.txt";
        public static string ReferenceOutputPattern = "izhod*.txt";
        public static string CandidateOutputPattern = "rezultat*.txt";
        public static string VhodArgumentPattern = "argumenti*.txt";
        public static string LegacyVhodPattern = "*.in";
        public static string LegacyReferenceOutputPattern = "*.out";
        public static string DefaultTestProgramPattern = "Test*.java";
        public static string ReferencePNGPattern = "izhod*.png";
        public static string CandidatePNGPattern = "rezultat*.png";
        public static string DefaultStudentProgramName = "Naloga.java";

        // porocila in delovne mape niti
        public static string HtmlReportName = "porocilo.html";
        public static string HtmlAssessmentReportName = "ocene.html";
        public static string CsvAssessmentReportName = "ocene.csv";
        public static string ThreadSubfolderName = "nit";

        // testni program z risanjem in vrstica, ki je porocilo ne prikaze
        public static string PaintComponentExpression = @"paintComponent\s*\(";
        public static string ImageTestDetectionString = "ImageIO.write";

        public static string[] JavaKeywords = {
            "abstract", "assert", "boolean", "break", "byte", "case", "catch", "char", "class", "const",
            "continue", "default", "do", "double", "else", "enum", "extends", "final", "finally", "float",
            "for", "goto", "if", "implements", "import", "instanceof", "int", "interface", "long", "native",
            "new", "package", "private", "protected", "public", "return", "short", "static", "strictfp", "super",
            "switch", "synchronized", "this", "throw", "throws", "transient", "try", "void", "volatile", "while" };

        // oblika izpisa na konzolo in v porocilih
        public static int CmdWidth = 80;
        public static int CmdStTestovNaVrstico = 10;
        public static int SteviloTestovNaVrstico = 10;
        public static int SteviloStudentovNaTabelo = 20;
        public static int MaxVelikostSlike = 400;
    }
}
