/*
 * Holds one receipt of receivable titles for data-contract serialization and change-notifying
 * binding: the per-title receipts, the titles being settled, header totals, bank and document
 * numbers, and an accounting classification for each adjustment kind (discount, fine, interest,
 * other additions, exchange variation). Each setter stores the value and raises OnPropertyChanged
 * only when it differs from the current one. CalculaTotais rolls the per-receipt amounts up into
 * the header totals, and Valida then checks the header, the receipts against their titles and, for
 * each nonzero adjustment, its classification against a chart of accounts. Valida reads the header
 * totals as they stand, so CalculaTotais must run first for them to match Recebimentos.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using DataTransfer.DTO;
using Domain.entity;
using Infra.Type;

namespace Domain.dto
{
  /// <summary>
  /// The contract and member names are short letters, so serialized data depends on these letters
  /// and not on the property names; renaming a property is harmless but changing a Name attribute
  /// changes the wire format.
  /// </summary>
  [DataContract(Name = "DC120")]
  public class RecebimentoDeTitulosDTO : DTOBase
  {
    private DateTime dataDeRecebimento;

    private bool isConsolidado;

    /// <summary>
    /// Same pattern for every property below: an early return when the new value equals the stored
    /// one, so bound views get no change notification for a no-op assignment.
    /// </summary>
    [DataMember(Name = "A")]
    public bool IsConsolidado
    {
      get
      {
        return isConsolidado;
      }

      set
      {
        if (isConsolidado == value)
        {
          return;
        }

        isConsolidado = value;
        OnPropertyChanged(nameof(IsConsolidado));
      }
    }

    private ExtendedBindingList<RecebimentoDeTitulo> recebimentos;

    /// <summary>
    /// EmitDefaultValue = false leaves the member out of the serialized output when it is null, so
    /// a receiver sees a null list rather than an empty one.
    /// </summary>
    [DataMember(Name = "B", EmitDefaultValue = false)]
    public ExtendedBindingList<RecebimentoDeTitulo> Recebimentos
    {
      get
      {
        return recebimentos;
      }

      set
      {
        // Object.Equals on a list compares references, so assigning a different list with the same
        // contents still raises the notification.
        if (Equals(recebimentos, value))
        {
          return;
        }

        recebimentos = value;
        OnPropertyChanged(nameof(Recebimentos));
      }
    }

    private List<ContaAReceber> titulosRecebidos;

    [DataMember(Name = "C", EmitDefaultValue = false)]
    public List<ContaAReceber> TitulosRecebidos
    {
      get
      {
        return titulosRecebidos;
      }

      set
      {
        if (Equals(titulosRecebidos, value))
        {
          return;
        }

        titulosRecebidos = value;
        OnPropertyChanged(nameof(TitulosRecebidos));
      }
    }

    /// <summary>
    /// Stored with Kind Utc, so the serialized value carries a UTC marker.
    /// </summary>
    [DataMember(Name = "D")]
    public DateTime DataDeRecebimento
    {
      get
      {
        return dataDeRecebimento;
      }

      set
      {
        // DateTime equality compares ticks only and ignores Kind, so an equal moment with a
        // different Kind returns here and keeps the stored Kind.
        if (Equals(dataDeRecebimento, value))
        {
          return;
        }

        // SpecifyKind relabels the value without converting it: 10:00 local is stored as 10:00
        // UTC, not shifted by the time-zone offset.
        dataDeRecebimento = DateTime.SpecifyKind(value, DateTimeKind.Utc);
        OnPropertyChanged(nameof(DataDeRecebimento));
      }
    }

    private int idContaFavorecida;

    /// <summary>
    /// Zero means no receiving account was chosen; Valida reports that case.
    /// </summary>
    [DataMember(Name = "E")]
    public int IdContaFavorecida
    {
      get
      {
        return idContaFavorecida;
      }

      set
      {
        if (idContaFavorecida == value)
        {
          return;
        }

        idContaFavorecida = value;
        OnPropertyChanged(nameof(IdContaFavorecida));
      }
    }

    private decimal valorDaMovimentacaoFinanceira;

    /// <summary>
    /// The amount of the linked financial entry; Valida compares it with ValorParaRecebimento only
    /// when it is above zero.
    /// </summary>
    [DataMember(Name = "F")]
    public decimal ValorDaMovimentacaoFinanceira
    {
      get
      {
        return valorDaMovimentacaoFinanceira;
      }

      set
      {
        if (Equals(valorDaMovimentacaoFinanceira, value))
        {
          return;
        }

        valorDaMovimentacaoFinanceira = value;
        OnPropertyChanged(nameof(ValorDaMovimentacaoFinanceira));
      }
    }

    private string numeroDoDocumentoBancario;

    [DataMember(Name = "G", EmitDefaultValue = false)]
    public string NumeroDoDocumentoBancario
    {
      get
      {
        return numeroDoDocumentoBancario;
      }

      set
      {
        // Ordinal comparison treats values differing only in case as different, and a null versus
        // an empty string as different too.
        if (string.Equals(numeroDoDocumentoBancario, value, StringComparison.Ordinal))
        {
          return;
        }

        numeroDoDocumentoBancario = value;
        OnPropertyChanged(nameof(NumeroDoDocumentoBancario));
      }
    }

    private string numeroDoCheque;

    [DataMember(Name = "H", EmitDefaultValue = false)]
    public string NumeroDoCheque
    {
      get
      {
        return numeroDoCheque;
      }

      set
      {
        if (string.Equals(numeroDoCheque, value, StringComparison.Ordinal))
        {
          return;
        }

        numeroDoCheque = value;
        OnPropertyChanged(nameof(NumeroDoCheque));
      }
    }

    private decimal valorPrincipal;

    /// <summary>
    /// The header amounts from here to ValorParaRecebimento are meant to be filled by CalculaTotais
    /// as sums over Recebimentos.
    /// </summary>
    [DataMember(Name = "I")]
    public decimal ValorPrincipal
    {
      get
      {
        return valorPrincipal;
      }

      set
      {
        if (Equals(valorPrincipal, value))
        {
          return;
        }

        valorPrincipal = value;
        OnPropertyChanged(nameof(ValorPrincipal));
      }
    }

    private decimal valorDosDescontos;

    [DataMember(Name = "J")]
    public decimal ValorDosDescontos
    {
      get
      {
        return valorDosDescontos;
      }

      set
      {
        if (Equals(valorDosDescontos, value))
        {
          return;
        }

        valorDosDescontos = value;
        OnPropertyChanged(nameof(ValorDosDescontos));
      }
    }

    private decimal valorDaMulta;

    [DataMember(Name = "K")]
    public decimal ValorDaMulta
    {
      get
      {
        return valorDaMulta;
      }

      set
      {
        if (Equals(valorDaMulta, value))
        {
          return;
        }

        valorDaMulta = value;
        OnPropertyChanged(nameof(ValorDaMulta));
      }
    }

    private decimal valorDosJuros;

    [DataMember(Name = "L")]
    public decimal ValorDosJuros
    {
      get
      {
        return valorDosJuros;
      }

      set
      {
        if (Equals(valorDosJuros, value))
        {
          return;
        }

        valorDosJuros = value;
        OnPropertyChanged(nameof(ValorDosJuros));
      }
    }

    private decimal valorDeOutrosAcrescimos;

    [DataMember(Name = "M")]
    public decimal ValorDeOutrosAcrescimos
    {
      get
      {
        return valorDeOutrosAcrescimos;
      }

      set
      {
        if (Equals(valorDeOutrosAcrescimos, value))
        {
          return;
        }

        valorDeOutrosAcrescimos = value;
        OnPropertyChanged(nameof(ValorDeOutrosAcrescimos));
      }
    }

    private decimal valorDaVariacaoCambial;

    [DataMember(Name = "N")]
    public decimal ValorDaVariacaoCambial
    {
      get
      {
        return valorDaVariacaoCambial;
      }

      set
      {
        if (Equals(valorDaVariacaoCambial, value))
        {
          return;
        }

        valorDaVariacaoCambial = value;
        OnPropertyChanged(nameof(ValorDaVariacaoCambial));
      }
    }

    private decimal valorParaRecebimento;

    [DataMember(Name = "O")]
    public decimal ValorParaRecebimento
    {
      get
      {
        return valorParaRecebimento;
      }

      set
      {
        if (Equals(valorParaRecebimento, value))
        {
          return;
        }

        valorParaRecebimento = value;
        OnPropertyChanged(nameof(ValorParaRecebimento));
      }
    }

    private string numeroDaLiquidacao;

    [DataMember(Name = "P", EmitDefaultValue = false)]
    public string NumeroDaLiquidacao
    {
      get
      {
        return numeroDaLiquidacao;
      }

      set
      {
        if (string.Equals(numeroDaLiquidacao, value, StringComparison.Ordinal))
        {
          return;
        }

        numeroDaLiquidacao = value;
        OnPropertyChanged(nameof(NumeroDaLiquidacao));
      }
    }

    private string numeroDaDotacao;

    [DataMember(Name = "Q", EmitDefaultValue = false)]
    public string NumeroDaDotacao
    {
      get
      {
        return numeroDaDotacao;
      }

      set
      {
        if (string.Equals(numeroDaDotacao, value, StringComparison.Ordinal))
        {
          return;
        }

        numeroDaDotacao = value;
        OnPropertyChanged(nameof(NumeroDaDotacao));
      }
    }

    /// <summary>
    /// One classification per adjustment kind; Valida checks each one only when its matching amount
    /// is nonzero.
    /// </summary>
    private ClassificacaoContabil classificacaoDesconto;

    [DataMember(Name = "R", EmitDefaultValue = false)]
    public ClassificacaoContabil ClassificacaoDesconto
    {
      get
      {
        return classificacaoDesconto;
      }

      set
      {
        if (Equals(classificacaoDesconto, value))
        {
          return;
        }

        classificacaoDesconto = value;
        OnPropertyChanged(nameof(ClassificacaoDesconto));
      }
    }

    private ClassificacaoContabil classificacaoMulta;

    [DataMember(Name = "S", EmitDefaultValue = false)]
    public ClassificacaoContabil ClassificacaoMulta
    {
      get
      {
        return classificacaoMulta;
      }

      set
      {
        if (Equals(classificacaoMulta, value))
        {
          return;
        }

        classificacaoMulta = value;
        OnPropertyChanged(nameof(ClassificacaoMulta));
      }
    }

    private ClassificacaoContabil classificacaoJuros;

    [DataMember(Name = "T", EmitDefaultValue = false)]
    public ClassificacaoContabil ClassificacaoJuros
    {
      get
      {
        return classificacaoJuros;
      }

      set
      {
        if (Equals(classificacaoJuros, value))
        {
          return;
        }

        classificacaoJuros = value;
        OnPropertyChanged(nameof(ClassificacaoJuros));
      }
    }

    private ClassificacaoContabil classificacaoOutrosAcrescimos;

    [DataMember(Name = "U", EmitDefaultValue = false)]
    public ClassificacaoContabil ClassificacaoOutrosAcrescimos
    {
      get
      {
        return classificacaoOutrosAcrescimos;
      }

      set
      {
        if (Equals(classificacaoOutrosAcrescimos, value))
        {
          return;
        }

        classificacaoOutrosAcrescimos = value;
        OnPropertyChanged(nameof(ClassificacaoOutrosAcrescimos));
      }
    }

    private ClassificacaoContabil classificacaoVariacaoCambial;

    [DataMember(Name = "V", EmitDefaultValue = false)]
    public ClassificacaoContabil ClassificacaoVariacaoCambial
    {
      get
      {
        return classificacaoVariacaoCambial;
      }

      set
      {
        if (Equals(classificacaoVariacaoCambial, value))
        {
          return;
        }

        classificacaoVariacaoCambial = value;
        OnPropertyChanged(nameof(ClassificacaoVariacaoCambial));
      }
    }

    /// <summary>
    /// Each total is a Sum over Recebimentos, so an empty list sets every total to 0 and a null
    /// list makes Sum throw ArgumentNullException. Because the properties notify only on change,
    /// recalculating with unchanged receipts raises no events.
    /// </summary>
    public void CalculaTotais()
    {
      this.ValorPrincipal = this.Recebimentos.Sum(c => c.ValorPrincipal);
      this.ValorDosDescontos = this.Recebimentos.Sum(c => c.ValorDosDescontos);
      this.ValorDaMulta = this.Recebimentos.Sum(c => c.ValorDaMulta);
      this.ValorDosJuros = this.Recebimentos.Sum(c => c.ValorDosJuros);
      this.ValorDeOutrosAcrescimos = this.Recebimentos.Sum(c => c.ValorDeOutrosAcrescimos);
      this.ValorDaVariacaoCambial = this.Recebimentos.Sum(c => c.ValorDaVariacaoCambial);
      this.ValorParaRecebimento = this.Recebimentos.Sum(c => c.ValorParaRecebimento);
    }

    /// <summary>
    /// Gathers every failure as a line of text and throws one Exception at the end whose message
    /// lists them all, so a caller sees every problem at once; nothing is thrown when all checks
    /// pass. The first three checks in ClassificacaoContabil.Valida are different: they throw at
    /// once, and their message becomes a single line here.
    /// </summary>
    public void Valida(IEnumerable<ContaContabilDTO> contasContabeis)
    {
      var sb = new StringBuilder();
      // This runs before any message is gathered, so an exception raised while reading the titles
      // escapes without the collected messages.
      var maxData = this.TitulosRecebidos.Max(t => t.DataEmissao);
      // Receipt date must not precede the newest emission date among the titles, e.g. titles
      // emitted on the 3rd and 8th reject a receipt on the 5th.
      if (this.DataDeRecebimento < maxData)
      {
        sb.AppendLine("Data de recebimento inferior à data de emissão!");
      }

      // Negative receipts are reported once as a whole, not per receipt.
      if (Recebimentos.Where(recebimento => recebimento.
                               ValorParaRecebimento < 0).Any())
      {
        sb.AppendLine("Recebimento(s) com valor negativo!");
      }

      foreach (var recebimento in Recebimentos)
      {
        // Single requires exactly one title with the receipt's IdContaAReceber; none or several
        // make it throw, and that exception escapes instead of becoming a message line.
        var tituloRecebido = TitulosRecebidos.Where(t => t.Id == recebimento.IdContaAReceber).Single();
        // For example, a principal of 150 against a title with 100 left to receive fails; the
        // break keeps the message from repeating for later receipts.
        if (recebimento.ValorPrincipal > tituloRecebido.ValorPrincipalAReceber)
        {
          sb.AppendLine("Valor principal superior ao saldo a receber!");
          break;
        }
      }

      if (IdContaFavorecida == 0)
      {
        sb.AppendLine("Conta favorecida não informada!");
      }

      // A zero or negative movement value skips the check; with a movement of 100 and a receipt
      // total of 99.50 the message is added.
      if (ValorDaMovimentacaoFinanceira > 0 && ValorParaRecebimento != ValorDaMovimentacaoFinanceira)
      {
        sb.AppendLine("Valor da baixa não corresponde ao valor do lançamento financeiro!");
      }

      // A negative amount is nonzero too and still needs a valid classification.
      if (ValorDosDescontos != 0)
      {
        try
        {
          // Exceptions from the classification check become message lines, so one bad
          // classification does not stop the remaining checks.
          ClassificacaoDesconto.Valida(contasContabeis);
        }
        catch (Exception exception)
        {
          sb.AppendLine(exception.Message);
        }
      }

      if (ValorDaMulta != 0)
      {
        try
        {
          ClassificacaoMulta.Valida(contasContabeis);
        }
        catch (Exception exception)
        {
          sb.AppendLine(exception.Message);
        }
      }

      if (ValorDosJuros != 0)
      {
        try
        {
          ClassificacaoJuros.Valida(contasContabeis);
        }
        catch (Exception exception)
        {
          sb.AppendLine(exception.Message);
        }
      }

      if (ValorDeOutrosAcrescimos != 0)
      {
        try
        {
          ClassificacaoOutrosAcrescimos.Valida(contasContabeis);
        }
        catch (Exception exception)
        {
          sb.AppendLine(exception.Message);
        }
      }

      if (ValorDaVariacaoCambial != 0)
      {
        try
        {
          ClassificacaoVariacaoCambial.Valida(contasContabeis);
        }
        catch (Exception exception)
        {
          sb.AppendLine(exception.Message);
        }
      }

      // All messages are joined with line breaks into one exception.
      if (sb.Length > 0)
      {
        throw new Exception(sb.ToString());
      }
    }

    /// <summary>
    /// Accounting classification for one adjustment: the chosen ledger account plus an optional
    /// business unit and cost center, with Referencia naming the adjustment in validation messages.
    /// </summary>
    [DataContract(Name = "DC121")]
    public class ClassificacaoContabil : DTOBase
    {
      private string referencia;

      [DataMember(Name = "A", EmitDefaultValue = false)]
      public string Referencia
      {
        get
        {
          return referencia;
        }

        set
        {
          if (string.Equals(referencia, value, StringComparison.Ordinal))
          {
            return;
          }

          referencia = value;
          OnPropertyChanged(nameof(Referencia));
        }
      }

      private int idConta;

      [DataMember(Name = "B", EmitDefaultValue = false)]
      public int IdConta
      {
        get
        {
          return idConta;
        }

        set
        {
          if (idConta == value)
          {
            return;
          }

          idConta = value;
          OnPropertyChanged(nameof(IdConta));
        }
      }

      private int codigoReduzidoDaConta;

      [DataMember(Name = "C", EmitDefaultValue = false)]
      public int CodigoReduzidoDaConta
      {
        get
        {
          return codigoReduzidoDaConta;
        }

        set
        {
          if (codigoReduzidoDaConta == value)
          {
            return;
          }

          codigoReduzidoDaConta = value;
          OnPropertyChanged(nameof(CodigoReduzidoDaConta));
        }
      }

      private string nomeDaConta;

      [DataMember(Name = "D", EmitDefaultValue = false)]
      public string NomeDaConta
      {
        get
        {
          return nomeDaConta;
        }

        set
        {
          if (string.Equals(nomeDaConta, value, StringComparison.Ordinal))
          {
            return;
          }

          nomeDaConta = value;
          OnPropertyChanged(nameof(NomeDaConta));
        }
      }

      private bool exigeUnidadeDeNegocio;

      /// <summary>
      /// Valida does not read this flag or ExigeCentroDeCustos below; it takes the requirements
      /// from the matching account in the chart passed to it.
      /// </summary>
      [DataMember(Name = "E", EmitDefaultValue = false)]
      public bool ExigeUnidadeDeNegocio
      {
        get
        {
          return exigeUnidadeDeNegocio;
        }

        set
        {
          if (exigeUnidadeDeNegocio == value)
          {
            return;
          }

          exigeUnidadeDeNegocio = value;
          OnPropertyChanged(nameof(ExigeUnidadeDeNegocio));
        }
      }

      private bool exigeCentroDeCustos;

      [DataMember(Name = "F", EmitDefaultValue = false)]
      public bool ExigeCentroDeCustos
      {
        get
        {
          return exigeCentroDeCustos;
        }

        set
        {
          if (exigeCentroDeCustos == value)
          {
            return;
          }

          exigeCentroDeCustos = value;
          OnPropertyChanged(nameof(ExigeCentroDeCustos));
        }
      }

      private int? idUnidadeDeNegocio;

      [DataMember(Name = "G", EmitDefaultValue = false)]
      public int? IdUnidadeDeNegocio
      {
        get
        {
          return idUnidadeDeNegocio;
        }

        set
        {
          if (Equals(idUnidadeDeNegocio, value))
          {
            return;
          }

          idUnidadeDeNegocio = value;
          OnPropertyChanged(nameof(IdUnidadeDeNegocio));
        }
      }

      private string nomeDaUnidadeDeNegocio;

      [DataMember(Name = "H", EmitDefaultValue = false)]
      public string NomeDaUnidadeDeNegocio
      {
        get
        {
          return nomeDaUnidadeDeNegocio;
        }

        set
        {
          if (string.Equals(nomeDaUnidadeDeNegocio, value, StringComparison.Ordinal))
          {
            return;
          }

          nomeDaUnidadeDeNegocio = value;
          OnPropertyChanged(nameof(NomeDaUnidadeDeNegocio));
        }
      }

      private int? idCentroDeCusto;

      [DataMember(Name = "I", EmitDefaultValue = false)]
      public int? IdCentroDeCusto
      {
        get
        {
          return idCentroDeCusto;
        }

        set
        {
          if (Equals(idCentroDeCusto, value))
          {
            return;
          }

          idCentroDeCusto = value;
          OnPropertyChanged(nameof(IdCentroDeCusto));
        }
      }

      private string nomeDoCentroDeCusto;

      [DataMember(Name = "J", EmitDefaultValue = false)]
      public string NomeDoCentroDeCusto
      {
        get
        {
          return nomeDoCentroDeCusto;
        }

        set
        {
          if (string.Equals(nomeDoCentroDeCusto, value, StringComparison.Ordinal))
          {
            return;
          }

          nomeDoCentroDeCusto = value;
          OnPropertyChanged(nameof(NomeDoCentroDeCusto));
        }
      }

      /// <summary>
      /// Checks this classification against the chart of accounts. Missing, unknown or non-analytic
      /// accounts throw immediately with a single message; the business-unit and cost-center checks
      /// after that are gathered and thrown together.
      /// </summary>
      public void Valida(IEnumerable<ContaContabilDTO> contasContabeis)
      {
        var sb = new StringBuilder();
        if (IdConta == 0)
        {
          throw new Exception("Conta para " + Referencia + " não informada!");
        }

        // If contasContabeis is empty no account matches and this throws before Max below could
        // run on an empty sequence.
        var contaDaClassificacao = contasContabeis.Where(c => c.Id == IdConta).FirstOrDefault();
        if (contaDaClassificacao == null)
        {
          throw new Exception("A conta informada para " + Referencia + " não consta no cadastro!");
        }

        // An account counts as analytic only when its Grau equals the highest Grau in the supplied
        // chart, e.g. with grades 1 to 5 an account at grade 3 is rejected; the result therefore
        // depends on which accounts are passed in.
        var grauAnalitico = contasContabeis.Select(c => c.Grau).Max();
        if (contaDaClassificacao.Grau < grauAnalitico)
        {
          throw new Exception("A conta informada para " + Referencia + " não é analítica!");
        }

        // A business unit is demanded here only when the account requires one and does not require
        // a cost center; when both are required, only the cost-center check below can report
        // something missing.
        if (!contaDaClassificacao.ExigeCentroDeCustos && contaDaClassificacao.ExigeUnidadeDeNegocios)
        {
          // Null and 0 are both treated as not informed.
          if (!IdUnidadeDeNegocio.HasValue || IdUnidadeDeNegocio.Value == 0)
          {
            sb.AppendLine("Unidade de negócio para " + Referencia + " não informada!");
          }
        }

        if (!contaDaClassificacao.ExigeUnidadeDeNegocios)
        {
          // Only a positive Id counts as an unneeded unit; null or 0 passes.
          if (IdUnidadeDeNegocio.HasValue)
          {
            if (IdUnidadeDeNegocio.Value > 0)
            {
              sb.AppendLine("Unidade de negócio desnecessária para " + Referencia + "!");
            }
          }
        }

        if (contaDaClassificacao.ExigeCentroDeCustos)
        {
          // As with the unit, null or 0 means the cost center is missing.
          if (!IdCentroDeCusto.HasValue || IdCentroDeCusto.Value == 0)
          {
            sb.AppendLine("Centro de custos para " + Referencia + " não informado!");
          }
        }

        if (!contaDaClassificacao.ExigeCentroDeCustos)
        {
          if (IdCentroDeCusto.HasValue)
          {
            // Only a positive Id is reported as an unneeded cost center.
            if (IdCentroDeCusto.Value > 0)
            {
              sb.AppendLine("Centro de custos desnecessário para " + Referencia + "!");
            }
          }
        }

        // Up to two lines can appear here, one about the unit and one about the cost center.
        if (sb.Length > 0)
        {
          throw new Exception(sb.ToString());
        }
      }
    }
  }
}
