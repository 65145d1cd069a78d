/*
 * Tenant name paired with its numeric id.
 */
namespace Melravia.PureAccess.ADPod.Entity.PureAccess
{
    public class Tenant
    {
        public string Name { get; set; }
        public long Id { get; set; }
    }
}
