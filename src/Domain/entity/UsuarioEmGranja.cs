/*
 * Maps a row linking a user to a granja through LINQ to SQL: only Id, TimeStamp, IdGranja and
 * IdUsuario are columns. NomeDaGranja and NomeDoUsuario have no Column attribute, so they are
 * display values that callers fill in. Every setter returns when the value is unchanged and
 * otherwise calls Notify with the property name.
 */
using System.Data.Linq.Mapping;

namespace Domain.entity
{
    [Table]
    public class UsuarioEmGranja : BasicEntity
    {
        private int idField;
        private byte[] timestampField;
        private int idgranja;
        private int idusuario;
        private string nomedagranja;
        private string nomedousuario;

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
                // object.Equals compares the arrays by reference, so the same version bytes in a
                // new array still trigger Notify.
                if (object.Equals(timestampField, value))
                    return;
                timestampField = value;
                Notify("TimeStamp");
            }
        }
        
        [Column]
        public int IdGranja
        {
            get => idgranja;
            set
            {
                if (idgranja == value)
                    return;
                idgranja = value;
                Notify(nameof(this.IdGranja));
            }
        }

        [Column]
        public int IdUsuario
        {
            get => idusuario;
            set
            {
                if (idusuario == value)
                    return;
                idusuario = value;
                Notify(nameof(this.IdUsuario));
            }
        }

        /// <summary>
        /// Not mapped to a column; setting it does not change IdGranja, so the two can disagree if
        /// only one is updated.
        /// </summary>
        public string NomeDaGranja
        {
            get => nomedagranja;
            set
            {
                if (string.Equals(nomedagranja, value, System.StringComparison.Ordinal))
                    return;
                nomedagranja = value;
                Notify(nameof(this.NomeDaGranja));
            }
        }

        public string NomeDoUsuario
        {
            get => nomedousuario;
            set
            {
                if (string.Equals(nomedousuario, value, System.StringComparison.Ordinal))
                    return;
                nomedousuario = value;
                Notify(nameof(this.NomeDoUsuario));
            }
        }
    }
}
