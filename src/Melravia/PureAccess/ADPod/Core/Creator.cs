/*
 * Sets up a Unity container with the app's service, facade and DAO mappings, then resolves objects
 * from it through Create<T>. Resolving the facade injects the registered service and config DAO
 * into its constructor.
 */
using Melravia.PureAccess.ADPod.Common;
using Melravia.PureAccess.ADPod.Data;
using Melravia.PureAccess.ADPod.Service.PureAccess;
using Unity;
using PANRServ.Service.PureAccess;
using System.Security.Cryptography;

namespace Melravia.PureAccess.ADPod.Core
{
    public class Creator
    {
        public UnityContainer Container { get; set; }

        public Creator()
        {
            Container = new UnityContainer();
            RegisterInterfaces();
        }

        public T Create<T>()
        {
            // A replacement container made here gets no registrations, because RegisterInterfaces
            // runs only from the constructor.
            if (null == Container)
            {
                Container = new UnityContainer();
            }
            return Container.Resolve<T>();
        }

        private void RegisterInterfaces()
        {
            // Registered as an instance, so every resolve returns this same object. The
            // RegisterType mappings below use Unity's default of a new object per resolve.
            Container.RegisterInstance(HttpCacheService.Instance);

            //Common services      
            Container.RegisterType<IPureAccessService, PureAccessService>();
            //Common facades
            Container.RegisterType<PureAccess.IPureAccessFacade, PureAccess.PureAccessFacade>();
            //Common Daos
            Container.RegisterType<IPureAccessDao, PureAccessDao>();
            Container.RegisterType<ILocalConfigDao, LocalConfigDao>();

            Container.RegisterType<RijndaelManaged, RijndaelManaged>();
        }
    }
}
