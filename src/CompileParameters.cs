/*
 * Bundles the settings for compiling and running one submitted program: the source path, compiler
 * and interpreter options, an execution type code and a timeout in milliseconds. The compiler and
 * JVM paths are not stored here but read from the JDKI instance on each access. ToString renders
 * every setting as a labelled text block.
 */
using System.Text;
using System.IO;

namespace TestJava
{
    public class CompileParameters
    {
        string sourceProgram;
        string sourceFileName;
        string compilerOptions;
        string interpreterOptions;
        int executionType;
        int executionTimeout;
        public JDKI JDK { get; private set; }
        public CompileParameters(string source, JDKI jdki, string compileOptions, string interpreteOptions, int execType, int execTimeout)
        {
            sourceProgram = source;
            JDK = jdki;
            // Derived once from the path: "C:\src\Main.java" gives "Main.java".
            sourceFileName = Path.GetFileName(sourceProgram);
            compilerOptions = compileOptions;
            interpreterOptions = interpreteOptions;
            executionType = execType;
            executionTimeout = execTimeout;
        }

        public string SourceProgram { get { return sourceProgram; } }
        public string SourceFileName { get { return sourceFileName; } }
        public string Compiler { get { return JDK.Compiler; } }
        public string CompilerOptions { get { return compilerOptions; } }
        public string Interpreter { get { return JDK.JVM; } }
        public string InterpreterOptions { get { return interpreterOptions; } }
        public int ExecutionType { get { return executionType; } }
        public int ExecutionTimeout { get { return executionTimeout; } }
        /// <summary>
        /// Each entry ends with "\n" and a blank line closes the block, so several blocks joined
        /// together stay separated.
        /// </summary>
        public override string ToString()
        {
            StringBuilder compiled = new StringBuilder("");
            compiled.Append("[Compile]\n");
            compiled.AppendFormat("-- Source: {0}\n", sourceProgram);
            compiled.AppendFormat("-- Compiler: {0}\n", JDK.Compiler);
            compiled.AppendFormat("-- CompilerOptions: {0}\n", compilerOptions);
            compiled.AppendFormat("-- Interpreter: {0}\n", JDK.JVM);
            compiled.AppendFormat("-- InterpreterOptions: {0}\n", interpreterOptions);
            compiled.AppendFormat("-- ExecutionType: {0}\n", executionType);
            compiled.AppendFormat("-- Timeout: {0} ms\n", executionTimeout);
            compiled.Append("\n");
            return compiled.ToString();
        }
    }
}
