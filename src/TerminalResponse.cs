/*
 * Maps each ExecutionCode to the console colour and the short status text used when a result is
 * printed. Codes with no case fall back to DarkGray in ForegroundColor and to "<neznana koda>" in
 * Text. Unknown itself gets DarkGray and an empty string.
 */
using System;


namespace TestJava
{
    public class TerminalResponse
    {
        
        /// <summary>
        /// Several codes share a colour: OK is green, both graphics results are cyan, Error and
        /// DoesNotCompile are red, and None and MissingTestOutputFile are gray.
        /// </summary>
        public static ConsoleColor ForegroundColor(ExecutionCode code)
        {
            switch (code)
            {
                case ExecutionCode.None:
                    return ConsoleColor.Gray;
                case ExecutionCode.OK:
                    return ConsoleColor.Green;
                case ExecutionCode.Timeout:
                    return ConsoleColor.Magenta;
                case ExecutionCode.RuntimeError:
                    return ConsoleColor.Yellow;
                case ExecutionCode.Error:
                    return ConsoleColor.Red;
                case ExecutionCode.MissingTestOutputFile:
                    return ConsoleColor.Gray;
                case ExecutionCode.DoesNotCompile:
                    return ConsoleColor.Red;
                case ExecutionCode.GraphicsOK:
                    return ConsoleColor.Cyan;
                case ExecutionCode.GraphicsPartial:
                    return ConsoleColor.Cyan;
                case ExecutionCode.Unknown:
                    return ConsoleColor.DarkGray;
            }
            // Reached only for values outside the listed cases, such as an integer cast to
            // ExecutionCode.
            return ConsoleColor.DarkGray;
        }
        /// <summary>
        /// OK and GraphicsOK both give "+", and RuntimeError and Error both give "-", so only the
        /// colour tells those pairs apart.
        /// </summary>
        public static string Text(ExecutionCode code)
        {
            switch(code)
            {
                case ExecutionCode.None:
                    return "<none>";
                case ExecutionCode.OK:
                case ExecutionCode.GraphicsOK:
                    return "+";
                case ExecutionCode.Timeout:
                    return "Timeout";
                case ExecutionCode.RuntimeError:
                    return "-";
                case ExecutionCode.Error:
                    return "-";
                case ExecutionCode.MissingTestOutputFile:
                    return "Manjka referencna datoteka";
                case ExecutionCode.DoesNotCompile:
                    return "Program se ne prevede";
                case ExecutionCode.GraphicsPartial:
                    return "<partial result>";
                case ExecutionCode.Unknown:
                    return "";
                default:
                    return "<neznana koda>";
            }
        }
    }
    
}
