using System.Collections.Generic;

namespace PANRServ {
  /// <summary>
  /// Shape of timezone_json.txt and of the exported file: one Result list of id, label and
  /// greenwichHourDiff lines.
  /// </summary>
  public class Timezone {
    public List< Timezone_line > Result { get; set; }

    public class Timezone_line {
      public string id { get; set; }
      public string label { get; set; }
      public string greenwichHourDiff { get; set; }
    }
  }
}
