/*
 * Names the kinds of test a test program run is classified as.
 */
namespace TestJava {

    public enum VrstaTesta {
        IO = 0,
        Methods = 1,
        Graphics = 2
    }

}
