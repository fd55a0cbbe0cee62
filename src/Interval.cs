/*
 * Pairs a start and an end number, built directly or from the two-element arrays that argument
 * parsing produces, with value equality and a [start, end] text form.
 */
using System;

namespace TestJava
{
    public class Interval
    {
        public int Start { get; private set;}
        public int End { get; private set;}

        public Interval(int start, int end)
        {
            Start = start;
            End = end;
        }

        /// <summary>
        /// A null or wrongly sized array gives -1, -1 and a console message instead of an
        /// exception.
        /// </summary>
        public Interval(int[] tInterval)
        {
            if (tInterval == null || tInterval.Length != 2) 
            {
                Start = -1;
                End = -1;
                System.Console.WriteLine("[Napaka | Interval]: dolzina tabele ni enaka 2.");
            }
            else 
            {
                Start = tInterval[0];
                End = tInterval[1];
            }
        }

        public override bool Equals(Object obj)
        {
            if (obj == null || !this.GetType().Equals(obj.GetType())) return false;
            Interval tmp = (Interval)obj;
            return (this.Start == tmp.Start && this.End == tmp.End);
        }

        public override string ToString()
        {
            return String.Format("[{0}, {1}]", Start, End);
        }
    }

}
