/*
 * Subscription kinds numbered implicitly 0 to 3 by declaration order, so reordering the members
 * changes their values.
 */
using Newtonsoft.Json;

namespace PANRServ.Subscription
{
    public enum SubscriptionType
    {
        ACTIVITY,
        CONNECTED,
        ALERT,
        LOCK_STATUS
    }
}
