/*
 * Runs one WPF Application across four FormMsg calls in a row: an info note, a warning with items,
 * a success that closes itself after three seconds, and an error built from a wrapped parse
 * failure.
 */
using SOLLATRA.LibCore.Messages;
using System;
using System.Collections;
using System.Windows;

namespace FormMsgExample
{
    /// <summary>
    /// Shows each kind of FormMsg dialog in turn. Windows only.
    /// </summary>
    public static class Program
    {
        [STAThread]
        public static void Main()
        {
            // OnExplicitShutdown keeps the application alive as each dialog closes, until
            // app.Shutdown at the end.
            var app = new Application { ShutdownMode = ShutdownMode.OnExplicitShutdown };

            FormMsg.ShowInfo("O cadastro será sincronizado ao fechar.");
            FormMsg.ShowWarning("Alguns itens precisam de revisão.", items: new[] { "CPF sem dígito verificador.", "Telefone incompleto." });
            FormMsg.ShowSuccess("Registro salvo.", autoCloseAfter: TimeSpan.FromSeconds(3));

            try
            {
                try
                {
                    int.Parse("abc");
                }
                catch (FormatException inner)
                {
                    // Wrapping keeps the FormatException as InnerException, so ShowError receives
                    // a two-level chain.
                    throw new InvalidOperationException("Não foi possível importar o arquivo.", inner);
                }
            }
            catch (Exception ex)
            {
                FormMsg.ShowError(ex, errorCode: "IMP-001", context: new Hashtable { ["NomeForm"] = "FormImportacao" });
            }

            app.Shutdown();
        }
    }
}
