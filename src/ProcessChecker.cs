/*
 * Watches a running Process by polling it every 50 ms until it exits, is killed for running past
 * its time limit, or a stop is requested. CheckProcessStatus is the blocking loop. The volatile
 * _shouldStop flag lets RequestStop end that loop from another thread. Once the loop returns,
 * processTimeouted tells whether the kill path was taken, and IzvedbeniCasMilis holds the last
 * sampled time: wall-clock time on Linux and CPU time elsewhere.
 */
using System.Diagnostics;
using System.Threading;

namespace TestJava
{
    public class ProcessChecker
    {
        private Process process;
        private volatile bool _shouldStop;
        private int oznaka;
        private bool systemIsLinux;
        private int executionTimeout;
        private bool processKilled;
        private long izvedbeniCasMilis;

        private static int ThreadSuspensionTime = 50;

        public ProcessChecker(Process process, int oznaka, bool isLinux, int executionTimeout)
        {
            this.process = process;
            this.oznaka = oznaka;
            this.systemIsLinux = isLinux;
            this.executionTimeout = executionTimeout;
            this.processKilled = false;
            this.izvedbeniCasMilis = 0;
        }

        public void CheckProcessStatus()
        {
            Stopwatch stopWatch = new System.Diagnostics.Stopwatch();
            stopWatch.Start();

            while (!_shouldStop)
            {
                if (process == null)
                {
                    _shouldStop = true;
                    break;
                }

                if (!process.HasExited)
                {
                    process.Refresh();
                    int cpu = (int)process.TotalProcessorTime.TotalMilliseconds;
                    long wall = stopWatch.ElapsedMilliseconds;
                    // Holds only the latest sample, in milliseconds. It stays 0 if the process is
                    // null or has already exited on the first pass.
                    izvedbeniCasMilis = (systemIsLinux ? wall : cpu);

                    // HasExited is checked again after Refresh because the process can exit
                    // between the first check and the sampling; a process that has exited is then
                    // never killed.
                    if (process.HasExited)
                        _shouldStop = true;
                    else
                    {
                        // With executionTimeout 2000 on Linux, the kill happens on the first poll
                        // where wall exceeds 2000, so it can come up to one 50 ms sleep late.
                        if ((systemIsLinux && wall > executionTimeout) || (!systemIsLinux && cpu > executionTimeout))
                        {
                            process.Kill();
                            processKilled = true;
                            _shouldStop = true;
                            break;
                        }
                        else
                        {
                            System.Threading.Thread.Sleep(ThreadSuspensionTime);
                        }
                    }
                }
                else
                {
                    _shouldStop = true;
                }
            }
            stopWatch.Stop();
        }

        public bool processTimeouted()
        {
            return processKilled;
        }

        public void RequestStop()
        {
            _shouldStop = true;
        }

        public long IzvedbeniCasMilis
        {
            get { return izvedbeniCasMilis; }
        }

    }
}
