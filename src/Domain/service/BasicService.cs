/*
 * Base for services, holding the IRepositorio that subclasses reach through the protected field.
 */
using Domain.interfaces;

namespace Domain.service
{
    public class BasicService
    {
        protected IRepositorio repositorio;

        public IRepositorio Repositorio
        {
            get { return repositorio; }
            set { repositorio = value; }
        }
    }
}
