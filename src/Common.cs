/*
 * Holds the result containers and console-output helpers for a grading run. MergeStudentRecords
 * takes the student list and a credentials dictionary keyed by each student's Mapa. It returns
 * enriched copies plus found and not-found counts, which MatchingData passes to
 * IzpisiParametreOcenjevanja as a two-element array. The printing methods lay out fixed-width
 * rows, either against a 70-column rule or against Parametri.CmdWidth: a header, one row per
 * student and a footer with averages and elapsed time. They write straight to the Console and
 * change its foreground colour. IzpisiPostavkoOcenjevanja leaves its colour set, while
 * IzpisiPostavkoOcena restores the one it is given.
 */
using System;
using System.IO;
using System.Collections.Generic;

namespace TestJava {
  public class Common {

    /// <summary>
    /// Outcome of reading the credentials file. The message constructor leaves Credentials null,
    /// and the dictionary constructors leave StatusMessage null, so a null Credentials is how
    /// callers tell that the read failed.
    /// </summary>
    public class StudentsCredentialsResult {
      /// <summary>
      /// Keyed by the fourth column of each record; each value is the whole split line, so
      /// MergeStudentRecords can read columns 0 to 3 from it.
      /// </summary>
      Dictionary<string, string[]> credentials;
      /// <summary>
      /// Number of rows left out because their key column held "?".
      /// </summary>
      int skippedRecords;
      string statusMessage;
      public StudentsCredentialsResult(string statusMessage) {
        credentials = null;
        skippedRecords = 0;
        this.statusMessage = statusMessage;
      }
      public StudentsCredentialsResult(Dictionary<string, string[]> credentials) :this(credentials, 0){}
      public StudentsCredentialsResult(Dictionary<string, string[]> cr, int skipped) {
        credentials = cr;
        skippedRecords = skipped;
        statusMessage = null;
      }
      public Dictionary<string, string[]> Credentials { get { return credentials; } }
      public int SkippedRecords { get { return skippedRecords; } }
      public string StatusMessage { get { return statusMessage; } }
    }

    /// <summary>
    /// Carries the merged student list together with the number of students that did and did not
    /// find a credential row.
    /// </summary>
    public class MergeStudentsResult {
      List<Student> students;
      int stVpisnihFound;
      int stVpisnihNotFound;
      /// <summary>
      /// Used when no credentials exist, so both counts stay 0.
      /// </summary>
      public MergeStudentsResult(List<Student> students) : this(students, 0, 0) { }
      public MergeStudentsResult(List<Student> s, int found, int notFound) {
        students = s;
        stVpisnihFound = found;
        stVpisnihNotFound = notFound;
      }
      public List<Student> Students { get { return students; } }
      public int StVpisnihFound { get { return stVpisnihFound; } }
      public int StVpisnihNotFound { get { return stVpisnihNotFound; } }
      /// <summary>
      /// Builds a new array on every read, ordered [found, notFound], matching the indexes 0 and 1
      /// that IzpisiParametreOcenjevanja reads.
      /// </summary>
      public int[] MatchingData { get { return new int[] { stVpisnihFound, stVpisnihNotFound }; } }
    }

    /// <summary>
    /// The input students are not modified: each one is copied through the Student copy
    /// constructor, and only the copy receives credential fields. The output keeps the input order.
    /// </summary>
    public static MergeStudentsResult MergeStudentRecords(List<Student> students, Dictionary<string, string[]> credentials) {
      // A null dictionary, as left in Credentials by a failed read, prints a notice with the
      // configured file name and returns the original list with counts 0/0.
      if (credentials == null) {
        Console.WriteLine("[ni datoteke {0}]\n", Parametri.StudentCredentialsCsv);
        return new MergeStudentsResult(students);
      }
      List<Student> studentsResult = new List<Student>();
      int found = 0;
      int notFound = 0;

      foreach (Student student in students) {
        Student newStudent = new Student(student);
        string[] entry = null;
        // The lookup key is the student's Mapa, so it must equal the fourth column of some
        // credential row.
        if (credentials.TryGetValue(student.Mapa, out entry)) {
          found++;
          // Column 1 goes first and column 0 after it, so a row "A;B;..." gives Priimek "B" and
          // PriimekIme "B A".
          newStudent.Priimek = entry[1];
          newStudent.PriimekIme = string.Format("{0} {1}", entry[1], entry[0]);
          // A "?" in column 2 or 3 marks the value as unknown, so the copy keeps the value it took
          // from the original student.
          if(!entry[2].Equals("?")) newStudent.UcilnicaID = entry[2];
          if(!entry[3].Equals("?")) newStudent.VpisnaStevilka = entry[3];
        }
        else {
          // This counts students with no matching row; credential rows that no student matched are
          // not counted anywhere.
          notFound++;
        }
        studentsResult.Add(newStudent);
      }
      return new MergeStudentsResult(studentsResult, found, notFound);
    }

    /// <summary>
    /// When number is zero or negative the loop does not run, so a padding formula that goes below
    /// zero prints no filler instead of failing.
    /// </summary>
    static void PrintChars(char znak, int number, bool newLine) {
      for(int i = 0; i < number; i++) Console.Write(znak);
      if(newLine) Console.WriteLine();
    }

    /// <summary>
    /// The remainder must be below double.Epsilon, the smallest positive double, so in effect it
    /// must be exactly zero: 3.0 gives true and 3.0000001 gives false. Math.Abs covers negatives,
    /// since -2.5 % 1 is -0.5.
    /// </summary>
    public static bool IsWholeNumber(double value) {
      return Math.Abs(value % 1) < double.Epsilon;
    }

    /// <summary>
    /// Returns one of three fixed strings; a file at the path wins over a directory, and the third
    /// string is returned when neither exists.
    /// </summary>
    public static string MapaAliDatoteka(string path) {
      if(File.Exists(path)) return "datoteka";
      else if(Directory.Exists(path)) return "mapa";
      else return "pot ne obstaja";
    }

    /// <summary>
    /// When noCredentials is false, matchedResult must hold at least two elements, as produced by
    /// MergeStudentsResult.MatchingData.
    /// </summary>
    public static void IzpisiParametreOcenjevanja(int stNalog, int maxTock, int sortedBy, string assignmentName, bool copyAssignment, bool noCredentials, int stBrezVpisne, int[] matchedResult, string assessmentType, int steviloNiti) {
      // The first seven labels pair with parametri by index; the last two are used only in the
      // credentials section below.
      string[] argumenti = { "Stevilo nalog",
                             "Maksimalno stevilo tock",
                             "Rezultati urejeni po",
                             "Ime naloge",
                             "Prenesi ocenjevani program v mapo results",
                             "Nacin ocenjevanja",
                             "Stevilo niti",
                             "Zapisov brez vpisne stevilke",
                             "Identificiranih / neidentificiranih zapisov"};
      // Holds only seven values, so the loop prints only the first seven labels; their order must
      // match argumenti.
      string[] parametri = { stNalog.ToString(), maxTock.ToString(),
                             sortedBy.ToString(), assignmentName,
                             copyAssignment ? "Da" : "Ne",
                             assessmentType, steviloNiti.ToString()};
      // Each rule is 70 dashes after the "[INFO] " prefix, and the rows below are padded to the
      // same 70 columns.
      Console.Write("[INFO] "); PrintChars('-', 70, true);
      Console.WriteLine("[INFO] ASSESSMENT");
      Console.Write("[INFO] "); PrintChars('-', 70, true);
      for (int i = 0; i < parametri.Length; i++) {
        Console.Write("[INFO] {0} ", argumenti[i]);
        // The row is built as label, space, dots, " [value]", which takes label + value + 4
        // characters besides the dots. For "Stevilo niti" (12) and value "4": 70-12-2-1-2 = 53
        // dots, and 13+53+4 = 70.
        int size = 70 - argumenti[i].Length - 2 - parametri[i].Length - 2;
        PrintChars('.', size, false);
        Console.WriteLine(" [{0}]", parametri[i]);
      }
      Console.Write("[INFO] "); PrintChars('-', 70, true);
      Console.WriteLine("[INFO] CREDENTIALS");
      Console.Write("[INFO] "); PrintChars('-', 70, true);
      int n = 0;

      if (noCredentials) {
        Console.Write("[INFO] {0} ", "Manjka datoteka");
        // Uses the same 70-column layout, with the configured file name as the bracketed value.
        n = 70 - "Manjka datoteka".Length - 2 - Parametri.StudentCredentialsCsv.Length - 2;
        PrintChars('.', n, false);
        Console.WriteLine(" [{0}]", Parametri.StudentCredentialsCsv);
      }
      else {
        Console.Write("[INFO] {0} ", argumenti[7]);
        n = 70 - argumenti[7].Length - 2 - stBrezVpisne.ToString().Length - 2;
        PrintChars('.', n, false);
        Console.WriteLine(" [{0}]", stBrezVpisne);
        Console.Write("[INFO] {0} ", argumenti[8]);
        // The value is printed as "a/b", so the slash adds one character; hence 3 is subtracted
        // here instead of 2.
        n = 70 - argumenti[8].Length - 2 - matchedResult[0].ToString().Length - matchedResult[1].ToString().Length - 3;
        PrintChars('.', n, false);
        Console.WriteLine(" [{0}/{1}]", matchedResult[0], matchedResult[1]);
      }

      Console.Write("[INFO] "); PrintChars('-', 70, true);
      Console.WriteLine();
    }

    /// <summary>
    /// Prints a header row between two '=' rules of the given length. The columns are: a number
    /// right-aligned in 3, a 2-wide gap, Student left-aligned in 12, a filler, then two columns
    /// right-aligned in 15.
    /// </summary>
    public static void IzpisiGlavoOcenjevanja(int length) {
      int sSt = 3;
      int spaceAfterSt = 2;
      int sStudent = 12;
      int sTocke = 15;
      int sVsota = 15;

      // The filler takes up the remaining width: with length 80 it is 80-3-2-12-15-15 = 33. Below
      // a length of 47 it is clamped to 0, and the row is then wider than the rules.
      int spaceBetweenStudentAndTocke = length - sSt - spaceAfterSt - sStudent - sTocke - sVsota;
      if (spaceBetweenStudentAndTocke < 0) spaceBetweenStudentAndTocke = 0;

      PrintChars('=', length, true);

      // The widths are spliced into the format string at run time; with length 80 it reads
      // "{0,3}{1,2}{2,-12}{3,33}{4,15}{5,15}".
      Console.WriteLine("{0," + sSt + "}{1," + spaceAfterSt + "}{2,-" + sStudent + "}{3," + spaceBetweenStudentAndTocke + "}{4," + sTocke + "}{5," + sVsota + "}",
                        "#", "", "Student", "", "Rezultat", "Tocke");
      PrintChars('=', length, true);
    }

    public static void IzpisiNogoOcenjevanja(int length, double avgVsotaIzvedenih, double avgSteviloTock, DateTime dateBefore, DateTime dateAfter) {
      int sSt = 5;
      int sStudent = 12;
      int sTocke = 15;
      int sVsota = 15;

      // Here 5 covers the header's 3 + 2 columns. With length 80 the filler is 33, and together
      // with the 12 student columns it forms one blank 45-wide field, so the averages land under
      // the header's last two columns.
      int spaceBetweenStudentAndTocke = length - sSt - sStudent - sTocke - sVsota;
      if (spaceBetweenStudentAndTocke < 0) spaceBetweenStudentAndTocke = 0;

      PrintChars('-', length, true);

      // ":0.00" always prints two decimals, so 7.5 appears as "7.50".
      Console.WriteLine("{0," + sSt + "}{1,-" + (sStudent + spaceBetweenStudentAndTocke) + "}{2," + sTocke + ":0.00}{3," + sVsota + ":0.00}",
                        "", "", avgVsotaIzvedenih, avgSteviloTock);

      PrintChars('-', length, true);

      // Only the Hours, Minutes and Seconds parts are used, so whole days are dropped. For
      // example, 1 h 2 min 5 s prints "1:02:05 s", 2 min 5 s prints "2:05 s", and 5 s prints "05
      // s".
      TimeSpan diff = dateAfter.Subtract(dateBefore);
      string trajanje = string.Format("{0,2:00} s", diff.Seconds);
      if (diff.Hours > 0) trajanje = diff.Hours + string.Format(":{0, 2:00}:{1, 2:00} s", diff.Minutes, diff.Seconds);
      else if (diff.Minutes > 0) trajanje = diff.Minutes + string.Format(":{0, 2:00} s", diff.Seconds);

      // Also prints the clock time of dateAfter in 24-hour HH:mm form.
      Console.WriteLine("\nCas: {0}, ura: {1} \n", trajanje, dateAfter.ToString("HH:mm"));
    }

    /// <summary>
    /// Integer division splits the value into seconds and leftover milliseconds. 999 gives "999
    /// ms", 1234 gives "1,234 s", and 1005 gives "1,005 s", with the comma used as the decimal mark
    /// and the milliseconds zero-padded to three digits.
    /// </summary>
    public static string FormatTime(long miliseconds) {
      int seconds = (int)(miliseconds / 1000);
      int ms = (int)(miliseconds % 1000);
      if(seconds == 0) return string.Format("{0} ms", ms);
      else return string.Format("{0},{1:000} s", seconds, ms);
    }
    /// <summary>
    /// Prints one full student row: the left part in the default colour, then the result and points
    /// in barva.
    /// </summary>
    public static void IzpisiPostavkoOcenjevanja(ConsoleColor barva, int zapStevilka, Student student)
    {
      string ucenec = student.Mapa;
      double vsota = student.VsotaIzvedenih;
      int stIzvedenih = student.StIzvedenih;
      double steviloTock = student.SteviloTock();
      string pline = "... ";

      string space = "";
      string priimek = "";
      // A student without a Priimek, for example one with no credential match, gets neither the
      // surname nor the separating space.
      if (student != null && student.Priimek != null) { priimek = student.Priimek; space = " "; }

      // Each number is padded to 2, so 7 and 10 give " 7/10".
      string result = string.Format("{0,2}/{1,2}", vsota, stIzvedenih);
      // Already padded to 15 and then placed in another 15-wide field, so it fills that field
      // exactly.
      string tocke = string.Format("{0,15}", steviloTock);

      int length = Parametri.CmdWidth;
      int sSt = 5;
      int sURL = 8;
      int sSpace = space.Length;
      int sPline = pline.Length;
      int sPriimek = priimek.Length;
      int sResult = 15;
      int sPoints = 15;

      // The filler pads the row to CmdWidth. With a width of 80 and a 5-character Priimek:
      // 80-5-8-1-5-4-15-15 = 27.
      int sDots = length - sSt - sURL - sSpace - sPriimek - sPline - sResult - sPoints;

      // Resets the colour first so the left part is not printed in the colour of a previous row.
      Console.ResetColor();
      // "{0,3}" plus ". " makes up the 5 columns counted in sSt. Mapa is padded to 8 but not cut,
      // so a longer folder name pushes the rest of the row to the right.
      Console.Write("{0,3}. {1,-" + sURL + "}" + "{2}" + "{3,-" + sPriimek + "}" + "{4, " + sPline + "}" + "{5, " + sDots + "}", zapStevilka, ucenec, space, priimek, pline, "");

      // Only the result and points are coloured, and that colour is still set when the method
      // returns.
      Console.ForegroundColor = barva;
      Console.WriteLine("{0," + sResult + "}{1," + sPoints + "}", result, tocke);
    }

    /// <summary>
    /// Prints the same left part without result or points. With newLine false, the cursor stays
    /// where IzpisiPostavkoOcena called with makeIndent false writes exactly those two columns.
    /// </summary>
    public static void IzpisiPostavkoStudent(int zapStevilka, Student student, bool newLine) {
      string ucenec = student.Mapa;
      string pline = "... ";

      string space = "";
      string priimek = "";
      if (student != null && student.Priimek != null) { priimek = student.Priimek; space = " "; }

      int length = Parametri.CmdWidth;
      int sSt = 5;
      int sURL = 8;
      int sSpace = space.Length;
      int sPline = pline.Length;
      int sPriimek = priimek.Length;
      int sResult = 15;
      int sPoints = 15;

      int sDots = length - sSt - sURL - sSpace - sPriimek - sPline - sResult - sPoints;

      Console.ResetColor();
      Console.Write("{0,3}. {1,-" + sURL + "}" + "{2}" + "{3,-" + sPriimek + "}" + "{4, " + sPline + "}" + "{5, " + sDots + "}", zapStevilka, ucenec, space, priimek, pline, "");
      if (newLine) Console.WriteLine();
    }

    /// <summary>
    /// Prints only the result and points columns. makeIndent first writes blanks as wide as the
    /// left part, so the values line up under an earlier row, and makeLine also draws a rule above
    /// them.
    /// </summary>
    public static void IzpisiPostavkoOcena(int zapStevilka, Student student, bool makeIndent, bool makeLine, ConsoleColor statusBarva, ConsoleColor privzetaBarva) {
      string ucenec = student.Mapa;
      double vsota = student.VsotaIzvedenih;
      int stIzvedenih = student.StIzvedenih;
      double steviloTock = student.SteviloTock();
      string pline = "... ";

      string space = "";
      string priimek = "";
      if (student != null && student.Priimek != null) { priimek = student.Priimek; space = " "; }

      string result = string.Format("{0,2}/{1,2}", vsota, stIzvedenih);
      string tocke = string.Format("{0,15}", steviloTock);

      int length = Parametri.CmdWidth;
      int sSt = 5;
      int sURL = 8;
      int sSpace = space.Length;
      int sPline = pline.Length;
      int sPriimek = priimek.Length;
      int sResult = 15;
      int sPoints = 15;

      int sDots = length - sSt - sURL - sSpace - sPriimek - sPline - sResult - sPoints;

      if (makeIndent) {
        Console.ResetColor();
        // The blank width is the sum of the left-part columns computed from this student's
        // surname, so it matches the row IzpisiPostavkoStudent would print for the same student.
        Console.Write("{0, " + (sSt + sURL + sSpace + sPriimek + sPline + sDots) + "}", "");
        if (makeLine) {
          // The rule starts where the word "Rezultat" starts in the 15-wide column: 15-8 = 7
          // blanks, then 8+15 = 23 dashes covering that word and the points column.
          int sResult2 = "Rezultat".Length;
          string loc = new string('-', sResult2 + sPoints);
          Console.WriteLine("{0, " + (sResult - sResult2) + "}{1}", "", loc);
          Console.Write("{0, " + (sSt + sURL + sSpace + sPriimek + sPline + sDots) + "}", "");
        }
      }

      Console.ForegroundColor = statusBarva;
      Console.WriteLine("{0," + sResult + "}{1," + sPoints + "}", result, tocke);
      // Restores the given colour, so later output is not left in the status colour.
      Console.ForegroundColor = privzetaBarva;
    }
  }
}
