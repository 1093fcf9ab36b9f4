using System.Collections.Generic;
using System.Linq;

namespace SOLLATRA.LibCore.Validate
{
    public enum ValidationMessageType
    {
        Error,
        Warning,
        Success
    }

    /// <summary>
    /// One validation message, shown in FormMsg's list and in the copied report by ToString.
    /// </summary>
    public class ValidationError
    {
        public string Mensagem { get; set; }
        public string Campo { get; set; }
        public ValidationMessageType Tipo { get; set; }

        /// <summary>
        /// "Campo: Mensagem", or only the message when no field is given.
        /// </summary>
        public override string ToString() => string.IsNullOrWhiteSpace(Campo) ? Mensagem : $"{Campo}: {Mensagem}";
    }

    /// <summary>
    /// The messages of a validation and the caller's summary. Valid while no message is an Error.
    /// </summary>
    public class ValidationResult
    {
        public List<ValidationError> Mensagens { get; } = new List<ValidationError>();
        public string Message { get; set; }
        public bool IsValid => !Mensagens.Any(m => m.Tipo == ValidationMessageType.Error);

        public void AddMensagem(string mensagem, string campo, ValidationMessageType tipo)
        {
            Mensagens.Add(new ValidationError { Mensagem = mensagem, Campo = campo, Tipo = tipo });
        }
    }
}
