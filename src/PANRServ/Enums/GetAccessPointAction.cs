/*
 * Actions on an access point, with explicit values 0 to 4 fixing each number.
 */
namespace PANRServ.Enums
{
    public enum GetAccessPointAction
    {
        Get = 0,
        Admit = 1,
        Schedule = 2,
        Lockdown=3,
        Unlock=4
    }
}
