/*
 * Maps a grain classification parameter row through LINQ to SQL, holding a variable id, a
 * tolerance and a discount. Setters skip unchanged values and call Notify. BOChanged can be
 * attached to another object's PropertyChanged event to copy that object's IdVariavel into this
 * one.
 */
using System.Data.Linq.Mapping;

namespace Domain.entity
{
    [Table]
    public class ParametroDeClassificacaoDeGraos : BasicEntity
    {
        private int idField;
        private byte[] timestampField;
        private int idvariavel;
        private decimal tolerancia;
        private decimal desconto;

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
                if (object.Equals(timestampField, value))
                    return;
                timestampField = value;
                Notify("TimeStamp");
            }
        }

        [Column]
        public int IdVariavel
        {
            get => idvariavel;
            set
            {
                if (idvariavel == value)
                    return;
                idvariavel = value;
                Notify(nameof(this.IdVariavel));
            }
        }

        [Column]
        public decimal Tolerancia
        {
            get => tolerancia;
            set
            {
                if (decimal.Equals(tolerancia, value))
                    return;
                tolerancia = value;
                Notify(nameof(this.Tolerancia));
            }
        }

        /// <summary>
        /// Decimal(14,6) allows 14 digits with 6 after the point, so values up to 99999999.999999
        /// fit the column.
        /// </summary>
        [Column(DbType = "Decimal(14,6)")]
        public decimal Desconto
        {
            get => desconto;
            set
            {
                if (decimal.Equals(desconto, value))
                    return;
                desconto = value;
                Notify(nameof(this.Desconto));
            }
        }

        /// <summary>
        /// Events for any other property name are ignored, so only IdVariavel changes from the
        /// sender are followed.
        /// </summary>
        public void BOChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {

            if (e.PropertyName != "IdVariavel")
                return;

            // The property is read by reflection, so any sender type with an int IdVariavel works.
            var pi = sender.GetType().GetProperty(e.PropertyName);

            // If the sender lacks the property or its value is not an int, the exception is
            // swallowed and IdVariavel keeps its old value.
            try
            {
                this.IdVariavel = (int)pi.GetValue(sender, null);
            }
            catch
            {
            }
        }

    }
}
