/*
 * Base for Unity factories. InitializeService first stores the container, then lets the subclass
 * register its types on it through RegisterInterfaces, then resolves T from it. A null container
 * is replaced with a new one.
 */
using Unity;

namespace Melravia.PureAccess.ADPod.Service.Factories
{
    public abstract class BaseServiceFactory<T>
    {
        public UnityContainer Container { get; set; }

        public T InitializeService()
        {
            return InitializeService(new UnityContainer());
        }

        public T InitializeService(UnityContainer container)
        {
            if (container == null)
            {
                container = new UnityContainer();
            }

            Container = container;
            RegisterInterfaces();
            return Container.Resolve<T>();
        }

        public abstract void RegisterInterfaces();
    }
}
