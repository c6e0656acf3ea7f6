// Stand-in for CS-Script (CSScriptLibrary, not served): LoadCode compiles C# source in memory with
// the framework's CSharpCodeProvider, referencing the assemblies loaded in the current domain.
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Microsoft.CSharp;

namespace CSScriptLibrary
{
    public static class CSScript
    {
        public static Assembly LoadCode(string scriptCode)
        {
            CompilerParameters parameters = new CompilerParameters { GenerateInMemory = true, GenerateExecutable = false };
            HashSet<string> names = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic && !string.IsNullOrEmpty(a.Location)))
            {
                if (names.Add(assembly.GetName().Name))
                    parameters.ReferencedAssemblies.Add(assembly.Location);
            }

            using (CSharpCodeProvider provider = new CSharpCodeProvider())
            {
                CompilerResults results = provider.CompileAssemblyFromSource(parameters, scriptCode);
                if (results.Errors.HasErrors)
                {
                    string errors = string.Join(Environment.NewLine, results.Errors.Cast<CompilerError>().Where(e => !e.IsWarning).Select(e => e.ToString()));
                    // Compile errors end in ApplicationException here, whereas CS-Script raises
                    // its own CompilerException.
                    throw new ApplicationException("Script compilation failed:" + Environment.NewLine + errors);
                }
                return results.CompiledAssembly;
            }
        }
    }
}
