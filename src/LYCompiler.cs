/*
 * Compiles a C# method body at run time and runs it. Eval uses _GenerateCode to wrap the body in
 * generated source: using directives, an optional namespace, a class and one public method.
 * _Compiler then builds that source into an in-memory library. Eval creates the class by its full
 * name and invokes the method with the given arguments. LYCompilerParameter holds the references,
 * namespaces, names and parameter declarations that both steps share, and each Eval call compiles
 * a new assembly.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;

namespace OpenApi
{
    public static class LYCompiler
    {
        static CompilerResults _Compiler(LYCompilerParameter parameter, string sources)
        {
            var compiler = CodeDomProvider.CreateProvider("CSharp");

            CompilerParameters cparameters = new CompilerParameters();

            foreach (string r in parameter.References)
                cparameters.ReferencedAssemblies.Add(r);

            cparameters.GenerateExecutable = false;
            cparameters.GenerateInMemory = true;
            var results = compiler.CompileAssemblyFromSource(cparameters, sources);

            // When any entry is an error, the text of every entry, warnings included, is joined
            // under a header line into one Exception.
            if (results.Errors.HasErrors)
            {
                List<string> errors = new List<string>();
                errors.Add("编译错误！");
                foreach (CompilerError error in results.Errors)
                    errors.Add(error.ErrorText);

                throw new Exception(errors.Join("\n"));
            }

            return results;
        }
        /// <summary>
        /// 代码生成主函数。
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        static string _GenerateCode(LYCompilerParameter parameter, string source)
        {
            List<string> results = new List<string>();

            foreach (string n in parameter.Namespaces)
                results.Add(string.Format("using {0};", n));

            if (!string.IsNullOrEmpty(parameter.ClassNamespaces))
            {
                results.Add("namespace " + parameter.ClassNamespaces);
                results.Add("{");
            }

            // ParameterTypeNames entries are full declarations joined with commas, and the source
            // is placed verbatim as the body. With the defaults, "int x" as the only parameter and
            // source "return x * 2;" for Int32, the output is: using System; public class
            // __InnerClass { public Int32 __InnerMethod(int x) { return x * 2; } }, with each part
            // on its own line.
            results.Add("public class " + parameter.ClassName);
            results.Add("{");
            results.Add(string.Format("public {0} {1}({2})",
                string.IsNullOrEmpty(parameter.ResultTypeName) ? "void" : parameter.ResultTypeName,
                parameter.MethodName,
                parameter.ParameterTypeNames.Count == 0 ? string.Empty : parameter.ParameterTypeNames.Join<string>(",")));
            results.Add("{");
            results.Add(source);
            results.Add("}");
            results.Add("}");
            if (!string.IsNullOrEmpty(parameter.ClassNamespaces))
                results.Add("}");
            return results.Join<string>("\n");

        }

        /// <summary>
        /// 计算表达式的值。
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="parameter"></param>
        /// <param name="source"></param>
        /// <param name="args"></param>
        /// <returns></returns>
        public static T Eval<T>(LYCompilerParameter parameter, string source, object[] args)
        {
            // Only the short type name is emitted (Int32 for int), so T's namespace must be in
            // Namespaces. ResultTypeName is set on the caller's parameter only while the code is
            // generated.
            parameter.ResultTypeName = typeof(T).Name;
            source = _GenerateCode(parameter, source);
            parameter.ResultTypeName = string.Empty;
            var results = _Compiler(parameter, source);

            // With an empty ClassNamespaces the leading dot is trimmed, leaving just the class
            // name.
            var instance = results.CompiledAssembly.CreateInstance((parameter.ClassNamespaces + "." + parameter.ClassName).TrimStart('.'));
            // args must match the declared parameters in count and type, and the returned object
            // is cast to T.
            return (T)instance.GetType().GetMethod(parameter.MethodName).Invoke(instance, args);
        }

        /// <summary>
        /// 计算表达式的值。
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="parameter"></param>
        /// <param name="source"></param>
        /// <param name="args"></param>
        /// <returns></returns>
        public static void Eval(LYCompilerParameter parameter, string source, object[] args)
        {
            // ResultTypeName is left empty by the constructor and by Eval<T>, so the method is
            // declared void here.
            source = _GenerateCode(parameter, source);
            var results = _Compiler(parameter, source);

            var instance = results.CompiledAssembly.CreateInstance((parameter.ClassNamespaces + "." + parameter.ClassName).TrimStart('.'));
            instance.GetType().GetMethod(parameter.MethodName).Invoke(instance, args);
        }
    }

    public class LYCompilerParameter
    {
        public List<string> References { get; private set; }
        public List<string> Namespaces { get; private set; }
        public string ClassNamespaces { get; set; }

        public List<string> ParameterTypeNames { get; private set; }

        public string ClassName { get; set; }
        public string MethodName { get; set; }

        internal string ResultTypeName { get; set; }

        /// <summary>
        /// The defaults reference System.dll, import System, use no namespace and give fixed class
        /// and method names, so only the source and any parameters need to be supplied.
        /// </summary>
        public LYCompilerParameter()
        {
            this.References = new List<string>();
            this.References.Add("System.dll");

            this.Namespaces = new List<string>();
            this.Namespaces.Add("System");

            this.ParameterTypeNames = new List<string>();

            this.ClassNamespaces = string.Empty;
            this.ClassName = "__InnerClass";
            this.MethodName = "__InnerMethod";
            this.ResultTypeName = string.Empty;
        }
    }
}
