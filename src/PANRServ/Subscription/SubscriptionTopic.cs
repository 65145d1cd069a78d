/*
 * Maps each SubscriptionType to a fixed topic name for access-point activity, alerts, connection
 * state or lock status.
 */
using System;

namespace PANRServ.Subscription
{
    public static class SubscriptionTopic
    {
        const string ActivityTopic = "access-points-activity";
        const string AlertTopic = "access-points-alert";
        const string ConnectedTopic = "access-points-connected";
        const string LockStatusTopic = "access-points-lock-status";

        public static string GetSubscriptionTopic(SubscriptionType subscriptionType)
        {
            switch (subscriptionType)
            {
                case SubscriptionType.ACTIVITY:

                    return ActivityTopic;

                case SubscriptionType.CONNECTED:

                    return ConnectedTopic;

                case SubscriptionType.ALERT:

                    return AlertTopic;
                
                case SubscriptionType.LOCK_STATUS:

                    return LockStatusTopic;

            }

            // Any value not listed, including an undefined integer cast to SubscriptionType, falls
            // out of the switch and throws here.
            throw new ArgumentOutOfRangeException(nameof(subscriptionType), subscriptionType, "Unknown subscription topic");
        }
    }
}
