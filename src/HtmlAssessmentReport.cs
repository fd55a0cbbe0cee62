/*
 * Writes an HTML page of assessment results for a list of students, and separately a CSV of their
 * points. generate() builds the page in five steps. writeHead creates or overwrites the file, and
 * every later step reopens it in append mode, so the steps must run in that order. Markup spans
 * calls: the container div opened in writeHead is closed in writeEnd, and writeTestCase splits the
 * results table that writeTestCases opens into anchored groups. The summary's cells link to those
 * groupId anchors. generateMoodleCsv does not depend on generate.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.IO;
using System.Net;
using System.Net.Sockets;

namespace TestJava
{
    public class HtmlAssessmentReport
    {
        /// <summary>
        /// Column captions for the results table. AtributiTabele, tableAlign and tableWidth are
        /// parallel arrays of six entries, read at the same index when a header cell or the average
        /// row is written.
        /// </summary>
        static string[] AtributiTabele = new string[] { "#", "Vpisna številka", "Priimek in ime", "Rezultat", "Točke", "Poročilo" };
        static string[] tableAlign = new string[] { "right", "center", "left", "right", "right", "center" };
        /// <summary>
        /// A null width (the name column) means no width style is emitted, so that column takes the
        /// space left over.
        /// </summary>
        static string[] tableWidth = new string[] { "50px", "120px", null, "100px", "60px", "200px" };
        static string ColorOK = "#9F9";
        static string ColorError = "#FFBF00";
        static string ColorRuntimeError = "#FF9";
        static string ColorDoesNotCompile = "#C00000";
        static string ColorTimeout = "#B9F";
        static string ColorTestMissing = "#F0F0F0";
        static string ColorImage = "#D0E0F0";
        static string ColorKazalo = "#9F9";
        static string OKTableBorder = "#63B563";
        static string ErrorTableBorder = "#CB9800";
        static string RuntimeTableBorder = "#D8D87E";
        static string CompilerTableBorder = "#710B0B";
        static string MissingTableBorder = "#ABABAB";
        static string TimeoutTableBorder = "#9070CE";
        static string ImageTableBorder = "#a6b3c0";
        static string KazaloTableBorder = "#63B563";

        /// <summary>
        /// TableColors, TableBorderColors and TableCssClasses are parallel: writeHead pairs entry i
        /// of each into one CSS rule. For example, index 3 gives class hoverCompile with background
        /// #C00000 and border #710B0B.
        /// </summary>
        static string[] TableColors = { ColorOK, ColorError, ColorRuntimeError, ColorDoesNotCompile, ColorTestMissing, ColorTimeout, ColorImage, ColorKazalo };
        static string[] TableBorderColors = { OKTableBorder, ErrorTableBorder, RuntimeTableBorder, CompilerTableBorder, MissingTableBorder, TimeoutTableBorder, ImageTableBorder, KazaloTableBorder };
        /// <summary>
        /// hooverKazalo is the class of the summary's group-index cells; writeHead gives it width
        /// 70px instead of 15px, and writePovzetek writes it literally.
        /// </summary>
        static string[] TableCssClasses = { "hoverOk", "hoverErr", "hoverRuntime", "hoverCompile", "hoverMissing", "hoverTimeout", "hoverImage", "hooverKazalo" };
        /// <summary>
        /// LegendColors and LegendCaptions are parallel; writeLegend loops over the captions'
        /// length and reads the colour at the same index.
        /// </summary>
        static string[] LegendColors = { ColorOK, ColorError, ColorDoesNotCompile };
        static string[] LegendCaptions = { "popolnoma pravilno", "delno pravilno", "se ne prevede" };

        string fileName;
        string csvFileName;

        string resultsContainerMapa;

        List<Student> student;
        /// <summary>
        /// Compared with Settings.AssessmentType.TEST_FILES to choose the caption under the results
        /// heading.
        /// </summary>
        int assessmentType;

        string imePrograma;

        bool porociloBrezPriimkovImen;
        int stevilkaNaloge;
        /// <summary>
        /// Per-instance copy of AtributiTabele, so blanking the name header does not alter the
        /// shared static array.
        /// </summary>
        string[] atributiTabele;

        /// <summary>
        /// Stores the output paths and data and prepares the header captions; nothing is written
        /// until generate or generateMoodleCsv is called.
        /// </summary>
        public HtmlAssessmentReport(string path, string csvPath, string pathResults, List<Student> student, int assessmentType, string imePrograma, bool brezPriimkovImen, int stevilkaNaloge)
        {
            fileName = path;
            csvFileName = csvPath;
            this.resultsContainerMapa = pathResults;

            this.student = student;
            this.assessmentType = assessmentType;

            this.imePrograma = imePrograma;
            this.stevilkaNaloge = stevilkaNaloge;

            porociloBrezPriimkovImen = brezPriimkovImen;
            atributiTabele = (string[])AtributiTabele.Clone();

            // Index 2 is the surname-and-name column; only its header text is emptied, and the
            // column itself stays in the table.
            if (porociloBrezPriimkovImen) atributiTabele[2] = "";
        }

        /// <summary>
        /// Passes -1 as the task number, which writeHead takes to mean that no number follows the
        /// title.
        /// </summary>
        public HtmlAssessmentReport(string path, string csvPath, string pathResults, List<Student> student, int assessmentType, string imePrograma, bool brezPriimkovImen) 
            : this(path, csvPath, pathResults, student, assessmentType, imePrograma, brezPriimkovImen, -1) { }


        /// <summary>
        /// Returns the mean of VsotaIzvedenih and the mean of SteviloTock() over assessed students
        /// only. For example, two assessed students with 3 and 5 passed give 4.00. If none is
        /// assessed, both divisions are 0/0 and give NaN.
        /// </summary>
        static double[] CalculateAverage(List<Student> list)
        {
            double s1 = 0, s2 = 0;
            int stposk = 0;
            foreach (Student s in list)
            {
                if (s.Assessed)
                {
                    stposk++;
                    s1 += (double)s.VsotaIzvedenih;
                    s2 += (double)s.SteviloTock();
                }
            }
            double r1 = s1 / stposk;
            double r2 = s2 / stposk;
            return new double[] { r1, r2 };
        }
        /// <summary>
        /// Creates the HTML file with the StreamWriter constructor, which replaces any earlier
        /// content; every later writer appends. Writes the doctype, the stylesheet, the opening of
        /// the body and container div, and the coloured title.
        /// </summary>
        private void writeHead()
        {
            string barvaOzadja = ColorOK; 
            string barvaPisave = "#000000";
            string ime = "metod programa";
            // The programme name is HTML-encoded before it goes into the heading; without a name
            // the title falls back to a fixed phrase.
            if (this.imePrograma != null) ime = WebUtility.HtmlEncode(this.imePrograma);
            
            using (StreamWriter w = new StreamWriter(fileName))
            {
                w.WriteLine(@"<!DOCTYPE HTML PUBLIC ""-//W3C//DTD HTML 4.01//EN"" ");
                w.WriteLine(@"          ""http://www.w3.org/TR/html4/strict.dtd"">");
                w.WriteLine(@"<html>");
                w.WriteLine(@"    <head>");
                w.WriteLine(@"        <title>Prikaz rezultatov testiranja</title>");
                w.WriteLine(@"        <meta http-equiv=""Content-Type"" content=""text/html; charset=UTF-8""/>");
                w.WriteLine(@"        <style>");
                w.WriteLine(@"            .tableBase { border-collapse: collapse; }");
                w.WriteLine(@"            .tableBase > tbody > tr > td { border: 1px solid black; padding: 7px;}");
                w.WriteLine(@"            .tableResults { table-layout: fixed; border-spacing: 0px; border-collapse: separate; }");
                w.WriteLine(@"            table#nasredini { margin-left:auto; margin-right:auto; }");
                // Emits four rules per status class: cell colours and size, a hover background,
                // transparent nested cells on hover, and black link text.
                for (int i = 0; i < TableBorderColors.Length; i++)
                {
                    string colorName = TableColors[i];
                    string borderColorName = TableBorderColors[i];
                    string cssClass = TableCssClasses[i];

                    int width = (cssClass.Equals("hooverKazalo")) ? 70 : 15;

                    w.WriteLine(@"            table tbody td." + cssClass + @" {background-color:" + colorName +
                        @"; border: 1px solid " + borderColorName + @"; width: " + width + @"px; color: black; text-align: center; }");

                    w.WriteLine(@"            ." + cssClass + @":hover { background-color: #FAFAF0; !important; color: #000; border: 1px solid " + borderColorName + @"; }");
                    w.WriteLine(@"            ." + cssClass + @":hover td { background: transparent; }");
                    w.WriteLine(@"            ." + cssClass + @" > a:link, ." + cssClass + @" > a:visited, ." + cssClass + @" > a:hover, ." + cssClass + @" > a:active { color: black; font-size: 0.9em; }");
                }
                w.WriteLine(@"            .tableCommon { border-collapse: collapse; }");
                w.WriteLine(@"            .tableOK > tbody > tr > td { border: 1px solid " + OKTableBorder + @"; padding: 7px;}");
                w.WriteLine(@"            .tableError > tbody > tr > td { border: 1px solid " + ErrorTableBorder + @"; padding: 7px;}");
                w.WriteLine(@"            .tableRuntime > tbody > tr > td { border: 1px solid " + RuntimeTableBorder + @"; padding: 7px;}");
                w.WriteLine(@"            .tableCompiler > tbody > tr > td { border: 1px solid " + CompilerTableBorder + @"; padding: 7px;}");
                w.WriteLine(@"            .tableMissing > tbody > tr > td { border: 1px solid " + MissingTableBorder + @"; padding: 7px;}");
                w.WriteLine(@"            .tableTimeout > tbody > tr > td { border: 1px solid " + TimeoutTableBorder + @"; padding: 7px;}");
                w.WriteLine(@"            .tableImage > tbody > tr > td { border: 1px solid " + ImageTableBorder + @"; padding: 7px;}");
                w.WriteLine(@"            .tableSummary { table-layout: fixed; }");
                w.WriteLine(@"            .texttt { font-family: DejaVu Sans Mono, monospace; font-size: 0.8em; }");
                w.WriteLine(@"            table.diff > tbody > tr > td { border: none; font-family: DejaVu Sans Mono, monospace}");
                w.WriteLine(@"            .diff_add { color: green; font-family: DejaVu Sans Mono, monospace; }");
                w.WriteLine(@"            .diff_sub { color: blue; font-family: DejaVu Sans Mono, monospace; }");
                w.WriteLine(@"            .diff_chg { color: red; font-family: DejaVu Sans Mono, monospace; }");
                w.WriteLine(@"            a { color: blue; text-decoration: none; height: 100%; width: 100%; vertical-align: middle; }");
                w.WriteLine(@"            a:link { color: blue; text-decoration: none; }");
                w.WriteLine(@"            a:link { color: blue; text-decoration: none; }");
                w.WriteLine(@"            a:hover { color: blue; text-decoration: underline; }");
                w.WriteLine(@"            body, td { font: normal normal 100%/1.0 DejaVu Sans, sans-serif; }");
                w.WriteLine(@"            h1 { font-weight: bold; font-size: 150%; }");
                w.WriteLine(@"            h2 { font-weight: normal; font-size: 125%; border-top: 1px solid black; border-bottom: 1px solid black; background: #DEF; padding: 5px; margin-top: 36px; margin-bottom: 36px}");
                w.WriteLine(@"            .container{ margin: 0px auto; width: 70%; min-width: 700px; margin-top: 1.8cm; margin-bottom: 1.8cm; }");
                w.WriteLine(@"            .rwordb{ color: blue; font-weight: bold; }");
                w.WriteLine(@"            .rwordv{ color:#8000ff; font-weight: bold; }");
                w.WriteLine(@"            .vcomment{ color: green; }");
                w.WriteLine(@"            .bcomment{ color: green; }");
                w.WriteLine(@"            .niz{ color:#a31515; }");
                w.WriteLine(@"            .stevilo{ color:#ff8000; }");
                w.WriteLine(@"            tab { padding-left: 4em; }");
                w.WriteLine(@"            #grad1 {");
                w.WriteLine(@"                background: -webkit-linear-gradient(left, #E0E0E0 , white);");
                w.WriteLine(@"                background: -o-linear-gradient(right, #E0E0E0, white);");
                w.WriteLine(@"                background: -moz-linear-gradient(right, #E0E0E0, white);");
                w.WriteLine(@"                background: linear-gradient(to right, #E0E0E0 , white);");
                w.WriteLine(@"            }");
                w.WriteLine(@"            #grad2 {");
                // These lines pass an argument, so WriteLine treats the text as a composite format
                // and fills {0} with barvaOzadja; the CSS braces are never doubled here, because
                // the lines without arguments are written verbatim.
                w.WriteLine(@"                background: -webkit-linear-gradient(left, {0} , white);", barvaOzadja);
                w.WriteLine(@"                background: -o-linear-gradient(right, {0}, white);", barvaOzadja);
                w.WriteLine(@"                background: -moz-linear-gradient(right, {0}, white);", barvaOzadja);
                w.WriteLine(@"                background: linear-gradient(to right, {0} , white);", barvaOzadja);
                w.WriteLine(@"            }");
                w.WriteLine(@"            .capSlika { display:block; height: 25px; margin:0 auto; font-size: 1.0em; text-align: left; }");
                w.WriteLine(@"            .dborder { padding: 0px; border: 1px solid #CACACA; }");
                w.WriteLine(@"            .capText { display: block; margin:0 auto; font-size: 0.9em; text-align: left; }");
                w.WriteLine(@"        </style>");
                w.WriteLine(@"    </head>");
                w.WriteLine(@"    <body>");
                w.WriteLine(@"        <div class=""container"">");
                // Target of the Vrh link built by HtmlLinki.
                w.WriteLine(@"        <a name=""top""></a>");
                // With the default -1 the title ends in an empty string, for example "Rezultati
                // preverjanja - name " with no number.
                string nalogaStr = (stevilkaNaloge == -1) ? "" : string.Format("{0}", stevilkaNaloge);
                w.WriteLine(@"        <h1 id=""grad2"" style=""padding: 10px; border: 0px solid black; color: {0};"">Rezultati preverjanja - {1} {2}</h1>", barvaPisave, ime, nalogaStr);
                w.WriteLine(@"        <div style=""height: 20px""></div>");
                w.WriteLine(@"        <a name=""summary""></a>");
            }
        }

        /// <summary>
        /// Returns a spacer div and a bracketed link back to the top anchor that writeHead writes;
        /// writeTestCases appends it after the average row.
        /// </summary>
        private string HtmlLinki()
        {
            string s = "        ";
            s += @"        <div style=""height: 15px""></div>" + "\n";
            s += @"        <div style=""font-size: 0.8em;"">[ <a href=""#top"">Vrh</a> ]</div>";
            return s;
        }
        /// <summary>
        /// Appends the task count heading, an index of group links, and the results heading with a
        /// caption naming the kind of tests used.
        /// </summary>
        private void writePovzetek()
        {
            int steviloTestov = student.Count;
            using (StreamWriter w = File.AppendText(fileName))
            {
                            
                string steviloRaziskani = (assessmentType == (int)Settings.AssessmentType.TEST_FILES) ? "vhod / izhod" : "testni razredi";
                w.WriteLine(@"        <h2>Število nalog: {0}</h2>", steviloTestov);
                // steviloSkupin is the number of groups, rounded up. For example, 45 students at 20
                // per table give 3 groups.
                int steviloSkupin = (int)Math.Ceiling(((double)student.Count / Parametri.SteviloStudentovNaTabelo));
                // i is the number of index rows, ceil(steviloSkupin / SteviloTestovNaVrstico). For
                // example, 3 groups at 10 cells per row give (10-1+3)/10 = 1 row. test counts
                // groups across all rows, so each cell's link matches the groupId anchor of its
                // group.
                for (int i = (Parametri.SteviloTestovNaVrstico - 1 + steviloSkupin) / Parametri.SteviloTestovNaVrstico, test = 0, j = 0; j < i; j++)
                {
                    w.WriteLine(@"        <table id=""nasredini"" class=""tableBase tableResults"">");
                    w.WriteLine(@"            <tbody>");
                    w.WriteLine(@"                <tr>");
                    int zacetek = j * Parametri.SteviloTestovNaVrstico;
                    int zadnji = zacetek + Parametri.SteviloTestovNaVrstico;
                    // The last row stops at steviloSkupin, so it may hold fewer cells than a full row.
                    for (int k = zacetek; k < steviloSkupin && k < zadnji; k++)
                    {
                        string cssClass = "hooverKazalo";
                        // Shows a 1-based student range for the group, clamped to the list size.
                        // For example, group 2 of 45 students at 20 per table reads 41 - 45.
                        int prviStudent = (test * Parametri.SteviloStudentovNaTabelo) + 1;
                        int zadnjiStudent = ((test + 1) * Parametri.SteviloStudentovNaTabelo);
                        if (zadnjiStudent > student.Count) zadnjiStudent = student.Count;
                        string obseg = string.Format("{0} - {1}", prviStudent, zadnjiStudent);
                        w.WriteLine(@"                <td class=""{0}""><a href=""#groupId{1}"">{2}</a></td>", cssClass, test, obseg);
                        test++;
                    }
                    w.WriteLine(@"                </tr>");
                    w.WriteLine(@"            </tbody>");
                    w.WriteLine(@"        </table>");
                }
                w.WriteLine(@"        <div style=""height: 20px""></div>");
                w.WriteLine(@"        <h2>Rezultati</h2>");
                w.WriteLine(@"        <div style=""text-align: center; font-size: 0.7em; padding: 1px;"">{0}</div>", steviloRaziskani);
                w.WriteLine(@"        <div style=""height: 10px""></div>");
                
            }
        }
        /// <summary>
        /// Returns four style strings; the third combines the classes into "tableBase tableCommon".
        /// </summary>
        private static string[] Barva()
        {
            string c1 = "#FFFFFF";
            string c2 = "#FFFFFF"; // not used
            string cl1 = "tableBase"; 
            string c21 = "hoverOk"; // not used

            cl1 += " " + "tableCommon";

            return new string[] {
                c1,
                c2,
                cl1,
                c21};
        }
        /// <summary>
        /// Appends one table row for student s at 1-based position stStudenta in the sorted order,
        /// closing and reopening the group table when a new group starts. Positions must come in
        /// increasing order from writeTestCases for the anchors to line up with the summary.
        /// </summary>
        private void writeTestCase(Student s, int stStudenta)
        {
            if (student == null) return;
            string test = s.Mapa;
            string testPath = test + Path.DirectorySeparatorChar + Parametri.HtmlReportName;
            string hooverCssClass = "hoverErr";
            string capclass = "black";
            // A compile error is checked first, so it wins over any test counts. A student with no
            // executed tests, or with some failing, keeps black text and the hoverErr link style.
            if (s.CompileError)
            {
                capclass = ColorDoesNotCompile;
                hooverCssClass = "hoverCompile";
            }
            else if (s.StIzvedenih > 0 && s.StIzvedenih == s.VsotaIzvedenih)
            {
                capclass = OKTableBorder;
                hooverCssClass = "hoverOk";
            }

            string[] barve = Barva();
            string c1 = barve[0];
            string c2 = barve[1];
            string cl1 = barve[2];
            string c21 = "hoverCompile";
            using (StreamWriter w = File.AppendText(fileName))
            {
                // At the first student of each later group, the current table is closed and a new
                // anchored table is opened. For example, with 20 per table, student 21 gives
                // (21-1)%20 == 0 and skupina = 21/20 = 1, which produces anchor groupId1 and a
                // comment reading 21-40. The break happens for the last student in the list too.
                if ((stStudenta - 1) % Parametri.SteviloStudentovNaTabelo == 0 && stStudenta > 1 && stStudenta <= student.Count)
                {
                    w.WriteLine(@"            </tbody>");
                    w.WriteLine(@"            </table>");
                    w.WriteLine(@"        </div>");
                    int skupina = (stStudenta / Parametri.SteviloStudentovNaTabelo);
                    // For table sizes above one, skupina * N + 1 equals stStudenta, so the anchor
                    // number equals the summary's test counter for the same group.
                    w.WriteLine("\n" + @"        <!-- {0}-{1} -->" + "\n", skupina * Parametri.SteviloStudentovNaTabelo + 1, (skupina + 1) * Parametri.SteviloStudentovNaTabelo);
                    w.WriteLine(@"        <a name=""groupId{0}""></a>", skupina);
                    w.WriteLine(@"        <div style=""height: 2px""></div>");
                    w.WriteLine(@"        <div style=""border: 1px solid {0}"">", MissingTableBorder);
                    w.WriteLine(@"            <table style=""border-collapse: collapse; width: 100%; border: 3px solid {0};"">", ColorTestMissing);
                    w.WriteLine(@"            <tbody>");
                }
                w.WriteLine(@"                <tr class=""{0}"" style=""border: 1px solid {1}"">", c21, MissingTableBorder);
                w.WriteLine(@"                    <td style=""font-size: 0.9em; padding: 4px; text-align: right; width: 50px;"">{0}.</td>", stStudenta);
                // The link to the student's folder is relative to the report's location and ends
                // with the directory separator; both the link target and the shown folder name are
                // HTML-encoded.
                string mapaStudenta = string.Format("{0}{1}", s.Mapa, Path.DirectorySeparatorChar);
                w.WriteLine(@"                    <td style=""font-size: 0.9em; padding: 4px; text-align: center; width: {0};"">", tableWidth[1]);
                w.WriteLine(@"                    <a style=""color: black; text-decoration: none; font-size: 0.9em; font: normal 100%/1.0 DejaVu Sans, sans-serif; padding: 4px;"" href=""{0}"">{1}</a></td>", WebUtility.HtmlEncode(mapaStudenta), WebUtility.HtmlEncode(s.Mapa));

                string priimekIme = "";
                if (s.PriimekIme != null) priimekIme = WebUtility.HtmlEncode(s.PriimekIme);
                w.WriteLine(@"                    <td style=""color: {0}; font-size: 0.9em; padding: 4px; text-align: left;"">{1}</td>", capclass, priimekIme);


                // Result column shows passed over executed, for example 3 / 4, followed by the
                // points from SteviloTock() in the next cell.
                w.WriteLine(@"                    <td style=""color: {0}; font-size: 0.9em; padding: 4px; text-align: right; width: 100px;"">{1} / {2}</td>", capclass, s.VsotaIzvedenih, s.StIzvedenih);
                w.WriteLine(@"                    <td style=""color: {0}; font-size: 0.9em; padding: 4px; text-align: right; width: 60px;"">{1}</td>", capclass, s.SteviloTock());
                w.WriteLine(@"                    <td style=""font-size: 0.9em; padding: 4px; text-align: center; width: 200px;"">");
                w.WriteLine(@"                      <table id=""nasredini"">");
                w.WriteLine(@"                        <tbody>");
                // Links to the per-student report at Mapa plus Parametri.HtmlReportName, with a
                // hover colour class that reflects the same status as the text colour.
                w.WriteLine(@"                          <tr><td class=""{0}""><a href=""{1}"">{2}</a></td></tr>", hooverCssClass, WebUtility.HtmlEncode(testPath), "...");
                w.WriteLine(@"                        </tbody>");
                w.WriteLine(@"                      </table>");
                w.WriteLine(@"                    </td>");
                w.WriteLine(@"                </tr>");

            }
        }
        /// <summary>
        /// Writes the header table, opens the body table with anchor groupId0, appends one row per
        /// student through writeTestCase, closes the body, and adds a row of averages. Nothing is
        /// written when the list is null.
        /// </summary>
        private void writeTestCases()
        {
            if (student != null)
            {
                // Each writer is disposed before writeTestCase opens its own, so the buffered
                // header text is flushed and stays ahead of the rows in the file.
                using (StreamWriter w = File.AppendText(fileName))
                {
                    w.WriteLine("\n" + @"        <!-- {0} -->" + "\n", "Assessment data - table header");
                    
                    w.WriteLine(@"        <div style=""border: 1px solid {0}"">", MissingTableBorder);
                    w.WriteLine(@"            <table style=""border-collapse: collapse; width: 100%; border: 3px solid {0};"">", ColorTestMissing);
                    w.WriteLine(@"            <tbody>");
                    // Thin spacer rows above and below the captions span all six columns through
                    // colspan.
                    w.WriteLine(@"                <tr><td colspan=""{0}"" style=""padding: 2px; background-color: {1}""></td></tr>", atributiTabele.Length, ColorTestMissing);
                    w.WriteLine(@"                <tr style=""background-color: {0}"">", ColorTestMissing);
                    for (int i = 0; i < atributiTabele.Length; i++)
                    {
                        w.WriteLine(@"                  <td style=""font-size: 0.9em; font-weight: bold; padding: 4px; text-align: {0}; {1}"">{2}</td>", tableAlign[i], tableWidth[i] == null ? "" : "width: " + tableWidth[i] + ";", atributiTabele[i]);
                    }
                    w.WriteLine(@"                </tr>");
                    w.WriteLine(@"                <tr><td colspan=""{0}"" style=""padding: 2px; background-color: {1}""></td></tr>", atributiTabele.Length, ColorTestMissing);
                    w.WriteLine(@"            </tbody>");
                    w.WriteLine(@"            </table>");
                    w.WriteLine(@"        </div>");
                    w.WriteLine(@"        <div style=""height: 5px""></div>");
                    w.WriteLine(@"");
                    w.WriteLine(@"        <!-- {0} -->" + "\n", "Assessment data - table body");
                    w.WriteLine(@"        <a name=""groupId{0}""></a>", "0");
                    w.WriteLine(@"        <div style=""border: 1px solid {0}"">", MissingTableBorder);
                    w.WriteLine(@"            <table style=""border-collapse: collapse; width: 100%; border: 3px solid {0};"">", ColorTestMissing);
                    w.WriteLine(@"            <tbody>");
                }

                // SortByAttribute 1, 2 and 3 sort by enrolment number, name or passed count,
                // ascending; any other value keeps the given order. OrderBy is stable, so ties
                // keep their original order.
                List<Student> sortedList = student;
                if (Student.SortByAttribute == 1)
                    sortedList = student.OrderBy(o => o.VpisnaStevilka).ToList();
                else if (Student.SortByAttribute == 2)
                    sortedList = student.OrderBy(o => o.PriimekIme).ToList();
                else if (Student.SortByAttribute == 3)
                    sortedList = student.OrderBy(o => o.VsotaIzvedenih).ToList();

                for (int i = 0; i < sortedList.Count; i++)
                {
                    // Positions are 1-based and follow the sorted order, so group breaks and row
                    // numbers refer to sorted positions.
                    writeTestCase(sortedList[i], i + 1);
                }
                using (StreamWriter w = File.AppendText(fileName))
                {
                    w.WriteLine(@"            </tbody>");
                    w.WriteLine(@"            </table>");
                    w.WriteLine(@"        </div>");
                }
                // Averages use the unsorted list; they cover the same students, so sorting does
                // not change them.
                double[] povprecna = CalculateAverage(student);
                string p1 = string.Format("{0:0.00}", povprecna[0]);
                string p2 = string.Format("{0:0.00}", povprecna[1]);
                // Fills only the result and points columns and labels the last column Avg, so the
                // row lines up with the header's six columns.
                string[] vrstica = { "", "", "", p1, p2, "Avg" };
                using (StreamWriter w = File.AppendText(fileName))
                {
                    w.WriteLine(@"        <div style=""height: 5px""></div>");
                    w.WriteLine("\n" + @"        <!-- {0} -->" + "\n", "Povprecno stevilo tock");

                    w.WriteLine(@"        <div style=""border: 1px solid {0}"">", MissingTableBorder);
                    w.WriteLine(@"            <table style=""border-collapse: collapse; width: 100%; border: 3px solid {0};"">", ColorTestMissing);
                    w.WriteLine(@"            <tbody>");

                    w.WriteLine(@"                <tr style=""background-color: {0}"">", ColorTestMissing);
                    for (int i = 0; i < atributiTabele.Length; i++)
                    {
                        w.WriteLine(@"                    <td style=""font-size: 0.9em; font-weight: bold; padding: 4px; text-align: {0}; {1}"">{2}</td>", tableAlign[i], tableWidth[i] == null ? "" : "width: " + tableWidth[i] + ";", vrstica[i]);
                    }
                   
                    w.WriteLine(@"                </tr>");
                    w.WriteLine(@"            </tbody>");
                    w.WriteLine(@"            </table>");
                    w.WriteLine(@"        </div>");
                    
                    w.WriteLine(HtmlLinki());
                    w.WriteLine(@"        <div style=""height: 20px""></div>");
                }
            }
        }
        /// <summary>
        /// Appends a one-row legend table with a colour box and caption for each of the three
        /// LegendCaptions, on the grad1 gradient background.
        /// </summary>
        private void writeLegend()
        {
            using (StreamWriter w = File.AppendText(fileName))
            {
                w.WriteLine("\n" + @"        <!-- {0} -->", "Legenda");
                w.WriteLine(@"");
                w.WriteLine(@"        <div style=""height: 30px""></div>");
                w.WriteLine(@"");
                w.WriteLine(@"        <table id=""grad1"" class=""tableLegend tableSummary"">");
                w.WriteLine(@"          <tbody>");
                w.WriteLine(@"            <tr>");

                for (int i = 0; i < LegendCaptions.Length; i++)
                {
                    string color = LegendColors[i];
                    string caption = LegendCaptions[i];

                    w.WriteLine(@"              <td style=""color: black;"">");
                    w.WriteLine(@"              <table class=""tableLegend"">");
                    w.WriteLine(@"                <tr>");
                    w.WriteLine(@"	              <td style=""background-color: {0}; color: black; width: 10px; text-align: center; border: 1px solid black; padding: 2px;""></td>", color);
                    w.WriteLine(@"	              <td style=""font-size: 0.7em; padding: 3px;"">{0}</td>", caption);
                    w.WriteLine(@"                </tr>");
                    w.WriteLine(@"              </table>");
                    w.WriteLine(@"              </td>");
                }
                w.WriteLine(@"            </tr>");
                w.WriteLine(@"          </tbody>");
                w.WriteLine(@"        </table>");
            }
        }
        /// <summary>
        /// Collects the machine's IPv4 addresses and the current local time, then closes the
        /// container and body and writes a signature, the time and the machine details as HTML
        /// comments before the closing html tag.
        /// </summary>
        private void writeEnd()
        {
            string staticMachineIP = "";
            // Dns.GetHostEntry with an empty string resolves the local host; only InterNetwork
            // (IPv4) addresses are kept and joined with trailing spaces.
            IPAddress[] localIPs = Array.FindAll(Dns.GetHostEntry(string.Empty).AddressList, a => a.AddressFamily == AddressFamily.InterNetwork);
            for (int i = 0; i < localIPs.Length; i++)
            {
                staticMachineIP += localIPs[i] + " ";
            }
            DateTime host = DateTime.Now;
            string computername = Environment.MachineName;
            IPAddress[] localIP = Dns.GetHostAddresses(computername);
            string dnsip = "";
            if (localIP != null && localIP.Length > 0)
                dnsip = localIP[0].ToString();
            using (StreamWriter w = File.AppendText(fileName))
            {
                w.WriteLine(@"        <a name=""bottom""></a>");                
                // Closes the container div opened in writeHead after the top anchor.
                w.WriteLine(@"        </div>");
                w.WriteLine(@"    </body>");
                w.WriteLine("    <!-- {0} -->", SystemInfo.PodpisPrograma);
                // The time is written as day.month.year hour:minute.second without zero padding,
                // for example 5.3.2024 9:7.4.
                w.WriteLine("    <!-- {0}.{1}.{2} {3}:{4}.{5} -->", host.Day, host.Month, host.Year, host.Hour, host.Minute, host.Second);
                w.WriteLine("    <!-- {0}, {1} -->", computername, staticMachineIP);
                w.WriteLine(@"</html>");
            }
        }

        /// <summary>
        /// Runs the writers in file order; writeHead must come first because it creates the file
        /// that the rest append to.
        /// </summary>
        public void generate()
        {
            writeHead();
            writePovzetek();
            writeTestCases();
            writeLegend();
            writeEnd();
        }

        /// <summary>
        /// Overwrites csvFileName with a header row and one line per assessed student, giving
        /// folder name, UcilnicaID and points, joined by Parametri.CsvExportSeparator. Students
        /// whose Assessed flag is false get no line.
        /// </summary>
        public void generateMoodleCsv()
        {
            using (StreamWriter w = new StreamWriter(csvFileName))
            {
                w.WriteLine("vpisna{0}id{0}ocena", Parametri.CsvExportSeparator);
                foreach (Student s in this.student)
                {
                    if (s.Assessed)
                    {
                        // The format indices place the separator ({0}) between the three values,
                        // for example folder;id;points when the separator is a semicolon.
                        w.WriteLine("{1}{0}{2}{0}{3}", 
                            Parametri.CsvExportSeparator,
                            s.Mapa, 
                            s.UcilnicaID,
                            s.SteviloTock());
                    }
                }
            }
        }
    }
}
