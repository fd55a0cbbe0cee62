/*
 * Runs a Java grader from the command line. Main reads settings and arguments, then takes one of
 * two paths: it scores every student folder in an assessment run, or it tests one program or
 * folder. TestInputOutputProcedure compiles a program with javac and compares its output with
 * numbered reference files. TestWithTestClasses copies a project and its test programs into
 * per-worker folders and runs them through worker objects. Both run tests in batches of at most
 * the worker count, join each batch before printing it, and fill a ProcessResult array indexed by
 * test number.
 */
using System;
using System.IO;
using System.Diagnostics;
// za tehnologijo LINQ
using System.Linq;
using System.Collections.Generic;
using System.Threading;
using System.Text.RegularExpressions;

namespace TestJava
{
	/// <summary>
	/// generacija poročila o testiranju in ocenjevanju kode
	/// v programskem jeziku Java
	/// </summary>
	public class Program
	{
		// kode barv s katerimi se izbarva prikaz o uspehu pri testiranju
		private const ConsoleColor BarvaOk			  = ConsoleColor.Green;
		private const ConsoleColor BarvaNapaka		  = ConsoleColor.Red;
		private const ConsoleColor BarvaTimeout		  = ConsoleColor.Magenta;
		private const ConsoleColor BarvaRuntimeError  = ConsoleColor.Yellow;
		private const ConsoleColor BarvaCompileError  = ConsoleColor.Red;
		private const ConsoleColor BarvaImage		  = ConsoleColor.Cyan;

		// spremenljivki za privzeta imena map
		// rezultati
		static string defaultMapaResults = "results";
		// testi (ukazna vrstica)
		static string defaultMapaTesti   = "_testi";

		// izhod procesa med testiranjem
		private static int outputLines = 0;
		/// <summary>
		/// These four fields are the only channel between the process event handlers and
		/// executeIOTestCaseWorker. The handlers append to them while a process runs. The worker
		/// resets them after starting a process and reads them after it exits, so their values
		/// belong to the most recent process started there.
		/// </summary>
		private static int errorLines  = 0;
		private static string candidateOutput = "";
		private static string stdErrorOutput  = "";

	    /// <summary>
	    /// nalaganje datotek z nastavitvami in argumentov ukazne vrstice
	    /// </summary>
	    /// <param name="args">parametri ukazne vrstice</param>
	    public static void Main (String[] args)
		{
			// DEL1:
			// ========================================================================
	        string najnovejsa = null;

			if (najnovejsa != null) {
				bool novaVerzijaTestJava = SystemInfo.NewVersionAvailable (najnovejsa);
				
		        if (novaVerzijaTestJava) {
		        	Console.WriteLine("\nNova verzija ({0}) TestJava je na voljo.", najnovejsa);
		        }
			}

			// ========================================================================


			// DEL2:
			// ========================================================================
			// vrednost za datoteko  z nastavitvami

			bool nastavitve_najdene = false;
			int nastavitev_Max_tocke = -1;
			string ime_dn = "domača naloga";
			bool nastavitev_kopiranje_programa = false;

			// Both settings files are looked up in the current folder, not in the tested folder.
			// The JSON file is only checked for the presence of keys, never for their values. The
			// XML values arrive as strings and are parsed where a number is needed.
			Dictionary <string, int>    JsonSettings 	= Files.ReadJson (Parametri.JSONSettingsFile, ".");
			Dictionary <string, string> settingsValues	= Files.ReadSettingsXml (Parametri.SettingsXml, ".");

			// Without a settings XML the defaults stay in force: -1 for the maximum points, the
			// default assignment name and no program copy. An assessment run later prints a
			// warning about the missing file.
			if (settingsValues != null) {
				if (settingsValues.ContainsKey ("max-points")) {
					// int.Parse throws on text that is not a whole number, so a bad max-points or
					// sort-by-attribute value ends the program here, before any test runs.
					nastavitev_Max_tocke = int.Parse (settingsValues ["max-points"]);
					Student.MaxMoznoSteviloTock = nastavitev_Max_tocke;
				}

				if (settingsValues.ContainsKey ("sort-by-attribute")) {
					int atribut = int.Parse(settingsValues ["sort-by-attribute"]);
					Student.SortByAttribute			 = atribut;
				}

				if (settingsValues.ContainsKey ("assignment-name")) 
					ime_dn = settingsValues ["assignment-name"];

				// Only the exact lowercase text true turns copying on. Any other value, such as
				// True or yes, leaves it off.
				if (settingsValues.ContainsKey ("copy-program-to-results")) 
					nastavitev_kopiranje_programa = settingsValues ["copy-program-to-results"].Equals ("true");

				nastavitve_najdene = true;
			}

			// ========================================================================


			// DEL3: urejanje parametrov ukazne vrstice
			// ========================================================================

			// pridobitev imena programa da se ob pomoči bere pravilno
			string program = Environment.GetCommandLineArgs()[0];
		
			// mejna vrednost trajanja procesa
			int timeout   = 1000;

			// izbira testnega razreda
			string testClassPattern   = Parametri.DefaultTestProgramPattern;

			// branje parametrov iz ukazne vrstice
			ArgumentsValues argumentsValues = new ArgumentsValues (args);

			// Argument errors stop the process with exit code 1 before any setting reaches the
			// tests.
			if (argumentsValues.Status != ArgumentsValues.NoError) {
				Console.WriteLine ();
				Console.WriteLine ("[Napaka]: {0}", argumentsValues.StatusMessage);
				System.Environment.Exit (1);
			}

			// From here on args holds what ArgumentsValues returns as Arguments. Every later index
			// into args (program or folder, tests folder, results folder) reads this array and not
			// the raw command line.
			args = argumentsValues.Arguments;
			// The default of 1000 travels in CompileParameters as the execution timeout and also
			// bounds the wait for javac. A command-line value replaces it for every test.
			if (argumentsValues.TimeoutSet) {
				timeout = argumentsValues.TimeoutValue;
			}

			// Help returns before JDK detection and before any folder is touched, so it works even
			// without a Java installation.
			if (argumentsValues.HelpTriggered) {
				SystemInfo.PrintProgramHelp(program, testClassPattern);
				return;
			}


			// pridobitev in obdelava dodatnega parametra -i
			// predpostavimo, da ta parameter ni naveden
			bool singleTest = false;
			int singleTestIndex = -1;
			// The selected test number is 1-based. Both test procedures turn it into the
			// zero-based range singleTestIndex-1 to singleTestIndex.
			if (argumentsValues.SingleTestCase) {
				singleTest      = true;
				singleTestIndex = argumentsValues.SelectedTestCase;
			}

			// pridobitev in obdelava intervalnega testiranja
			bool intervalTest = false;
			int[] testniInterval = null;
			Interval testInterval = null;
			// The interval is kept twice: as the raw int array and as an Interval object. Both go
			// into TestParameters, and the procedures read Start and End from the object.
			if (argumentsValues.IntervalTestCase) {
				intervalTest   = true;
				testniInterval = argumentsValues.SelectedInterval;
				testInterval   = new Interval (argumentsValues.SelectedInterval);
			}


			// prenos spremenljivke za način obdelave
			// This sets one worker by default. Parallel runs are enabled by the JSON
			// "threads-enabled" key, and a command-line thread count overrides both.
			int workers = 1;

			// For example, on a machine with 4 logical processors the JSON key gives 8 workers, so
			// up to 8 tests run at the same time.
			if (JsonSettings.ContainsKey ("threads-enabled")) 
				workers = 2 * Environment.ProcessorCount;

			if (argumentsValues.ThreadsSet) {
				workers = argumentsValues.ThreadsValue;
			}

			bool assessmentCaseGiven = false;
			int  assessmentCaseStart = -1;
			bool assessmentIntervalGiven = false;
			int[] assessmentInterval = null;
			// Student numbers are 1-based, as printed in the assessment listing. They are checked
			// against the number of student folders only after those folders have been read.
			if (argumentsValues.PerformAssessment) {
				// izbira naloge iz cmd
				if (argumentsValues.SingleAssignmentCase) {
					assessmentCaseGiven = true;
					assessmentCaseStart = argumentsValues.SelectedAssignmentCase;
				}
				// izbira intervala nalog iz cmd
				if (argumentsValues.IntervalAssignment) {
					assessmentIntervalGiven = true;
					assessmentInterval = argumentsValues.SelectedAssignmentInterval;
				}
			}

			// ========================================================================


			// DEL4: parametri za prevajanje, izvajanje,...
			// ========================================================================
			bool brezHtmlPorocila		 = argumentsValues.NoHtmlReport;

			// Execution times are shown when either the JSON key show-times or the command-line
			// switch asks for them. Neither can turn off what the other turned on.
			bool prikaziCaseIzvajanja = false;
			if (JsonSettings.ContainsKey ("show-times")) 
				prikaziCaseIzvajanja = true;

			if (argumentsValues.DisplayExecutionTimes)
				prikaziCaseIzvajanja = true;	

			// prenos parametrov ob zagonu programa
			int izvedbaProgramov   = Parametri.ProgramInterpreted;
			//izbira virtualnega stroja
			string virtualniStroj  = Parametri.JavaVirtualMachine;
			// prevajalnik java
			string prevajalnik	   = Parametri.Compiler;
			// programska extenzija
			string programExtension   = Parametri.ProgramExtension;

			string javacOptions	   = Parametri.CompilerOptions;
			string javaOptions	   = Parametri.InterpreterOptions;


			// pri uporabi v linux-u potrebujemo drugačne lastnosti datotek
			// v nekaterih Linux okoljih java daje izhod brez '.exe' končnice
			if (SystemInfo.IsLinux) {
				// On Linux everything from the first dot of the configured name is dropped, so
				// javac.exe becomes javac. A name without a dot is left unchanged.
				if (virtualniStroj != null && virtualniStroj.Length != 0 && virtualniStroj.IndexOf ('.') != -1)
					virtualniStroj = virtualniStroj.Substring (0, virtualniStroj.IndexOf ('.'));
				// v nekaterih Linux okoljih java daje izhod brez '.exe' končnice
				if (prevajalnik != null && prevajalnik.Length != 0 && prevajalnik.IndexOf ('.') != -1)
					prevajalnik = prevajalnik.Substring (0, prevajalnik.IndexOf ('.'));
			}

            // inicializacija privzetih vrednosti
            if (args.Length == 0) {
				// With no positional arguments, the program folder, tests folder and results
				// folder all default to the current folder. This makes the bare command test the
				// current folder against itself.
				System.Array.Resize(ref args, 3);
				args [0] = ".";           // mapa s programi
				args [1] = ".";           // mapa s testi
				args [2] = ".";           // mapa z rezultati
			}

			Console.WriteLine ();
			// TestJava -version
			// izpis verzije programa
			if (args [0].Equals ("-version")) {
				SystemInfo.PrintProgramVersion (Parametri.ProgramVersion);
				return;
			}

			// priprava okolja
			// --------------------------------------------------------------------
			// pridobitev podrobnosti o JDK
			// potrebni za prevajanje in izvajanje programov
			// v okolju Java
			JDKI jdkId = SystemInfo.GetJdkInfo ();

			// začasna mapa
			string zacasnaMapa = System.IO.Path.GetTempPath ();

			// ========================================================================

			// DEL5: razlikovanje med načini ocenjevanja in testiranja
			// ========================================================================
			bool ocenjevanje = argumentsValues.PerformAssessment;
			// testiranje domačih nalog studentov
			if (ocenjevanje) {
					// ni datoteke z nastavitvami
					if (!nastavitve_najdene) {
						Console.WriteLine("[Opozorilo]: manjka datoteka z nastavitvami <{0}>.", 
							Parametri.SettingsXml);
					}

					// args[0] here is the folder that holds one subfolder per student. The student
					// credentials CSV is also read from this folder.
					string mapaOcenjevanje     = args [0];
				// BRANJE ŠIFRANTOV
				Common.StudentsCredentialsResult data = Files.ReadStudentsCredentials (Parametri.StudentCredentialsCsv, mapaOcenjevanje);
					Dictionary<string, string[]>	studentData			= data.Credentials;
					int								izpuscenihVrstic	= data.SkippedRecords; 

					bool brez_šifrantov = false;
					// A null or empty credentials table is treated the same way: the run continues
					// and the flag is passed to the summary and the HTML report.
					if (studentData == null || studentData.Count == 0) {
						brez_šifrantov = true;
					}

				// BRANJE VSEH MAP S PROGRAMI
	            List<Student> studenti_na_disku = Files.GetFolders(mapaOcenjevanje);
				// With no student folders nothing can be scored, so the run stops before the
				// summary header is printed.
				if (studenti_na_disku == null || studenti_na_disku.Count==0) { 
	                    	Console.WriteLine("[Napaka]: v mapi <{0}> ni map s studentskimi programi!", mapaOcenjevanje);
						return;
				}

					// seznam avtorjev domačih nalog
					// vključen tudi podatek ali je bilo par (imeMape, Priimek Ime) najdenih v Moodle datoteki
					Common.MergeStudentsResult podatki = Common.MergeStudentRecords (studenti_na_disku, studentData);
					studenti_na_disku			   = podatki.Students;
				
					string mapaTestiranje      = args [1];

					// Without a third positional argument, the results go to a results folder
					// under the system temp folder.
					string mapaResults		   = Path.Combine(zacasnaMapa, defaultMapaResults);
					if (args.Length == 3) {
							mapaResults	    = args [2];
					}

                DateTime startTime = DateTime.Now;


				// ugotovimo, če so v mapi s testi testni razredi
				int versionTestClasses					= 1;
			    string verzijaTestnihPrimerov			= "V/I";
				// DetectTestClasses can replace testClassPattern through ref with a pattern found
				// in the tests folder. The changed pattern is the one later handed to
				// TestWithTestClasses for every student.
				bool foundTestClasses					= DetectTestClasses(mapaTestiranje, ref testClassPattern);
				if (foundTestClasses) {
						versionTestClasses				= 2;
				    verzijaTestnihPrimerov				= "test classes";
				}

				// izpis parametrov ocenjevanja
				Common.IzpisiParametreOcenjevanja (studenti_na_disku.Count, Student.MaxMoznoSteviloTock, Student.SortByAttribute,
					ime_dn, nastavitev_kopiranje_programa, brez_šifrantov, izpuscenihVrstic, podatki.MatchingData, 
					verzijaTestnihPrimerov, workers);

				// izpiši podatke ukazne postavke TJ
				Console.WriteLine ("[Testi]:     {0}", mapaTestiranje);
				Console.WriteLine ("[Rezultati]: {0}", mapaResults);
				Console.WriteLine ();

				// The colour in effect before the table is saved so each row can switch back to it
				// after colouring its score.
				ConsoleColor foreground = Console.ForegroundColor;
				Common.IzpisiGlavoOcenjevanja (Parametri.CmdWidth);

				int   stevec  = 0;
				double skupaj = 0;
				double vsota  = 0;

				// zadnjice is a three-slot window of student folder names: previous, current and
				// next. For folders A, B, C it holds [null, A, B] at A, [A, B, C] at B and [B, C,
				// null] at C, because the next slot is null past the end of the range.
				string[] zadnjice = new string[3];

					// ali se izvede ocena le ene naloge
					if (assessmentCaseGiven && (assessmentCaseStart < 1 || assessmentCaseStart > studenti_na_disku.Count)) {
						Console.WriteLine ("[Napaka]: naloga studenta {0} ne obstaja!", assessmentCaseStart);
						return;
				}

				// ali se ocenjuje interval studentov
				if (assessmentIntervalGiven && (assessmentInterval [0] < 1 || Math.Max(assessmentInterval [0], assessmentInterval [1]) > studenti_na_disku.Count)) {
						Console.WriteLine ("[Napaka]: interval studentskih nalog {0}-{1} je izven meja!", assessmentInterval [0], assessmentInterval [1]);
						return;
				}

				// zacetek and konec form a zero-based, half-open range over the student list.
				// Student 4 gives 3 to 4, and interval 3-7 gives 2 to 7, which covers students 3
				// to 7. When both are given, the interval is applied last and wins.
				int zacetek  = 0;
				int konec    = studenti_na_disku.Count;
				if (assessmentCaseGiven) {
						zacetek = assessmentCaseStart-1;
						konec   = assessmentCaseStart;
				}

				if (assessmentIntervalGiven) {
					zacetek = assessmentInterval[0]-1;
					konec   = assessmentInterval [1];
					}

				for (int i = zacetek; i < konec; i++) {

						// When no program file is found in the student folder, the default program
						// name is used. The file may then not exist, and TestInputOutputProcedure
						// reports it and returns null.
						string candidateFileName = Files.AcquireProgramName (studenti_na_disku [i].Path, Parametri.ProgramExtension);
						if (candidateFileName == null) {
								candidateFileName = Parametri.DefaultStudentProgramName;
					}

						string candidateFilePath = Path.Combine (studenti_na_disku [i].Path, candidateFileName);
						// Each student gets a results subfolder named after their own folder, so
						// reports of different students do not overwrite each other.
						string mapaRez			   = Path.Combine (mapaResults, studenti_na_disku [i].Mapa);
						zadnjice [0] = zadnjice [1];
						zadnjice [1] = studenti_na_disku [i].Mapa;
						zadnjice [2] = (i + 1 < konec) ? studenti_na_disku [i + 1].Mapa : null;

						ProcessResult[] rezultatiTestov = null;
						ConsoleColor barva = Console.ForegroundColor;
					
	                    Common.IzpisiPostavkoStudent (i + 1, studenti_na_disku [i], false);
						// With test classes, the whole student folder is the source, because
						// TestWithTestClasses copies the project files from it. The I/O branch
						// below passes the single program file instead.
						if (foundTestClasses) {
						
						CompileParameters prevajanjeParam = new CompileParameters (studenti_na_disku [i].Path,
							jdkId, javacOptions, javaOptions, izvedbaProgramov, timeout);
						TestParameters testiranjeParam = new TestParameters (mapaTestiranje, 
							mapaRez, singleTest, singleTestIndex, intervalTest, 
							testniInterval, testInterval, workers);
						ReportParameters poročanjeParam = new ReportParameters (Echo.Limited, i + 1, zadnjice, brezHtmlPorocila);

							// 2. rezultati razredi:  testiranje z testnimi razredi
							rezultatiTestov = TestWithTestClasses(testClassPattern, prevajanjeParam, testiranjeParam,poročanjeParam);

						// prikaz rezultatov na konzolo
						if (rezultatiTestov == null || rezultatiTestov.Length == 0) {
							Console.ForegroundColor = ConsoleColor.Red;
							Console.WriteLine ("[tj: interna napaka]");
						} else {
							// The score is the sum of Ocena over the results that exist. The count
							// is the number of non-null slots, so tests outside a selected range
							// or stopped by an exception count in neither.
							studenti_na_disku [i].VsotaIzvedenih = SestejTocke (rezultatiTestov);
							studenti_na_disku [i].StIzvedenih    = SteviloIzvedenihTestov (rezultatiTestov);

							// A row turns green only when at least one test ran and the points
							// equal the count. For example, 5 tests with 5.0 points is green, and
							// 5 tests with 4.5 points is not.
							if (studenti_na_disku [i].StIzvedenih > 0 && studenti_na_disku [i].VsotaIzvedenih == studenti_na_disku [i].StIzvedenih) {
								barva = ConsoleColor.Green;
							}

							Console.WriteLine ();
							Common.IzpisiPostavkoOcena (i+1, studenti_na_disku [i], true, true, barva, foreground);
						}
						// skupaj collects the tests' points and vsota the student's SteviloTock
						// value. They are summed for every student in the range, including the
						// internal-error case.
						skupaj 	+= studenti_na_disku [i].VsotaIzvedenih;
						vsota 	+= studenti_na_disku [i].SteviloTock();

						Console.ResetColor ();
	                } else {
							// I/O testiranje

						CompileParameters prevajanjeParam = new CompileParameters (candidateFilePath,
							jdkId, javacOptions, javaOptions, izvedbaProgramov, timeout);
						TestParameters testiranjeParam = new TestParameters (mapaTestiranje, 
							mapaRez, singleTest, singleTestIndex, intervalTest, 
							testniInterval, testInterval, workers);
						ReportParameters poročanjeParam = new ReportParameters (Echo.Limited, i + 1, zadnjice, brezHtmlPorocila);

							rezultatiTestov = TestInputOutputProcedure(
													prevajanjeParam,	// parametri izvedbe
													testiranjeParam,	// parametri testa
													poročanjeParam);	// parametri porocanja

						// shrani program studenta v mapo rezultatov studenta
						if (nastavitev_kopiranje_programa) {
							try {
									File.Copy(candidateFilePath, Path.Combine (mapaRez, Path.GetFileName(candidateFilePath)), true);
							} catch (Exception ex) {
									Console.WriteLine("\n[Napaka]: kopiranje progama za studenta {0} ni uspelo... {1}", 
									studenti_na_disku[i].Mapa, ex.Message);
							}
						}
						// An empty array means a compile error. A null result falls through to the
						// else branch, where summing and counting the tests both give 0.
						if (rezultatiTestov != null && rezultatiTestov.Length == 0) {
							// program se ni prevedel

								studenti_na_disku [i].CompileError			= true;
								studenti_na_disku [i].VsotaIzvedenih		= 0;
								studenti_na_disku [i].StIzvedenih			= 0;
								barva										= ConsoleColor.Red;
								Common.IzpisiPostavkoOcena (i+1, studenti_na_disku [i], false, true, barva, foreground);
						} else {
								studenti_na_disku [i].VsotaIzvedenih = SestejTocke (rezultatiTestov);
								studenti_na_disku [i].StIzvedenih    = SteviloIzvedenihTestov (rezultatiTestov);
							Console.ResetColor ();
							if (studenti_na_disku [i].StIzvedenih > 0 && studenti_na_disku [i].VsotaIzvedenih == studenti_na_disku [i].StIzvedenih) {
								barva = ConsoleColor.Green;
							}
							Console.WriteLine ();
							Common.IzpisiPostavkoOcena (i+1, studenti_na_disku [i], true, true, barva, foreground);
						}
						skupaj 	+= studenti_na_disku [i].VsotaIzvedenih;
						vsota  	+= studenti_na_disku [i].SteviloTock();

						Console.ResetColor ();
					}

					Console.ResetColor ();
					// stevec counts every student processed in the range, including those with
					// compile or internal errors. It is the divisor of both averages below.
					stevec++;
				}

				// povprečja
				double povprecje 	  = skupaj / stevec;
				// Both averages divide the totals by the number of students processed. For
				// example, totals of 45 and 90 over 10 students give 4.5 and 9.0.
				double povprecjeTock  = vsota  / stevec;
				DateTime endTime = DateTime.Now;

				// izpis noge ocenjevanja
				Common.IzpisiNogoOcenjevanja (Parametri.CmdWidth, povprecje, povprecjeTock, startTime, endTime);


                   // ustvarjanje poročila o ocenjevanju studentov
                string porociloOcenjevanja = Path.Combine(mapaResults, Parametri.HtmlAssessmentReportName);
                string porociloOcenjevanjaCsv = Path.Combine(mapaResults, Parametri.CsvAssessmentReportName);

                // če obstaja stara datoteka --> zbriši jo
                if (File.Exists(porociloOcenjevanja) && porociloOcenjevanja.EndsWith(Parametri.HtmlAssessmentReportName)) {
						// The old HTML assessment report is removed before a new one is written.
						// The EndsWith check limits Delete to a path that ends in the report's own
						// file name, and a failed delete is only a warning.
						try {
							File.Delete (porociloOcenjevanja);
						} catch (Exception) {
							Console.WriteLine ("[Warning]: datoteka <{0}> ni bila zbrisana", Parametri.HtmlAssessmentReportName);
						}
					}


				// The HTML report and the Moodle CSV are written only together, and both are
				// skipped when HTML reports are turned off.
				if (!brezHtmlPorocila) {
						HtmlAssessmentReport ocena  = new HtmlAssessmentReport(porociloOcenjevanja, porociloOcenjevanjaCsv,
						mapaResults, studenti_na_disku, versionTestClasses, ime_dn, brez_šifrantov);
					ocena.generate();
						ocena.generateMoodleCsv();
					}
	                // Exit code 0 ends the process here, whatever the scores were, so the
	                // program-testing code below is reached only outside assessment mode.
	                Environment.Exit (0);

			}

			// DEL6: testiranje programov
			// ========================================================================

			string mapa  = args [0];

				// Outside assessment, each test's result is printed on its own line. The sequence
				// number -1 and the null ID mark a report that does not belong to a student row,
				// and the flag for showing times is passed only here.
				ReportParameters poročanjeParams = new ReportParameters(Echo.On, -1, null, brezHtmlPorocila, prikaziCaseIzvajanja);

			// A folder is tested with test classes and needs a tests folder. Anything else is
			// treated as a single program file tested with input and output files.
			if (Common.MapaAliDatoteka(mapa).Equals ("mapa")) {

				if (args.Length < 2) {
					Console.WriteLine ("[Napaka]: manjka pot do mape s testi.");
					return;
				}

				// pogoj po obstoju testnih razredov v lokaciji z navodili
				// zaznamo testne razrede in izvedemo testiranje
				var mapaTesti   = args [1];

				// The default results folder is the same one under the temp folder as in the other
				// modes, so runs without a third argument reuse it.
				var mapaResults = Path.Combine (zacasnaMapa, defaultMapaResults);
				if (args.Length == 3) {
					mapaResults = args [2];
				}

					CompileParameters prevajanjeParams = new CompileParameters (mapa, jdkId, javacOptions, javaOptions, izvedbaProgramov, timeout);
					TestParameters testiranjeParams    = new TestParameters (mapaTesti, mapaResults, singleTest,
					singleTestIndex, intervalTest, testniInterval, testInterval, workers);


					// The measured time covers the whole test-class run, including copying into
					// worker folders, compilation and report writing.
					Stopwatch time = Stopwatch.StartNew();
					ProcessResult[] rezultati = TestWithTestClasses(testClassPattern, prevajanjeParams, testiranjeParams, poročanjeParams);
					time.Stop();
					var trajanje = time.ElapsedMilliseconds;

				if (prikaziCaseIzvajanja)
				    Console.WriteLine ("Cas: {0:#,###,###.##}", Common.FormatTime(trajanje));

				if (rezultati == null) {
					return;
				}

				if (rezultati.Length == 0) {
					return;
				}


				return;
			}

			// testiranje posameznega programa

			// prepriči se da je ime programa na poti ok (pripni končnico na ime)
			mapa = args [0];
			// IndexOf finds the dot and extension anywhere in the name. So a name that already
			// contains it, such as Naloga.java when the extension is java, is left as it is, and
			// Naloga becomes Naloga.java.
			if (mapa.IndexOf ("." + programExtension) == -1) {
				mapa = mapa + "." + programExtension;
			}


			// privzeto ime mape testnih podatkov je "<ime programa>_testi"
			string mapaTestov = mapa.Replace ("." + programExtension, "") + defaultMapaTesti;
			// The default tests folder is the program name without its extension plus _testi, so
			// with extension java, Naloga.java gives Naloga_testi. Replace removes every
			// occurrence of the dot and extension, not only the last one.
			if (args.Length > 1) {
				mapaTestov = args [1];
			}


			// privzeto ime mape /%temp%/results
			string mapaResults1    = Path.Combine (zacasnaMapa, defaultMapaResults);
			// As in the folder mode, a third positional argument replaces the default results
			// folder under temp.
			if (args.Length == 3) {
				mapaResults1 = args [2];
			}
	
             CompileParameters prevajanjeParams1    = new CompileParameters (mapa, jdkId, javacOptions, javaOptions, izvedbaProgramov, timeout);
             TestParameters testiranjeParams1       = new TestParameters (mapaTestov, mapaResults1, singleTest, 			
				 singleTestIndex, intervalTest, testniInterval, testInterval, workers);

				Stopwatch time1 = Stopwatch.StartNew();
				// The timed span includes compilation, since TestInputOutputProcedure compiles the
				// program before running any test.
				TestInputOutputProcedure(prevajanjeParams1, testiranjeParams1, poročanjeParams);

				time1.Stop();
				var trajanje1 = time1.ElapsedMilliseconds;

				if (prikaziCaseIzvajanja)
					Console.WriteLine("Cas: {0:#,###,###.##}", Common.FormatTime(trajanje1));

			}

		/// <summary>
		/// Zamenja oznake {%class_path} in {%class_file} v opcijah interpreterja.
		/// </summary>
		/// <returns>opcije interpreterja ali null</returns>
		/// <param name="interpreterStub">Predloga opcij.</param>
		/// <param name="classPath">Classpath.</param>
		/// <param name="className">Ime razreda.</param>
		public static string ProcessInterpreterOptions (string interpreterStub, string classPath, string className) {
			// No template means no options. Callers then get null, not an empty string.
			if (interpreterStub == null || interpreterStub.Length == 0)
				return null;

			// For example, the template -cp {%class_path} {%class_file} with classPath . and
			// className Main gives -cp . Main.
			string options = interpreterStub.Replace ("{%class_path}", classPath);
			options = options.Replace ("{%class_file}", className);
			// Any {% that is still left means an unknown placeholder. It is reported, but the
			// options are still returned and used as they are.
			if (options.IndexOf ("{%") != -1)
				Console.WriteLine ("[Napaka]: interpreter options '{0}'.", options);
			return options;
		}

		// 2. 
		// in/out testiranje enega testnega primera
		private static int executeIOTestCaseWorker(CompileParameters execParams, TestParameters testParams,
													string classFile, string executable,
													int iTestCase, string testFile,
													bool inputDetected, Echo echo,
													ProcessResult[] rezultatiTestov) { 

			// Runs the compiled program for one test file and compares its output with the
			// matching reference file. The ProcessResult goes into slot iTestCase of
			// rezultatiTestov. It returns 1 only when the output matched, and 0 otherwise,
			// including when an exception stopped the run before the result was stored.
			bool success = false;
			int timeout = execParams.ExecutionTimeout;
			string sourceProgram = execParams.SourceProgram;
			string javaOptions   = execParams.InterpreterOptions;

			string testsFolder   = testParams.TestsFolder;
			string resultsFolder = testParams.ResultsFolder;

			ProcessStartInfo procStartInfo = new ProcessStartInfo ();

			// dodatni parametri JRE in classpath
			string path = Path.GetDirectoryName (sourceProgram);
			// When the source has no folder part, the classpath is ".". Otherwise the folder is
			// made absolute before quoting, so the classpath does not depend on the working
			// directory set below.
			string quotedPath = Files.QuotedPath(path);
			if (quotedPath.Trim().Equals(""))
				quotedPath = ".";
			if (quotedPath != ".") {
				quotedPath = Files.QuotedPath (Path.GetFullPath (path));
			}

			string interpreterOptions = ProcessInterpreterOptions(
										javaOptions,	// nastavitve iz paketa
										quotedPath,		// pot za classpath
										classFile);		// razredi za classpath

			procStartInfo.Arguments = interpreterOptions;

			// delovna mapa programa
			string pwd = Path.GetDirectoryName (sourceProgram);
			// The working directory is the source's folder with a trailing separator. An empty
			// folder part leaves it empty, and the process then starts in this program's current
			// directory.
			if (!pwd.Trim ().Equals (""))
				pwd += Path.DirectorySeparatorChar;

			procStartInfo.WorkingDirectory = pwd;

			// nastavitve zagona programa
			procStartInfo.FileName = executable;
			procStartInfo.UseShellExecute 			   = false;
			procStartInfo.WindowStyle 				   = ProcessWindowStyle.Hidden;

			// preusmeritev vhoda in izhoda
			procStartInfo.RedirectStandardInput = true;
			// Stdin is redirected so the test input can be written to the process. Stdout and
			// stderr are redirected so the event handlers can collect them line by line.
			procStartInfo.RedirectStandardOutput = true;
			procStartInfo.RedirectStandardError  = true;

			// izvajanje programa
			try {

				Process proc = new System.Diagnostics.Process {
					StartInfo = procStartInfo,
					EnableRaisingEvents = true
				};

				// The handlers are static and write to the shared static fields. They are attached
				// before Start, so no line can arrive without a handler.
				proc.OutputDataReceived +=  new DataReceivedEventHandler (TestOutputHandler);
				proc.ErrorDataReceived  +=  new DataReceivedEventHandler (TestErrorHandler);
				proc.Exited 			+=  new EventHandler  (TestExitHandler);

				proc.Start ();

				// prenos vhodnih podatkov
				StreamWriter inputStream = proc.StandardInput;

				// The shared fields are reset after Start but before the asynchronous reads begin.
				// This way no handler has run yet, and no text from an earlier test is carried
				// over.
				outputLines = 0;
				errorLines = 0;
				candidateOutput = "";
				stdErrorOutput = "";

				// zagon asinhronega branja
				proc.BeginOutputReadLine ();
				proc.BeginErrorReadLine ();


				bool timeouted 			= false;
				bool abnormalExit		= false;
				bool streamException	= false;

				// zagon kontrolerja casa izvajanja
				ProcessChecker checker   = new ProcessChecker(proc, iTestCase + 1, SystemInfo.IsLinux, timeout);
				// The checker watches this process on its own thread, using the 1-based test
				// number and the timeout. It is stopped and joined only after the output file has
				// been written, and it then reports whether it saw a timeout.
				Thread procCheck 		 = new Thread(new ThreadStart(checker.CheckProcessStatus));
				procCheck.Start ();

				// prenos vhodnih podatkov na stdin procesa
				string input = null;
				// The whole input file is written at once, and stdin is then closed, so the
				// program sees the end of its input after the last line.
				if (inputDetected) {
					string inputFile = testFile;
					StreamReader sr3 = new StreamReader (inputFile);
					input = sr3.ReadToEnd ();
					sr3.Close ();

					// v linuxu je ta nacin iz nekega razloga sprozil izjemo v sistemu
					if (SystemInfo.IsLinux) {
						try {
							inputStream.AutoFlush = true;	// brez tega se program lahko ustavi
							inputStream.Write (input);
							inputStream.Close ();
						} catch (IOException) {
							// When writing to stdin fails on Linux, the test still goes on to be
							// judged. Only the later proc.Close is skipped.
							streamException = true;
						}	
					} else {
						inputStream.Write (input);
						inputStream.Close ();
					}
				}

				// cakanje na konec procesa
				proc.WaitForExit ();
				// The parameterless WaitForExit above also waits for the asynchronous reads to
				// finish, so the output fields are complete here. A positive exit code counts as a
				// timeout when it is 137 on Linux. Any other positive code is an abnormal exit,
				// and its stderr text is appended to the candidate output.
				int timeoutCode = proc.ExitCode;

				if (timeoutCode > 0) {
					if (SystemInfo.IsLinux && timeoutCode==137) {
						timeouted = true;
					} else {
						abnormalExit 		= true;
						candidateOutput     += stdErrorOutput;
					}
				}

				// referenčni izhod je v mapi s testi
				string testsPath     		= testsFolder;
				// The test number from the input file name links that file to its reference output
				// and to the candidate output file, which share the same number.
				string testFileName   			= Path.GetFileName (testFile);
				string testNumberString			= GetStevilkaTesta (testFileName);

				string referenceOutputPath 	= null;

				// pripravi referenčni izhod
				if (testsPath.EndsWith (Path.DirectorySeparatorChar.ToString())) {
					// The * in ReferenceOutputPattern is replaced by the test number. A tests path
					// that already ends in a separator is joined by plain concatenation, and any
					// other path goes through Path.Combine.
					referenceOutputPath = testsPath + Parametri.ReferenceOutputPattern.Replace("*", testNumberString);
					Console.WriteLine ("1 " + referenceOutputPath);
				} else {
					referenceOutputPath = Path.Combine (testsPath, Parametri.ReferenceOutputPattern.Replace("*", testNumberString));
					Console.WriteLine ("2 " + referenceOutputPath);
				}

            // A missing reference file makes StreamReader throw. The outer catch then prints the
            // stack trace, and the result slot stays null, so the test is counted as not run.
            StreamReader srr = new StreamReader (referenceOutputPath);
				string referenceOutputContent = srr.ReadToEnd ();
				srr.Close();

				// poenotenje novih vrstic
				referenceOutputContent = referenceOutputContent.Replace ("\r\n", "\n");

				// pripravi kandidatov izhod
				string calculatedOutputPath = resultsFolder;
				if (!calculatedOutputPath.EndsWith (Path.DirectorySeparatorChar.ToString())) {
					calculatedOutputPath += Path.DirectorySeparatorChar;
				}

				calculatedOutputPath += Parametri.CandidateOutputPattern.Replace ("*", testNumberString);
				File.WriteAllText (calculatedOutputPath, candidateOutput);

				// ustavitev kontrolerja časa izvajanja
				checker.RequestStop ();
				// Join waits until the checker thread has ended, so processTimeouted is read only
				// after the checker has stopped.
				procCheck.Join ();
				bool procesTimeouted = checker.processTimeouted ();

				// izpis podatkov o testu na konzolo
				if (echo == Echo.On)
					Console.Write (Path.GetFileName (testFile) + "... ");

				// uredi vsebino kandidatovega izhoda
				candidateOutput = candidateOutput.Replace ("\r\n", "\n");

				ConsoleColor foreground = Console.ForegroundColor;
				ConsoleColor rezultatTestaColor = Console.ForegroundColor;
				int rezultatTesta = 0;
				// The order sets precedence. A match counts only without a timeout or abnormal
				// exit. Either timeout signal wins over an abnormal exit, and what remains is an
				// output mismatch.
				if (!procesTimeouted && !timeouted && !abnormalExit && candidateOutput.Equals(referenceOutputContent)) {
					success			= true;
					rezultatTesta	= ProcessResult.OK;
					Console.ForegroundColor = ConsoleColor.Green;
					if (echo == Echo.On)
						Console.WriteLine ("OK");
					else if (echo == Echo.Limited)
								rezultatTestaColor = ConsoleColor.Green;
				} else if (procesTimeouted || timeouted) {
					rezultatTesta = ProcessResult.TimeOut;
					Console.ForegroundColor = ConsoleColor.Magenta;
					if (echo == Echo.On)
						Console.WriteLine ("Timeout");
					else if (echo == Echo.Limited)	rezultatTestaColor = ConsoleColor.Magenta;
				} else if (abnormalExit) {
					rezultatTesta = ProcessResult.RuntimeErrorInUserCode;
					Console.ForegroundColor = ConsoleColor.Yellow;
					if (echo == Echo.On)
						Console.WriteLine ("Napaka med izvajanjem");
					else if (echo == Echo.Limited) rezultatTestaColor = ConsoleColor.Yellow;
				} else {
					rezultatTesta = ProcessResult.OutputNotMatch;
					Console.ForegroundColor = ConsoleColor.Red;
					if (echo == Echo.On)
						Console.WriteLine ("Napaka");
					else if (echo == Echo.Limited) rezultatTestaColor = ConsoleColor.Red;
				}

				// In the compact layout each test prints as its 1-based number in brackets,
				// coloured by result. A new line indented by five spaces starts before every test
				// whose zero-based index is a multiple of CmdStTestovNaVrstico, starting at index
				// 0.
				if (echo == Echo.Limited) {
					if (iTestCase < 10) Console.Write (" ");
					if (iTestCase % Parametri.CmdStTestovNaVrstico == 0) 
						Console.Write ("\n{0,5}", "");
						Console.ForegroundColor = foreground;
						Console.Write ("[");
						Console.ForegroundColor = rezultatTestaColor;
						Console.Write ("{0}", (iTestCase+1));
						Console.ForegroundColor = foreground;
						Console.Write ("]");
				}

				Console.ResetColor ();
              
			    // The input text is stored as null when the test has no input file. The candidate
			    // and reference texts are stored after newline normalisation.
			    rezultatiTestov[iTestCase] = new ProcessResult(rezultatTesta, Path.GetFileName(testFile), input,
					SourceCode.None, candidateOutput, referenceOutputContent);
				
				try {
					// After a stdin write failure on Linux the process object is left unclosed.
					// Any error while closing is only printed.
					if (!streamException) proc.Close();
				} catch (Exception ex) {
					Console.WriteLine ("[Napaka | ExecuteIOTestCase | proc.close]: " + ex.StackTrace);
				}

			} catch (Exception ex) {
				Console.WriteLine ("[Napaka | ExecuteIOTestCase | exec]: " + ex.StackTrace);
			}
			return success ? 1 : 0;
		}

		// testiranje z vhodno/izhodnimi datotekami
		private static ProcessResult[] TestInputOutputProcedure( CompileParameters  compileParams, 
			TestParameters testParams, ReportParameters  reportParams) {
				// 1. priprava
				// ================================================================
				// raztašamo vhodne argumente
				string path					  = compileParams.SourceProgram;
				// Compiles the program once, then runs the numbered tests in batches on worker
				// threads and reports. It returns null when setup fails, an empty array on a
				// compile error, and otherwise one slot per test file. Slots outside the selected
				// range stay null.
				string javaFileName			  = compileParams.SourceFileName;
				string prevajalnik 			  = compileParams.Compiler;
				string javacOptions		      = compileParams.CompilerOptions;
				string interpreter 			  = compileParams.Interpreter;
				string javaOptions 			  = compileParams.InterpreterOptions;
				int    izvedba_programa       = compileParams.ExecutionType;
				int    timeout				  = compileParams.ExecutionTimeout;

				string mapaTestiranje		  = testParams.TestsFolder;
				string mapaRezultati		  = testParams.ResultsFolder;
				bool   singleTest			  = testParams.SingleTestCase;
				int    singleTestIndex		  = testParams.TestCaseNumber;
				bool   intervalTest			  = testParams.IntervalTestCase;
				Interval testInterval		  = testParams.TestniInterval;
				int    workers				  = testParams.NumberOfWorkerThreads;

				Echo   echo					  = reportParams.Echo;
				int    procesnaSt			  = reportParams.ReportSequence;
				string[] zaznamProcesa		  = reportParams.ReportID;
				bool   brezHtmlPorocila        = reportParams.WithoutHtmlReport;

				// predpostavimo da ima testni primer datotečne vhode
				bool inputTests = true;
				// The results folder is created when missing, and an earlier HTML report with the
				// expected name is deleted. This happens before the source file check, so the
				// folder exists even when the program is missing.
				string porociloPath = Path.Combine (mapaRezultati, Parametri.HtmlReportName);
				if (!Directory.Exists(mapaRezultati)) {
						DirectoryInfo i = Directory.CreateDirectory (mapaRezultati);
				}

				if (File.Exists(porociloPath) && porociloPath.EndsWith(Parametri.HtmlReportName)) {
						try {
							File.Delete (porociloPath);
						} catch (Exception) {
							Console.WriteLine ("[Warning]: datoteka <{0}> ni bila zbrisana", Parametri.HtmlReportName);
						}
					}

				// pripravimo ukazno vrstico prevajalnika
				// privzeta pot prevedenega razreda
				string pathExecutable = Path.Combine ( Path.GetDirectoryName(path), 
										Path.GetFileNameWithoutExtension(path));

				// javac runs in this program's current directory, so the source path passed to it
				// must be valid from there.
				string currentDir	  = Directory.GetCurrentDirectory ();
				JDKI jdkId			  = compileParams.JDK;

				// The compiler line is the processed extra options, then a space only when options
				// exist, then the quoted source path. With no options it is just the quoted path.
				string addOptJava	  = JavaFile.ProcessCompilerOptions(javacOptions, path);
				string options		  = string.Format ("{0}{1}{2}", addOptJava, (addOptJava == null ? "" : " "), Files.QuotedPath(path));


				// A missing source file ends the process when one program is tested; in assessment
				// mode only this student is left without results.
				if (!File.Exists(path)) {
					Console.WriteLine ("[Napaka]: datoteka <"+ path+ "> ne obstaja.");
					if (echo == Echo.On) Environment.Exit(1);
					return null;
				}

				// priprava procesa javac
				ProcessStartInfo procCompInfo = new ProcessStartInfo();
				// Only stderr is redirected, because compile errors are read from there. Compiler
				// stdout goes straight to the console.
				procCompInfo.Arguments   	  = options; 
				procCompInfo.WorkingDirectory = currentDir;
				procCompInfo.FileName		  = prevajalnik;
					procCompInfo.UseShellExecute  = false;
				procCompInfo.WindowStyle  	  = ProcessWindowStyle.Hidden;
				procCompInfo.CreateNoWindow   = true;
					procCompInfo.RedirectStandardOutput = false;
					procCompInfo.RedirectStandardError = true;

				int  compiled 		= 0;

				if (echo == Echo.On) {
					Console.Write ("[{0}] {1}... ", compileParams.JDK.ProductVersion, javaFileName);
				}

                    try {
                        using (Process compiler = Process.Start(procCompInfo)) {
						// Stderr is read to its end before waiting, so javac cannot stall on a
						// full error pipe. The timeout passed to WaitForExit is in milliseconds.
						string strErrors = compiler.StandardError.ReadToEnd();
                            compiler.WaitForExit(timeout);
                            compiled = compiler.ExitCode;
                            // A positive exit code is a compile error. The error report is written
                            // and an empty array is returned, which the assessment loop records as
                            // CompileError with zero points.
                            if (compiled > 0)
                            {
                            if (echo == Echo.On) {
									Console.WriteLine("[napaka : {0}]\n", compiled);
									PrintChars ('-', 38, true);
									Console.WriteLine (strErrors);
									PrintChars ('-', 38, true);
								}

								HtmlReport.generateCompileError (porociloPath, javaFileName, strErrors,
								timeout, procesnaSt, zaznamProcesa);
								return new ProcessResult[]{};
                            }
                        }
                    } catch (Exception ex)
                    {
                        // Failing to start the compiler at all, for example because the configured
                        // compiler is not found, ends the whole process with code 1, even in
                        // assessment mode.
                        compiled = -1;
						Console.WriteLine("[Napaka | process.javac]: " + ex.Message);
						Environment.Exit (1);
                    }
	
					if (echo == Echo.On) {
						Console.WriteLine ("[OK]\n");
					}
	

				// 2. umeritev testnih podatkov
				// ================================================================

				// preveri ali imamo vhode
				int steviloVhodov  		 = -1;
				// Input files are looked for by the current name pattern first. The legacy pattern
				// is used only when the first finds none.
				string[] datotekeVhodov  = Files.GetTestFiles(mapaTestiranje, Parametri.VhodPattern);
				// ce ni datotek z vzorcem imena vhodov, se vzamejo *.in
				if (datotekeVhodov == null || datotekeVhodov.Length == 0) {
					datotekeVhodov  = Files.GetTestFiles (mapaTestiranje, Parametri.LegacyVhodPattern);
				}

				if (datotekeVhodov == null || datotekeVhodov.Length == 0) {
					steviloVhodov = 0;
				} else {
					steviloVhodov = datotekeVhodov.Length;
				}

				// preveri ali imamo argumente
				int steviloArgumentov 	  = -1;
				// Argument files are optional. When present, there must be exactly one per input
				// file, or the run stops with null.
				string[] vhodArgumenti 	  = Files.GetTestFiles (mapaTestiranje, Parametri.VhodArgumentPattern);

				string[] parametriProgramov = new string[steviloVhodov];
				if (vhodArgumenti == null || vhodArgumenti.Length == 0) steviloArgumentov = 0;
				else steviloArgumentov = vhodArgumenti.Length;
				if (steviloArgumentov != 0 && steviloVhodov != steviloArgumentov) {
					Console.WriteLine ("[Opozorilo]: stevilo testnih vhodov ({0}) in argumentov programa ({1}) ne sovpada...",
						steviloVhodov, steviloArgumentov);
					return null;
				}

				if (vhodArgumenti != null && vhodArgumenti.Length > 0) {
					// branje argumentov programa iz datotek
					for (int i = 0; i < vhodArgumenti.Length; i++) {
						try {
							// Argument files are matched to inputs by position in the returned
							// arrays. A file that cannot be read gives that test an empty argument
							// string.
							parametriProgramov[i] = File.ReadAllText (vhodArgumenti [i]);
						} catch (Exception) {
							Console.WriteLine ("[Napaka]: branje iz datoteke paramatrov {0}.", i);
							parametriProgramov[i] = "";
						}
					}
				}


				// glava
				if (echo == Echo.On) {
					// The header is printed only for a full run on the console. A single test
					// prints its own detailed output at the end instead.
					if (!singleTest) {
						if (mapaTestiranje.Equals (mapaRezultati)) {
							{
								Console.WriteLine ("testi, rezultati: '{0}'\n", mapaTestiranje);
							}
						} else {
							Console.Write("[{0}]", workers);
							Console.WriteLine ("[rezultati]: {0}\n", mapaRezultati);
						}
					}
				}



				// Without input files, the reference outputs become the test list, and the program
				// runs with no input written to stdin. Each test then gets an empty argument slot.
				if (steviloVhodov == 0) {
					// preverimo da obstajajo referenčni izhodi
					if (steviloVhodov == 0)
						inputTests = false;

					string[] testFiles = Files.GetTestFiles(mapaTestiranje, Parametri.ReferenceOutputPattern);
					if (testFiles == null || testFiles.Length == 0) {
						Console.WriteLine ("[Opozorilo]: v mapi <" + mapaTestiranje + "> ni testnih primerov!");
						return null;
					}
					datotekeVhodov  = testFiles;
					steviloVhodov   = testFiles.Length;
					parametriProgramov = new string[steviloVhodov];
				}

				// preveri ali se testira en primer ali cel sklop
				if (singleTest && singleTestIndex > steviloVhodov) {
					Console.WriteLine ("[Napaka]: testni primer st. {0} ne obstaja!", singleTestIndex);
					return null;
				}

				// ali se testira interval testov
				if (intervalTest && Math.Max(testInterval.Start, testInterval.End) > steviloVhodov) {
					Console.WriteLine ("[Napaka]: testni interval {0}-{1} je zunaj meja!", testInterval.Start, testInterval.End);
					return null;
				}

				ProcessResult[] rezultatiTestov = new ProcessResult[steviloVhodov];

				// Execution type 1 runs the interpreter with the class name. Any other type runs
				// the compiled file at the source path without its extension.
				string executable = pathExecutable;
				if (izvedba_programa == 1)
					executable = interpreter;

				// niti za testne primere
				string imeRazreda 	    = Path.GetFileNameWithoutExtension(path).Replace (".java", "");
				// The thread array is reused for every batch, and only its first steviloTestov
				// entries are filled each time.
				Thread[] t 		    = new Thread[workers];
				ThreadWorkerTestCase[] testRunns  	= new ThreadWorkerTestCase[datotekeVhodov.Length];
				int uspesnih			= 0;
				int izvedenih			= 0;

				// The range is zero-based and half-open. For example, interval 3-5 gives 2 to 5,
				// which covers tests 3, 4 and 5, and a single test 4 gives 3 to 4.
				int interval_s		= 0;
				int interval_e		= datotekeVhodov.Length;
				if (intervalTest) {
					interval_s = testInterval.Start - 1;
					interval_e = testInterval.End;
				} else if (singleTest) {
					interval_s = singleTestIndex - 1;
					interval_e = singleTestIndex;
				} 

				while (interval_s < interval_e) {


					// Each batch holds at most one test per worker. With 4 workers and 10 tests,
					// the batches are 4, 4 and 2.
					int steviloTestov = Math.Min (workers, interval_e - interval_s);
					for (int i = 0; i < steviloTestov; i++) {
						int indexCounter = interval_s + i;
						string testFile	 		  = datotekeVhodov [indexCounter];		// testni primer
						string parameter 		  = parametriProgramov [indexCounter];	// argumenti programa
						// Each test gets its own worker object. All of them share rezultatiTestov,
						// and each writes only its own index.
						testRunns[indexCounter]   = new ThreadWorkerTestCase(compileParams, testParams, imeRazreda, executable,
							indexCounter, parameter, testFile, inputTests, rezultatiTestov);
						t [i]					  = new Thread(new ThreadStart(testRunns[indexCounter].start));
					}

					// zagon testov
					for (int i = 0; i < steviloTestov; i++) {
						t [i].Start ();
					}

					// sinhronizacija testov
					for (int i = 0; i < steviloTestov; i++) {
						// Every thread of the batch is joined before any result is printed, so
						// output appears in test order even though the tests finished in any
						// order.
						t [i].Join ();
					}

					// zaključek testov nastopi ko se vsi
					// testi zaključijo samo takrat se lahko nadaljuje
					// s procesom, ki je bil blokiran
					for (int i = 0; i < steviloTestov; i++) {
						int indexCounter = interval_s + i;

						if (echo == Echo.On) Console.Write (testRunns [indexCounter].ShortTestFileName() + "... ");
							ExecutionCode testRunResult = testRunns [indexCounter].TestSuccessCode();
						// Only ExecutionCode.OK counts as a success in this I/O path.
						if (testRunResult == ExecutionCode.OK) uspesnih++;
						long execTime = testRunns [indexCounter].IzvedbeniCas;

						ConsoleColor foreground = Console.ForegroundColor;
						ConsoleColor rezultatTestaColor = Console.ForegroundColor;
						rezultatTestaColor = TerminalResponse.ForegroundColor (testRunResult);
						Console.ForegroundColor = rezultatTestaColor;
						string msg = TerminalResponse.Text(testRunResult);
						if (echo == Echo.On) {
							Console.Write ("[");
							Console.Write (msg);
							Console.Write ("]");
							// Times are not shown for timeouts or runtime errors.
							if (reportParams.DisplayExecutionTimes && testRunResult != ExecutionCode.Timeout && testRunResult != ExecutionCode.RuntimeError) {
								Console.ForegroundColor = foreground;
								Console.Write ("  (" + execTime + " ms)");
							}
							Console.WriteLine ();
						} else if (echo == Echo.Limited) {
							if (indexCounter < 10) Console.Write (" ");
							if (indexCounter % Parametri.CmdStTestovNaVrstico == 0) 
								Console.Write ("\n{0,5}", "");
							Console.ForegroundColor = foreground;
							Console.Write ("[");
							Console.ForegroundColor = rezultatTestaColor;
								Console.Write ("{0}", (indexCounter + 1));
							Console.ForegroundColor = foreground;
							Console.Write ("]");
						}

						Console.ResetColor ();

						// izvedenih counts every test in the selected range, whatever its outcome.
						izvedenih++;

					}
					interval_s += steviloTestov;
				}


			// prikaz rezultata
			if (singleTest) {
				// A single test prints the detailed console view of its one result. No summary
				// line or HTML report is produced.
				ProcessResult reportTestCase  = rezultatiTestov [singleTestIndex - 1];
				HtmlReport.GenerateConsoleOutput(reportTestCase);
				return rezultatiTestov;
			}

			if (echo == Echo.On) {
				// izvedenih counts the tests that were actually run. If nothing ran it is 0 and the
				// division gives NaN.
				double c = Math.Round (100.0* (double)uspesnih/izvedenih, 1);
				Console.WriteLine ("\nRezutat: {0}/{1} ({2}%)", uspesnih, izvedenih, c);
			}
		
			// html poročilo
			if (!brezHtmlPorocila) {
				// The report receives the whole result array, including null slots outside the
				// selected range.
				HtmlReport poročilo = new HtmlReport(porociloPath, rezultatiTestov, timeout, javaFileName,
													procesnaSt, zaznamProcesa);
				poročilo.generate();
				if (echo == Echo.On) {
					if (!SystemInfo.IsLinux) {
						Console.WriteLine ("\nOgled rezultatov: {0}", Parametri.HtmlReportName);
					} else {
						Console.WriteLine ("\nPorocilo: {0}{1}", "file://", porociloPath);
					}
				}
			}
			return rezultatiTestov;
		}


		/// <summary>
		/// Executes the tests from testClass.
		/// </summary>
		/// <returns>The tests with test classes.</returns>
		/// <param name="testProgramPattern">Pattern of test programs.</param>
		/// <param name="compileParams">Compile parameters.</param>
		/// <param name="testParams">Test parameters.</param>
		/// <param name="reportParams">Parameters for report format.</param>
	    static ProcessResult[] TestWithTestClasses
			(string testProgramPattern, CompileParameters  compileParams, TestParameters testParams,
			ReportParameters reportParams)
		{
				// parameters for tests and report
				string path					  = compileParams.SourceProgram;
				// Returns null when the setup fails, and an empty array when the source path is
				// not a folder. Otherwise it returns one slot per test program found, with null
				// slots for tests outside the selected range.
				string prevajalnik			  = compileParams.Compiler;
				string javacOptions		      = compileParams.CompilerOptions;
				string interpreter      	  = compileParams.Interpreter;
				string javaOptions 			  = compileParams.InterpreterOptions;
				int    izvedba_programa       = compileParams.ExecutionType;
				int    timeout				  = compileParams.ExecutionTimeout;

				string mapaTestiranje		  = testParams.TestsFolder;
				string mapaRezultati		  = testParams.ResultsFolder;
				bool   singleTest			  = testParams.SingleTestCase;
				int    singleTestIndex		  = testParams.TestCaseNumber;
				bool   intervalTest			  = testParams.IntervalTestCase;
				Interval testInterval		  = testParams.TestniInterval;
				int    workers			      = testParams.NumberOfWorkerThreads;

				Echo   echo					  = reportParams.Echo;
				int    procesnaSt			  = reportParams.ReportSequence;
				string[] zaznamProcesa		  = reportParams.ReportID;
				bool   brezHtmlPorocila        = reportParams.WithoutHtmlReport;

				if (Directory.Exists(path)) {

					int stevecRazredov					= 0;
			// The pattern must contain a *. The text from the * onwards is used as the class-file
			// filter, so a pattern such as Test*.java gives *.java.
			int zvezdica = testProgramPattern.IndexOf ("*");
			if (zvezdica == -1) {
					Console.WriteLine ("[Napaka]: test program pattern error: {0}", testProgramPattern);
					System.Environment.Exit (1);
			}
			string testClassExtension  = testProgramPattern.Substring (zvezdica);
			// Files matching this filter in the tests folder are copied with the tests, so test
			// programs can read them from their worker folder.
			String providedTestsExtension = "*.data";

					// The project folder must contain at least one file with the test programs'
					// extension, or there is nothing to compile with the tests.
					String[] datotekeTestov				= Files.GetFilesWithExtension(path, testClassExtension);
					if (datotekeTestov == null || datotekeTestov.Length == 0) {
							Console.WriteLine ("V mapi <{0}> ni datotek {1}.", path, testClassExtension);
							return null;
					}

				// The check can fall back to a program pattern found in the folder; that pattern
				// is handed back and used for the test files from here on.
				bool providedTests 		= DetectTestClasses(mapaTestiranje, ref testProgramPattern);
				// When neither the given pattern nor a fallback finds test programs, the run
				// stops. The message names the pattern that was last tried.
				if (!providedTests) {
					if (mapaTestiranje.Equals (".")) {
						Console.WriteLine ("[Napaka]: v trenutni mapi ni testnih programov {0}.", testProgramPattern);
					} else {
						Console.WriteLine ("[Napaka]: v mapi <{0}> ni testnih programov {1}.", 
							mapaTestiranje, testProgramPattern);
					}
					return null;
				}		

				// privzeto so testi v trenutni mapi
				String[] calcTestFiles  = Files.GetTestFiles (mapaTestiranje, testProgramPattern);
					// The test count is the number of files matching the possibly replaced
					// pattern. Test numbers select from this array in the order it was returned.
					stevecRazredov					    = calcTestFiles.Length;
				// Only the upper bound is checked. For 8 test programs, test 9 is refused.
				if (singleTest && singleTestIndex > stevecRazredov) {
					Console.WriteLine ("[Napaka]: testni primer st. {0} ne obstaja!", singleTestIndex);
					return null;
				}

					// ali se testira interval testov
				if (intervalTest && Math.Max(testInterval.Start, testInterval.End) > stevecRazredov) {
					Console.WriteLine ("[Napaka]: testni interval {0}-{1} je zunaj meja!", testInterval.Start, testInterval.End);
					return null;
				}

					// 0. PRIPRAVA
					// ustvari začasne mape za obdelavo programa testov razredov v workers razredih
					string htmlReportPath = Path.Combine (mapaRezultati, Parametri.HtmlReportName);
					// A results folder that cannot be created ends the whole process, even during
					// an assessment run.
					if (!Directory.Exists(mapaRezultati)) {
						try {
							DirectoryInfo i = Directory.CreateDirectory(mapaRezultati);
						} catch (Exception ex) {
							Console.WriteLine("[Napaka]: mape {0} ni bilo mozno kreirati.\n{1}", mapaRezultati, ex.ToString());
							Environment.Exit (1);
						}
					}
				if (Directory.Exists(mapaRezultati)) {
					if (File.Exists(htmlReportPath) && htmlReportPath.EndsWith(Parametri.HtmlReportName)) {
						try {
							File.Delete (htmlReportPath);
						} catch (Exception) {
							Console.WriteLine ("[Warning]: datoteka <{0}> ni bila zbrisana", Parametri.HtmlReportName);
						}
					}
			}

					// Worker folder names are ThreadSubfolderName plus a two-digit number, so
					// worker 1 gives the suffix 01 and worker 12 gives 12. The folders sit inside
					// the results folder.
					string[] tempDirectoryNames = new string[workers];
					string[] tempDirectoryRunns = new string[workers];

				for (int thread = 0; thread < workers; thread++) {
					tempDirectoryNames [thread] = String.Format("{0}{1:00}", Parametri.ThreadSubfolderName, thread + 1);
					tempDirectoryRunns [thread] = Path.Combine (mapaRezultati, tempDirectoryNames [thread]);
				}

				// Every worker folder gets the full set of project files, test programs and data
				// files, so any worker can run any test. Existing files are overwritten.
				for (int thread = 0; thread < workers; thread++) {
					string mapa = tempDirectoryRunns [thread];
					if (!Directory.Exists (mapa)) {
						try {
							DirectoryInfo d = Directory.CreateDirectory (mapa);
						} catch (Exception ex) {
							Console.WriteLine ("[Napaka]: mape {0} ni bilo mozno kreirati.\n{1}", mapa, ex.ToString());
							Environment.Exit (1);
						}
					}

					// iskanje projekta in datotek testnih razredov
					DirectoryInfo source    	 = new DirectoryInfo(path);
					DirectoryInfo destination	 = new DirectoryInfo(mapa);

					// datoteke projekta
					Files.Copy(source, destination, testClassExtension, true);

					// testni programi
							DirectoryInfo sourceTests = new DirectoryInfo(mapaTestiranje);
					Files.Copy (sourceTests, destination, testProgramPattern, true);

					// podatkovne datoteke testov
							string[] dataFilesInSource = Files.GetFilesWithExtension(mapaTestiranje, providedTestsExtension);
					// Data files are copied only when the tests folder has some.
					if (dataFilesInSource != null) {
						Files.Copy (sourceTests, destination, providedTestsExtension, true);
					}
				}

				if (echo == Echo.On) {
					if (!singleTest) {
						// The short header is used when program, tests and results are all the
						// current folder or are all the same path. Otherwise the JDK version,
						// worker count and results folder are printed.
						if (path.Equals (".") && mapaTestiranje.Equals (".") && mapaRezultati.Equals (".")) {
							Console.WriteLine ("razredi, testi, rezultati: '{0}'\n", "trenutna mapa");
								} else if (path.Equals (mapaTestiranje) && mapaTestiranje.Equals (mapaRezultati)) {
							Console.WriteLine ("razredi, testi, rezultati: '{0}'\n", path);
						} else {
									Console.Write("[{0}][{1}]", compileParams.JDK.ProductVersion, workers);
									Console.Write(" rezultati: {0}", mapaRezultati);
									Console.WriteLine("\n");
						}
					}
				}

				// 1. test razredov 
					// ================================================================
					// rezultati testiranja
					ProcessResult[] processResults  = new ProcessResult[stevecRazredov];

					// vmesni rezultati testiranja znotraj izvedbenih sklopov
					double steviloUspesnihIzhodov	= 0.0;
					// These counters split the finished tests by outcome. Only the success total
					// feeds the summary line below.
					int stNapakPrevajanja           = 0;
					int stRuntimeLoopov             = 0;
					int stRazlicnihIzhodov          = 0;
					int stTimeoutov                 = 0;

					// niti za testne primere
					Thread[] t		= new Thread[workers];
					// Worker objects are indexed by test number, so results can be read back per
					// test after each batch.
					ThreadWorkerTestProgram[] testRunns = new ThreadWorkerTestProgram[calcTestFiles.Length];
					int testRuns	= 0;

					// testni primeri se prijrejo na število delavcev
					int interval_s = 0;
					int interval_e = calcTestFiles.Length;
				if (intervalTest) {
					interval_s = testInterval.Start - 1;
					interval_e = testInterval.End;
				} else if (singleTest) {
					interval_s = singleTestIndex - 1;
					interval_e = singleTestIndex;
				}


					while (interval_s < interval_e) {

						// za vsak testni razred določi delavca
						int steviloTestov = Math.Min (workers, interval_e-interval_s);
						for (int i = 0; i < steviloTestov; i++) {
							int indexCounter2 				  = interval_s + i;
							string testFile			          = calcTestFiles [indexCounter2];
							// The worker at position i in a batch uses worker folder i. A batch
							// never has more tests than workers, so running tests never share a
							// folder. After the join, the next batch reuses the same folders.
							testRunns [indexCounter2]   	  = new ThreadWorkerTestProgram (
								testProgramPattern, compileParams, testParams, testFile, 
								indexCounter2, processResults, tempDirectoryRunns[i]);
							t [i] 							  = new Thread(new ThreadStart(testRunns[indexCounter2].start));
						}

						// zagon testov
						for (int i = 0; i < steviloTestov; i++) {
							t [i].Start ();
						}

						// sinhronizacija testov
						for (int i = 0; i < steviloTestov; i++) {
							t [i].Join ();
						}

						// zaključek testov nastopi ko se vsi
						// testi zaključijo samo takrat se lahko nadaljuje
						// s procesom, ki je bil blokiran
			for (int i = 0; i < steviloTestov; i++) {
							int indexCounter2 = interval_s + i;

							// Results are read only after the whole batch has been joined, so each
							// worker's code, description and time are final.
							ExecutionCode testRunResult    = testRunns [indexCounter2].TestSuccessCode();
							string testRunDescription	   = testRunns [indexCounter2].TestSuccessDescription;
							long execTime				   = testRunns [indexCounter2].IzvedbeniCas;
					
				// A graphics test with a partial result adds its fractional score to the success
				// total. For example, 0.25 adds a quarter of a test.
				if (testRunResult == ExecutionCode.DoesNotCompile) 							stNapakPrevajanja++;
					else if (testRunResult == ExecutionCode.OK || testRunResult == ExecutionCode.GraphicsOK) 	steviloUspesnihIzhodov++;
				else if (testRunResult == ExecutionCode.Error)	 							stRazlicnihIzhodov++;
				else if (testRunResult == ExecutionCode.RuntimeError || testRunResult == ExecutionCode.MissingTestOutputFile)
															stRuntimeLoopov++;
				else if (testRunResult == ExecutionCode.Timeout) 							stTimeoutov++;
				else if (testRunResult == ExecutionCode.GraphicsPartial) 					steviloUspesnihIzhodov+=testRunns[indexCounter2].GraphicScore;

				if (echo == Echo.On) {
					Console.Write (testRunns [indexCounter2].TestProgram() + "... ");
				}
			
				ConsoleColor foreground = Console.ForegroundColor;
				ConsoleColor rezultatTestaColor = Console.ForegroundColor;
				rezultatTestaColor = TerminalResponse.ForegroundColor (testRunResult);
				Console.ForegroundColor = rezultatTestaColor;
				string msg = TerminalResponse.Text(testRunResult);
						// v primeru prevajanja
						if (testRunResult == ExecutionCode.DoesNotCompile) {
							if (echo == Echo.On) {
									Console.WriteLine("[{0}]", msg);
									Console.ResetColor ();
							} else if (echo == Echo.Limited) {
								if (indexCounter2 < 10) Console.Write (" ");
								if (indexCounter2 % Parametri.CmdStTestovNaVrstico == 0) 
									Console.Write ("\n{0,5}", "");
								Console.ForegroundColor = ConsoleColor.Red;
								Console.Write ("[{0}]", (indexCounter2+1));
								Console.ResetColor ();
							}
							
						} else {
						
							// kot se pokaže vrednost je odvisna od tega če se testni razred
							// izvede v celoti ali delno
							if (echo == Echo.On) {
								if (testRunResult == ExecutionCode.GraphicsPartial) {
									double testRunScore = testRunns [indexCounter2].GraphicScore;
									// A partial score below 1 that rounds to 0 at four decimals
									// prints as a red [0]. Other scores are cut, not rounded, to
									// two decimals, so 0.678 prints as 0.67.
									int digitPartial = (int)Math.Round (10000 * testRunScore, 4);
									if (testRunScore < 1 && digitPartial == 0) {
										Console.ForegroundColor = ConsoleColor.Red;
										Console.Write ("[{0}]", "0");
									} else {
										string ocena = String.Format("{0:0.00}", (int)(testRunScore*100)/ 100.0);
										Console.Write(ocena);
									}
								} else {
									Console.Write ("[{0}]", msg);
								}
								// For a missing output file or an unknown outcome, the worker's
								// description is printed instead of the time.
								if (testRunResult == ExecutionCode.MissingTestOutputFile || testRunResult == ExecutionCode.Unknown) {
									Console.Write (testRunDescription);
								} else {
									if (reportParams.DisplayExecutionTimes && testRunResult != ExecutionCode.Timeout && testRunResult != ExecutionCode.RuntimeError) {
										Console.ForegroundColor = foreground;
										Console.Write ("  (" + execTime + " ms)");
									}
								}
								Console.WriteLine ();
							} else if (echo == Echo.Limited) {
								if (indexCounter2 < 10) Console.Write (" ");
								if (indexCounter2 % Parametri.CmdStTestovNaVrstico == 0) 
									Console.Write ("\n{0,5}", "");
									Console.ForegroundColor = foreground;
									Console.Write ("[");
									Console.ForegroundColor = rezultatTestaColor;
									Console.Write ("{0}", (indexCounter2+1));
									Console.ForegroundColor = foreground;
									Console.Write ("]");
							}
					}
	
					Console.ResetColor ();
					// testRuns counts each test in the range and is the divisor of the percentage.
					testRuns 	+= 1;
					}
					interval_s  += steviloTestov;
				}

			// %%%%%%%%%%%%%% IZPIS REZULTATOV TESTOV %%%%%%%%%%%%%%%%%%
			// ali je test
			if (singleTest) {
				// A single test prints the detailed console view of its one result and skips the
				// summary and the HTML report.
				ProcessResult reportTestCase  = processResults [singleTestIndex - 1];
				HtmlReport.GenerateConsoleOutput(reportTestCase);
				return processResults;
			}

			if (echo == Echo.On) {
				// The percentage is rounded to one decimal. A fractional total prints with two
				// decimals, so 7.5 of 10 shows as 7.50/10 (75%).
				double c = Math.Round (100.0*steviloUspesnihIzhodov/testRuns, 1);
				if (Common.IsWholeNumber(steviloUspesnihIzhodov))
					Console.WriteLine ("\nRezutat: {0}/{1} ({2}%)", steviloUspesnihIzhodov, testRuns, c);
				else 		
					Console.WriteLine ("\nRezutat: {0}/{1} ({2}%)", String.Format("{0:0.00}", steviloUspesnihIzhodov), testRuns, c);
			}

			// html poročilo
			if (!brezHtmlPorocila) {
				// No source file name is passed here, because the tested program is a whole
				// folder.
				HtmlReport poročilo = new HtmlReport(htmlReportPath, processResults, timeout,
				null, procesnaSt, zaznamProcesa);
				poročilo.generate();
				if (echo == Echo.On) {
					if (!SystemInfo.IsLinux) {
						Console.WriteLine ("\nOgled rezultatov: {0}", Parametri.HtmlReportName);
					} else {
						Console.WriteLine ("\nPorocilo: {0}{1}", "file://", htmlReportPath);
					}
				}
			}
			return processResults;
				} else {		// end of if (folder exists)
					// A source path that is not a folder gives an empty array. The assessment loop
					// reports that as an internal error.
					return new ProcessResult[]{};
				}
	    }

	/// <summary>
	/// Ugotovi vrsto datoteke .java.
	/// </summary>
	/// <returns><c>true</c>, if it is an image test class, <c>false</c> otherwise.</returns>
	/// <param name="javaSource">Program code.</param>
	/// <param name="expression">Regular expression.</param>
	static bool IsImageTestClass(string javaSource, string expression) {

		// Any single match makes the source count as an image test class.
		MatchCollection mc = Regex.Matches(javaSource, expression);
		if (mc.Count > 0) {
			return true;
		}

		return false;
	}

	// event handler
    // zbiranje standardnega izhoda procesa
    private static void TestOutputHandler(Object sender, DataReceivedEventArgs outLine) {
			// Lines are joined with Environment.NewLine and no separator before the first line.
			// The end-of-stream event carries null, which concatenates as empty text, so after at
			// least one line it leaves one trailing newline. For example, lines a and b give a,
			// newline, b, newline.
			string s		 = outLine.Data;
			outputLines++;

			if (outputLines > 1) 
				candidateOutput += Environment.NewLine + s;
			else 
				candidateOutput += s;
	}

	private static void TestErrorHandler(Object sendingProcess, DataReceivedEventArgs outLine) {

			// Empty stderr lines and the end-of-stream null are skipped. Every kept line is
			// followed by a newline.
			if (!String.IsNullOrEmpty(outLine.Data)) {

					string testData = outLine.Data;
					errorLines++;
					stdErrorOutput   +=  testData + Environment.NewLine;
			}
	}

	/// <summary>
	/// TestClose handles process exit event
	/// </summary>
	/// <param name="sender">Sender.</param>
	/// <param name="e">E.</param>
	private static void TestExitHandler(object sender, EventArgs e) {
	}

	// DETEKCIJA RAZREDOV ZA TESTIRANJE
	// preveri ali v mapi obstajajo testni programi
	private static bool DetectTestClasses (string mapaTestniProgrami, ref string testClassPattern) {
		// When the given pattern matches nothing, a pattern is derived from the programs found in
		// the folder. That pattern is returned through ref even when it also matches nothing.
		string[] testniProgrami = Files.GetTestFiles (mapaTestniProgrami, testClassPattern);
		if (testniProgrami == null || testniProgrami.Length == 0) {
			string vzorec = Files.AcquireProgramPattern (mapaTestniProgrami, Parametri.ProgramExtension);
			// The fallback pattern is handed back to the caller.
			if (vzorec != null) {
				testClassPattern = vzorec;
				testniProgrami = Files.GetTestFiles (mapaTestniProgrami, testClassPattern);
			}
		}

		if (testniProgrami == null || testniProgrami.Length == 0) {
			return false;
		}
		return true;
	}

	// število izvedenih testov
	private static int SteviloIzvedenihTestov (ProcessResult[] processResults) {
		// A null result means that nothing was run. A null slot means a test that was never run
		// or that failed with an exception, so it is not counted either.
		if (processResults == null) {
			return 0;
		}
		int steviloIzvedenihTestov = 0;
		foreach (ProcessResult element in processResults) {
			if (element != null) {
				steviloIzvedenihTestov++;
			}
		}
		return steviloIzvedenihTestov;
	}

	/// <summary>
	/// Adds the Ocena of every non-null result. Null slots, from tests outside the range or tests
	/// stopped by an exception, add nothing, and a null array gives 0.
	/// </summary>
	private static double SestejTocke (ProcessResult[] processResults) {
		if (processResults == null) {
			return 0;
		}
		double vsota = 0.0;
		foreach (ProcessResult element in processResults) {
			if (element != null) {
				vsota += element.Ocena();
			}
		}
		return vsota;
	}

	/// <summary>
	/// Returns the test number of a test file name. This is the text from the first digit up to the
	/// first dot, and it links input, reference and candidate files. A name that fits no known
	/// pattern ends the whole process.
	/// </summary>
	public static string GetStevilkaTesta (string fileName) {
		// oblika Vzorec (1 dig)
		string digits = "0123456789";
		// In every pattern the * must be exactly two digits, and the whole name must match,
		// because of the ^ and $ anchors.
		string vhodTestPattern = String.Format("^{0}$", Parametri.VhodPattern.Replace("*", "\\d{2}"));
		string outputTestPattern = String.Format("^{0}$", Parametri.ReferenceOutputPattern.Replace("*", "\\d{2}"));
		string programTestPattern = String.Format ("^{0}$", Parametri.DefaultTestProgramPattern.Replace ("*", "\\d{2}"));
		Regex vhodRegex = new Regex(vhodTestPattern);
		Regex outputRegex = new Regex(outputTestPattern);
		Regex testProgramRegex = new Regex(programTestPattern);

		// starejši vzorci imen
		string legacyVhodTestPattern = String.Format("^{0}$", Parametri.LegacyVhodPattern.Replace("*", "\\d{2}"));
		string legacyOutputTestPattern = String.Format("^{0}$", Parametri.LegacyReferenceOutputPattern.Replace("*", "\\d{2}"));
		Regex legacyVhodRegex = new Regex(legacyVhodTestPattern);
		Regex legacyOutputRegex = new Regex(legacyOutputTestPattern);

		// ime datoteke mora ustrezati enemu od vzorcev
		bool neustrezno = true;
		// A match with any current or legacy pattern is enough. The number itself is still cut out
		// by position below.
		if (vhodRegex.IsMatch (fileName) || outputRegex.IsMatch (fileName) || testProgramRegex.IsMatch (fileName)) {
			neustrezno = false;
		}

		if (legacyVhodRegex.IsMatch(fileName) || legacyOutputRegex.IsMatch(fileName)) {
			neustrezno = false;
		}

		int firstDigit = -1;
		int dot;

		// The number starts at the first digit anywhere in the name, even if a prefix in the
		// pattern contains digits.
		for (int i = 0; i < fileName.Length; i++) {
			int j = digits.IndexOf (fileName [i]);
			if (j != -1) {
				firstDigit = i;
				break;
			}
		}

		dot = fileName.IndexOf('.');
		// A name without a digit, without a dot, or matching no pattern stops the process with
		// code 1, even when it happens inside a worker.
		if (firstDigit == -1 || dot == -1 || neustrezno) {
			Console.WriteLine ("[Napaka]: nepravilen format imena testnega primera <{0}>.", fileName);
			System.Environment.Exit (1);
		}

		// The returned text runs from the first digit up to the first dot. For example, with the
		// first digit at position 5 and the first dot at position 7, the two characters between
		// them are returned.
		string testNumberString = fileName.Substring (firstDigit, dot - firstDigit);
		return testNumberString;
	}

	/// <summary>
	/// Prints the chars.
	/// </summary>
	/// <param name="znak">Znak.</param>
	/// <param name="number">Number.</param>
	/// <param name="newLine">If set to <c>true</c> new line.</param>
	private static void PrintChars(char znak, int number, bool newLine)
	{
		// Used to draw a line of 38 dashes above and below the compiler errors.
		for (int i = 0; i < number; i++)
			Console.Write(znak);

		if (newLine)
			Console.WriteLine();
	}
}
}
