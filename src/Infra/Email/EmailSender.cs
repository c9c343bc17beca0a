/*
 * Builds one HTML message from the parameters and sends it over SMTP with the given credentials
 * and SSL setting.
 */
using System.Collections.Generic;
using System.Net;
using System.Net.Mail;

namespace Infra.Email
{
    public class EmailSender
    {
        // Envia o e-mail em HTML pelo servidor SMTP dos parâmetros, com os anexos dados.
        public void Send(ParametrosParaEMail parametros, IEnumerable<Attachment> anexos)
        {
            // Both message and client are disposed after sending, and disposing the message also
            // disposes the attachments added to it.
            using (var mensagem = new MailMessage { From = new MailAddress(parametros.Remetente), Subject = parametros.Assunto, Body = parametros.Texto, IsBodyHtml = true })
            using (var cliente = new SmtpClient(parametros.Host, parametros.Porta) { EnableSsl = parametros.IsSslHabilitado, Credentials = new NetworkCredential(parametros.NomeDoUsuario, parametros.Senha) })
            {
                parametros.Destinatarios.ForEach(mensagem.To.Add);
                // The string overload of Add accepts a comma-separated list, so several reply
                // addresses can be given at once.
                if (!string.IsNullOrEmpty(parametros.EmailsParaResposta)) mensagem.ReplyToList.Add(parametros.EmailsParaResposta);
                // A null anexos sends the message with no attachments.
                foreach (var anexo in anexos ?? new Attachment[0]) mensagem.Attachments.Add(anexo);
                cliente.Send(mensagem);
            }
        }
    }
}
