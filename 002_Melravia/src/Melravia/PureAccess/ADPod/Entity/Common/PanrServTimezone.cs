namespace Melravia.PureAccess.ADPod.Entity.Common {
  /// <summary>
  /// One Windows time zone. Used is set once a service zone has been paired with it, so each
  /// Windows zone is paired at most once.
  /// </summary>
  public class PanrServTimeZone {
    public PanrServTimeZone( bool used
                           , string tzInfoStandardName
                           , string tzInfoTimeDiff ) {
      Used = used;
      TzInfoStandardName = tzInfoStandardName;
      TzInfoTimeDiff = tzInfoTimeDiff;
    }

    public bool Used { get; set; }
    public string TzInfoStandardName { get; set; }
    public string TzInfoTimeDiff { get; set; }
  }
}
