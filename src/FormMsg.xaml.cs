/*
 * Shows the view model in a modal WPF window and offers static entry points for error, warning,
 * info and success notices. Each public Show method builds or extends a ValidationResult, then
 * moves to the UI thread through OnUi and calls ShowCore. ShowCore creates the view model with
 * From, adjusts it for the notice kind, sets an owner and an optional auto-close timer, and blocks
 * in ShowDialog. Copy_Click rebuilds a plain-text report from the bound view model and puts it on
 * the clipboard.
 */
using SOLLATRA.LibCore.Diagnostics;
using SOLLATRA.LibCore.Validate;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;

namespace SOLLATRA.LibCore.Messages
{
    /// <summary>
    /// Lógica interna para FormMsg.xaml
    /// </summary>
    public partial class FormMsg : Window
    {
        /// <summary>
        /// The view model becomes the DataContext, which the bindings and Copy_Click read;
        /// Copy_Click does nothing if it is replaced by another type.
        /// </summary>
        public FormMsg(ErrorDialogViewModel vm)
        {
            InitializeComponent();
            DataContext = vm;
        }

        /// <summary>
        /// Setting DialogResult on a window opened with ShowDialog closes it and makes ShowDialog
        /// return false; ShowCore ignores that value.
        /// </summary>
        private void Close_Click(object sender, RoutedEventArgs e) => DialogResult = false;

        private void Copy_Click(object sender, RoutedEventArgs e)
        {
            if (DataContext is not ErrorDialogViewModel vm)
            {
                return;
            }

            var sb = new StringBuilder();
            // Header uses the time the view model was built, in day/month/year order, followed by
            // the title.
            sb.AppendLine($"[{vm.Timestamp:dd/MM/yyyy HH:mm:ss}] {vm.Title}");

            if (!string.IsNullOrWhiteSpace(vm.CorrelationId))
            {
                sb.AppendLine($"CorrelationId: {vm.CorrelationId}");
            }

            if (!string.IsNullOrWhiteSpace(vm.ErrorCode))
            {
                sb.AppendLine($"Código: {vm.ErrorCode}");
            }

            sb.AppendLine();
            if (!string.IsNullOrWhiteSpace(vm.Summary))
            {
                sb.AppendLine(vm.Summary);
            }

            // inclui SEMPRE a validação rica se existir
            if (vm.ValidationMessages?.Any() == true)
            {
                sb.AppendLine();
                sb.AppendLine("Mensagens de validação:");
                foreach (var v in vm.ValidationMessages)
                {
                    // Each message is written through ValidationError.ToString, so its text form
                    // is decided there.
                    sb.AppendLine(v.ToString());
                }
            }

            // detalhes técnicos (exceção principal, inner exceptions, stack traces)
            var tech = vm.TechnicalDetailsText;
            if (string.IsNullOrWhiteSpace(tech))
            {
                // fallback
                var fallback = new StringBuilder();
                if (!string.IsNullOrWhiteSpace(vm.ExceptionMessage))
                {
                    fallback.AppendLine("Exceção:");
                    fallback.AppendLine(vm.ExceptionMessage);
                }
                if (!string.IsNullOrWhiteSpace(vm.StackTrace))
                {
                    if (fallback.Length > 0)
                    {
                        fallback.AppendLine();
                    }

                    fallback.AppendLine("StackTrace:");
                    fallback.AppendLine(vm.StackTrace);
                }

                if (vm.InnerExceptions?.Any() == true)
                {
                    fallback.AppendLine();
                    fallback.AppendLine("Inner Exceptions:");
                    foreach (var (im, ist) in vm.InnerExceptions)
                    {
                        fallback.AppendLine($"-- {im}");
                        if (!string.IsNullOrWhiteSpace(ist))
                        {
                            fallback.AppendLine(ist);
                        }
                    }
                }
                tech = fallback.ToString().TrimEnd();
            }

            if (!string.IsNullOrWhiteSpace(tech))
            {
                sb.AppendLine();
                sb.AppendLine(tech);
            }

            // contexto
            var ctx = vm.ContextText;
            if (string.IsNullOrWhiteSpace(ctx))
            {
                if (vm.Context?.Any() == true)
                {
                    ctx = string.Join(Environment.NewLine, vm.Context.Select(kv => $" - {kv.Key}: {kv.Value}"));
                }
            }
            if (!string.IsNullOrWhiteSpace(ctx))
            {
                sb.AppendLine();
                sb.AppendLine("Contexto:");
                sb.AppendLine(ctx);
            }

            // If the first clipboard write throws, it is retried once through the application
            // dispatcher; a failure there propagates out of the click handler.
            try
            {
                Clipboard.SetText(sb.ToString());
            }
            catch
            {
                Application.Current.Dispatcher.Invoke(() => Clipboard.SetText(sb.ToString()));
            }
        }


        /// <summary>
        /// Runs the action inline when there is no application dispatcher or the caller is already
        /// on its thread. Otherwise Invoke runs it at Send priority and blocks the caller until it
        /// ends, which for ShowCore means until the dialog closes.
        /// </summary>
        private static void OnUi(Action a)
        {
            var d = Application.Current?.Dispatcher;
            if (d == null || d.CheckAccess())
            {
                a();
            }
            else
            {
                d.Invoke(a, DispatcherPriority.Send);
            }
        }

        private static void ShowCore(Exception ex, ValidationResult validation, string title, NotificationKind kind, string correlationId, string errorCode, IDictionary context, Window owner, TimeSpan? autoCloseAfter)
        {
            // A null correlationId is replaced by Correlation.Current; an empty string is kept as
            // given.
            var vm = ErrorDialogViewModel.From(ex, validation, title, correlationId ?? Correlation.Current, errorCode, context);
            vm.Kind = kind;

            // Para não-erro: oculte a seção técnica por padrão
            if (kind != NotificationKind.Error)
            {
                // For non-error kinds the technical section starts collapsed and the stack trace
                // is removed. The public Show methods reach this branch only with ex null, so the
                // exception message is cleared too.
                vm.ExpandDetails = false;
                if (ex == null)
                {
                    vm.ExceptionMessage = null;
                }
                vm.StackTrace = null;
                // Replaces the suggestions From chose with one fixed line per kind; the default
                // arm applies only to a kind not listed.
                vm.Suggestions = kind switch
                {
                    NotificationKind.Success => new() { "Operação concluída com sucesso." },
                    NotificationKind.Warning => new() { "Verifique os avisos antes de prosseguir." },
                    NotificationKind.Info => new() { "Informação." },
                    _ => vm.Suggestions
                };
            }

            // Falls back to the application's main window as owner when none is passed; with no
            // Application, Owner stays null.
            var dlg = new FormMsg(vm) { Owner = owner ?? Application.Current?.MainWindow };

            // Only a positive delay arms the timer, so null, zero or negative values leave the
            // dialog open until the user closes it; of the public methods only ShowSuccess passes
            // one.
            if (autoCloseAfter is not null && autoCloseAfter.Value > TimeSpan.Zero)
            {
                // The delay starts once the window has loaded; the IsVisible check skips setting
                // DialogResult when the user already closed it, and setting it to true closes the
                // modal window.
                dlg.Loaded += async (_, __) =>
                {
                    await Task.Delay(autoCloseAfter.Value);
                    if (dlg.IsVisible)
                    {
                        dlg.DialogResult = true;
                    }
                };
            }

            // Blocks until the window closes, by button, by the auto-close timer or otherwise.
            dlg.ShowDialog();
        }

        public static void ShowError(Exception ex = null, ValidationResult validation = null, string title = "Ocorreu um erro", string correlationId = null, string errorCode = null, IDictionary context = null, Window owner = null)
        {
            OnUi(() => ShowCore(ex, validation, title, NotificationKind.Error, correlationId, errorCode, context, owner, null));
        }

        /// <summary>
        /// The message comes first, then each item, all as warnings. When validation is given,
        /// AddMensagem is called on the caller's own object rather than on a copy, so the added
        /// entries remain in it after the call.
        /// </summary>
        public static void ShowWarning(string message, ValidationResult validation = null, IEnumerable<string> items = null, string title = "Atenção", string correlationId = null, string errorCode = null, IDictionary context = null, Window owner = null)
        {
            var vr = validation ?? new ValidationResult();
            if (!string.IsNullOrWhiteSpace(message))
            {
                vr.AddMensagem(message, null, ValidationMessageType.Warning);
            }

            if (items is not null)
            {
                foreach (var i in items)
                {
                    vr.AddMensagem(i, null, ValidationMessageType.Warning);
                }
            }

            OnUi(() => ShowCore(null, vr, title, NotificationKind.Warning, correlationId, errorCode, context, owner, null));
        }

        public static void ShowInfo(string message, ValidationResult validation = null, string title = "Informação", string correlationId = null, string errorCode = null, IDictionary context = null, Window owner = null)
        {
            var vr = validation ?? new ValidationResult();
            if (!string.IsNullOrWhiteSpace(message))
            {
                vr.AddMensagem(message, null, ValidationMessageType.Warning);
            }

            OnUi(() => ShowCore(null, vr, title, NotificationKind.Info, correlationId, errorCode, context, owner, null));
        }

        /// <summary>
        /// The empty default message adds no entry; autoCloseAfter is passed through to ShowCore's
        /// timer.
        /// </summary>
        public static void ShowSuccess(string message = "", string title = "Sucesso", ValidationResult validation = null, TimeSpan? autoCloseAfter = null, string correlationId = null, string errorCode = null, IDictionary context = null, Window owner = null)
        {
            var vr = validation ?? new ValidationResult();
            if (!string.IsNullOrWhiteSpace(message))
            {
                vr.AddMensagem(message, null, ValidationMessageType.Success);
            }

            OnUi(() => ShowCore(null, vr, title, NotificationKind.Success, correlationId, errorCode, context, owner, autoCloseAfter));
        }
    }
}
