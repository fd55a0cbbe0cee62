/*
 * Lists the source languages a stored test result can be tagged with.
 */
namespace TestJava {

    public enum SourceCode {
        None = 0,
        Java = 1,
        CSharp = 2,
        Python = 3
    }

}
