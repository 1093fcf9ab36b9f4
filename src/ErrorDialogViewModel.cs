/*
 * Builds the data shown by the notification dialog from an exception, a ValidationResult and
 * caller context. From is the single entry point that fills a new instance in three steps. First
 * come the validation messages, which set Summary, ExpandDetails and Suggestions when there is no
 * exception. Then the exception data, which overrides Summary and flattens the inner exception
 * chain. Last comes the context dictionary. TechnicalDetailsText, ContextText and the message
 * counts are recomputed from that stored state on every read.
 */
using SOLLATRA.LibCore.Validate;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;

namespace SOLLATRA.LibCore.Messages
{
    /// <summary>
    /// PropertyChanged is raised only from From; the plain setters raise nothing, so a value
    /// changed after binding is not pushed to the view.
    /// </summary>
    public class ErrorDialogViewModel : INotifyPropertyChanged
    {
        public string Title { get; set; } = "Ocorreu um erro";
        public string Summary { get; set; } = "Algo inesperado aconteceu.";
        public string ExceptionMessage { get; set; }
        public string StackTrace { get; set; }

        public List<ValidationError> ValidationMessages { get; private set; } = new List<ValidationError>();

        // Lista dinâmica de inner exceptions + (Message, StackTrace)
        public List<(string Message, string StackTrace)> InnerExceptions { get; private set; } = new();

        // Contexto dinâmico (ex.: NomeForm, Atributo, etc.)
        public Dictionary<string, string> Context { get; private set; } = new();

        public List<string> Suggestions { get; set; } = new() { "Tente novamente.", "Se persistir, contate o suporte." };
        /// <summary>
        /// Taken from the local clock when the instance is constructed, not when the dialog is
        /// shown; Copy_Click prints it as the header time.
        /// </summary>
        public DateTime Timestamp { get; set; } = DateTime.Now;


        /// <summary>
        /// Joins the main message, the stack trace and each inner exception, skipping blank parts
        /// and separating sections with an empty line. Example: ExceptionMessage "X", no stack
        /// trace and one inner entry ("Y", null) give "X", an empty line, "INNER EXCEPTIONS:" and
        /// "Y".
        /// </summary>
        public string TechnicalDetailsText
        {
            get
            {
                var sb = new StringBuilder();

                if (!string.IsNullOrWhiteSpace(ExceptionMessage))
                {
                    sb.AppendLine(ExceptionMessage);
                }

                if (!string.IsNullOrWhiteSpace(StackTrace))
                {
                    sb.AppendLine();
                    sb.AppendLine("STACK TRACE:");
                    sb.AppendLine(StackTrace);
                }

                if (InnerExceptions?.Any() == true)
                {
                    sb.AppendLine();
                    sb.AppendLine("INNER EXCEPTIONS:");
                    foreach (var (msg, st) in InnerExceptions)
                    {
                        sb.AppendLine(msg);
                        if (!string.IsNullOrWhiteSpace(st))
                        {
                            sb.AppendLine(st);
                        }
                        sb.AppendLine();
                    }
                }

                // TrimEnd drops the newline from the last AppendLine and the empty line after the
                // final inner exception.
                return sb.ToString().TrimEnd();
            }
        }

        /// <summary>
        /// One "Key: Value" line per entry in dictionary enumeration order; an empty string when
        /// there is no context.
        /// </summary>
        public string ContextText
        {
            get
            {
                if (Context == null || Context.Count == 0)
                {
                    return string.Empty;
                }

                return string.Join(Environment.NewLine, Context.Select(kv => $"{kv.Key}: {kv.Value}"));
            }
        }

        
        public string CorrelationId { get; set; }
        public string ErrorCode { get; set; }
        public NotificationKind Kind { get; set; }

        // oculta detalhes por padrão; auto-expande quando há exceção
        public bool ExpandDetails { get; set; }
        public bool HasValidationMessages => ValidationMessages?.Count > 0;
        public int ErrorCount => ValidationMessages?.Count(v => v.Tipo == ValidationMessageType.Error) ?? 0;
        public int WarningCount => ValidationMessages?.Count(v => v.Tipo == ValidationMessageType.Warning) ?? 0;
        public int SuccessCount => ValidationMessages?.Count(v => v.Tipo == ValidationMessageType.Success) ?? 0;

        public event PropertyChangedEventHandler PropertyChanged;
        private void Notify(string name) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));

        /// <summary>
        /// When ex is set, the validation branch skips its summary, details and suggestion choices,
        /// and the exception branch sets Summary and ExpandDetails itself. Suggestions then keep
        /// the default pair.
        /// </summary>
        public static ErrorDialogViewModel From(Exception ex, ValidationResult vr, string title, string correlationId, string errorCode, IDictionary context)
        {
            var vm = new ErrorDialogViewModel
            {
                Title = title,
                CorrelationId = correlationId,
                ErrorCode = errorCode
            };

            // ------------ Validação (rico) ------------
            if (vr != null)
            {
                // ToList copies the messages into a new list, so entries added to the
                // ValidationResult later do not reach the dialog; a null Mensagens gives an empty
                // list.
                vm.ValidationMessages = vr.Mensagens?.ToList() ?? new List<ValidationError>();
                vm.Notify(nameof(ValidationMessages));
                vm.Notify(nameof(HasValidationMessages));
                vm.Notify(nameof(ErrorCount));
                vm.Notify(nameof(WarningCount));
                vm.Notify(nameof(SuccessCount));

                // resumo de topo caso não exista exceção
                if (ex == null)
                {
                    // Example: a valid result with Message "  Salvo " gives "Salvo"; a valid
                    // result with a blank Message gives the completion text; any invalid result
                    // gives the pending-items text whatever its Message.
                    vm.Summary =
                        vr.IsValid
                            ? (string.IsNullOrWhiteSpace(vr.Message) ? "Operação concluída." : vr.Message.Trim())
                            : "Existem pendências para continuar. Revise os itens abaixo.";

                    vm.ExpandDetails = false;

                    vm.Suggestions = vr.IsValid
                        ? (vm.WarningCount > 0
                            ? new() { "Verifique os avisos antes de prosseguir." }
                            : new() { "Tudo certo." })
                        : new() { "Revise os campos indicados.", "Corrija as informações e tente novamente." };
                }
            }

            // ------------ Exceção (detalhada + agregação segura) ------------
            if (ex != null)
            {
                vm.ExceptionMessage = ex.Message;
                vm.StackTrace = ex.StackTrace;
                // The generic text is used only when the validation result carries its own
                // message; otherwise the exception message itself becomes the summary.
                vm.Summary = vr != null && !string.IsNullOrWhiteSpace(vr.Message)
                    ? "Ocorreu um erro. Veja detalhes e itens de validação abaixo."
                    : ex.Message;

                vm.ExpandDetails = true; // em erros, já abre detalhes

                // Flatten (inclui as inner exceptions de AggregateException)
                var list = new List<Exception>();
                // Post-order walk: an exception's inner chain is added before the exception
                // itself, and an AggregateException is replaced by its children without being
                // added. Example: ex wrapping an IOException gives [IOException, ex].
                void Walk(Exception e)
                {
                    if (e == null)
                    {
                        return;
                    }

                    if (e is AggregateException ae)
                    {
                        foreach (var i in ae.InnerExceptions)
                        {
                            Walk(i);
                        }
                    }
                    else
                    {
                        if (e.InnerException != null)
                        {
                            Walk(e.InnerException);
                        }

                        list.Add(e);
                    }
                }

                Walk(ex);
                // Drops the top exception, already shown as ExceptionMessage and StackTrace, and
                // removes instances reached twice; for the example above only the IOException
                // remains.
                var distinct = list.Where(i => !ReferenceEquals(i, ex)).Distinct();
                vm.InnerExceptions = distinct.Select(i => (i.Message, i.StackTrace)).ToList();
            }

            // ------------ Contexto ------------
            // Caller entries are applied after the captured ones and overwrite them on the same
            // key. A null key becomes "", so a second null key overwrites the first.
            vm.Context = Diagnostics.ErrorContext.Capture(ex, context);

            if (context != null)
            {
                foreach (DictionaryEntry de in context)
                {
                    vm.Context[de.Key?.ToString() ?? ""] = de.Value?.ToString();
                }
            }


            return vm;
        }



    }
}
