namespace TestJava
{
    public class Settings
    {
        /// <summary>
        /// Nacin ocenjevanja, kot ga poda Program: 1 z vhodno/izhodnimi datotekami.
        /// </summary>
        public enum AssessmentType
        {
            TEST_FILES = 1
        }
    }
}
