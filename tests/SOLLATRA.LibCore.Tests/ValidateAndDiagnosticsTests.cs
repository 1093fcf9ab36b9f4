/*
 * Checks that only Error messages make a ValidationResult invalid, with ToString prefixing the
 * field when one is given, and that Correlation.Current stays fixed within one async flow but
 * differs in a flow that does not inherit it.
 */
using SOLLATRA.LibCore.Diagnostics;
using SOLLATRA.LibCore.Validate;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

namespace SOLLATRA.LibCore.Tests
{
    public class ValidateAndDiagnosticsTests
    {
        [Fact]
        public void OnlyErrorsMakeResultInvalid()
        {
            var vr = new ValidationResult();
            vr.AddMensagem("Aviso", null, ValidationMessageType.Warning);
            // An empty Campo counts as no field, so ToString gives only the message.
            vr.AddMensagem("Pronto", "", ValidationMessageType.Success);
            Assert.True(vr.IsValid);

            vr.AddMensagem("Obrigatório", "Nome", ValidationMessageType.Error);
            Assert.False(vr.IsValid);
            Assert.Equal(new[] { "Aviso", "Pronto", "Nome: Obrigatório" }, vr.Mensagens.Select(m => m.ToString()));
        }

        [Fact]
        public async Task CorrelationStaysWithinFlow()
        {
            var id = Correlation.Current;
            await Task.Yield();
            Assert.Equal(id, Correlation.Current);

            Task<string> other;
            // SuppressFlow keeps the AsyncLocal value from reaching the Task.Run body, which then
            // finds it unset and creates a new id.
            using (ExecutionContext.SuppressFlow())
            {
                other = Task.Run(() => Correlation.Current);
            }
            Assert.NotEqual(id, await other);
        }
    }
}
