/*
 * Maps the Banco table through LINQ to SQL attributes and keeps a Codigo and a Nome for each row.
 * Every setter returns early when the value is unchanged and otherwise stores it and calls Notify
 * with the property's name.
 */
using System.Data.Linq.Mapping;

namespace Domain.entity
{
    [Table(Name="Banco")]
    public class Banco : BasicEntity
    {
        private int idField;
        private byte[] timestampField;
        private string codigo;
        private string nome;

        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public override int Id
        {
            get => idField;
            set
            {
                if (idField == value)
                    return;
                idField = value;
                Notify(nameof(this.Id));
            }
        }

        [Column(IsVersion = true)]
        public override byte[] TimeStamp
        {
            get => timestampField;
            set
            {
                // object.Equals on byte arrays compares references, so a new array with the same
                // bytes still counts as a change and triggers Notify.
                if (object.Equals(timestampField, value))
                    return;
                timestampField = value;
                Notify("TimeStamp");
            }
        }

        [Column]
        public string Codigo
        {
            get => codigo;
            set
            {
                if (string.Equals(codigo, value, System.StringComparison.Ordinal))
                    return;
                codigo = value;
                Notify(nameof(this.Codigo));
            }
        }

        [Column]
        public string Nome
        {
            get => nome;
            set
            {
                if (string.Equals(nome, value, System.StringComparison.Ordinal))
                    return;
                nome = value;
                Notify(nameof(this.Nome));
            }
        }
    }
}
