using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace SOLLATRA.LibCore.Diagnostics
{
    /// <summary>
    /// Collects where an error happened, for the dialog's "Contexto" section.
    /// </summary>
    public static class ErrorContext
    {
        /// <summary>
        /// Always a new dictionary: machine, user and entry application, then the exception's type,
        /// Source and Data when ex is given. A later entry wins on the same key, and a null key
        /// becomes "". context is not read here: From applies the caller's entries after these.
        /// </summary>
        public static Dictionary<string, string> Capture(Exception ex, IDictionary context)
        {
            var app = Assembly.GetEntryAssembly()?.GetName();
            var dict = new Dictionary<string, string>
            {
                ["Máquina"] = Environment.MachineName,
                ["Usuário"] = Environment.UserName,
                ["Aplicação"] = app?.Name,
                ["Versão"] = app?.Version?.ToString()
            };

            if (ex != null)
            {
                dict["Exceção"] = ex.GetType().FullName;
                dict["Origem"] = ex.Source;
                foreach (DictionaryEntry de in ex.Data)
                {
                    dict[de.Key?.ToString() ?? ""] = de.Value?.ToString();
                }
            }

            return dict;
        }
    }
}
