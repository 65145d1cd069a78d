/*
 * Pairs an access point id with a command string; Command is free text, not typed as CommandType.
 */
namespace Melravia.PureAccess.ADPod.Entity.PureAccess
{
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE1006:Naming Styles", Justification = "<Pending>")]
    public class AccessPointCommand
    {
        public long Id { get; set; }
        public string Command { get; set; }
    }
}
