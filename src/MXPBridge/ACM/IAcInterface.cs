/*
 * Contract for fetching doors and user credentials and sending command strings. The ref arguments
 * let AcUserCredentials hand a block number and a more-users flag back to the caller.
 */
namespace MXPBridge.ACM
{
    public interface IAcInterface
    {
        System.Collections.Generic.List<DoorSrc> AcGetDoors(bool disconnectWhenDone);
       System. Collections.Generic.List<AcmUser> AcUserCredentials(bool disconnectWhenDone, int usersPerBlock, ref int blockNum, ref bool moreUsers);
       bool AcSendCommand(string cmd, bool disconnectWhenDone);
    }
}
