/*
 * Checks the state ErrorDialogViewModel.From builds from an exception, a ValidationResult, or
 * both, as seen in the summary, suggestions, inner exception list, details text, context entries
 * and whether details start expanded.
 */
using SOLLATRA.LibCore.Messages;
using SOLLATRA.LibCore.Validate;
using System;
using System.Collections;
using System.Linq;
using Xunit;

namespace SOLLATRA.LibCore.Tests
{
    public class ErrorDialogViewModelTests
    {
        [Fact]
        public void ExceptionIsFlattenedWithContext()
        {
            var deep = new ArgumentException("profunda");
            var shared = new TimeoutException("tempo");
            // The same TimeoutException is passed twice, yet the expected list holds it once,
            // after the nested chain, whose deepest exception comes first.
            var aggregate = new AggregateException(new InvalidOperationException("meio", deep), shared, shared);
            var ex = new Exception("principal", aggregate);
            ex.Data["Tela"] = "dados";
            ex.Data["Lote"] = "7";

            // The caller's context also sets Tela, and the assertions expect it to override the
            // exception's Data value. Lote from Data and the captured machine and exception-type
            // entries remain.
            var vm = ErrorDialogViewModel.From(ex, null, "Erro", "c1", "E1", new Hashtable { ["Tela"] = "chamador" });

            Assert.Equal("principal", vm.Summary);
            Assert.True(vm.ExpandDetails);
            Assert.Equal(new[] { "profunda", "meio", "tempo" }, vm.InnerExceptions.Select(i => i.Message));
            Assert.Contains("INNER EXCEPTIONS:", vm.TechnicalDetailsText);
            Assert.Equal("chamador", vm.Context["Tela"]);
            Assert.Equal("7", vm.Context["Lote"]);
            Assert.Equal("System.Exception", vm.Context["Exceção"]);
            Assert.True(vm.Context.ContainsKey("Máquina"));
        }

        [Fact]
        public void ValidationAloneChoosesSummaryAndSuggestions()
        {
            var invalid = new ValidationResult();
            invalid.AddMensagem("Obrigatório", "Nome", ValidationMessageType.Error);
            var vm = ErrorDialogViewModel.From(null, invalid, "Validação", null, null, null);
            // This message is added after From, and only one message is expected, so the view
            // model must keep the list as it stood at the call.
            invalid.AddMensagem("Depois", null, ValidationMessageType.Warning);

            Assert.Equal("Existem pendências para continuar. Revise os itens abaixo.", vm.Summary);
            Assert.Equal(new[] { "Revise os campos indicados.", "Corrija as informações e tente novamente." }, vm.Suggestions);
            Assert.Equal(1, vm.ErrorCount);
            Assert.Single(vm.ValidationMessages);
            Assert.False(vm.ExpandDetails);
            Assert.Equal(string.Empty, vm.TechnicalDetailsText);

            // The surrounding spaces are expected to be trimmed. A valid result with only a
            // warning gets just the warning suggestion.
            var valid = new ValidationResult { Message = "  Salvo.  " };
            valid.AddMensagem("Confira o e-mail.", null, ValidationMessageType.Warning);
            vm = ErrorDialogViewModel.From(null, valid, "Validação", null, null, null);

            Assert.Equal("Salvo.", vm.Summary);
            Assert.Equal(new[] { "Verifique os avisos antes de prosseguir." }, vm.Suggestions);
        }

        [Fact]
        public void ExceptionWithValidationMessagePointsToBoth()
        {
            var vr = new ValidationResult { Message = "Falhou." };
            vr.AddMensagem("Inválido", "CPF", ValidationMessageType.Error);

            // With an exception present, the summary ignores vr.Message, and the details text is
            // expected to be only the exception message.
            var vm = ErrorDialogViewModel.From(new InvalidOperationException("falha"), vr, "Erro", null, null, null);

            Assert.Equal("Ocorreu um erro. Veja detalhes e itens de validação abaixo.", vm.Summary);
            Assert.True(vm.ExpandDetails);
            Assert.Equal("falha", vm.TechnicalDetailsText);
            Assert.Equal("CPF: Inválido", vm.ValidationMessages.Single().ToString());
        }
    }
}
