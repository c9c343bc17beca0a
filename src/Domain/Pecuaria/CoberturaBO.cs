#pragma warning disable 1591

namespace Domain.Pecuaria
{
	/// <summary>
    /// Geração: 19/12/2018 11:36:27
    /// Representa um objeto da tabela COBERTURA do banco de dados
	/// </summary>
	public class CoberturaBO : BasicBO
	{
        private int idAnimal;
        private System.DateTime dataDaCobertura;
        private string nomeDoTouro;
        private System.Nullable<int> idPesagemVacinacao;
	    /// <summary>
	    /// Representa a coluna ID_ANIMAL.
	    /// </summary>
	    public int IdAnimal
        {
            get { return idAnimal; }
            set
            {
                // Setters return early on an equal value, so assigning the current value raises no
                // notification.
                if (idAnimal == value) return;
                idAnimal = value;
                OnPropertyChanged(nameof(IdAnimal));
            }
        }
	    /// <summary>
	    /// Representa a coluna DATA_DA_COBERTURA.
	    /// </summary>
	    public System.DateTime DataDaCobertura
        {
            get { return dataDaCobertura; }
            set
            {
                // DateTime.Equals compares ticks only, so a change of Kind alone is not treated as
                // a change.
                if (System.DateTime.Equals(dataDaCobertura, value)) return;
                dataDaCobertura = value;
                OnPropertyChanged(nameof(DataDaCobertura));
            }
        }
	    /// <summary>
	    /// Representa a coluna NOME_DO_TOURO.
	    /// </summary>
	    public string NomeDoTouro
        {
            get { return nomeDoTouro; }
            set
            {
                // Ordinal comparison is case-sensitive, so a change of letter case alone still
                // notifies.
                if (System.String.Equals(nomeDoTouro, value, System.StringComparison.Ordinal)) return;
                nomeDoTouro = value;
                OnPropertyChanged(nameof(NomeDoTouro));
            }
        }
	    /// <summary>
	    /// Representa a coluna ID_PESAGEM_VACINACAO.
	    /// </summary>
	    public System.Nullable<int> IdPesagemVacinacao
        {
            get { return idPesagemVacinacao; }
            set
            {
                // Two nulls compare equal, so assigning null over null raises nothing.
                if (System.Nullable.Equals(idPesagemVacinacao, value)) return;
                idPesagemVacinacao = value;
                OnPropertyChanged(nameof(IdPesagemVacinacao));
            }
        }
	}
}

#pragma warning restore 1591
