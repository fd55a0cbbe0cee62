/*
 * Writes an HTML report of test results to a file and can also print one result to the console. A
 * report is assembled by several methods that each open the same file in turn. writeHead creates
 * or overwrites the file with a StreamWriter, and every later writer appends with File.AppendText,
 * so writeHead must run first. generate() renders a normal run: header, summary grid, one section
 * per result, legend and footer. generateCompileError() renders the same frame around a single
 * compiler-output section, with no results. Barva maps each result's status to the colors and CSS
 * classes that the CSS emitted in writeHead defines.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;
using System.IO;

using System.Net;
using System.Net.Sockets;

namespace TestJava
{
    /// <summary>
    /// Each instance holds the settings for one report file, and those settings are fixed at
    /// construction. Call generate() at most once per instance, because the header step truncates
    /// the file and every other step appends to it.
    /// </summary>
    public class HtmlReport{
        /// <summary>
        /// Path of the HTML file being written. Its file name is reused in the neighbour navigation
        /// links, and its directory is the base for the relative image paths.
        /// </summary>
        private String fileName;
        /// <summary>
        /// May hold null entries, which every loop skips. A null array marks a compile-error
        /// report: writeHead then uses the compilation-failure colors and shows no score.
        /// </summary>
        private ProcessResult[] processResults;
        /// <summary>
        /// Text shown in the heading and as the input row of the compile-error section. When any
        /// result is a graphics test, the heading shows "izrisa" instead.
        /// </summary>
        private String imePrograma;
        /// <summary>
        /// Value in milliseconds that writeLegend appends to the timeout caption.
        /// </summary>
        private int timeout;
        /// <summary>
        /// Eight non-breaking spaces. In program and reference output, each tab is replaced by this
        /// string, while source input uses the &lt;tab&gt; element instead.
        /// </summary>
        private static String HtmlTab = "&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;";

        /// <summary>
        /// Cell background colors, one per result status, plus ColorImage for graphics tests that
        /// passed. Barva, the legend and the header gradient all pick from these.
        /// </summary>
        private static String ColorOK = "#9F9";
        private static String ColorError = "#FFBF00";
        private static String ColorRuntimeError = "#FF9";
        private static String ColorDoesNotCompile = "#C00000";
        private static String ColorTimeout = "#B9F";
        private static String ColorTestMissing = "#F0F0F0";
        private static String ColorImage = "#D0E0F0";

        /// <summary>
        /// TableColors, TableBorderColors and TableCssClasses are aligned by index. The CSS loop in
        /// writeHead runs up to TableBorderColors.Length and reads the same index from all three,
        /// so they must keep the same length and order. Here that means seven entries, with the
        /// missing-test entry before the timeout entry.
        /// </summary>
        private static String[] TableColors = {ColorOK, ColorError, ColorRuntimeError, ColorDoesNotCompile,
                                              ColorTestMissing, ColorTimeout, ColorImage};

        private static String OKTableBorder = "#63B563";
        private static String ErrorTableBorder = "#CB9800";
        private static String RuntimeTableBorder = "#D8D87E";
        private static String CompilerTableBorder = "#710B0B";
        private static String MissingTableBorder = "#ABABAB";
        private static String TimeoutTableBorder = "#9070CE";
        private static String ImageTableBorder = "#a6b3c0";
        /// <summary>
        /// Border colors in the same slot order as TableColors. The same constants are also used
        /// one by one in the per-status table rules and in Barva.
        /// </summary>
        private static String[] TableBorderColors = {OKTableBorder, ErrorTableBorder, RuntimeTableBorder,
                                                          CompilerTableBorder, MissingTableBorder,
                                                          TimeoutTableBorder, ImageTableBorder};

        /// <summary>
        /// Hover class names that writeHead turns into CSS rules. Barva returns them as its fourth
        /// element, and the summary cells use them.
        /// </summary>
        private static String[] TableCssClasses = { "hoverOk", "hoverErr", "hoverRuntime", "hoverCompile",
                                                  "hoverMissing", "hoverTimeout", "hoverImage" };


        /// <summary>
        /// LegendColors and LegendCaptions are aligned by index, and writeLegend loops over
        /// LegendCaptions.Length. Both hold six entries, and neither has one for a missing test.
        /// </summary>
        private static String[] LegendColors = {ColorOK, ColorError, ColorRuntimeError, ColorDoesNotCompile,
                                                ColorTimeout, ColorImage};
        /// <summary>
        /// writeLegend compares against the literal "timeout" to add the millisecond value. If that
        /// caption text changes, the value is no longer shown.
        /// </summary>
        private static String[] LegendCaptions = {"ok", "napaka", "napaka med izvajanjem", "se ne prevede",
                                                  "timeout", "rezultat izrisa"};


        /// <summary>
        /// Sequence number of this report, with -1 meaning none. It prefixes the heading as "N. "
        /// and selects the group anchor in the main report link.
        /// </summary>
        private int zapStevilkaPorocila;
        /// <summary>
        /// Null for a standalone report. Otherwise the navigation block expects three entries: [0]
        /// is the previous folder, [1] is the name shown in the heading, and [2] is the next
        /// folder. Indices 0 and 2 are read directly, so a non-null array needs at least three
        /// elements.
        /// </summary>
        private String[] vpisneStevilke;
        /// <summary>
        /// Stores the arguments and starts with no sequence number and no navigation. The report
        /// switches to its student-navigation layout only through the six-argument constructor.
        /// </summary>
        public HtmlReport(String path, ProcessResult[] pr, int timeout, String imePrograma)
        {
            this.fileName = path;
            this.processResults = pr;
            this.timeout = timeout;
            this.imePrograma = imePrograma;
            zapStevilkaPorocila = -1;
            vpisneStevilke = null;
        }

        /// <summary>
        /// Same as the main constructor with no program name. The heading then falls back to "metod
        /// programa", unless a graphics result replaces it.
        /// </summary>
        public HtmlReport(String path, ProcessResult[] pr, int timeout):
            this(path, pr, timeout, null)
        { }

        /// <summary>
        /// Adds the sequence number and neighbour identifiers used by the header's navigation bar.
        /// generateCompileError builds its report through this constructor.
        /// </summary>
        public HtmlReport(String path, ProcessResult[] pr, int timeout, String imePrograma,
                          int zapStevilkaPorocila, String[] vpisneStevilke):
            this(path, pr, timeout, imePrograma)
        {
            this.zapStevilkaPorocila = zapStevilkaPorocila;
            this.vpisneStevilke = vpisneStevilke;
        }

        /// <summary>
        /// Returns true as soon as any non-null entry is a Graphics test. writeHead uses this to
        /// put "izrisa" in the title.
        /// </summary>
        private bool RezultatVsebujeRisanje()
        {
            if (processResults == null)
                return false;
            foreach (ProcessResult pr in processResults) 
                if (pr != null && pr.VrstaTesta == VrstaTesta.Graphics)
                    return true;
            return false;
        }


        /// <summary>
        /// Returns true when every non-null entry is an IO test. Null entries are ignored, so an
        /// empty array or an all-null array gives true, while a null array gives false. The result
        /// only chooses whether the heading wraps the name in a dark red span.
        /// </summary>
        private bool RezultatVsebujeSamoTesteVhodIzhod()
        {
            if (processResults == null)
                return false;
            foreach (ProcessResult pr in processResults) 
                if (pr != null && pr.VrstaTesta != VrstaTesta.IO)
                    return false;
            return true;
        }

        /// <summary>
        /// Adds Ocena() of every non-null result. With a null array the total is 0.0, and writeHead
        /// then shows no score anyway.
        /// </summary>
        private double SestejSteviloTock() {
            if (processResults == null)
                return 0.0;
            double steviloTock = 0.0;
            foreach (ProcessResult pr in processResults){
                if (pr != null) {
                    steviloTock += pr.Ocena();
                }
            }
            return steviloTock;
        }

        /// <summary>
        /// Counts the non-null entries and returns the count as a double. It serves as the
        /// denominator of the heading score. For example, five entries with one null give 4, so the
        /// display reads "(x/4)".
        /// </summary>
        private double SteviloIzvedenihTestov()
        {
            int stTestov = 0;
            foreach (ProcessResult pr in processResults)
                if (pr != null)
                    stTestov++;
            return stTestov;
        }

        /// <summary>
        /// Rounds through decimal so that halves round away from zero at the given place, then
        /// formats the double with the default format of the current culture. For example, 2.34565
        /// with 4 places gives 2.3457, and 1.5 stays "1.5" because trailing zeros are not kept.
        /// </summary>
        public static String zaokrozi(double stevilo, int stMest)
        {
            double izhod;
            // Convert.ToDecimal throws OverflowException for NaN, for infinities and for values
            // beyond the decimal range, so such scores do not reach the formatting step.
            izhod = Convert.ToDouble (Decimal.Round(Convert.ToDecimal(stevilo), stMest, MidpointRounding.AwayFromZero));
            return String.Format("{0}", izhod);
        }

        /// <summary>
        /// Wraps the parts of each line in spans, in this order: line comments, string literals,
        /// block comments, keywords, numbers. Each line is checked with simple searches rather than
        /// parsed. Later passes run over markup that earlier passes inserted. A null input returns
        /// null, and every line in the result, including the last, ends with a newline.
        /// </summary>
        public static String HighlightJavaSyntax(String javaCode)
        {
            if (javaCode == null)
                return null;
            
            // Joins Parametri.JavaKeywords with "|" into one alternation. The keywords go into the
            // regex as written, so they must not contain regex metacharacters.
            String rwords = "";
            for (int i = 0; i < Parametri.JavaKeywords.Length; i++)
            {
                if (i > 0)
                    rwords += "|";
                rwords += Parametri.JavaKeywords[i];
            }

            // Each keyword must start a word and be followed by one of space, '(', '{', '[', ';',
            // '.' or ':' to count. That trailing character is part of the match and is kept outside
            // the closing span, which is why the code below uses Length - 1.
            rwords = "\\b(" + rwords + ")[ ({[;.:]";

            // CRLF is folded to LF before splitting, so the split on '\n' leaves no stray '\r' at
            // line ends.
            StringBuilder sb = new StringBuilder("");
            String javaCode2 = javaCode.Replace("\r\n", "\n");
            String[] lines = javaCode2.Split('\n');
            // Carries the "inside a block comment" state from one line to the next. While it is
            // set, the string, keyword and number passes are skipped.
            bool blueComment = false;
            for (int i = 0; i < lines.Length; i++)
            {
                // Lines containing Parametri.ImageTestDetectionString are left out of the output
                // entirely, not just left unstyled.
                String newLine = lines[i];

                /* ne deamo highlightinga zadnje vrstice */
                if (newLine.IndexOf(Parametri.ImageTestDetectionString) != -1)
                    continue;

                // The first "//" anywhere on the line starts a green span that runs to the end of
                // the line. The line is emitted at once, so strings, keywords and numbers before
                // it stay unstyled. This check runs even inside a block comment, and it does not
                // change blueComment.
                int voff = newLine.IndexOf("//");
                if (voff != -1)
                {
                    newLine = newLine.Insert(voff, "<span class=\"vcomment\">");
                    newLine += "</span>";
                    sb.AppendLine(newLine);
                    continue;
                }

                if (!blueComment)
                {
                    // Double-quoted strings match lazily, up to the next quote. Single-quoted text
                    // matches greedily, from the first apostrophe to the last one on the line. For
                    // example, x = "a" + "b"; gives two separate niz spans.
                    const String pattern = @"\"".*?\""|'.*'";
                    MatchCollection mc = Regex.Matches(newLine, pattern);
                    // Matches are wrapped from last to first, so inserting tags never shifts the
                    // indices of matches still to be handled. The closing tag goes in before the
                    // opening tag for the same reason.
                    for (int j = mc.Count - 1; j >= 0; j--)
                    {
                        Match m = mc[j];

                        newLine = newLine.Insert(m.Index + m.Length, "</span>");
                        newLine = newLine.Insert(m.Index, "<span class=\"niz\">");
                    }
                }

                int pPoz = newLine.IndexOf("/*");
                if (pPoz != -1)
                {
                    newLine = newLine.Insert(pPoz, "<span class=\"bcomment\">");
                    blueComment = true;
                }
                int kPoz = newLine.IndexOf("*/");
                if (kPoz != -1)
                {
                    newLine = newLine.Insert(kPoz + 2, "</span>");
                    blueComment = false;
                }

                if (!blueComment)
                {
                    // Each match includes one trailing delimiter character. Markup added by the
                    // string pass, such as class="niz", is not taken as the keyword class, because
                    // the '=' that follows it is not in the delimiter set.
                    MatchCollection mc = Regex.Matches(newLine, rwords);
                    for (int j = mc.Count - 1; j >= 0; j--)
                    {
                        Match m = mc[j];

                        String rclass = "rwordb"; // modra barva – rezervirana beseda
                        // The keyword, minus its trailing character, is searched for as a
                        // substring of this literal list. For example, the match "int(" becomes
                        // "int", which is found, so it gets the rwordv class. Any keyword whose
                        // text occurs inside the list is treated the same way.
                        if ("public, private, static, void, int, double, char, short, class".IndexOf(m.Value.Substring(0, m.Value.Length - 1)) != -1)
                            rclass = "rwordv"; // vijolicna barva – beseda, ki se in bi se lahko pojavila v uporabnikovi kodi

                        // The closing tag goes before the trailing delimiter, so the delimiter
                        // stays outside the span.
                        newLine = newLine.Insert(m.Index + m.Length - 1, "</span>");
                        newLine = newLine.Insert(m.Index, String.Format("<span class=\"{0}\">", rclass));
                    }
                }

                if (!blueComment)
                {
                    MatchCollection mc;
                    // One branch covers an optional minus, a digit, and then at least one more
                    // digit, comma or dot. The other branch covers a single digit. For example, x
                    // = 3.14; is wrapped as "3.14". Digits inside string literals match too, which
                    // nests a stevilo span inside the niz span.
                    const String pattern = @"\b-?[0-9][0-9,\.]+\b|\b[0-9]\b";
                    mc = Regex.Matches(newLine, pattern);
                    for (int j = mc.Count - 1; j >= 0; j--)
                    {
                        Match m = mc[j];

                        String rclass = "stevilo";

                        newLine = newLine.Insert(m.Index + m.Length, "</span>");
                        newLine = newLine.Insert(m.Index, String.Format("<span class=\"{0}\">", rclass));
                    }
                }

                // Every kept line ends with Environment.NewLine, including the last one.
                sb.AppendLine(newLine);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Must run first, because the StreamWriter constructor creates the file or truncates an
        /// existing one. It works out the score and heading color, then writes the doctype, all
        /// CSS, and the opening body and container elements. It leaves those open for the appending
        /// steps, and writeEnd closes them.
        /// </summary>
        private void writeHead() {
           
            double steviloTock = SestejSteviloTock();
            String SteviloTockString = zaokrozi(steviloTock, 4);
            String barvaOzadja = "#FFFFFF";
            String barvaPisave = "#000000";
            // Counts only results whose status is exactly OK; graphics results that passed have
            // that status too. Null entries are not counted but still add to Length below.
            int steviloUspesnihTestov = 0;
            String tockePrikaz = "";
            if (processResults != null){
                for (int i = 0; i < processResults.Length; i++)
                {
                    if (processResults[i] != null && (processResults[i].Status == ProcessResult.OK))
                        steviloUspesnihTestov++;
                }

                // Only a run where the OK count equals the full array length gets ColorOK, and
                // every other count ends with ColorError. For example, ten entries with one null
                // and nine OK give 9 against 10, so the color is ColorError.
                if (steviloUspesnihTestov == processResults.Length)
                    barvaOzadja = ColorOK;
                else if (steviloUspesnihTestov >= processResults.Length*0.8)
                    barvaOzadja = ColorError;
                else
                    barvaOzadja = ColorError;

                // For example, scores 1 and 0.5 plus one null entry give "(1.5/2)".
                tockePrikaz = String.Format("({0}/{1})", SteviloTockString, SteviloIzvedenihTestov());
            } else {
                // A null result array is what a compile-error report passes in. The heading gets
                // the compilation-failure red with white text and no score.
                barvaOzadja = ColorDoesNotCompile;
                barvaPisave = "white";
            }

            // The graphics check comes after the imePrograma assignment, so a report with any
            // graphics result always shows "izrisa".
            String ime = "metod programa";
            if (imePrograma != null)
                ime = imePrograma;

            if (RezultatVsebujeRisanje())
                ime = "izrisa";

            // The using block closes the writer before the next step opens the file again for
            // appending.
            using (StreamWriter outputFile = new StreamWriter(fileName))
            {
                outputFile.WriteLine("<!DOCTYPE HTML PUBLIC \"-//W3C//DTD HTML 4.01//EN\" ");
                outputFile.WriteLine("          \"http://www.w3.org/TR/html4/strict.dtd\">");
                outputFile.WriteLine("<html>");
                outputFile.WriteLine("    <head>");
                outputFile.WriteLine("        <title>Prikaz rezultatov testiranja</title>");
                outputFile.WriteLine("        <meta http-equiv=\"Content-Type\" content=\"text/html; charset=UTF-8\"/>");
                outputFile.WriteLine("        <style>");
                outputFile.WriteLine("            .tableBase { border-collapse: collapse; }");
                outputFile.WriteLine("            .tableBase > tbody > tr > td { border: 1px solid black; padding: 7px;}");
                outputFile.WriteLine("            .tableResults { table-layout: fixed; border-spacing: 0px; border-collapse: separate; }");
                outputFile.WriteLine("            table#nasredini { margin-left:auto; margin-right:auto; }");
                // For each status slot it emits four rules for the small summary cells: the cell
                // itself, hover, hover children, and links inside the cell. The cell rule fixes
                // cells at 15px width.
                for (int i = 0; i < TableBorderColors.Length; i++)
                {
                    String col = TableColors[i];
                    String borderCol = TableBorderColors[i];
                    String cssClass = TableCssClasses[i];
                    outputFile.WriteLine("            table tbody td." + cssClass + " {background-color:" + col + "; border: 1px solid " + borderCol + "; width: 15px; color: black; text-align: center; }");
                    outputFile.WriteLine("            ." + cssClass + ":hover { background-color: #FAFAF0; !important; color: #000; border: 1px solid " + borderCol + "; }");
                    outputFile.WriteLine("            ." + cssClass + ":hover td { background: transparent; }");
                    outputFile.WriteLine("            ." + cssClass + " > a:link, ." + cssClass + " > a:visited, ." + cssClass + " > a:hover, ." + cssClass + " > a:active { color: black; font-size: 0.9em; }");
                }
                outputFile.WriteLine("            .tableCommon { border-collapse: collapse; }");
                outputFile.WriteLine("            .tableOK > tbody > tr > td { border: 1px solid " + OKTableBorder + "; padding: 7px;}");
                outputFile.WriteLine("            .tableError > tbody > tr > td { border: 1px solid " + ErrorTableBorder + "; padding: 7px;}");
                outputFile.WriteLine("            .tableRuntime > tbody > tr > td { border: 1px solid " + RuntimeTableBorder + "; padding: 7px;}");
                outputFile.WriteLine("            .tableCompiler > tbody > tr > td { border: 1px solid " + CompilerTableBorder + "; padding: 7px;}");
                outputFile.WriteLine("            .tableMissing > tbody > tr > td { border: 1px solid " + MissingTableBorder + "; padding: 7px;}");
                outputFile.WriteLine("            .tableTimeout > tbody > tr > td { border: 1px solid " + TimeoutTableBorder + "; padding: 7px;}");
                outputFile.WriteLine("            .tableImage > tbody > tr > td { border: 1px solid " + ImageTableBorder + "; padding: 7px;}");
                outputFile.WriteLine("            .tableSummary { table-layout: fixed; }");
                outputFile.WriteLine("            .texttt { font-family: DejaVu Sans Mono, monospace; font-size: 0.8em; }");
                outputFile.WriteLine("            table.diff > tbody > tr > td { border: none; font-family: DejaVu Sans Mono, monospace}");
                outputFile.WriteLine("            .diff_add { color: green; font-family: DejaVu Sans Mono, monospace; }");
                outputFile.WriteLine("            .diff_sub { color: blue; font-family: DejaVu Sans Mono, monospace; }");
                outputFile.WriteLine("            .diff_chg { color: red; font-family: DejaVu Sans Mono, monospace; }");
                outputFile.WriteLine("            a { color: blue; text-decoration: none; height: 100%; width: 100%; vertical-align: middle; }");
                outputFile.WriteLine("            a:link { color: blue; text-decoration: none; }");
                outputFile.WriteLine("            a:link { color: blue; text-decoration: none; }");
                outputFile.WriteLine("            a:hover { color: blue; text-decoration: underline; }");
                outputFile.WriteLine("            body, td { font: normal normal 100%/1.0 DejaVu Sans, sans-serif; }");
                outputFile.WriteLine("            h1 { font-weight: bold; font-size: 150%; }");
                outputFile.WriteLine("            h2 { font-weight: normal; font-size: 125%; border-top: 1px solid black; border-bottom: 1px solid black; background: #DEF; padding: 5px; margin-top: 36px; margin-bottom: 36px}");
                outputFile.WriteLine("            .container{ margin: 0px auto; width: 70%; min-width: 700px; margin-top: 1.8cm; margin-bottom: 1.8cm; }");
                outputFile.WriteLine("            .rwordb{ color: blue; font-weight: bold; }");
                outputFile.WriteLine("            .rwordv{ color:#8000ff; font-weight: bold; }");
                outputFile.WriteLine("            .vcomment{ color: green; }");
                outputFile.WriteLine("            .bcomment{ color: green; }");
                outputFile.WriteLine("            .niz{ color:#a31515; }");
                outputFile.WriteLine("            .stevilo{ color:#ff8000; }");
                outputFile.WriteLine("            tab { padding-left: 4em; }");
                // #grad1 is the id of the legend table in writeLegend. #grad2 is the id of the
                // heading, and its gradient uses the color picked above.
                outputFile.WriteLine("            #grad1 {");
                outputFile.WriteLine("                background: -webkit-linear-gradient(left, #E0E0E0 , white);");
                outputFile.WriteLine("                background: -o-linear-gradient(right, #E0E0E0, white);");
                outputFile.WriteLine("                background: -moz-linear-gradient(right, #E0E0E0, white);");
                outputFile.WriteLine("                background: linear-gradient(to right, #E0E0E0 , white);");
                outputFile.WriteLine("            }");
                outputFile.WriteLine("            #grad2 {");
                // This WriteLine overload treats its text as a format string, so only lines like
                // this, which use {0}, need literal braces doubled. The CSS block braces are on
                // lines written without arguments, so they are printed as they stand.
                outputFile.WriteLine("                background: -webkit-linear-gradient(left, {0} , white);", barvaOzadja);
                outputFile.WriteLine("                background: -o-linear-gradient(right, {0}, white);", barvaOzadja);
                outputFile.WriteLine("                background: -moz-linear-gradient(right, {0}, white);", barvaOzadja);
                outputFile.WriteLine("                background: linear-gradient(to right, {0} , white);", barvaOzadja);
                outputFile.WriteLine("            }");
                outputFile.WriteLine("            .capSlika { display:block; height: 25px; margin:0 auto; font-size: 1.0em; text-align: left; }");
                outputFile.WriteLine("            .dborder { padding: 0px; border: 1px solid #CACACA; }");
                outputFile.WriteLine("            .capText { display: block; margin:0 auto; font-size: 0.9em; text-align: left; }");
                outputFile.WriteLine("        </style>");
                outputFile.WriteLine("    </head>");
                outputFile.WriteLine("    <body>");
                outputFile.WriteLine("        <div class=\"container\">");
                outputFile.WriteLine("        <a name=\"top\"></a>");

                // Student-navigation layout. It shows the sequence number, the name from
                // vpisneStevilke[1], and a bar with links to the previous report, the main report
                // and the next report.
                if (vpisneStevilke != null) 
                {
                    String imeStudenta = "&lt;napaka&gt;";
                    // A name is shown only when the array has exactly three entries and the middle
                    // one is set. Otherwise the escaped placeholder text is shown.
                    if (vpisneStevilke.Length == 3 && vpisneStevilke[1] != null)
                         imeStudenta = vpisneStevilke[1];
                    String zapPoz = "";
                    if (zapStevilkaPorocila != -1)
                        zapPoz = String.Format("{0}. ", zapStevilkaPorocila);

                    outputFile.WriteLine("        <h1 id=\"grad2\" style=\"padding: 10px; border: 0px solid black; color: {0};\">{1}Rezultati preverjanja <span style=\"color: #700000;\">{2}</span> {3}</h1>", barvaPisave, zapPoz, imeStudenta, tockePrikaz);

                    String hoverClass = "hoverMissing";
                    String mapa = String.Format("..{0}", Path.DirectorySeparatorChar);
                    String linkPred = String.Format("{0}{1}{2}{3}", 
                        mapa, vpisneStevilke[0], Path.DirectorySeparatorChar, Path.GetFileName(this.fileName));
                    String linkPrej = String.Format("{0}{1}{2}{3}", 
                        mapa, vpisneStevilke[2], Path.DirectorySeparatorChar, Path.GetFileName(this.fileName));
                    // The anchor groups reports into tables of SteviloStudentovNaTabelo entries
                    // using integer division. For example, report 23 with 10 per table links to
                    // groupId2, and report 20 to groupId1. With the default -1 the division yields 0.
                    String linkGlavno = String.Format("{0}{1}#groupId{2}",
                        mapa, Parametri.HtmlAssessmentReportName, (zapStevilkaPorocila - 1) / Parametri.SteviloStudentovNaTabelo);

                    outputFile.WriteLine("        <table id=\"nasredini\" class=\"tableBase tableResults\">");
                    outputFile.WriteLine("            <tbody>");
                    outputFile.WriteLine("                <tr>");
                    // A missing neighbour gets a plain "||" cell with no link. This marks the
                    // first or last report in the sequence.
                    if (vpisneStevilke[0] == null)
                        outputFile.WriteLine("                <td class=\"{0}\">{1}</td>", hoverClass, "||");
                    else
                        outputFile.WriteLine("                <td class=\"{0}\"><a href=\"{1}\" alt=\"Predhodni študent\">{2}</a></td>", hoverClass, linkPred, "<<");
                    outputFile.WriteLine("                <td style=\"border:none; padding: 2px;\">{0}</td>", "");                
                    outputFile.WriteLine("                <td class=\"{0}\"><a href=\"{1}\" alt=\"Glavno porocilo\">{2}</a></td>", hoverClass, linkGlavno, "&#8710;");
                    outputFile.WriteLine("                <td style=\"border:none; padding: 2px;\">{0}</td>", "");
                    if (vpisneStevilke[2] == null)
                        outputFile.WriteLine("                <td class=\"{0}\">{1}</td>", hoverClass, "||");
                    else 
                        outputFile.WriteLine("                <td class=\"{0}\"><a href=\"{1}\" alt=\"Naslednji študent\">{2}</a></td>", hoverClass, linkPrej, ">>");
                    outputFile.WriteLine("                </tr>");
                    outputFile.WriteLine("                <tr></tr>");
                    outputFile.WriteLine("            </tbody>");
                    outputFile.WriteLine("        </table>");
                }
                else
                {
                    // Standalone layout. The only difference between the two headings is the dark
                    // red span around the name, which is used when the results hold nothing but IO
                    // tests.
                    if (RezultatVsebujeSamoTesteVhodIzhod())
                        outputFile.WriteLine("        <h1 id=\"grad2\" style=\"padding: 10px; border: 0px solid black; color: {0};\">Rezultati preverjanja <span style=\"color: #700000;\">{1}</span> {2}</h1>", barvaPisave, ime, tockePrikaz);
                    else
                        outputFile.WriteLine("        <h1 id=\"grad2\" style=\"padding: 10px; border: 0px solid black; color: {0};\">Rezultati preverjanja {1} {2}</h1>", barvaPisave, ime, tockePrikaz);
                }
                // The "summary" anchor written here is the target of the Povzetek link that
                // HtmlLinki adds after each section.
                outputFile.WriteLine("        <div style=\"height: 20px\"></div>");
                outputFile.WriteLine("        <a name=\"summary\"></a>");
            }
        }

        /// <summary>
        /// Builds the small link strip placed after every test section. It links to #top, #bottom,
        /// #summary and #testcase1. In a compile-error report the only section anchor is testcase0,
        /// so no testcase1 anchor exists there.
        /// </summary>
        private String HtmlLinki()
        {
            String naslednjiDel = "        ";
            naslednjiDel += "<div style=\"height: 15px\"></div>\n";
            naslednjiDel += "<div style=\"font-size: 0.8em;\">[ <a href=\"#top\">&uparrow;</a> | <a href=\"#bottom\">&downarrow;</a> | \n";
            naslednjiDel += "<a href=\"#summary\">Povzetek</a> | \n";
            naslednjiDel += "<a href=\"#testcase1\">Rezultati</a> ]</div>";
            naslednjiDel += "<div style=\"height: 30px\"></div>";
            return naslednjiDel;
        }

        /// <summary>
        /// Lays out numbered links to every test in rows of Parametri.SteviloTestovNaVrstico. The
        /// section heading for the per-test sections that follow is written at the end of this
        /// method.
        /// </summary>
        private void writePovzetek() {
            // Rounds the row count up. For example, 23 results with 10 per row give (9 + 23) / 10
            // = 3 rows, and the last row holds tests 21 to 23.
            int steviloVrstic = (Parametri.SteviloTestovNaVrstico - 1 + processResults.Length) / Parametri.SteviloTestovNaVrstico;
            using (StreamWriter outputFile = File.AppendText(fileName))
            {
                outputFile.WriteLine("        <h2>Povzetek rezultatov</h2>");
                for (int vrstica=0; vrstica < steviloVrstic; vrstica++) {
                    outputFile.WriteLine("        <table id=\"nasredini\" class=\"tableBase tableResults\">");
                    outputFile.WriteLine("            <tbody>");
                    outputFile.WriteLine("                <tr>");
                    if (processResults != null){
                        // The index runs from the start of this row up to the row size, and stops
                        // early at the end of the array on the last row.
                        for (int i = vrstica * Parametri.SteviloTestovNaVrstico, len = i + Parametri.SteviloTestovNaVrstico; (i < processResults.Length) && (i < len); i++)
                        {
                            // A null entry adds no cell, which makes its row shorter. The number
                            // shown for every later cell still comes from i + 1, so the links keep
                            // matching the testcaseN anchors.
                            if (processResults[i] != null)
                            {
                                String[] barve = Barva(processResults[i]);
                                String barva = barve[0];
                                String barvaObrobe = barve[1];
                                // Index 3 of the Barva result is the hover class, which gives the
                                // small colored cell style. Index 2 holds the table classes used
                                // for full sections.
                                String cssClass = barve[3];
                                outputFile.WriteLine("                <td class=\"{0}\"><a href=\"#testcase{1}\">{1}</a></td>", cssClass, i + 1);
                            }
                        }
                    }
                    outputFile.WriteLine("                </tr>");
                    outputFile.WriteLine("                <tr></tr>");
                    outputFile.WriteLine("            </tbody>");
                    outputFile.WriteLine("        </table>");
                }
                outputFile.WriteLine("        <div style=\"height: 20px\"></div>");
                outputFile.WriteLine("        <h2>Rezultati</h2>");
            }
        }

        /// <summary>
        /// Returns four strings for a result: background color, border color, table classes (always
        /// ending in " tableCommon"), and hover class. For a null result it returns null. A status
        /// not listed in the switch keeps black colors, "tableBase" and "hoverOk".
        /// </summary>
        private static String[] Barva(ProcessResult result)
        {
            if (result == null)
                return null;
            int status = result.Status;
            String barva = "#000000";
            String borderBarva = "#000000";
            String cssClass = "tableBase";
            String hoverClass = "hoverOk";
            switch (status){
                case ProcessResult.CompilationFailed:
                    barva = ColorDoesNotCompile;
                    borderBarva = CompilerTableBorder;
                    cssClass = "tableCompiler";
                    hoverClass = "hoverCompile";
                    break;
                case ProcessResult.OK:
                    barva = ColorOK;
                    borderBarva = OKTableBorder;
                    cssClass = "tableOK";
                    hoverClass = "hoverOk";
                    // A passed graphics test is shown in the image colors instead of the OK green.
                    // This lets the summary tell image comparisons apart from exact text matches.
                    if (result.VrstaTesta == VrstaTesta.Graphics) {
                        barva = ColorImage;
                        borderBarva = ImageTableBorder;
                        cssClass = "tableImage";
                        hoverClass = "hoverImage";
                    }
                    break;
                case ProcessResult.OutputNotMatch:
                    barva = ColorError;
                    borderBarva = ErrorTableBorder;
                    cssClass = "tableError";
                    hoverClass = "hoverErr";
                    break;
                case ProcessResult.RuntimeErrorInUserCode:
                    barva = ColorRuntimeError;
                    borderBarva = RuntimeTableBorder;
                    cssClass = "tableRuntime";
                    hoverClass = "hoverRuntime";
                    break;
                case ProcessResult.TestCaseMissing:
                    barva = ColorTestMissing;
                    borderBarva = MissingTableBorder;
                    cssClass = "tableMissing";
                    hoverClass = "hoverMissing";
                    break;
                case ProcessResult.TimeOut:
                    barva = ColorTimeout;
                    borderBarva = TimeoutTableBorder;
                    cssClass = "tableTimeout";
                    hoverClass = "hoverTimeout";
                    break;
            }
            cssClass += " tableCommon";
            return (new String[] {barva, borderBarva, cssClass, hoverClass});
        }

        /// <summary>
        /// Escapes &amp;, &lt; and &gt;, and leaves quotes untouched. The ampersand goes first so
        /// that the entities produced by the later replacements are not escaped again. A null input
        /// returns null.
        /// </summary>
        private static String HtmlEncodeText(String text)
        {
            if (text == null)
                return null;
            return text.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;");
        }

        /// <summary>
        /// In writeTestCase the text arriving here is already HTML-escaped, and each line ends in
        /// "&lt;br/&gt;" plus a line break, so the '\n' splits below keep one source line per
        /// entry. The &lt;tab&gt; elements it emits are sized by the "tab" CSS rule (4em) from
        /// writeHead.
        /// </summary>
        private static String TransformToHtmlSpaces(String textIn, bool isSourceCode)
        {
            StringBuilder sb = new StringBuilder("");
            if (isSourceCode)
            {
                // Tabs become <tab> before highlighting, so only leading spaces need converting
                // afterwards.
                String textIn2 = textIn.Replace("\t", "<tab>");
                textIn2 = HighlightJavaSyntax(textIn2);
                String[] lines = textIn2.Split('\n');
                for (int i = 0; i < lines.Length; i++)
                {
                    String line = lines[i];

                    /* Here we replace leading multiple blanks into <tab>s and &nbsp; */
                    if (line.StartsWith(" "))
                    {
                        // Counts the leading spaces, then writes one <tab> for each full group of
                        // four and one &nbsp; for each space left over. For example, 6 spaces
                        // become <tab>&nbsp;&nbsp;.
                        int blanks = 0;
                        foreach (char c in line)
                        {
                            if (c != ' ')
                                break;
                            blanks++;
                        }
                        String trs = "";
                        for (int j = 0; j < blanks / 4; j++)
                            trs += "<tab>";
                        if (blanks % 4 != 0)
                        {
                            for (int j = 0; j < blanks % 4; j++)
                                trs += "&nbsp;";
                        }
                        String newLine = trs + line.TrimStart(' ');
                        line = newLine;
                    }

                    sb.AppendLine(line);
                }
                
            }
            else
            {
                // For non-source input every space becomes &nbsp; and every tab becomes <tab>, so
                // the text keeps its spacing in HTML.
                return textIn.Replace(" ", "&nbsp;").Replace("\t", "<tab>");
            }
            return sb.ToString();
         }

        /// <summary>
        /// Appends one bordered table for a single result: a title row, the input, the program
        /// output or the two images, and the reference output when the status is a mismatch. A null
        /// result writes nothing. Its anchor number matches the link in the summary grid.
        /// </summary>
        private void writeTestCase(ProcessResult result, int stTestnegaPrimera) {
            if (result == null)
                return;

            // Compilation failures get white text on the dark red title cell, and the output row
            // is labelled as compiler output.
            String colText = "black";
            String colKeyText = "Izhod programa";
            if (result.Status == ProcessResult.CompilationFailed)
            {
                colText = "white";
                colKeyText = "Izhod prevajalnika";
            }

            // Barva returns non-null here because null results returned above. Only the colors and
            // table classes are used; the hover class at index 3 is not.
            String[] barve = Barva(result);
            String barva = barve[0];
            String barvaObrobe = barve[1];
            String cssClass = barve[2];

            VrstaTesta vt = result.VrstaTesta;

            // For image results the "Izhod" row holds the two images, and Output and
            // ReferenceOutput are file paths instead of text.
            ImageProcessResult ipr = null;
            if (result is ImageProcessResult)
            {
                ipr = (ImageProcessResult)result;
                colKeyText = "Izris platna";
            }

            // A null Input gives an empty input row. A null ReferenceOutput gives an empty
            // reference row.
            String input = "";
            if (result.Input != null)
                input = HtmlEncodeText(result.Input).Replace("\r\n", "<br/>").Replace("\n", "<br/>");
            // Adds a real line break after each <br/>, so that the source-code path in
            // TransformToHtmlSpaces can split and highlight line by line.
            input = input.Replace("<br/>", "<br/>\r\n"); // opazimo lahko izpis, ki vsebuje presledke
            String output = HtmlEncodeText(result.Output).Replace("\r\n", "<br/>").Replace("\n", "<br/>");
            String referenceOutput = "";
            if (result.ReferenceOutput != null)
                referenceOutput = HtmlEncodeText(result.ReferenceOutput).Replace("\r\n", "<br/>").Replace("\n", "<br/>");

            String inputHtml = TransformToHtmlSpaces(input, result.InputIsSourceCode);
            // Output and reference output keep their spacing through &nbsp;. Tabs become eight
            // &nbsp; through HtmlTab instead of <tab>.
            String outputHtml = output.Replace(" ", "&nbsp;").Replace("\t", HtmlTab);
            String reOutHtml = referenceOutput.Replace(" ", "&nbsp;").Replace("\t", HtmlTab);

            using (StreamWriter outputFile = File.AppendText(fileName))
            {
                // The anchor number matches the summary link and the HtmlLinki targets.
                outputFile.WriteLine("        <a name=\"testcase{0}\"></a>", stTestnegaPrimera);
                outputFile.WriteLine("        <div style=\"border: 1px solid {0}\">", barvaObrobe);
                outputFile.WriteLine("            <table class=\"" + cssClass + "\" style=\"width: 100%; border: 3px solid {0};\">", barva);
                outputFile.WriteLine("                <tbody>");
                outputFile.WriteLine("                    <tr>");
                outputFile.WriteLine("                        <td colspan=\"2\" style=\"background-color: {0}; color: {1};\">Testni primer {2}</td>", barva, colText, stTestnegaPrimera);
                outputFile.WriteLine("                    </tr>");
                outputFile.WriteLine("                    <tr>");
                outputFile.WriteLine("                        <td style=\"width: 200px;\">Vhod</td>");
                outputFile.WriteLine("                        <td class=\"texttt\">");
                outputFile.WriteLine("                            {0}<br/>", inputHtml);
                outputFile.WriteLine("                        </td>");
                outputFile.WriteLine("                    </tr>");

                // Images larger than Parametri.MaxVelikostSlike on their longer side are scaled
                // down, keeping the aspect ratio and truncating to whole pixels. For example, an
                // 800x600 image with a limit of 400 gets the factor 0.5 and is shown at 400x300.
                // Both images are shown at the size computed from the program's output.
                if (vt == VrstaTesta.Graphics) {
                    int slikaWidth = ipr.Width;
                    int slikaHeight = ipr.Height;
                    int maxVelikostSlike = Math.Max(ipr.Width, ipr.Height);
                    if (maxVelikostSlike > Parametri.MaxVelikostSlike) {
                        double faktorSkaliranja = (double)Parametri.MaxVelikostSlike / (double)maxVelikostSlike;
                        slikaWidth  = (int)(slikaWidth  * faktorSkaliranja);
                        slikaHeight = (int)(slikaHeight * faktorSkaliranja);
                    }

                    String imageDimAll = ipr.ImageDimensions;
                    String outputPath = ipr.Output;
                    String referencePath = ipr.ReferenceOutput;

                    String filenameOut = Path.GetFileName(outputPath);
                    String filenameRef = Path.GetFileName(referencePath);
                    /* https://msdn.microsoft.com/en-us/library/system.uri.makerelativeuri(v=vs.110).aspx 
                    http://stackoverflow.com/questions/5625477/relative-path-to-uri 
                    */
                    String directoryPath = Path.GetDirectoryName(Path.GetFullPath(fileName));
                    // A directory path ending in a separator makes the Uri a directory base.
                    // MakeRelativeUri would otherwise treat the last folder as a file name and
                    // leave it out of the relative path. GetDirectoryName returns null only for a
                    // root path, and then the full path is used as it is.
                    if (directoryPath == null)
                        directoryPath = Path.GetFullPath(fileName);
                    else if (directoryPath != null)
                        directoryPath += Path.DirectorySeparatorChar;

                    // Both image paths are made relative to the report's folder, so the img src
                    // values still work when the report folder is moved along with the images.
                    Uri uri1 = new Uri(directoryPath);
                    String outputFullPath = Path.GetFullPath(outputPath);
                    Uri uri2 = new Uri(outputFullPath);
                    String referenceFullPath = Path.GetFullPath(referencePath);
                    Uri uri3 = new Uri(referenceFullPath);
                    Uri diffUri = uri1.MakeRelativeUri(uri2);
                    Uri diffUriReference = uri1.MakeRelativeUri(uri3);
                    String relPath = diffUri.OriginalString;
                    String relPathReference = diffUriReference.OriginalString;
                    
                    String absRelPath = Path.GetFullPath(Path.Combine(directoryPath, relPath));
                    String absRelPathReference = Path.GetFullPath(Path.Combine(directoryPath, relPathReference));
                    
                    /* http://stackoverflow.com/questions/2620861/html-table-none-visible-borders */
                    outputFile.WriteLine("                    <tr>");
                    outputFile.WriteLine("                        <td>{0}</td>", colKeyText);
                    outputFile.WriteLine("                        <td class=\"texttt\">");
                    outputFile.WriteLine("                        <table style=\"width:100%; text-align: center;\">");
                    outputFile.WriteLine("                    \t    <tr>");
                    outputFile.WriteLine("                    \t\t\t<td>");
                    outputFile.WriteLine("                    \t\t\t\t<span class=\"capSlika\" style=\"width:{0}px;\">Izhod programa</span>", slikaWidth);
                    outputFile.WriteLine("                    \t\t\t</td>");
                    outputFile.WriteLine("                    \t\t\t<td>");
                    outputFile.WriteLine("                    \t\t\t\t<span class=\"capSlika\" style=\"width:{0}px;\">Referenčna slika</span>", slikaWidth);
                    outputFile.WriteLine("                    \t\t\t</td>");
                    outputFile.WriteLine("                    \t\t\t</tr>");
                    outputFile.WriteLine("                    \t\t\t<tr>");
                    outputFile.WriteLine("                    \t\t\t<td>");
                    outputFile.WriteLine("                    \t\t\t\t<img class=\"dborder\" alt=\"rezultat.png\" src=\"{0}\" style=\"width:{1}px; height:{2}px; \">", relPath, slikaWidth, slikaHeight);
                    outputFile.WriteLine("                    \t\t\t</td>");
                    outputFile.WriteLine("                    \t\t\t<td>");
                    outputFile.WriteLine("                    \t\t\t\t<img class=\"dborder\" alt=\"izhod.png\" src=\"{0}\" style=\"width:{1}px; height:{2}px;\">", relPathReference, slikaWidth, slikaHeight);
                    outputFile.WriteLine("                    \t\t\t</td>");
                    outputFile.WriteLine("                    \t\t</tr>");
                    outputFile.WriteLine("                    \t\t<tr>");
                    outputFile.WriteLine("                    \t\t\t<td>");
                    outputFile.WriteLine("                    \t\t\t    <span class=\"capText\" style=\"width:{0}px;\">{1} ({2})</span>", slikaWidth, imageDimAll, filenameOut);
                    outputFile.WriteLine("                    \t\t\t</td>");
                    outputFile.WriteLine("                    \t\t\t<td>");
                    outputFile.WriteLine("                    \t\t\t\t<span class=\"capText\" style=\"width:{0}px;\">{1} ({2})</span>", slikaWidth, imageDimAll, filenameRef);
                    outputFile.WriteLine("                    \t\t\t</td>");
                    outputFile.WriteLine("                    \t\t</tr>");
                    outputFile.WriteLine("                    \t</table>");
                    outputFile.WriteLine("                        </td>");            
                    outputFile.WriteLine("                    </tr>");
               
                    outputFile.WriteLine("                    <tr>");
                    outputFile.WriteLine("                        <td>{0}</td>", "Ujemanje");
                    outputFile.WriteLine("                        <td class=\"texttt\">");

                    // The match value is rounded to four decimal places, halves away from zero, by
                    // zaokrozi.
                    String st = zaokrozi(ipr.Matching, 4);
                    outputFile.WriteLine("                            <span style=\"background-color: " + ColorImage + ";\">{0}</span><br/>", st);

                    outputFile.WriteLine("                        </td>");
                    outputFile.WriteLine("                    </tr>");
                    
                }
                else
                {
                    outputFile.WriteLine("                    <tr>");
                    outputFile.WriteLine("                        <td>{0}</td>", colKeyText);
                    outputFile.WriteLine("                        <td class=\"texttt\">");
                    outputFile.WriteLine("                            {0}<br/>", outputHtml);
                    outputFile.WriteLine("                        </td>");
                    outputFile.WriteLine("                    </tr>");
                }

                // The reference output is shown only when the output did not match. Other failures
                // show just the program or compiler output.
                if (result.Status == ProcessResult.OutputNotMatch) {
                    outputFile.WriteLine("                    <tr>");
                    outputFile.WriteLine("                    <td>Referenčni izhod</td>");
                    outputFile.WriteLine("                        <td class=\"texttt\">");
                    outputFile.WriteLine("                            {0}<br/>", reOutHtml);
                    outputFile.WriteLine("                        </td>");
                    outputFile.WriteLine("                    </tr>");
                }

                outputFile.WriteLine("                </tbody>");
                outputFile.WriteLine("            </table>");
                outputFile.WriteLine("        </div>");
                // Every section ends with the same navigation strip.
                outputFile.WriteLine(HtmlLinki());
            }
         }

        /// <summary>
        /// Sections are numbered from 1 by array position, matching the summary links. A null entry
        /// writes no section but still uses up its number.
        /// </summary>
        private void writeTestCases()
        {
            if (processResults != null){
                for (int i = 0; i < processResults.Length; i++)
                {
                    writeTestCase(processResults[i], i+1);
                }
            }
        }

        /// <summary>
        /// Appends a one-row table of color swatches with captions, using the #grad1 gradient from
        /// the header CSS. The timeout caption also shows the configured time limit in
        /// milliseconds.
        /// </summary>
        private void writeLegend()
        {
            using (StreamWriter outputFile = File.AppendText(fileName))
            {
                outputFile.WriteLine("");
                outputFile.WriteLine("        <div style=\"height: 30px\"></div>");
                outputFile.WriteLine("");
                outputFile.WriteLine("        <table id=\"grad1\" class=\"tableLegend tableSummary\">");
                outputFile.WriteLine("          <tbody>");
                outputFile.WriteLine("            <tr>");

                for (int i=0; i < LegendCaptions.Length; i++) {
                    String barvaZnacke = LegendColors[i];
                    String naslov = LegendCaptions[i];
                    if (naslov.Equals("timeout")) {
                        naslov = String.Format("{0} ({1} ms)", naslov, this.timeout);
                    }
                    outputFile.WriteLine("              <td style=\"color: black;\">");
                    outputFile.WriteLine("              <table class=\"tableLegend\">");
                    outputFile.WriteLine("                <tr>");
                    outputFile.WriteLine("\t              <td style=\"background-color: {0}; color: black; width: 10px; text-align: center; border: 1px solid black; padding: 2px;\"></td>", barvaZnacke);
                    outputFile.WriteLine("\t              <td style=\"font-size: 0.7em; padding: 3px;\">{0}</td>", naslov);
                    outputFile.WriteLine("                </tr>");
                    outputFile.WriteLine("              </table>");
                    outputFile.WriteLine("              </td>");
                }

                outputFile.WriteLine("            </tr>");
                outputFile.WriteLine("          </tbody>");
                outputFile.WriteLine("        </table>");
            }
        }

        /// <summary>
        /// Closes the container, body and html elements that writeHead opened. Between them it
        /// writes HTML comments with the program signature, the generation time, the host name and
        /// an address. Comments are written because they do not show on the page.
        /// </summary>
        private void writeEnd() {
            
            // Day, month, year, hour, minute and second are written without zero padding. For
            // example, a time of 9:05:07 appears as "9:5.7".
            DateTime casGen = DateTime.Now;

            String hostName = Environment.MachineName;
            IPAddress[] addressList = null;
            String ipAdr = "";
            // A failed DNS lookup is caught, and the exception message takes the place of the
            // address text. The report is still finished.
            try
            {
                addressList = Dns.GetHostAddresses(hostName);
            }
            catch (SocketException se)
            {
                addressList = null;
                ipAdr = "[OSSupportsIPv6 v6]: " + Socket.OSSupportsIPv6.ToString() + " [SocketException]: " + se.Message;
            }
            catch (Exception e)
            {
                ipAdr = "[OSSupportsIPv6 v6]: " + Socket.OSSupportsIPv6.ToString() + " [Exception]: " + e.Message;
            }
            // When the lookup succeeds, the first address returned is written. It may be an IPv4
            // or an IPv6 address.
            if (addressList != null && addressList.Length > 0)
                ipAdr = addressList[0].ToString();

            using (StreamWriter outputFile = File.AppendText(fileName))
            {
                outputFile.WriteLine("        <a name=\"bottom\"></a>");
                outputFile.WriteLine("        </div>");
                outputFile.WriteLine("    </body>");
                outputFile.WriteLine("    <!-- {0} -->", SystemInfo.PodpisPrograma);
                outputFile.WriteLine("    <!-- {0}.{1}.{2} {3}:{4}.{5} -->", casGen.Day, casGen.Month, casGen.Year,
                                    casGen.Hour, casGen.Minute, casGen.Second);
                outputFile.WriteLine("    <!-- {0}, {1} -->", hostName, ipAdr);
                outputFile.WriteLine("</html>");
            }
        }

        /// <summary>
        /// Appends the single section of a compile-error report. It uses the compiler colors, shows
        /// the program name as input and the escaped compiler text as output. Its anchor is
        /// testcase0.
        /// </summary>
        private void writeCompileError(String errorText) {
            
            String barva = ColorDoesNotCompile;
            String colText = "white";
            String cssClass = "tableCompiler";

            // The compiler text gets the same treatment as program output: escaping, <br/> line
            // breaks, &nbsp; for spaces and HtmlTab for tabs.
            String output = HtmlEncodeText(errorText).Replace("\r\n", "<br/>").Replace("\n", "<br/>");
            String outputHtml = output.Replace(" ", "&nbsp;").Replace("\t", HtmlTab);

            using (StreamWriter outputFile = File.AppendText(fileName))
            {
                outputFile.WriteLine("        <a name=\"testcase0\"></a>");
                outputFile.WriteLine("        <div style=\"border: 1px solid {0};\">", CompilerTableBorder);
                outputFile.WriteLine("            <table class=\"" + cssClass + " tableCommon\" style=\"width: 100%; border: 3px solid {0}; border-collapse: collapse;\">", barva);
                outputFile.WriteLine("                <tbody>");
                outputFile.WriteLine("                    <tr>");
                outputFile.WriteLine("                        <td colspan=\"2\" style=\"background-color: {0}; color: {1};\">Napaka pri prevajanju</td>", barva, colText);
                outputFile.WriteLine("                    </tr>");
                outputFile.WriteLine("                    <tr>");
                outputFile.WriteLine("                        <td>Vhod</td>");
                outputFile.WriteLine("                        <td class=\"texttt\">");
                outputFile.WriteLine("                            {0}<br/>", HtmlEncodeText(this.imePrograma));
                outputFile.WriteLine("                        </td>");
                outputFile.WriteLine("                    </tr>");
                outputFile.WriteLine("                    <tr>");
                outputFile.WriteLine("                        <td>Izhod prevajalnika</td>");
                outputFile.WriteLine("                        <td class=\"texttt\">");
                outputFile.WriteLine("                            {0}<br/>", outputHtml);
                outputFile.WriteLine("                        </td>");
                outputFile.WriteLine("                    </tr>");
                outputFile.WriteLine("                </tbody>");
                outputFile.WriteLine("            </table>");
                outputFile.WriteLine("        </div>");
                outputFile.WriteLine(HtmlLinki());
            }
            
         }

        /// <summary>
        /// The order is required: writeHead creates the file, and each later step appends the next
        /// part of the page.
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
        /// Builds a report with no results, which makes writeHead use the compilation-failure
        /// colors. It writes the compiler output in place of the summary and the test sections,
        /// then the legend and the footer.
        /// </summary>
        public static void generateCompileError(String fileHtml, String imeJavaPrograma, String stdError, int timeout, int reportSeq, String[] reportID)
        {
            HtmlReport rep = new HtmlReport(fileHtml, null, timeout, imeJavaPrograma, reportSeq, reportID);
            rep.writeHead();
            rep.writeCompileError(stdError);
            rep.writeLegend();
            rep.writeEnd();
        }

        /// <summary>
        /// Writes the character the given number of times, then optionally a line break. It is used
        /// for the 20-character dividers.
        /// </summary>
        private static void izpisi(char znak, int stevilo, bool novaVrstica)
        {
            for (int i = 0; i < stevilo; i++)
                Console.Write(znak);
            if (novaVrstica)
                Console.WriteLine();
        }

        /// <summary>
        /// Prints one result to the console as framed blocks: input, output, and the reference
        /// output if needed. A null result or a compilation failure prints nothing.
        /// </summary>
        public static void GenerateConsoleOutput(ProcessResult pr)
        {
            if (pr == null)
                return;            

            if (pr.Status == ProcessResult.CompilationFailed)
            {
                return;
            }

            Console.WriteLine();
            izpisi('-', 20, true);
            // Pads "|" to 8 characters on the left and to 8 on the right around "VHOD", for 8 + 4
            // + 8 = 20 characters, matching the 20-dash dividers.
            Console.WriteLine("{0,-8}{1}{0,8}", "|", "VHOD");
            izpisi('-', 20, true);
            Console.WriteLine(pr.OriginalInput);
            izpisi('-', 20, true);

            Console.Write("{0,-7}", "|");
            // The label is green for OK and red for a mismatch or a runtime error. Other statuses
            // keep the default color. ResetColor after the label leaves the rest of the console
            // unchanged.
            if (pr.Status == ProcessResult.OK)
                Console.ForegroundColor = ConsoleColor.Green;
            else if ((pr.Status == ProcessResult.OutputNotMatch) || (pr.Status == ProcessResult.RuntimeErrorInUserCode))
                Console.ForegroundColor = ConsoleColor.Red;
            Console.Write("IZHOD ");
            Console.ResetColor();
            Console.WriteLine("{0,7}", "|");

            izpisi('-', 20, true);
            Console.WriteLine(pr.Output);
            // The reference block is printed for every status except OK and TestCaseMissing, so
            // timeouts and runtime errors show it too. Its header line is 5 + 9 + 6 = 20
            // characters, like the dividers.
            if ((pr.Status != ProcessResult.OK) && (pr.Status != ProcessResult.TestCaseMissing))
            {
                izpisi('-', 20, true);
                Console.WriteLine("{0,-5}{1}{0,6}", "|", "REFERENCA");
                izpisi('-', 20, true);
                Console.WriteLine(pr.ReferenceOutput);
                izpisi('-', 20, true);
            }
        }

    }
}
