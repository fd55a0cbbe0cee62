/*
 * Carries the outcome of compiling or running a program: a status code, a description, an optional
 * solution text and an execution time. ImageReturnValue adds image dimensions and a match score
 * for drawing tests. The constructors chain downward, so the shorter ones pass a null solution and
 * a time of 0.
 */
namespace TestJava
{
    /// <summary>
    /// Rezultat prevajanja ali izvedbe programa (JavaFile.Compile, JavaFile.Execute).
    /// </summary>
    public class ReturnValue
    {
        public int status;
        public string description;
        public string solution;

        public ReturnValue(int status, string description) : this(status, description, null) { }
        public ReturnValue(int status, string description, string solution) : this(status, description, solution, 0) { }
        public ReturnValue(int status, string description, string solution, long izvedbeniCas)
        {
            this.status = status;
            this.description = description;
            this.solution = solution;
            IzvedbeniCas = izvedbeniCas;
        }

        /// <summary>
        /// Set only through the constructor, so a result built with the two- or three-argument
        /// constructor reports 0.
        /// </summary>
        public long IzvedbeniCas { get; private set; }
    }

    /// <summary>
    /// Rezultat testa z risanjem: description je pot do izrisane slike, solution pot do referencne.
    /// </summary>
    public class ImageReturnValue : ReturnValue
    {
        public ImageReturnValue(int status, string description, string solution, int[] imageDimensions, double matching, long izvedbeniCas)
            : base(status, description, solution, izvedbeniCas)
        {
            ImageDimensions = imageDimensions;
            Matching = matching;
        }

        public int[] ImageDimensions { get; private set; }
        public double Matching { get; private set; }
    }
}
