/*
 * Contract for the locally stored configuration: load it, save it, and report whether credentials
 * are present.
 */
using Melravia.PureAccess.ADPod.Entity;

namespace Melravia.PureAccess.ADPod.Data
{
    public interface ILocalConfigDao
    {
        LocalConfigEntity LocalConfig { get; set; }
        void InitializeConfig();
        void SaveLocalConfig();
        bool CredentialsArePresent();
    }
}
