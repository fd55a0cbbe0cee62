/*
 * Supplies directory listings, file copying, and readers for the credentials CSV, the settings XML
 * and flags in a JSON file. On an I/O error the listing methods print the exception and end the
 * process with exit code 1, so their callers either get a result or never get control back. The
 * configuration readers report failure through null or a status message instead. GetFolders builds
 * one Student per subfolder. ReadStudentsCredentials builds the dictionary that
 * Common.MergeStudentRecords matches against each Student.Mapa.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using System.Text.RegularExpressions;

namespace TestJava {
  /// <summary>
  /// Non-generic comparer for Array.Sort; it uses String.Compare, which compares by the current
  /// culture, and throws for anything other than two strings.
  /// </summary>
  class FileComparer : IComparer {
    public int Compare(object o1, object o2) {
      if (o1 is String && o2 is String)
        return (String.Compare((String)o1, (String)o2));
      else
        throw new ArgumentException("[Napaka]: o1 or o2 is not a string object...");
    }
  } // FileComparer

  public class Files {

    /// <summary>
    /// For example, " my dir " becomes "\"my dir\"". A path already starting with a quote is only
    /// trimmed, and whitespace-only input returns "".
    /// </summary>
    public static string QuotedPath(string path) {
      // Trim the path, then, if it contains blank spaces and is not quoted yet, quote it
      string path_ = path.Trim();
      if (path_.Length == 0) return path_;
      if (path_.IndexOf(" ") != -1 && !path_.StartsWith("\""))
        return string.Format("\"{0}\"", path_);
      return path_;
    }
    /// <summary>Get array of file names with a given extension from a given mapaFiles directory
    /// </summary>
    public static string[] GetFilesWithExtension(string mapaFiles, string extension) {
      string[] files = null;
      try {
        // The extension argument is used as a search pattern, so callers pass a form such as
        // "*.java" rather than a bare extension.
        files = Directory.GetFiles(mapaFiles, extension);
        IComparer comparer = new FileComparer();
        Array.Sort(files,0, files.Length, comparer);
      }
      catch (DirectoryNotFoundException) {
        Console.WriteLine("[Napaka]: mapa z datotekami <" + mapaFiles + "> ni bila najdena!");
        // Environment.Exit ends the process, so the return after the catch blocks only runs when
        // the listing succeeded.
        Environment.Exit(1);
      }
      catch (Exception ex) {
        Console.WriteLine("[Napaka]: {0}", ex.ToString());
        Environment.Exit(1);
      }

      return files;
    }

    public static string[] GetTestFiles(string mapaTestiFull, string pattern) {
      string[] files = null;
      try {
        files = Directory.GetFiles(mapaTestiFull, pattern);
        IComparer comparer = new FileComparer();
        Array.Sort(files,0, files.Length, comparer);
      }
      catch (DirectoryNotFoundException) {
        Console.WriteLine("[Napaka]: mapa z reference testi <" + mapaTestiFull + "> ni bila najdena!");
        Environment.Exit(1);
      }
      catch (Exception ex) {
        Console.WriteLine("[Napaka]: {0}", ex.ToString());
        Environment.Exit(1);
      }

      if (files != null) {
        List<String> validFiles = new List<string>();
        // The pattern's "*" becomes exactly two digits and is matched against the full path.
        // "Test*.in" turns into the regex "Test\d{2}.in", which accepts ".../Test01.in" and
        // rejects ".../Test1.in". The regex is not anchored, and its dot matches any character.
        string patternRegEx = pattern.Replace("*", "\\d{2}");
        Regex r = new Regex(patternRegEx);
        foreach (string f in files) {
          if (r.IsMatch(f)) {
            validFiles.Add(f);
          }
        }
        // An empty result is returned as null, not as an empty array, so callers must check for
        // null.
        if (validFiles.Count == 0) return null;
        else return validFiles.ToArray();
      }
      else return files;
    }

    /// <summary>Empty directory.
    /// http://stackoverflow.com/questions/1288718/how-to-delete-all-files-and-folders-in-a-directory
    /// </summary>
    public static void Empty(DirectoryInfo directory) {
      // Removes the directory's contents but keeps the directory itself; each subfolder is deleted
      // recursively.
      foreach (System.IO.FileInfo file in directory.GetFiles()) file.Delete();
      foreach (System.IO.DirectoryInfo subDirectory in directory.GetDirectories()) subDirectory.Delete(true);
    }

    /// <summary>
    /// Copies only the top-level files that match searchPattern. Subfolders are not copied, and the
    /// target directory must already exist.
    /// </summary>
    public static void Copy(DirectoryInfo sourceDir, DirectoryInfo targetDir, string searchPattern, bool prepisi) {
      //http://msdn.microsoft.com/en-us/library/system.io.directoryinfo.getfiles.aspx
      if (sourceDir.FullName.Equals(targetDir.FullName)) {
        // Detecting that directories are the same
        return;
      }
      foreach (System.IO.FileInfo fileInfo in sourceDir.GetFiles(searchPattern)) {
        string destFile = System.IO.Path.Combine(targetDir.FullName, fileInfo.Name);
        // prepisi is passed as the overwrite flag; with false, CopyTo throws IOException when the
        // destination file already exists.
        fileInfo.CopyTo(destFile, prepisi);
      }
    }

    /// <summary>
    /// Finds the most frequent numbered naming pattern among the program files in a folder and
    /// returns it as a glob, or null when no name fits.
    /// </summary>
    public static string AcquireProgramPattern(string mapaFullPath, string programExtension) {
      string pattern = "*." + programExtension;
      string[] files = null;
      try {
        files = Directory.GetFiles(mapaFullPath, pattern);
      }
      catch (Exception ex) {
        Console.WriteLine("[Napaka]: {0}", ex.ToString());
        Environment.Exit(1);
      }
      if (files == null) return null;
      int nFiles = files.Length;
      string[] fileNames = new string[nFiles];
      for (int i = 0; i < files.Length; i++) fileNames[i] = Path.GetFileName(files[i]);
      // A name must start with an uppercase letter, continue with letters or underscores, and end
      // with 1 to 3 digits before the extension. "Task01.java" matches, while "task01.java" and
      // "Task.java" do not.
      string regExprogram = "^[A-Z]{1}[A-Za-z_]*[0-9]{1,3}\\." + programExtension + "$";
      // Matches a run of digits followed by a dot, which for names accepted above is the trailing
      // number in front of the extension.
      string regExGlobPattern = "[0-9]+\\.";

      Dictionary<string, int> patternDict = new Dictionary<string, int>();

      foreach (string fileName in fileNames) {

        MatchCollection coll = Regex.Matches(fileName, regExprogram);
        if (coll.Count == 1) {
          MatchCollection collGlob = Regex.Matches(fileName, regExGlobPattern);
          if (collGlob.Count == 1) {
            Match mGlob = collGlob[0];
            // The number and dot are replaced by "*.", so "Task01.java" and "Task02.java" both
            // count toward "Task*.java".
            string globPattern = fileName.Replace(mGlob.Value, "*.");
            int count = 0;
            if (patternDict.TryGetValue(globPattern, out count)) patternDict[globPattern] = count + 1;
            else patternDict[globPattern] = 1;
          }
          else {
            // Exit path for an accepted name whose digits-and-dot run is not found exactly once.
            Console.WriteLine("[Program | AcquireProgramPattern]: sekvenca datoteke <{0}> ni najdena.", fileName);
            Environment.Exit(1);
          }
        }
      }

      // The strict greater-than keeps the first pattern with the top count, in dictionary
      // enumeration order; with no entries, pattern_ stays null.
      int mx = 0;
      string pattern_ = null;
      if (patternDict.Count > 0) {
        foreach (var item in patternDict) {
          if (item.Value > mx) {
            mx = item.Value;
            pattern_ = item.Key;
          }
        }
      }
      return pattern_;
    }

    /// <summary>
    /// Returns one Student per immediate subfolder, built from the full path and the folder name,
    /// in the order Directory.GetDirectories returns them.
    /// </summary>
    public static List<Student> GetFolders(string rootFolder) {

      string[] directories = null;
      try {
        directories = Directory.GetDirectories(rootFolder);
      }
      catch (Exception ex) {
        Console.WriteLine("[Napaka]: {0}", ex.ToString());
        Environment.Exit(1);
      }

      if (directories == null) return null;

      List<Student> foldersSorted = new List<Student>();
      for (int i = 0; i < directories.Length; i++) {
        string path = directories[i];
        DirectoryInfo di = new DirectoryInfo(path);

        foldersSorted.Add(new Student(path, di.Name));
      }

      return foldersSorted;
    }

    /// <summary>
    /// Returns the file name only when exactly one file fits the capitalised-name rule; when none
    /// or several fit, it returns null.
    /// </summary>
    public static string AcquireProgramName(string mapaFullPath, string programExtension) {
      string pattern = "*." + programExtension;
      string[] files = null;
      try {
        files = Directory.GetFiles(mapaFullPath, pattern);
      }
      catch (Exception ex) {
        Console.WriteLine("[Napaka]: {0}", ex.ToString());
        Environment.Exit(1);
      }
      if (files == null) return null;
      int nFiles = files.Length;
      string[] fileNames = new string[nFiles];
      for (int i = 0; i < files.Length; i++) fileNames[i] = Path.GetFileName(files[i]);
      // Unlike AcquireProgramPattern, this rule allows digits anywhere after the first letter and
      // does not require a trailing number.
      string regExprogram = "^[A-Z]{1}[A-Za-z0-9_]*\\." + programExtension + "$";

      List<string> fileNameMatches = new List<string>();
      foreach (string fileName in fileNames) {
        MatchCollection coll = Regex.Matches(fileName, regExprogram);
        if (coll.Count == 1) {
          fileNameMatches.Add(fileName);
        }
      }
      if (fileNameMatches.Count == 1) {
        return fileNameMatches[0];
      }
      return null;
    }

    /// <summary>Branje datoteke z CSV-vejicami ločenim besedilom s podatki o kandidatih.
    /// </summary>
    /// <param name="fileName">Ime datoteke z podatki, ki ni nujno pot do nje</param>
    /// <param name="path">Pot do datoteke ali prazna niz, če ni poti</param>
    /// <returns>Tabelo zapisov kandidatov.
    /// Ključ v tabeli je četrti stolpec zapisa.</returns>
    public static Common.StudentsCredentialsResult ReadStudentsCredentials(string fileName, string path) {

      // Filled from data rows only; the key is column 3, and a duplicate key discards the whole
      // result.
      Dictionary<string, string[]> studentsCredentials = new Dictionary<string, string[]>();

      string filePathName = Path.Combine(path, fileName);
      int skippedRecords = 0;
      try {
        using (StreamReader sr = new StreamReader(filePathName)) {
          int vrstica = 0;
          int separators = 0;
          string line;
          while ((line = sr.ReadLine()) != null) {
            // The first line is treated as a header; its field count becomes the count that every
            // later row must have.
            if (vrstica == 0) {
              string[] data = line.Split(Parametri.CsvSeparator);
              separators = data.Length;
              // A header without the configured separator means the separator setting does not fit
              // the file.
              if (line.IndexOf(Parametri.CsvSeparator) == -1) {
                string message0 = string.Format("[Napaka | {1}]: Separator {0} ni ustrezen.", Parametri.CsvSeparator, fileName);
                Console.WriteLine(message0);
                return new Common.StudentsCredentialsResult(message0);
              }
            }
            else {
              string[] data = line.Split(Parametri.CsvSeparator);
              // A row with fewer than four fields aborts the read, because MergeStudentRecords
              // reads columns 0 to 3.
              if (data.Length < 4) {
                string message = string.Format("[Napaka | {0}]: stevilo atributov ni ustrezno.", fileName);
                Console.WriteLine(message);
                return new Common.StudentsCredentialsResult(message);
              }
              // For example, with a 5-field header the row "a;b;c;d" passes the check above but
              // fails here, and the read stops with a warning.
              if (data.Length == separators) {
                // A "?" in the key column drops the row and counts it in skippedRecords.
                if (data[3].Equals("?")) {
                  skippedRecords++;
                  continue;
                }
                try {
                  // Dictionary.Add throws ArgumentException on a repeated key, and that exception
                  // is turned into a failure result here.
                  studentsCredentials.Add(data[3], data);
                }
                catch (ArgumentException) {
                  string message2 = string.Format("[Napaka | {0}]: Podvojen zapis. Kljuc = \"{1}\" ze obstaja.", fileName, data[3]);
                  Console.WriteLine(message2);
                  return new Common.StudentsCredentialsResult(message2);
                }
              }
              else {
                string message1 = string.Format("[Opozorilo]: napaka pri branju iz datoteke <{0}>. Format vrstice ni pravilen.", fileName);
                Console.WriteLine(message1);
                return new Common.StudentsCredentialsResult(message1);
              }
            }
            // vrstica only separates the header from data rows; the continue above skips this
            // increment, which does not matter because vrstica is already above 0 by then.
            vrstica++;
          }
        }
      }
      catch (FileNotFoundException) {
        // Returned without printing; MergeStudentRecords prints its own notice when Credentials is
        // null.
        string message0 = string.Format("[Opozorilo]: manjka datoteka <{0}>.", fileName);
        return new Common.StudentsCredentialsResult(message0);
      }
      catch (Exception ex) {
        string message = string.Format("[Napaka]: datoteke <{0}> ni bilo mozno prebrati.", fileName);
        Console.WriteLine(message);
        Console.WriteLine(ex.Message);
        return new Common.StudentsCredentialsResult(message);
      }
      return new Common.StudentsCredentialsResult(studentsCredentials, skippedRecords);
    }

    /// <summary>
    /// Returns null when the file is missing or any recognised setting is invalid. Otherwise it
    /// returns a dictionary holding only the settings present, keyed by element name, with values
    /// stored as text.
    /// </summary>
    public static Dictionary<string, string> ReadSettingsXml(string xmlFile, string path) {
      string xmlFilePathName = Path.Combine(path, xmlFile);
      if (!File.Exists(xmlFilePathName)) {
        return null;
      }

      Dictionary<string, string> dict = new Dictionary<string, string>();

      try {
        XmlDocument doc = new XmlDocument();
        // With a null XmlResolver the loader does not fetch external DTDs or entities.
        doc.XmlResolver = null;
        doc.Load(xmlFilePathName);

        // Only direct children of the root named "assessment" are read. The duplicate checks query
        // the path "testjava/assessment/..." from the document.
        foreach (XmlNode node in doc.DocumentElement.ChildNodes) {
          // <testjava>
          if (node.Name.Equals("assessment")) {
            foreach (XmlNode childNode in node) {
              switch (childNode.Name) {
                case "max-points":
                  int sizeElMaxPoints = doc.SelectNodes("testjava/assessment/max-points").Count;
                  // A repeated element is rejected with its own message before dict.Add could
                  // throw on the second key.
                  if (sizeElMaxPoints > 1) {
                    Console.WriteLine("[Napaka | ReadSettingsXml]: napaka v nastavitvah: {0}.", "count(max-points) > 1");
                    return null;
                  }
                  string maxPointsValue = childNode.InnerText;
                  int num = 0;
                  // The parse only validates; the original text is stored. Default integer parsing
                  // allows surrounding whitespace, so " 10 " passes and is kept as " 10 ".
                  bool result = int.TryParse(maxPointsValue, out num);
                  if (!result) {
                    Console.WriteLine("[Napaka | ReadSettingsXml]: atribut 'max-points' ni stevilo <{0}>.", maxPointsValue);
                    return null;
                  }
                  dict.Add("max-points", maxPointsValue);
                  break;

                case "sort-by-attribute":
                  int sizeElSortBy = doc.SelectNodes("testjava/assessment/sort-by-attribute").Count;
                  if (sizeElSortBy > 1) {
                    Console.WriteLine("[Napaka | ReadSettingsXml]: napaka v nastavitvah: {0}.", "count(sort-by-attribute) > 1");
                    return null;
                  }
                  string sortByAttributeValue = childNode.InnerText;
                  int num2 = 0;
                  bool result2 = int.TryParse(sortByAttributeValue, out num2);
                  if (!result2) {
                    Console.WriteLine("[Napaka | ReadSettingsXml]: atribut 'sort-by-attribute' ni stevilo <{0}>.", sortByAttributeValue);
                    return null;
                  }
                  dict.Add("sort-by-attribute", sortByAttributeValue);
                  break;

                case "assignment-name":
                  int sizeElAssignmentName = doc.SelectNodes("testjava/assessment/assignment-name").Count;
                  if (sizeElAssignmentName > 1) {
                    Console.WriteLine("[Napaka | ReadSettingsXml]: napaka v nastavitvah: {0}.", "count(assignment-name) > 1");
                    return null;
                  }
                  string assignmentNameValue = childNode.InnerText;
                  // Only an empty text is rejected; whitespace-only text passes.
                  if (assignmentNameValue == null || assignmentNameValue.Equals("")) {
                    Console.WriteLine("[Napaka | ReadSettingsXml]: atribut 'assignment-name' je prazen.");
                    return null;
                  }
                  dict.Add("assignment-name", assignmentNameValue);
                  break;

                case "copy-program-to-results":
                  int sizeElCopyProgramToResults = doc.SelectNodes("testjava/assessment/copy-program-to-results").Count;
                  if (sizeElCopyProgramToResults > 1) {
                    Console.WriteLine("[Napaka | ReadSettingsXml]: napaka v nastavitvah: {0}.", "count(copy-program-to-results) > 1");
                    return null;
                  }
                  // Lowercased before the check, so "True" is accepted and stored as "true".
                  string copyProgramToResultsValue = childNode.InnerText.ToLower();
                  if (!copyProgramToResultsValue.Equals("true") && !copyProgramToResultsValue.Equals("false")) {
                    Console.WriteLine("[Napaka | ReadSettingsXml]: atribut 'copy-program-to-results' je napacen.");
                    return null;
                  }
                  dict.Add("copy-program-to-results", copyProgramToResultsValue);
                  break;
              }
            }
          }
        }
      }
      catch {
        // Any exception, including malformed XML or a missing root element, ends here with null.
        Console.WriteLine("[Napaka | ReadSettingsXml]: branje xml.");
        return null;
      }
      return dict;
    }
    /// <summary>
    /// Preberi config.json datoteko v okviru konzolne aplikacije "Test" 
    /// </summary>
    public static Dictionary<string, int> ReadJson(string jsonFileName, string path) {
      string jsonFileNamePath = Path.Combine(path, jsonFileName);
      if (!File.Exists(jsonFileNamePath)) return new Dictionary<string, int>();

      Dictionary<string, int> showAndThreadsEnabled = new Dictionary<string, int>();
      string json = File.ReadAllText(jsonFileNamePath);
      int num = json.IndexOf("show-times");
      if (num != -1) showAndThreadsEnabled.Add("show-times", 1);
      int num2 = json.IndexOf("threads-enabled");
      if (num2 != -1) showAndThreadsEnabled.Add("threads-enabled", 1);
      return showAndThreadsEnabled;
    }

  }
}
