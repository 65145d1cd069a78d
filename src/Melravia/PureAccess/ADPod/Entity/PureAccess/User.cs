namespace Melravia.PureAccess.ADPod.Entity.PureAccess
{
    /// <summary>
    /// A user of the tenant. UserImage is filled only when images were asked for.
    /// </summary>
    public class User
    {
        public long Id { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string MiddleInitial { get; set; }
        /// <summary>
        /// The photo as base64 text (JPEG), plain or as a data URI.
        /// </summary>
        public string UserImage { get; set; }
    }
}
