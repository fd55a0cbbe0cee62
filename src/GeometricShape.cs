/*
 * Declares an empty abstract base class with no members.
 */
namespace TestJava
{
    public abstract class GeometricShape
    {
    }
}
