/*
 * Holds the outcome of one test run: a status code, a description, the input, the program's output
 * and the reference output. Ocena turns a result into a score. A plain result scores 1 or 0 by
 * status, while ImageProcessResult carries a graphics comparison and scores with its matching
 * value. The constructor picks the test kind from the SourceCode argument, and the image subclass
 * then overrides it to Graphics.
 */
namespace TestJava
{
    /// <summary>
    /// Rezultat programa pri testiranju.
    /// </summary>
    public class ProcessResult
    {
        private int status;
        private string description;
        private string originalInput;
        private string input;
        private SourceCode inputIsSourceCode; // podajamo argument oz. samo ime/path do datoteke
        private string output;
        private string referenceOutput;
        private VrstaTesta vrstaTesta;

        public ProcessResult(int code, string desc, string input, SourceCode inputIsSourceCode, string output, string reference)
        {
            this.status = code;
            this.description = desc;
            this.originalInput = input;
            // Inputs longer than 42949672 characters are cut to that length with a marker
            // appended. originalInput still keeps the full text, so Input and OriginalInput differ
            // only in that case.
            if (input != null && input.Length > 42949672)
                this.input = input.Substring(0, 42949672) + " [input truncated]!";
            else
                this.input = input;
            this.inputIsSourceCode = inputIsSourceCode;
            this.output = output;
            this.referenceOutput = reference;
            // Any SourceCode value other than None marks the test as Methods.
            vrstaTesta = inputIsSourceCode == SourceCode.None ? VrstaTesta.IO : VrstaTesta.Methods;
        }

        public const int OK = 0;
        public const int OutputNotMatch = 1;
        public const int RuntimeErrorInUserCode = 3;
        public const int TestCaseMissing = 5;
        public const int CompilationFailed = 100;
        public const int TimeOut = 137;

        /// <summary>
        /// Gathers the six status constants declared above so that code values can be checked
        /// against one list.
        /// </summary>
        public static int[] ValidResultCodes = { OK, OutputNotMatch, RuntimeErrorInUserCode, TestCaseMissing, CompilationFailed, TimeOut };

        /// <summary>
        /// Status OK scores 1.0; any other status scores 0.0, even codes listed in ValidResultCodes.
        /// </summary>
        public virtual double Ocena()
        {
            if (status == OK)
                return 1.0;
            else
                return 0.0;
        }

        public override string ToString()
        {
            return "ProcessResult";
        }

        public int Status { get { return status; } }
        public string Description { get { return description; } }
        public string OriginalInput { get { return originalInput; } }
        public string Input { get { return input; } }
        public string Output { get { return output; } }
        public string ReferenceOutput { get { return referenceOutput; } }
        public bool InputIsSourceCode { get { return inputIsSourceCode != SourceCode.None; } }
        public VrstaTesta VrstaTesta { get { return vrstaTesta; } set { vrstaTesta = value; } }
    }

    public class ImageProcessResult : ProcessResult
    {
        private int[] imageDimensions;
        private double matching;

        public ImageProcessResult(int code, string desc, string input, SourceCode inputIsSourceCode, string output, string reference, int[] dimensions, double matching) : base(code, desc, input, inputIsSourceCode, output, reference)
        {
            imageDimensions = dimensions;
            this.matching = matching;
            // This is assigned after the base constructor has run, so it replaces the IO or
            // Methods value that the base chose from inputIsSourceCode.
            VrstaTesta = VrstaTesta.Graphics;
        }

        /// <summary>
        /// The score is the matching value as given and does not depend on Status, so a result
        /// whose status is not OK can still score above zero.
        /// </summary>
        public override double Ocena()
        {
            return matching;
        }

        public override string ToString()
        {
            return "Image" + base.ToString();
        }

        public double Matching { get { return matching; } }
        /// <summary>
        /// Width and Height read entries 0 and 1 of the dimensions array, so the array must hold at
        /// least the width followed by the height. A null array throws when either is read.
        /// </summary>
        public int Width { get { return imageDimensions[0]; } }
        public int Height { get { return imageDimensions[1]; } }
        public string ImageDimensions { get { return string.Format("{0} x {1}", imageDimensions[0], imageDimensions[1]); } }
    }
}
