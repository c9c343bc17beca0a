/*
 * Base business object with an Id, TimeStamp bytes, a Uid and a repository, raising
 * PropertyChanged when Id, TimeStamp or Repository changes. Subclasses read the protected
 * repositorio for lookups, as ModeloDeEmailBO does, so it must be set before they are used.
 * UsuarioDaSessao also goes through it.
 */
using Domain.Administracao;
using Domain.interfaces;
using System;
using System.ComponentModel;

namespace Domain
{
    public class BasicBO : INotifyPropertyChanged
    {
        private int id;
        private byte[] timeStamp;
        /// <summary>
        /// Protected, so subclasses query it directly; while it is null, members that use it throw
        /// NullReferenceException.
        /// </summary>
        protected IRepositorio repositorio;

        public event PropertyChangedEventHandler PropertyChanged;

        public virtual int Id
        {
            get { return id; }
            set
            {
                // Assigning the same value raises no event.
                if (id == value) return;
                id = value;
                OnPropertyChanged(nameof(Id));
            }
        }

        public virtual byte[] TimeStamp
        {
            get { return timeStamp; }
            set
            {
                // object.Equals compares arrays by reference, so a new array with the same bytes
                // still counts as a change; two nulls do not.
                if (object.Equals(timeStamp, value)) return;
                timeStamp = value;
                OnPropertyChanged(nameof(TimeStamp));
            }
        }

        // O identificador universal do registro, usado em links para fora do sistema.
        public Guid Uid { get; set; }

        public IRepositorio Repositorio
        {
            get { return repositorio; }
            set
            {
                if (object.Equals(repositorio, value)) return;
                repositorio = value;
                OnPropertyChanged(nameof(Repositorio));
            }
        }

        // O usuário que está usando o sistema.
        public UsuarioBO UsuarioDaSessao => repositorio.Usuarios.ConsultaUsuarioDaSessao();

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
