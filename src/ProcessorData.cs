/*
 * Plain holder for a processor's name, its counts of processors, cores and logical processors, and
 * its maximum clock speed, all settable after construction. ToString returns only the name, so the
 * object shows as its name wherever it is turned into text.
 */
namespace TestJava
{
    public class ProcessorData
    {
        public ProcessorData(string name, int stProcesorjev, int cores, int stLogicnih, int maxClockSpeed)
        {
            Name = name;
            Processors = stProcesorjev;
            Cores = cores;
            LogicalProcessors = stLogicnih;
            MaxClockSpeed = maxClockSpeed;
        }
        public string Name { get; set; }
        public int Processors { get; set; }
        public int Cores { get; set; }
        public int LogicalProcessors { get; set; }
        public int MaxClockSpeed { get; set; }
        public override string ToString()
        {
            return Name;
        }
    }
}
