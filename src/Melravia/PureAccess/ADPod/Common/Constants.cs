/*
 * Shared string constants: a configuration error message and prefixes for cache keys.
 */
using PANRServ;

namespace Melravia.PureAccess.ADPod.Common
{
    public static class Constants
    {
        public static class Messages
        {
            public const string ConfigNotInitialized = "Configuration failed to initialize";
          
        }

        public static class CacheKeys
        {
            /// <summary>
            /// The first two prefixes are bare words, while the rest are slash-delimited path
            /// fragments.
            /// </summary>
            public const string PING_PURE_ACCESS_CACHE_KEY_PREFIX = "PingPureAccess";
            public const string GET_TENANT_CACHE_KEY_PREFIX = "GetTenant";
            public const string GET_USER_CACHE_KEY_PREFIX = "/user/";
            public const string GET_USERS_CACHE_KEY_PREFIX = "/users/";
            public const string GET_USER_AND_IMAGE_CACHE_KEY_PREFIX = "/userAndImage/";
            public const string GET_USERS_AND_IMAGES_CACHE_KEY_PREFIX = "/usersAndImages/";
            public const string GET_ACCESS_POINT_CACHE_KEY_PREFIX = "/accessPoint/";
            public const string GET_ACCESS_POINTS_CACHE_KEY_PREFIX = "/accessPoints/";
        }
    }
}
