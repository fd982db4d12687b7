// Stand-in: the old Jint.JintEngine API that the server's JavaScript handlers call. No served Jint
// version has it, so this adapter hands each call on to the served Jint's Engine.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Jint.Runtime.Interop;

namespace Jint
{
    public class JintEngine
    {
        private readonly Dictionary<string, object> _parameters = new Dictionary<string, object>();

        /// <summary>
        /// With AllowClr, scripts reach every CLR type of the loaded assemblies by its full name.
        /// </summary>
        public bool AllowClr { get; set; }

        /// <summary>
        /// The served engine has no permission sandbox to lift, so there is nothing to disable.
        /// </summary>
        public void DisableSecurity()
        {
        }

        public void SetParameter(string name, object value)
        {
            _parameters[name] = value;
        }

        public object Run(string script)
        {
            Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic).ToArray();
            Engine engine = AllowClr ? new Engine(options => options.AllowClr(assemblies)) : new Engine();
            if (AllowClr)
            {
                foreach (string rootNamespace in RootNamespaces(assemblies))
                {
                    engine.SetValue(rootNamespace, new NamespaceReference(engine, rootNamespace));
                }
            }
            foreach (KeyValuePair<string, object> parameter in _parameters)
            {
                engine.SetValue(parameter.Key, parameter.Value);
            }
            return engine.Execute(script).GetCompletionValue().ToObject();
        }

        private static IEnumerable<string> RootNamespaces(IEnumerable<Assembly> assemblies)
        {
            return assemblies.SelectMany(ExportedTypes)
                .Where(t => !string.IsNullOrEmpty(t.Namespace))
                .Select(t => t.Namespace.Split('.')[0])
                .Distinct();
        }

        private static Type[] ExportedTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetExportedTypes();
            }
            catch (Exception)
            {
                return new Type[0];
            }
        }
    }
}
