/*
 * Builds and edits the timezone mapping grid, validates log settings, and queues status lines for
 * the main form. The init handler loads timezone_json.txt from the program base directory into the
 * grid. When the checkbox is ticked, it pairs each entry with a Windows system time zone by the
 * first word of its label. The offsets handler fills column 5 from timezone.csv, and the export
 * handler writes columns 0, 1 and 5 back out as JSON. Status lines go into the static ring buffer
 * UpdtStatLineAy: UpdtStatLineAyAdd writes at UpdtStatLineAyAddAt under a lock, and GetIndexCell
 * advances UpdtStatLineAyLastReadAt to hand out the next unread slot.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Melravia.PureAccess.ADPod.Common;
using Melravia.PureAccess.ADPod.Core;
using Melravia.PureAccess.ADPod.Core.PureAccess;
using Melravia.PureAccess.ADPod.Entity.Common;
using Melravia.PureAccess.ADPod.Entity.PureAccess;
using Newtonsoft.Json;
using PANRServ.Properties;
using PANRServ.Service.PureAccess;
using log4net.Config;

namespace PANRServ {
  public partial class FrmMain : Form {
    
    /// <summary>
    /// When the grid already has rows, the user must confirm before they are discarded; Cancel
    /// returns with the grid untouched.
    /// </summary>
    private void buttonTZGrid_Init_Click(object sender, EventArgs e) {
      if ( dataGridViewTimezoneMap.Rows.Count > 0 ) {
        if ( MessageBox.Show(    "CAUTION!" 
                               + Environment.NewLine
                               + "Delete all rows and start fresh?"
                            ,  "TimezoneMap Contains Rows"
                            ,  MessageBoxButtons.OKCancel
                            ,  MessageBoxIcon.Warning ) == 
               DialogResult.OK
           ) {
          dataGridViewTimezoneMap.Rows.Clear();
        } else {
          return;
        }
      }
      // A backslash is appended only if missing, so base directories with or without a trailing
      // backslash both yield the same file path.
      string filePath = Program.ThisBaseDir;
      if ( ! filePath.EndsWith( "\\" ) ) {
        filePath += "\\";
      }
      filePath += "timezone_json.txt";
      Timezone timezone;
      // A read or parse failure is reported in the status label and stat line, then the handler
      // returns before adding rows, even if the grid was just cleared.
      try {
        timezone = JsonConvert.DeserializeObject< Timezone >(System.IO.File.ReadAllText( filePath ) );
      } catch ( Exception ex ) {
        LogUtil.Error( ex.Message, ex );
        labelTZGrid_status.Text = "Read timezone_json.txt Exception: " + ex.Message;
        UpdateStatLine( LogType.Error, "Read timezone_json.txt Exception: " + ex.Message );
        return;
      }
      // The array is sized to the system zone count but filled only when the checkbox is ticked;
      // every later loop that reads it runs under the same checkbox test.
      PanrServTimeZone[] tzAy = new PanrServTimeZone[ TimeZoneInfo.GetSystemTimeZones().Count() ];
      if ( checkBoxTZGrid_InclWindowsTZInfo.Checked ) {
        for ( int idx = 0; idx < TimeZoneInfo.GetSystemTimeZones().Count; idx++ ) {
          // The offset is taken at the current local time, so it reflects any daylight saving in
          // effect now.
          string timeDiff = TimeZoneInfo.GetSystemTimeZones()[idx].GetUtcOffset(DateTime.Now).ToString();
          if ( string.IsNullOrEmpty( timeDiff ) ) {
            timeDiff = "(none)";
          }
          // Negative offsets get an "n" prefix, so "-05:00:00" becomes "n-05:00:00" while
          // "05:30:00" stays as is.
          if (timeDiff.Substring(0, 1) == "-") {
            timeDiff = "n" + timeDiff;
          }
          tzAy[idx] = new PanrServTimeZone( false, TimeZoneInfo.GetSystemTimeZones()[idx].StandardName, timeDiff);
        }
      }
      if ( timezone?.Result != null ) {
        foreach ( Timezone.Timezone_line tsl in timezone.Result ) {
          string id    = tsl.id    != null ? tsl.id    : ""
               , label = tsl.label != null ? tsl.label : "";
          // Only the first space-separated word of the lowercased label is used for matching.
          string[] labelAy = label.ToLower().Split( Convert.ToChar( " " ) );
          string tzInfoIdx = "", tzInfoStandardName = "", tzInfoTimeDiff = "";
          if ( checkBoxTZGrid_InclWindowsTZInfo.Checked ) {
            // Takes the first unused system zone whose standard name starts with the same word,
            // ignoring case, and marks it Used. Each system zone therefore pairs with at most one
            // entry; "Pacific Time" would claim "Pacific Standard Time".
            for ( int idx = 0; idx < tzAy.Length; idx++ ) {
              if ( ! tzAy[idx].Used ) {
                string tziStandrNme = tzAy[idx].TzInfoStandardName;
                if ( tziStandrNme != null ) {
                  string[] tziStandrNmeAy = tziStandrNme.Split( Convert.ToChar( " " ) );
                  if ( labelAy[0] == tziStandrNmeAy[0].ToLower() ) {
                    tzAy[idx].Used = true;
                    // Builds a three-digit index by padding then keeping the last three
                    // characters: idx 7 gives "0007" then "007", and idx 123 gives "000123" then
                    // "123".
                    tzInfoIdx           = string.Format(  "000{0}"
                                                        , idx
                                                       );
                    tzInfoIdx           = tzInfoIdx.Substring(   tzInfoIdx.Length
                                                               - ( "000" ).Length
                                                             , ( "000" ).Length
                                                            );
                    tzInfoStandardName  = tziStandrNme;
                    tzInfoTimeDiff      = tzAy[idx].TzInfoTimeDiff;
                    break;
                  }
                }
              }
            }
          }
          // Columns are id, label, system index, standard name and offset, followed by two columns
          // that both start at "48".
          object[] row = { id, label, tzInfoIdx, tzInfoStandardName, tzInfoTimeDiff, "48", "48" };
          dataGridViewTimezoneMap.Rows.Add( row );
        }
      }
      // Appends each system zone that no entry claimed, with empty id, label and offset.
      if ( checkBoxTZGrid_InclWindowsTZInfo.Checked ) {
        for ( int idx = 0; idx < tzAy.Length; idx++ ) {
          if ( ! tzAy[idx].Used ) {
            string idxStr = ( string.Format(  "000{0}"
                                            , idx
                                           )
                            );
            idxStr = idxStr.Substring(   idxStr.Length
                                       - ( "000" ).Length
                                     , ( "000" ).Length
                                    );
            object[] row = { "", "", idxStr, tzAy[idx].TzInfoStandardName, "", "48", "48" };
            dataGridViewTimezoneMap.Rows.Add( row );
          }
        }
      }
    }
    
    /// <summary>
    /// If timezone.csv cannot be read, the error is logged and the list stays empty, so no row
    /// changes.
    /// </summary>
    private void buttonTZGrid_AddOffsets_Click(object sender, EventArgs e) {
      List< string > tzOffsets = new List< string >();
      string filePath = Program.ThisBaseDir;
      if ( ! filePath.EndsWith( "\\" ) ) {
        filePath += "\\";
      }
      filePath += "timezone.csv";
      try {
        using ( System.IO.StreamReader sr = new System.IO.StreamReader( filePath ) ) {
          string lineCsv;
          while ( ( lineCsv = sr.ReadLine() ) != null ) {
            tzOffsets.Add( lineCsv );
          }
        }
      } catch ( Exception ex ) {
        LogUtil.Error( ex.Message, ex );
        UpdateStatLine( LogType.Error, "Exception: " + ex.Message );
      }
      for ( int rowIdx = 0; rowIdx < dataGridViewTimezoneMap.Rows.Count; rowIdx++ ) {
        // Rows with an empty label, such as appended system zone rows, are skipped.
        if ( !string.IsNullOrEmpty( dataGridViewTimezoneMap.Rows[rowIdx].Cells[1].Value as string ) ) {
          string zoneLabel = (string)dataGridViewTimezoneMap.Rows[rowIdx].Cells[1].Value;
          string tzOffsetLine = null;
          for ( int tzOffsetIdx = 0; tzOffsetIdx < tzOffsets.Count; tzOffsetIdx++ ) {
            // The first CSV line containing the label as a case-sensitive substring wins, so a
            // short label can match a line meant for a longer zone name.
            if ( tzOffsets[tzOffsetIdx].Contains( zoneLabel ) ) {
              tzOffsetLine = tzOffsets[tzOffsetIdx];
              break;
            }
          }
          if ( tzOffsetLine != null ) {
            int foundIdx = -1;
            char[] lineChars = tzOffsetLine.ToCharArray();
            int wkIdx = 0;
            // Scans backward from the end for the last run of digits, counting it in wkIdx, and
            // includes a sign just before it. For "Tokyo,+9", '9' gives wkIdx 1, then '+' gives
            // wkIdx 2 at index 6, yielding "+9". For "X,10" the comma at index 1 ends the run, so
            // the start is 2 and the result is "10". Index 0 is never examined, so a line that is
            // all digits leaves foundIdx at -1 and nothing is written.
            for ( int idx = lineChars.Length - 1; idx > 0; idx-- ) {
              if ( lineChars[idx] >= '0'  &&  lineChars[idx] <= '9' ) {
                wkIdx += 1;
              } else if ( wkIdx > 0 ) {
                if ( lineChars[idx] == '-'  ||  lineChars[idx] == '+' ) {
                  wkIdx += 1;
                  foundIdx = idx;
                  break;
                }
                foundIdx = idx+1;
                break;
              }
            }
            if ( foundIdx > -1 ) {
              // Copies wkIdx characters starting at foundIdx into offset column 5.
              string tzOffset = new string( lineChars, foundIdx, wkIdx );
              dataGridViewTimezoneMap.Rows[rowIdx].Cells[5].Value = tzOffset;
            }
          }
        }
      }
    }

    /// <summary>
    /// Any exception in this handler is only logged; the status label is not updated.
    /// </summary>
    private void buttonTZGrid_ExportToJson_Click( object sender, EventArgs e ) {
      try {
        string filePath = Program.ThisBaseDir;
        if ( ! filePath.EndsWith( "\\" ) ) {
          filePath += "\\";
        }
        filePath += TextBoxTzGridExportJsonFilenameText.Trim();
        // Answering No to the overwrite prompt cancels the export; when the file does not yet
        // exist, no prompt is shown.
        if (    File.Exists( filePath )
             &&    MessageBox.Show(    TextBoxTzGridExportJsonFilenameText + " already exists." + Environment.NewLine
                                    + "Are you sure you want to OVERWRIGHT this file?"
                                 ,  "Timezone Configuration"
                                 ,  MessageBoxButtons.YesNo
                                 )
                == DialogResult.No) {
          labelTZGrid_status.Text = "Timezone Configuration Export canceled by user.";
          UpdateStatLine( LogType.Info, "Timezone Configuration Export canceled by user." );
          return;
        }
        Timezone timezone = new Timezone();
        timezone.Result = new List< Timezone.Timezone_line >();
        // Only id, label and column 5 are exported; null cells become empty strings.
        for ( int rowIdx = 0; rowIdx < dataGridViewTimezoneMap.Rows.Count; rowIdx++ ) {
          Timezone.Timezone_line tsl = new Timezone.Timezone_line();
          tsl.id = "";
          if ( dataGridViewTimezoneMap.Rows[rowIdx].Cells[0].Value != null ) {
            tsl.id = (string)dataGridViewTimezoneMap.Rows[rowIdx].Cells[0].Value;
          }
          tsl.label = "";
          if ( dataGridViewTimezoneMap.Rows[rowIdx].Cells[1].Value != null ) {
            tsl.label = (string)dataGridViewTimezoneMap.Rows[rowIdx].Cells[1].Value;
          }
          tsl.greenwichHourDiff = "";
          if ( dataGridViewTimezoneMap.Rows[rowIdx].Cells[5].Value != null ) {
            tsl.greenwichHourDiff = (string)dataGridViewTimezoneMap.Rows[rowIdx].Cells[5].Value;
          }
          timezone.Result.Add( tsl );
        }
        string jsonOutput = JsonConvert.SerializeObject( timezone );
        System.IO.File.WriteAllText( filePath, jsonOutput );
        // The written file takes effect only once it is renamed to timezone.json.
        labelTZGrid_status.Text = "Exported timezone config to: " + TextBoxTzGridExportJsonFilenameText.Trim() + ".  To activate, manually rename to timezone.json";
        UpdateStatLine( LogType.Info,    "Exported timezone config to: " + TextBoxTzGridExportJsonFilenameText.Trim() 
                                                         + ".  To activate, manually rename to timezone.json" );
      } catch ( Exception ex ) {
        LogUtil.Error(ex.Message, ex);
      }
    }

    /// <summary>
    /// Reloads the grid from the file named in the export filename box.
    /// </summary>
    private void buttonTZGrid_wJsonExport_Click(object sender, EventArgs e) {
      FillGridTimezoneMapFromJsonFile( TextBoxTzGridExportJsonFilenameText, true, true );
    }

    private void checkBoxTZGrid_DaylightSavings_CheckedChanged(object sender, EventArgs e) {
      DaylightSavings = checkBoxTZGrid_DaylightSavings.Checked;
    }
    
    /// <summary>
    /// Values below 1 become LogMaxBytesMin, values above LogMaxBytesMax are capped, and unparsable
    /// text falls back to LogMaxBytesDefaultValue. Each correction is written back to the combo
    /// text so the display matches the stored integer.
    /// </summary>
    private void comboBoxLogMaxBytes_SelectedIndexChanged(object sender, EventArgs e) {
      try {
        ComboBoxLogMaxBytesInt = Int32.Parse(ComboBoxLogMaxBytesText);
        if (ComboBoxLogMaxBytesInt < 1) {
          ComboBoxLogMaxBytesInt = PANRServ.FrmMain.LogMaxBytesMin;
          ComboBoxLogMaxBytesText = ComboBoxLogMaxBytesInt.ToString();
        } else if (ComboBoxLogMaxBytesInt > PANRServ.FrmMain.LogMaxBytesMax) {
          ComboBoxLogMaxBytesInt = PANRServ.FrmMain.LogMaxBytesMax;
          ComboBoxLogMaxBytesText = ComboBoxLogMaxBytesInt.ToString();
        }
      } catch ( Exception ex ) {
        LogUtil.Error( ex.Message, ex );
        ComboBoxLogMaxBytesInt = LogMaxBytesDefaultValue;
        ComboBoxLogMaxBytesText = ComboBoxLogMaxBytesInt.ToString();
      }
    }

    /// <summary>
    /// Days are clamped to 1 through 36500 (100 * 365), and unparsable text is reset to 30. The
    /// corrected value is kept only in the text box.
    /// </summary>
    private void textBoxSrvcLogDays_Leave( object sender, EventArgs e ) {
      try {
        int servicesLoggingDaysInt = Int32.Parse(textBoxSrvcLogDays.Text);
        if (servicesLoggingDaysInt < 1) {
          servicesLoggingDaysInt = 1;
          textBoxSrvcLogDays.Text = servicesLoggingDaysInt.ToString();
        } else if (servicesLoggingDaysInt > 100 * 365) {
          servicesLoggingDaysInt = 100 * 365;
          textBoxSrvcLogDays.Text = servicesLoggingDaysInt.ToString();
        }
      } catch ( Exception ex ) {
        LogUtil.Error(ex.Message, ex);
        int servicesLoggingDaysInt = 30;
        textBoxSrvcLogDays.Text = servicesLoggingDaysInt.ToString();
      }
    }
    
    /// <summary>
    /// Computes the slot after the write index, wrapping to 0. If the reader sits on that slot,
    /// this write fills the last free slot and is prefixed "[LogQueIsFULL] ". If the reader already
    /// sits on the write slot, the message is dropped. With length 4, add 2 and read 3, slot 2 is
    /// written with the prefix and add becomes 3; the next call is dropped.
    /// </summary>
    public static void UpdtStatLineAyAdd( int logLevel,
                                          DateTime dateTime,
                                          string message ) {
      lock ( UpdtStatLineAyLock ) {
        int nextUpdtStatLineAyAddAt = ( UpdtStatLineAyAddAt + 1 );
        if ( nextUpdtStatLineAyAddAt == UpdtStatLineAy.Length ) {
          nextUpdtStatLineAyAddAt = 0;
        }
        string loc;
        if ( UpdtStatLineAyLastReadAt == nextUpdtStatLineAyAddAt ) {
          loc = "[LogQueIsFULL] ";
        } else {
          loc = "";
        }
        if ( UpdtStatLineAyLastReadAt == UpdtStatLineAyAddAt ) {
          return;  ////  the log que is full; systemic error most likely causing this
        }
        UpdtStatLineAy[UpdtStatLineAyAddAt].LogLevel = logLevel;
        UpdtStatLineAy[UpdtStatLineAyAddAt].DateTime = dateTime;
        UpdtStatLineAy[UpdtStatLineAyAddAt].Message  = loc + message;
        UpdtStatLineAyAddAt += 1;
        if ( UpdtStatLineAyAddAt >= UpdtStatLineAy.Length ) {
          UpdtStatLineAyAddAt = 0;
        }
      }
    }
    
    /// <summary>
    /// UpdtStatLineAyLastReadAt marks the last slot consumed, so the next unread slot follows it,
    /// wrapping at the end, and -1 means nothing new. With length 4, read 1 and add 3, the call
    /// returns 2; the next call sees 2 + 1 == 3 and returns -1. When wrapping, the read index moves
    /// to 0 even when -1 is returned.
    /// </summary>
    public static int GetIndexCell() {
      if (    UpdtStatLineAyLastReadAt == UpdtStatLineAy.Length - 1 
           && UpdtStatLineAyAddAt == 0 
         ) {
        return -1;
      } else if ( UpdtStatLineAyLastReadAt >= UpdtStatLineAy.Length - 1 ) {
        UpdtStatLineAyLastReadAt = 0;
        if ( UpdtStatLineAyLastReadAt == UpdtStatLineAyAddAt ) {
          return -1;
        }
        return UpdtStatLineAyLastReadAt;
      } else if ( UpdtStatLineAyLastReadAt + 1 == UpdtStatLineAyAddAt ) {
        return -1;
      }
      return ++UpdtStatLineAyLastReadAt;
    }
    
    /// <summary>
    /// Applies the same clamping as the combo handler but returns the corrected text without
    /// changing any state.
    /// </summary>
    private static string ensure_LogMaxBytes_txt( string logMaxBytesTxt ) {
      try {
        int logBytesInt = Int32.Parse(logMaxBytesTxt);
        if (logBytesInt < 1) {
          return PANRServ.FrmMain.LogMaxBytesMin.ToString();
        } else if (logBytesInt > LogMaxBytesMax) {
          return LogMaxBytesMax.ToString();
        }
        return logBytesInt.ToString();
      } catch ( Exception ex ) {
        LogUtil.Error(ex.Message, ex);
        return PANRServ.FrmMain.LogMaxBytesDefaultValue.ToString();
      }
    }
    
    /// <summary>
    /// Null gives 0. Otherwise the text is trimmed and cut at the first commaChr, so "1,234" with
    /// ',' parses only "1" and returns 1. Text empty before the character, such as ",5", fails to
    /// parse and returns 0 after logging.
    /// </summary>
    public static int StringToInt32TrimAtCharIfFound(string intStrWithPossibleComma, char commaChr) {
      if (intStrWithPossibleComma == null) {
        return 0;
      }
      intStrWithPossibleComma = intStrWithPossibleComma.Trim();
      int commaAt = intStrWithPossibleComma.IndexOf(commaChr);
      if (commaAt >= 0) {
        intStrWithPossibleComma = intStrWithPossibleComma.Substring(0, commaAt);
      }
      try {
        return Int32.Parse(intStrWithPossibleComma);
      } catch ( Exception ex ) {
        LogUtil.Error(ex.Message, ex);
        return 0;
      }
    }
    
    /// <summary>
    /// After clearing the HTTP cache, the facade is created through _objectCreator only when it is
    /// still null. GetAccessPoints and GetUsers are then called on it with true.
    /// </summary>
    private void btnClearCache_Click(object sender, EventArgs e) {
      HttpCacheService.Instance.ClearCache();
      if ( _pureAccessFacade == null ) {
        _pureAccessFacade = _objectCreator.Create<IPureAccessFacade>();
      }
      _pureAccessFacade.GetAccessPoints(true);
      _pureAccessFacade.GetUsers(true);      
    }
    
    /// <summary>
    /// Off the UI thread, Invoke re-enters this method on the control's thread, where
    /// InvokeRequired is false, and waits for it to finish. The text box is always replaced
    /// wholesale, never appended to.
    /// </summary>
    private void WriteTxtOutputThreadSafe( string text ) {
      if ( txtPureAccessOutput.InvokeRequired ) {
        Action safeWrite = delegate { WriteTxtOutputThreadSafe( text ); };
        txtPureAccessOutput.Invoke( safeWrite );
      } else {
        txtPureAccessOutput.Text = string.Empty;
        txtPureAccessOutput.Text = text;
      }
    }

    /// <summary>
    /// The components container is disposed only on an explicit dispose, not from a finalizer,
    /// before the base form disposes itself.
    /// </summary>
    protected override void Dispose( bool disposing ) {
      if ( disposing && components != null ) {
        components.Dispose();
      }
      base.Dispose(disposing);
    }
  }
}
