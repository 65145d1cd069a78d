/*
 * Names the commands admit, lockdown, schedule and unlock, in lower case.
 */
namespace Melravia.PureAccess.ADPod.Entity.PureAccess
{
    public enum CommandType
    {
        admit,
        lockdown,
        schedule,
        unlock
    }
}
