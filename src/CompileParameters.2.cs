using System;
using System.Text;

namespace TestJava {

    /// <summary>
    /// Immutable set of compile and run settings; the five-argument constructor leaves the
    /// environment as an empty string.
    /// </summary>
    public class CompileParameters {

        private string compiler;
        private string interpreter;
        private string compilerOptions;
	    private string interpreterOptions;
        private string env;
        private int executionTimeout;

        public CompileParameters(string compName, string interpName, string compOptions, string interpOptions, int execTimeout) : this(compName, interpName, compOptions, interpOptions, execTimeout, "") {
        }

        public CompileParameters(string compName, string interpName, string compOptions, string interpOptions, int execTimeout, string environment) {
            compiler = compName;
            interpreter = interpName;
            compilerOptions = compOptions;
            interpreterOptions = interpOptions;
            executionTimeout = execTimeout;
            env = environment;
        }

        public string Compiler {
            get {
                return compiler;
            }
        }

        public string Interpreter {
            get {
                return interpreter;
            }
        }

        public string CompilerOptions {
            get {
                return compilerOptions;
            }
        }

        public string InterpreterOptions {
            get {
                return interpreterOptions;
            }
        }

        public string SourceProgram {
            get {
                // Takes the text before the first separator of the interpreter options as the
                // source program; with no separator the whole option string is returned. Throws if
                // the options are null.
                int firstSpacePosition = interpreterOptions.IndexOf(Parametri.Space);
                string srcProgram = interpreterOptions;
                if (firstSpacePosition != -1) {
                    srcProgram = interpreterOptions.Substring(0, firstSpacePosition).Trim();
                }
                return srcProgram;
            }
        }

        public int ExecutionTimeout {
            get {
                return executionTimeout;
            }
        }

        public string Env
        {
            get {
                return env;
            }
        }

        /// <summary>
        /// Prints the settings as an "[Execute]" section, one "-- Name: value" line each, ending
        /// with a blank line.
        /// </summary>
        public override string ToString() {
            StringBuilder sb = new StringBuilder("");
            sb.Append("[Execute]\n");
            sb.AppendFormat("-- Compiler: {0}\n", compiler);
            sb.AppendFormat("-- Interpreter: {0}\n", interpreter);
            sb.AppendFormat("-- CompilerOptions: {0}\n", compilerOptions);
            sb.AppendFormat("-- InterpreterOptions: {0}\n", interpreterOptions);
            sb.AppendFormat("-- ExecutionTimeout: {0}\n", executionTimeout);
            sb.AppendFormat("-- Env: {0}\n", env);
            sb.Append("\n");
            return sb.ToString();
        }

    }

}
