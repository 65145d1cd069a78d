/*
 * Test base that builds a T from a Unity container: InitializeService stores the container (a new
 * one when null), runs the subclass's RegisterInterfaces, then resolves T.
 */
namespace Test
{
    using Unity;

    public abstract class BaseTest<T> 
    {
        public UnityContainer Container { get; set; }

        public T InitializeService()
        {
            return InitializeService(new UnityContainer());
        }
        
        public T InitializeService(UnityContainer container)
        {
            container = container ?? new UnityContainer();

            Container = container;
            RegisterInterfaces();

            return Container.Resolve<T>();
        }

        public abstract void RegisterInterfaces();
    }
}
